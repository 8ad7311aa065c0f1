using System.Text.RegularExpressions;

namespace Renlerio.RegexLib.Common
{
	/// <summary>
	/// The type name (TYPENAME) at the start of an assembly-qualified type name, without the
	/// assembly part: "A.B.C, Asm, Version=1.0.0.0" gives "A.B.C".
	/// </summary>
	public sealed class RegExtractSimpleTypeName : Regex
	{
		public RegExtractSimpleTypeName()
			: base(@"^\s*(?<TYPENAME>[^,\s]+)", RegexOptions.Compiled | RegexOptions.CultureInvariant)
		{
		}
	}
}
