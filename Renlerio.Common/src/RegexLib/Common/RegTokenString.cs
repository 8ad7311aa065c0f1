using System.Text.RegularExpressions;

namespace Renlerio.RegexLib.Common
{
	/// <summary>
	/// A replacement token in text: "{TOKEN}" or "{TOKEN:DATA}", e.g. "{$seriesid}" or
	/// "{$seriesid:url}". TOKEN is a name that may start with '$'; DATA is everything after the
	/// first ':' up to the closing brace.
	/// </summary>
	public sealed class RegTokenString : Regex
	{
		public RegTokenString()
			: base(@"\{(?<TOKEN>\$?[\w.\-]+)(?::(?<DATA>[^{}]*))?\}", RegexOptions.Compiled | RegexOptions.CultureInvariant)
		{
		}
	}
}
