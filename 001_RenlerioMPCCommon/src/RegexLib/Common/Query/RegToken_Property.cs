using System.Text.RegularExpressions;

namespace Renlerio.RegexLib.Common.Query
{
	/// <summary>
	/// A property token inside a query text, "{[CATID.PROPID]}" or "{cpq:[CATID.PROPID]}" (the
	/// form Table Designer's SQL formula parser lists as CPQ input). FULLPROPID is the bracketed
	/// reference "[CATID.PROPID]" (the form inbound property values are keyed by); CATID may be
	/// left out ("{[PROPID]}" or "{[.PROPID]}") for the query's own category.
	/// </summary>
	public sealed class RegToken_Property : Regex
	{
		public RegToken_Property()
			: base(@"\{\s*(?:cpq:)?(?<FULLPROPID>\[\s*(?:(?<CATID>[^\[\]\.\s]*)\s*\.\s*)?(?<PROPID>[^\[\]\.\s]+)\s*\])\s*\}",
				RegexOptions.Compiled | RegexOptions.CultureInvariant | RegexOptions.IgnoreCase)
		{
		}
	}
}
