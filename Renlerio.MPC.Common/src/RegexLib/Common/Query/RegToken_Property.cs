using System.Text.RegularExpressions;

namespace Renlerio.RegexLib.Common.Query
{
	/// <summary>
	/// A property token in a query: "{[CAT.PROP]}" or "{cpq:[CAT.PROP]}" (the forms Table Designer's
	/// SQL formula parser accepts), the category optional ("{[PROP]}" is a property of the query's
	/// own category). FULLPROPID is the reference inside the brackets, CATID and PROPID its parts.
	/// </summary>
	public sealed class RegToken_Property : Regex
	{
		public RegToken_Property()
			: base(@"\{\s*(?:cpq:)?\[\s*(?<FULLPROPID>(?:(?<CATID>[^\.\]\s]+)\.)?(?<PROPID>[^\.\]\s]+))\s*\]\s*\}",
				RegexOptions.Compiled | RegexOptions.CultureInvariant | RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture)
		{
		}
	}
}
