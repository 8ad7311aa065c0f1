/*
 * Shows the overview document for a category or super category in an iframe. OnLoad reads
 * OverviewType and ID and builds the path of the overview file under the configurator data folder
 * for the current engine. If that file exists on disk, it makes phMain visible; otherwise it
 * transfers to BadOverview.aspx. It leaves the final URL in iframeSource for the markup. Render,
 * which runs after OnLoad, refuses when the site is off, disables caching, adds the style script
 * and, for dialog requests, adds a hidden close trigger.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Renlerio.Common.Configuration.Settings;
using Renlerio.MPC.WebComponents.Configurator.Controls;
using Renlerio.Common.Web;
using System.IO;
using Renlerio.MPC.Common.Exceptions;
using Renlerio.MPC.WebComponents.Configurator.Handlers;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common.Integration;

namespace Renlerio.MPC.WebComponents.Configurator.UI
{
    public partial class Overview : ConfigPageBase
    {
        /// <summary>
        /// Assigned at the end of OnLoad; stays empty when OnLoad returns early because of missing
        /// parameters.
        /// </summary>
        protected string iframeSource = string.Empty;

        protected override void Render(System.Web.UI.HtmlTextWriter writer)
        {
            if (ExpSettings.Site.OperatingMode == SiteOperatingMode.Off)
                throw new ConfiguratorOfflineException("Overview");

            Response.Expires = -1; // force no-cache on this page

            content.Controls.Add(ConfigSurfaceHelper.GetInjectableUIStyleScript());

            // Are we rendering in the config dialog?
            string userAgent = Request.Headers["Renlerio-User-Agent"];
            // The dialog close trigger is added only when the Renlerio-User-Agent header marks a
            // configurator dialog request.
            if (userAgent != null && StringExt.AreEqual(userAgent, "MSNavConfiguratorDialog"))
                registerDialogScripts();
            
            base.Render(writer);
        }

        private void registerDialogScripts()
        {
            // A button hidden with display:none, found by its ID closeTrigger.
            var clickTrigger = new HtmlInputButton() { ID = "closeTrigger" };
            clickTrigger.Attributes.CssStyle.Add(HtmlTextWriterStyle.Display, "none");
            content.Controls.Add(clickTrigger);
        }

        private String _id;
        private String _overviewType;
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            _overviewType = WebCommon.GetQueryStringValue("OverviewType", null);
            _id = WebCommon.GetQueryStringValue("ID", null);
            
            // Either parameter missing sends the request to the error page before any engine
            // lookup.
            if (_id == null || _overviewType == null)
            {
                badRequest();

                return;
            }

            // Keeps only the scheme, host and port, so that rooted relative paths can be prefixed
            // to make absolute iframe URLs.
            var webRoot = Request.Url.GetLeftPart(UriPartial.Authority);
            // Starts out pointing at the error page with the same query string; it is replaced
            // only when an overview path is built.
            var iframeUrl = Request.Url.AbsoluteUri.Replace("Overview.aspx", "BadOverview.aspx");
            var urlBase = WebPath.GetPath(WebPathEntry.ConfiguratorData, WebPathType.Absolute);

            var ce = Renlerio.MPC.Common.StateManagement.UserState.Util.GetEngine(null);

            // Without an engine, phMain stays hidden and the iframe keeps the BadOverview URL.
            if (ce != null) //Can't do anything without an engine.
            {
                // A case-sensitive comparison; any other OverviewType value falls through with
                // phMain hidden and no transfer.
                if (_overviewType == "Category")
                {
                    // Look up the category info using the _id as a client ID
                    var category = ce.CategoryOptionInfo?.GetCategoryByClientId(_id);

                    // A category that is not found, or that has an empty Id, leaves phMain hidden
                    // without a transfer.
                    if (category != null && !string.IsNullOrEmpty(category.Id))
                    {
                        // For example, category Id "12" and OverviewUrl "intro.htm" give urlBase +
                        // "/Category_12/intro.htm"; MapPath turns this into the physical file that
                        // is checked.
                        var relPath = urlBase + "/Category_" + category.Id + "/" + category.OverviewUrl;
                        iframeUrl = webRoot + relPath;
                        var fileName = Server.MapPath(relPath);

                        if (File.Exists(fileName))
                        {
                            phMain.Visible = true;
                        }
                        else
                        {
                            badRequest();
                        }
                    }
                }
                else if (_overviewType == "SuperCategory")
                {
                    // Unlike the category branch, _id is used directly both to look up the super
                    // category and to name its folder.
                    var superCategory = ce.SeriesInfo.GetSuperCategory(_id);
                    var relPath = urlBase + "/SuperCategory_" + _id + "/" + superCategory.OverviewUrl;
                    iframeUrl = webRoot + relPath;
                    var fileName = Server.MapPath(relPath);

                    if (File.Exists(fileName))
                    {
                        phMain.Visible = true;
                    }
                    else
                    {
                        badRequest();
                    }
                }
            }

            iframeSource = iframeUrl;
        }

        /// <summary>
        /// Server.Transfer runs BadOverview.aspx within the same request, forwarding the current
        /// query string. When a code is given, ID and OverviewType are appended URL-encoded, with
        /// empty strings for nulls.
        /// </summary>
        private void badRequest(string code = null)
        {
            var bad_page = WebPath.GetPath(WebPathEntry.ConfiguratorUI, "BadOverview.aspx", WebPathType.Absolute);
            var url = bad_page + "?" + ClientQueryString;

            if (code != null)
            {
                url += "&ID=" + Server.UrlEncode(_id ?? String.Empty) + 
                       "&OverviewType=" + Server.UrlEncode(_overviewType ?? String.Empty);
            }

            Server.Transfer(url);
        }
    }
}
