using System.Text.RegularExpressions;

namespace Renlerio.RegexLib.WebConfig
{
	/// <summary>
	/// A token in custom tooltip text, in braces, with optional parameters after '|':
	/// {OptionImage}, {OptionLongDescription} (OPTIONIMAGE, OPTIONLONGDESC);
	/// {UIString.TOKEN|culture} (UISTRING, TOKEN, PARAMS); {PropLabel.PROPID} (PROPLABEL, TOKEN) and its
	/// older form {Label.PROPID} (PROPLABELOLD); {PropValue.[CATID.PROPID]} (PROPCALCVALUE, CATID, PROPID).
	/// </summary>
	public sealed class RegTooltipToken : Regex
	{
		public RegTooltipToken()
			: base(@"\{(?:(?<OPTIONIMAGE>OptionImage)|(?<OPTIONLONGDESC>OptionLongDescription)|(?<UISTRING>UIString)\.(?<TOKEN>\w+)"
				+ @"|(?<PROPLABEL>PropLabel)\.(?<TOKEN>[^{}|\[\]]+)|(?<PROPLABELOLD>Label)\.(?<TOKEN>[^{}|\[\]]+)"
				+ @"|(?<PROPCALCVALUE>PropValue)\.\[(?<CATID>[^\]\.]+)\.(?<PROPID>[^\]]+)\])(?:\|(?<PARAMS>[^{}]*))?\}",
				RegexOptions.Compiled | RegexOptions.CultureInvariant | RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture)
		{
		}
	}
}
