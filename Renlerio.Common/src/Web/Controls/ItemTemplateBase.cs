namespace Renlerio.Common.Web.Controls
{
    using System;
    using System.Text.RegularExpressions;
    using System.Web;
    using System.Web.UI;
    using RegexLib.WebConfig;

    /// <summary>
    /// This class is the base class for all Item Templates (i.e., 'InstructionText').
    /// </summary>
    public abstract class ItemTemplateBase : TemplateBase
    {
        /// <summary>
        /// HTML encode any content which is not valid HTML markup.
        /// </summary>
        /// <param name="value">Content which needs encoding.</param>
        /// <returns>HTML encoded content.</returns>
        public static string HtmlEncode(string value)
        {
            string result = HttpContext.Current.Server.HtmlEncode(value);
            // The whole value is encoded first, and then the tags that RegSafeHtmlTag matches are
            // restored from their encoded form.
            return new RegSafeHtmlTag().Replace(result, safeHtmlEvaluator);
        }
        
        private static string safeHtmlEvaluator(Match m)
        {
            // Only the TAG group is kept, so any attributes on a restored tag are dropped.
            return "<" + m.Groups["TAG"] + ">";
        }
    }
}
