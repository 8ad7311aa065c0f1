using System.Text.RegularExpressions;

namespace Renlerio.RegexLib.WebConfig
{
	/// <summary>
	/// An HTML-encoded formatting tag that is safe to restore, e.g. "&amp;lt;b&amp;gt;",
	/// "&amp;lt;/em&amp;gt;" or "&amp;lt;br /&amp;gt;". TAG is the tag name with its leading '/' for
	/// a closing tag; attributes are matched but not captured.
	/// </summary>
	public sealed class RegSafeHtmlTag : Regex
	{
		public RegSafeHtmlTag()
			: base(@"&lt;(?<TAG>/?(?:b|i|u|s|em|strong|small|big|sub|sup|br|p|ul|ol|li))(?:\s(?:(?!&gt;).)*?)?\s*/?&gt;",
				RegexOptions.Compiled | RegexOptions.CultureInvariant | RegexOptions.IgnoreCase)
		{
		}
	}
}
