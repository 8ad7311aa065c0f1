using System.Text.RegularExpressions;

namespace Renlerio.RegexLib.WebConfig
{
	/// <summary>
	/// One term of a picker column filter; Matches() yields the terms in order. LOGICAL links the term
	/// to the one before it (AND, OR, NOT, "+" or "-"). A term is a RANGE "V1..V2", a NULL check
	/// ("NULL", or NEGNULL "NOT NULL", "!NULL", "&lt;&gt;NULL"), or a COMPARISON: an optional
	/// OPERATOR (=, &lt;&gt;, &gt;=, &lt;=, &gt;, &lt;) and an OPERAND, bare or in double quotes.
	/// For example "a* OR &gt;=10 AND NOT NULL" gives three terms.
	/// </summary>
	public sealed class RegOptionPickerFilter : Regex
	{
		public RegOptionPickerFilter()
			: base(@"(?:^|\s+)(?:(?<LOGICAL>(?:AND|OR)(?=\s)|NOT(?=\s)(?!\s+NULL(?:\s|$))|\+|-)\s*)?"
				+ @"(?:(?<NULL>(?<NEGNULL>NOT\s+|!|<>\s*)?NULL)(?=\s|$)"
				+ @"|(?<RANGE>(?:""(?<V1>[^""]*)""|(?<V1>[^\s""]+?))\s*\.\.\s*(?:""(?<V2>[^""]*)""|(?<V2>[^\s""]+)))"
				+ @"|(?<COMPARISON>(?<OPERATOR><>|>=|<=|=|>|<)?\s*(?:""(?<OPERAND>[^""]*)""|(?<OPERAND>[^\s""]+))))",
				RegexOptions.Compiled | RegexOptions.CultureInvariant | RegexOptions.IgnoreCase)
		{
		}
	}
}
