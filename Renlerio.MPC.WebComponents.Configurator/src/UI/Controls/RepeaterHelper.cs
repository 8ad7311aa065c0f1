/*
 * Builds ASP.NET Repeaters whose header and footer templates wrap the items in a titled region and
 * an HTML list. The header opens an outer div, writes the title into a header div and opens an ol
 * or ul. The footer closes that list and the outer div, so both are built from the same
 * RepeaterChildType to keep the markup balanced.
 */
using System.Web.UI.WebControls;
using Renlerio.Common.Web.Controls;

namespace Renlerio.MPC.WebComponents.Configurator.UI.Controls
{
    static class RepeaterHelper
    {
        internal static Repeater GetStyledRepeater(string titleText
            , RepeaterChildType childType
            , SimpleItemTemplateBase itemTemplate)
        {
            // Passes no alternating template, so every item renders with itemTemplate.
            return GetStyledRepeater(titleText, childType, itemTemplate, null);
        }

        internal static Repeater GetStyledRepeater(string titleText
            , RepeaterChildType childType
            , SimpleItemTemplateBase itemTemplate
            , SimpleItemTemplateBase alternatingItemTemplate)
        {
            var repeater = new Repeater
            {
                HeaderTemplate = new StyledHeaderTemplate(titleText, childType),
                FooterTemplate = new StyledFooterTemplate(childType),
                ItemTemplate = itemTemplate
            };

            // Left unset when null, in which case the Repeater renders alternating items with
            // ItemTemplate.
            if (alternatingItemTemplate != null)
                repeater.AlternatingItemTemplate = alternatingItemTemplate;
            return repeater;
        }
    }

    internal class StyledHeaderTemplate : SimpleTextTemplate
    {
        internal StyledHeaderTemplate(string text, RepeaterChildType childType)
        {
            var tempHtml = string.Format(@"<div class=""xRgn""><div class=""xRgnHdr""><span>{0}</span></div>", text);

            // Only OrderedList gives an ol; UnorderedList and any other value give a ul, matching
            // the footer's choice. For title "Options" with OrderedList the header text ends in
            // <span>Options</span></div><ol class="olist">.
            switch (childType)
            {
                case RepeaterChildType.OrderedList: tempHtml += @"<ol class=""olist"">"; break;
                case RepeaterChildType.UnorderedList: // Purpose-flow through
                default: tempHtml += @"<ul class=""ulist"">"; break;
            }
            this.Text = tempHtml;
        }
    }

    internal class StyledFooterTemplate : SimpleTextTemplate
    {
        internal StyledFooterTemplate(RepeaterChildType childType)
        {
            // Closes the list opened by StyledHeaderTemplate and then its outer xRgn div.
            switch (childType)
            {
                case RepeaterChildType.OrderedList: this.Text = @"</ol></div>"; break;
                case RepeaterChildType.UnorderedList: // Purpose-flow through
                default: this.Text += @"</ul></div>"; break;
            }
        }
    }
}
