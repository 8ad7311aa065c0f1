using System.Text.RegularExpressions;

namespace Renlerio.RegexLib.Common
{
	/// <summary>
	/// A whole absolute http(s) URL: scheme, host (name, IPv4 or [IPv6]), optional port, then an
	/// optional path, query and fragment without spaces; "http://crm.example.com:5555/org/" matches,
	/// "crm.example.com" and "http://" do not.
	/// </summary>
	public sealed class RegFullUrl : Regex
	{
		public RegFullUrl()
			: base(@"^(?<SCHEME>https?)://(?<HOST>[A-Za-z0-9](?:[A-Za-z0-9\-\.]*[A-Za-z0-9])?|\[[0-9A-Fa-f:\.]+\])(?::(?<PORT>\d{1,5}))?(?<PATH>/[^\s?#]*)?(?:\?(?<QUERY>[^\s#]*))?(?:#(?<FRAGMENT>\S*))?$",
				RegexOptions.Compiled | RegexOptions.CultureInvariant | RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture)
		{
		}
	}
}
