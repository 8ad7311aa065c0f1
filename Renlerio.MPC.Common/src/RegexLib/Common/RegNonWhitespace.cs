using System.Text.RegularExpressions;

namespace Renlerio.RegexLib.Common
{
	/// <summary>
	/// Each run of non-whitespace characters: "S:A  N:B" gives "S:A" and "N:B".
	/// </summary>
	public sealed class RegNonWhitespace : Regex
	{
		public RegNonWhitespace()
			: base(@"\S+", RegexOptions.Compiled | RegexOptions.CultureInvariant)
		{
		}
	}
}
