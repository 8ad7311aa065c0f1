using System.Text.RegularExpressions;

namespace Renlerio.RegexLib.WebConfig
{
	/// <summary>
	/// A selection-qualified property control id as the client sends it: "P", the control type
	/// code, the property's 4-character client id (PROPID), the option's 4-character client id
	/// (OPTIONID) and the 3-character instance number (INSTANCEID), e.g. "PT000A0001000".
	/// </summary>
	public sealed class RegClientCode_Property : Regex
	{
		public RegClientCode_Property()
			: base(@"^P(?<TYPE>[0-9A-Z])(?<PROPID>[0-9A-Z]{4})(?<OPTIONID>[0-9A-Z]{4})(?<INSTANCEID>[0-9A-Z]{3})$",
				RegexOptions.Compiled | RegexOptions.CultureInvariant | RegexOptions.IgnoreCase)
		{
		}
	}
}
