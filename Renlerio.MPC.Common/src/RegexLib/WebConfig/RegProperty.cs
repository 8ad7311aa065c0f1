using System.Text.RegularExpressions;

namespace Renlerio.RegexLib.WebConfig
{
	/// <summary>
	/// A whole property reference "[CATID.PROPID]", e.g. "[CAT1.Width]"; the category may be left
	/// out ("[.Width]", CATID empty) and blanks around the parts are allowed. A longer token such as
	/// "[CAT1.Width.FullValue]" does not match.
	/// </summary>
	public sealed class RegProperty : Regex
	{
		public RegProperty()
			: base(@"^\s*\[\s*(?<CATID>[^\[\]\.\s]*)\s*\.\s*(?<PROPID>[^\[\]\.\s]+)\s*\]\s*$",
				RegexOptions.Compiled | RegexOptions.CultureInvariant)
		{
		}
	}
}
