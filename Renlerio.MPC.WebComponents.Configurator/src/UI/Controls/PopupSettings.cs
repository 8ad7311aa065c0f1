using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Renlerio.MPC.Common.Web;

namespace Renlerio.MPC.WebComponents.Configurator.UI.Controls
{
    /// <summary>
    /// Settings of a category's add-option popup, declared in the category template's markup:
    /// where the add-option entry appears and what an empty (ghosted) category shows.
    /// </summary>
    public sealed class PopupSettings : Control
    {
        public PopupSettings()
        {
            AddOptionText = ":" + ClientStrings.Control_AddOption;
            DisplayMode = WebPopupDisplayMode.Toolbar;
            OptionPosition = WebPopupOptionPosition.Beginning;
            EmptyPopupHeight = Unit.Empty;
        }

        /// <summary>
        /// Text of the add-option button, link or option; may hold localizable tokens.
        /// </summary>
        public string AddOptionText { get; set; }
        public WebPopupDisplayMode DisplayMode { get; set; }
        /// <summary>
        /// Where the add-option entry sits among the options when DisplayMode is Option.
        /// </summary>
        public WebPopupOptionPosition OptionPosition { get; set; }

        public string EmptyPopupPromptText { get; set; }
        public Unit EmptyPopupHeight { get; set; }
        public bool EmptyPopupAllowToolbar { get; set; }

        /// <summary>
        /// True when the add-option entry is shown as an option at the given position.
        /// </summary>
        public bool ShowOptionAtPosition(WebPopupOptionPosition position)
        {
            return DisplayMode == WebPopupDisplayMode.Option
                && (OptionPosition == position || OptionPosition == WebPopupOptionPosition.Both);
        }

        /// <summary>
        /// The popup description the section carries in its popup attribute: a script object
        /// naming the section, the popup categories whose options the popup offers, whether the
        /// section is a runtime category and the resolved add-option text. It is attribute-encoded,
        /// so it can be written between double quotes.
        /// </summary>
        public string GetJavascript(string sectionClientId, IEnumerable<string> popupCategoryClientIds, bool isRuntimeCategory, LocalizableTokenStringData locData)
        {
            string js(string value) => "'" + HttpUtility.JavaScriptStringEncode(value ?? string.Empty) + "'";

            var sb = new StringBuilder();
            sb.Append("{sec:").Append(js(sectionClientId));
            sb.Append(",cats:[").Append(string.Join(",", (popupCategoryClientIds ?? Enumerable.Empty<string>()).Select(js))).Append(']');
            sb.Append(",rt:").Append(isRuntimeCategory ? "true" : "false");
            sb.Append(",mode:").Append(js(DisplayMode.ToString()));
            sb.Append(",text:").Append(js(locData != null ? locData.Resolve(AddOptionText) : AddOptionText));
            sb.Append('}');
            return HttpUtility.HtmlAttributeEncode(sb.ToString());
        }

        protected override void Render(HtmlTextWriter writer) { }
    }
}
