using System.Text.RegularExpressions;

namespace Renlerio.RegexLib.Common
{
	/// <summary>
	/// One identifier (letters, digits, '_' and '-') with optional surrounding blanks, captured as
	/// ID: " S-100 " gives "S-100"; "S 100" and "S,100" do not match.
	/// </summary>
	public sealed class RegIdentifier : Regex
	{
		public RegIdentifier()
			: base(@"^\s*(?<ID>[\w-]+)\s*$", RegexOptions.Compiled | RegexOptions.CultureInvariant | RegexOptions.ExplicitCapture)
		{
		}
	}
}
