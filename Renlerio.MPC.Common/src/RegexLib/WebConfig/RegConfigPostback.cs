using System.Text.RegularExpressions;

namespace Renlerio.RegexLib.WebConfig
{
	/// <summary>
	/// The id of a configurator postback change. A property control id is "P", the control type
	/// code, the property's 4-character client id (propId) and the selection's client id (clientId),
	/// e.g. "PT000A0001000". Other ids are a ControlIdPrefix character and a client id (clientId),
	/// e.g. "S001" or "O0001"; "RECALC" and "SETTING" carry no client id.
	/// </summary>
	public sealed class RegConfigPostback : Regex
	{
		public RegConfigPostback()
			: base(@"^(?:P(?<typeCode>[0-9A-Z])(?<propId>[0-9A-Z]{4})(?<clientId>\S+)|RECALC|SETTING|(?<prefix>[~OZLSMC])(?<clientId>\S+))$",
				RegexOptions.Compiled | RegexOptions.CultureInvariant | RegexOptions.IgnoreCase)
		{
		}
	}
}
