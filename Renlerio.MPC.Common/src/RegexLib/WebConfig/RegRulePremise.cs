using System.Text.RegularExpressions;

namespace Renlerio.RegexLib.WebConfig
{
	/// <summary>
	/// One token of a rule premise or conclusion: a parenthesis on its own, or a run of other
	/// non-blank characters ("S:optionId", "C:categoryId", "F:…", "D:…", "R:…", AND, OR, NOT,
	/// true, false). "(S:A OR S:B)" gives "(", "S:A", "OR", "S:B", ")".
	/// </summary>
	public sealed class RegRulePremise : Regex
	{
		public RegRulePremise()
			: base(@"[()]|[^\s()]+", RegexOptions.Compiled | RegexOptions.CultureInvariant)
		{
		}
	}
}
