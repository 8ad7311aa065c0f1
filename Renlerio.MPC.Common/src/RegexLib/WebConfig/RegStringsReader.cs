using System.Text.RegularExpressions;

namespace Renlerio.RegexLib.WebConfig
{
	/// <summary>
	/// One entry of a Strings.*.config file: &lt;add key="KEY" value="VALUE" /&gt;.
	/// </summary>
	public sealed class RegStringsReader : Regex
	{
		public RegStringsReader()
			: base(@"<add\s+key\s*=\s*""(?<KEY>[^""]*)""\s+value\s*=\s*""(?<VALUE>[^""]*)""\s*/>",
				RegexOptions.Compiled | RegexOptions.CultureInvariant | RegexOptions.IgnoreCase)
		{
		}
	}
}
