using Renlerio.Common.Utility;
using Renlerio.MPC.Common.Web;
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Renlerio.MPC.WebComponents.Configurator.UI
{
    /// <summary>
    /// Base for user control files that are displayed in the page header when viewing a page on
    /// the Configurator UI.
    /// </summary>
    public abstract class PageHeaderBase : UserControl
    {
        protected Literal pageTitle;

        /// <summary>
        /// Sets the page title.
        /// </summary>
        public void SetPageTitle(string titleKey)
        {
            if (string.IsNullOrEmpty(titleKey))
            {
                // Hidden rather than emptied, so no empty title div appears for a page with no
                // title key.
                pageTitle.Visible = false;
                return;
            }

            pageTitle.Visible = true;
            // The cached string goes into the markup without encoding, so its HTML is rendered as
            // is.
            pageTitle.Text = $"<div class=xTitle>{OutputString(titleKey)}</div>";
        }

        /// <summary>
        /// Retrieves a string from the String Cache.
        /// </summary>
        /// <param name="stringId">The string token.</param>
        /// <returns>A string from the String Cache, or an error.</returns>
        protected string OutputString(string stringId)
        {
            try
            {
                // Any failure in lookup or retrieval lands in the catch below, so a bad key gives
                // a visible error string rather than breaking the header.
                StringCacheEntry strings = StringCache.GetStrings(null);
                return strings[stringId];
            }
            catch (Exception)
            {
                Log.Write("Unable to retrieve specified string for output in the page header: '"
                          + stringId + "'.");
                return "ERR: Unknown token.";
            }
        }
    }
}
