using System.Text.RegularExpressions;

namespace Renlerio.RegexLib.WebConfig
{
	/// <summary>
	/// A line item postback value: the line item id, optionally with the line item control prefix
	/// 'L' (ControlIdPrefix.LineItem), e.g. "L42" or "42". LINEITEMID is the id's digits; "-1" does not match.
	/// </summary>
	public sealed class RegLineItemId : Regex
	{
		public RegLineItemId()
			: base(@"^\s*L?(?<LINEITEMID>\d+)\s*$",
				RegexOptions.Compiled | RegexOptions.CultureInvariant | RegexOptions.ExplicitCapture)
		{
		}
	}
}
