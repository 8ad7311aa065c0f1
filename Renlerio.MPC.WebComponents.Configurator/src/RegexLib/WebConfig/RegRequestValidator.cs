using System.Text.RegularExpressions;

namespace Renlerio.RegexLib.WebConfig
{
	/// <summary>
	/// The query of a ClientUI request: one action word (INIT, INITCHILD, HOME, UICHANGE,
	/// SAVINGTRANSITION, GETCATEGORYHTML or SORT, any case) after the '?', optionally followed by
	/// '&amp;' parameters, e.g. "?HOME&amp;v=20240305". Each action is captured in the group of its name.
	/// </summary>
	public sealed class RegRequestValidator : Regex
	{
		public RegRequestValidator()
			: base(@"^\?(?:(?<INITCHILD>INITCHILD)|(?<INIT>INIT)|(?<HOME>HOME)|(?<UICHANGE>UICHANGE)|(?<SAVINGTRANSITION>SAVINGTRANSITION)|(?<GETCATEGORYHTML>GETCATEGORYHTML)|(?<SORT>SORT))(?:&.*)?$",
				RegexOptions.Compiled | RegexOptions.CultureInvariant | RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture)
		{
		}
	}
}
