/*
 * Prepares the quick-view dialog just before it renders. It throws when the site operating mode is
 * Off and makes the response expire at once. It also injects the UI style script and, for one host
 * user agent header, adds a hidden close trigger button. It then picks the dialog title from the
 * string cache by the quickViewType query value and hands off to the base render.
 */
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Renlerio.Common.Configuration.Settings;
using Renlerio.Common.Web;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common.Exceptions;
using Renlerio.MPC.Common.Web;
using Renlerio.MPC.WebComponents.Configurator.Controls;
using Renlerio.MPC.WebComponents.Configurator.Handlers;

namespace Renlerio.MPC.WebComponents.Configurator.UI
{
    public class QuickView : ConfigPageBase
    {
        protected PlaceHolder content;
        protected HtmlHead pageHead;

        protected override void Render(HtmlTextWriter writer)
        {
            if (ExpSettings.Site.OperatingMode == SiteOperatingMode.Off)
            {
                throw new ConfiguratorOfflineException(nameof(QuickView));
            }

            // A negative Expires marks the response as already expired, so it is not served from
            // cache.
            Response.Expires = -1;
            content.Controls.Add(ConfigSurfaceHelper.GetInjectableUIStyleScript());

            // The header may be absent, so it is compared only when present.
            string userAgentHeader = Request.Headers["Renlerio-User-Agent"];

            // MSNav-hosted configurator needs to include a close-on-done button
            if (userAgentHeader != null
                && userAgentHeader.AreEqual("MSNavConfiguratorDialog"))
            {
                registerDialogScripts();
            }

            StringCacheEntry strings = StringCache.GetStrings(null);
            // quickViewType defaults to "Q" when missing; only "B" selects DLG_TITLE_BV, and every
            // other value gets DLG_TITLE_QV.
            string splitViewQuickViewType = WebCommon.GetQueryStringValue(Request.QueryString, "quickViewType", "Q");
            if(splitViewQuickViewType.AreEqual("B"))
            {
                pageHead.Title = strings["DLG_TITLE_BV"];
            }
            else
            {
                pageHead.Title = strings["DLG_TITLE_QV"];
            }

            // The title and added controls must be set before this call, because the base render
            // writes the page.
            base.Render(writer);
        }

        private void registerDialogScripts()
        {
            var closeTriggerBtn = new HtmlInputButton
            {
                ID = "closeTrigger"
            };

            // The button is in the page but takes no space and is not visible.
            closeTriggerBtn.Attributes.CssStyle.Add(HtmlTextWriterStyle.Display, "none");

            content.Controls.Add(closeTriggerBtn);
        }
    }
}
