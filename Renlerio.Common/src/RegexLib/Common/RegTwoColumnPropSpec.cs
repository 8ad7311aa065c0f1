using System.Text.RegularExpressions;

namespace Renlerio.RegexLib.Common
{
	/// <summary>
	/// A two-column property string: either named pairs "{p1:{first;second},p2:{first;second}}"
	/// (outer braces optional), giving one PROP, FIRST and SECOND capture per pair, or one unnamed
	/// pair "first;second", giving FIRST and SECOND and no PROP.
	/// </summary>
	public sealed class RegTwoColumnPropSpec : Regex
	{
		public RegTwoColumnPropSpec()
			: base(@"^\s*(?:\{?\s*(?:(?<PROP>[^:{},;\s][^:{},;]*?)\s*:\s*\{(?<FIRST>[^;{}]*);(?<SECOND>[^{}]*)\}\s*,?\s*)+\}?|(?<FIRST>[^;{}]*);(?<SECOND>[^{}]*))\s*$",
				RegexOptions.Compiled | RegexOptions.CultureInvariant)
		{
		}
	}
}
