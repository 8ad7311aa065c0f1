/*
 * Renders an error page explaining why a child configuration could not be opened or created.
 * OnLoad fetches the code query-string value through WebCommon. Without a code it shows a generic
 * message naming the optionId parameter. With a code, processCode dispatches to a builder that
 * fills a title and content, which OnLoad copies into litTitle and litContent. Both code builders
 * find the session's compat engine by engineId and the selection by optionId, so that the message
 * can name the option's description.
 */
using Renlerio.Common.Web;
using System;
using System.Web;

namespace Renlerio.MPC.WebComponents.Configurator.UI
{
    public partial class BadChildConfig : System.Web.UI.Page
    {

        /// <summary>
        /// Values accepted for the code parameter; processCode compares them as exact strings, so
        /// "2" does not match NoCreate_TooDeep's "002".
        /// </summary>
        public static class Code
        {
            public const string NoCreate = "001";
            public const string NoCreate_TooDeep = "002";
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            var qs = Request.QueryString;

            var code = WebCommon.GetQueryStringValue("code", null);

            // An absent or empty code takes the generic branch, which reads only optionId and
            // looks up no engine or selection.
            if (String.IsNullOrEmpty(code))
            {
                // OK to fall-back to generic handling, so long as we don't unintentionally create a child configuration
                var defaultOptionId = getOptionId(qs) ?? "UNSPECIFIED";

                litTitle.Text = "Invalid child configuration";
                // The content is built as markup, so the option ID taken from the query string is
                // HTML-encoded before it is inserted.
                litContent.Text = "This error usually indicates that a child configuration does not exist or cannot be created."
                                   + "<br /><br />"
                                   + "Possible action items:"
                                   + "<ul>"
                                       + $"<li>Verify that the option is configurable ( <span class='url'>Option ID: {HttpUtility.HtmlEncode(defaultOptionId)})</span> )</li>"
                                       + "<li>Contact your system administrator for assistance.</li>"
                                   + "</ul>";

            }
            else
            {
                string title;
                string content;

                // processCode assigns both out values on every branch, so OnLoad can use them
                // without checking.
                processCode(code, qs, out title, out content);

                litTitle.Text = title;
                litContent.Text = content;
            }
        }

        private static void processCode(string code, System.Collections.Specialized.NameValueCollection qs, out string title, out string content)
        {
            // A code matching neither constant still produces a page rather than an exception.
            switch (code)
            {
                case Code.NoCreate:
                    codeNoCreate(qs, out title, out content);
                    break;

                case Code.NoCreate_TooDeep:
                    codeNoCreate_TooDeep(qs, out title, out content);
                    break;

                default:
                    title = "Bad request";
                    // The unrecognized code comes from the request and is echoed back, so it is
                    // HTML-encoded first.
                    content = "Unrecognized code: " + HttpUtility.HtmlEncode(code);
                    break;
            }
        }

        private static string getEngineId(System.Collections.Specialized.NameValueCollection qs)
        {
            return getQueryStringValue(qs, "engineId");
        }

        private static string getOptionId(System.Collections.Specialized.NameValueCollection qs)
        {
            return getQueryStringValue(qs, "optionId");
        }

        /// <summary>
        /// The null fallback makes each getter return null when its parameter is absent.
        /// </summary>
        private static string getQueryStringValue(System.Collections.Specialized.NameValueCollection qs, string id)
        {
            return WebCommon.GetQueryStringValue(qs, id, null);
        }

        private static void codeNoCreate(System.Collections.Specialized.NameValueCollection qs, out string title, out string content)
        {
            var engineId = getEngineId(qs);
            var optionId = getOptionId(qs);
            
            // The option description comes from the selection whose client ID equals optionId,
            // inside the engine whose ID equals engineId.
            var ce = Common.StateManagement.UserState.Get(true).CompatEngineGraph.GetCompatEngine(engineId);
            var sel = ce.CategoryOptionInfo.GetSelectionByClientId(optionId);

            title = "Unable to create configuration";
            content = $"Creating a child configuration for this option ( {sel.Description} ) is not allowed.";
        }

        private static void codeNoCreate_TooDeep(System.Collections.Specialized.NameValueCollection qs, out string title, out string content)
        {
            var engineId = getEngineId(qs);
            var optionId = getOptionId(qs);

            var ce = Common.StateManagement.UserState.Get(true).CompatEngineGraph.GetCompatEngine(engineId);
            var sel = ce.CategoryOptionInfo.GetSelectionByClientId(optionId);

            title = "Unable to create configuration";
            // The limit shown is read from the site settings when the message is built, so it
            // always matches the current configuration value.
            content = $"Child configuration for this option ( {sel.Description} ) would result in too deep a hierarchy; current maximum depth is {Renlerio.Common.Configuration.Settings.ExpSettings.Site.CPQ.MaxConfigDepth}.";
        }
    }
}
