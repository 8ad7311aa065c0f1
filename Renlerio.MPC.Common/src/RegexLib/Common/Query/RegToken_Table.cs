using System.Text.RegularExpressions;

namespace Renlerio.RegexLib.Common.Query
{
	/// <summary>
	/// A table token in a query: "{list:[NAME]}" or "{lookup:[NAME]}" (the forms Table Designer's
	/// SQL formula parser accepts), or the special formula token "[&amp;List:NAME;View]" /
	/// "[&amp;Lookup:NAME;Table]". TYPE is List or Lookup, NAME the list or lookup table, and UIN
	/// succeeds when the token asks for the table itself instead of its view.
	/// </summary>
	public sealed class RegToken_Table : Regex
	{
		public RegToken_Table()
			: base(@"\{\s*(?<TYPE>list|lookup):\[(?<NAME>[^\]]*)\]\s*\}|\[&(?<TYPE>List|Lookup):(?<NAME>[^;\]]*);(?:(?<UIN>Table)|View)\]",
				RegexOptions.Compiled | RegexOptions.CultureInvariant | RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture)
		{
		}
	}
}
