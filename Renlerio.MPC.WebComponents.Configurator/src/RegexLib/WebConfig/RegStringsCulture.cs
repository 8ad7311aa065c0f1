using System.Text.RegularExpressions;

namespace Renlerio.RegexLib.WebConfig
{
	/// <summary>
	/// The culture named by the langId parameter of a resource URL, e.g. "Strings.ashx?20240305&amp;langId=en-US";
	/// CULTURE is the culture name ("en-US", "fr", "zh-Hans-CN").
	/// </summary>
	public sealed class RegStringsCulture : Regex
	{
		public RegStringsCulture()
			: base(@"[?&]langId=(?<CULTURE>[A-Za-z]{2,3}(?:-[A-Za-z0-9]{2,8})*)(?=&|#|$)",
				RegexOptions.Compiled | RegexOptions.CultureInvariant | RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture)
		{
		}
	}
}
