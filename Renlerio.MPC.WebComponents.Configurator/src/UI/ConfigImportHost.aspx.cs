/*
 * Builds the configuration import page as a set of tabs, each holding an iframe. Render stops the
 * request when the site is off. It sends the request to the bad-request page unless import is
 * enabled and either the integration proxy supports import or the import type is child. For a
 * child import it records whether the target option already has a child configuration. It then
 * collects up to two tabs, this configuration and the integration system, and writes them into the
 * tab placeholder before the base page renders.
 */
#region

using Renlerio.Common.Configuration.Settings;
using Renlerio.Common.Utility;
using Renlerio.Common.Web;
using Renlerio.MPC.Common;
using Renlerio.MPC.Common.Exceptions;
using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.WebComponents.Configurator.Controls;
using Renlerio.MPC.WebComponents.Configurator.Handlers;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

#endregion

namespace Renlerio.MPC.WebComponents.Configurator.UI
{
    public class ConfigImportHost : ConfigPageBase
    {
        /// <summary>
        /// Holds one tab's element Id suffix, visible name and the HTML placed in its section.
        /// </summary>
        private class TabData
        {
            public string Id { get; set; }
            public string Name { get; set; }
            public string ContentHtml { get; set; }
        }

        protected PlaceHolder styleContent;
        protected PlaceHolder tabControl;
        /// <summary>
        /// Holds the text true or false rather than a bool; set to true only for a child import
        /// onto an option that already has a child configuration.
        /// </summary>
        protected string OverwritePromptNeeded = "false";

        protected override void Render(HtmlTextWriter writer)
        {
            if (ExpSettings.Site.OperatingMode == SiteOperatingMode.Off)
            {
                throw new ConfiguratorOfflineException("Configuration Importer");
            }

            var importEngineId = WebCommon.GetQueryStringValue("importEngineId");
            var importOptionId = WebCommon.GetQueryStringValue("importOptionId");
            var importType = WebCommon.GetQueryStringValue("importType");

            // The proxy is disposed when the using block ends, after both feature checks and the
            // integration tab have used it.
            using (var proxy = WebIntegratorProxyFactory.GetProxyDirect())
            {
                // Import must be enabled in the site settings, and without proxy support only
                // child imports go on. The comparison ignores case, so Child also counts.
                if (!ExpSettings.Site.CPQ.EnableConfigImport ||
                    (!proxy.SupportsFeature(WebIntegratorFeature.ConfigImport) && importType.ToLowerInvariant() != "child"))
                {
                    HttpContext.Current.Server.Transfer(WebPath.GetPath(WebPathEntry.ConfiguratorErrorPages, "BadRequest.aspx", WebPathType.VirtualNoSlash), false);
                    return;
                }

                // suppress caching -- this page is not editable in any manner (Tab and wall colors could change)
                Response.Expires = -1;

                // add the UI style link
                this.styleContent.Controls.Add(ConfigSurfaceHelper.GetInjectableUIStyleScript());

                if (importType.ToLowerInvariant() == "child")
                {
                    if (checkIfOverwritePromptNeeded(importEngineId, importOptionId))
                    {
                        OverwritePromptNeeded = "true";
                    }
                }

                // Tab order is fixed: This Configuration first, then the integration tab. The list
                // can be empty, for example with no engine Id and no proxy support, and then an
                // empty tab strip is written.
                var tabDataList = new List<TabData>();

                var thisConfigurationTabData = getThisConfigurationTabData(importType, importEngineId, importOptionId);
                if (thisConfigurationTabData != null)
                    tabDataList.Add(thisConfigurationTabData);

                if (proxy.SupportsFeature(WebIntegratorFeature.ConfigImport))
                {
                    var integrationTabData = getIntegrationTabData(proxy, importType, importEngineId, importOptionId);
                    if (integrationTabData != null)
                        tabDataList.Add(integrationTabData);
                }

                renderTabControl(tabDataList);
            }

            base.Render(writer);
        }

        private bool checkIfOverwritePromptNeeded(string importEngineId, string importOptionId)
        {
            // The user state and its graph may be null here, and any missing link in the chain
            // means no prompt.
            var userState = UserState.Get(false);
            var graph = userState?.CompatEngineGraph;
            if (graph == null)
            {
                return false;
            }

            // Assume that the requested child option exists in one of the categories and
            // that there are no duplicates.
            var parent = graph.GetCompatEngine(importEngineId);
            if (parent == null)
            {
                return false;
            }
            var currentOption = parent.CategoryOptionInfo.GetSelectionByClientId(importOptionId) as ConfigurableSelection;

            // True only when the option is a ConfigurableSelection that already has a child
            // configuration.
            return currentOption != null && currentOption.HasChildConfig;
        }

        /// <summary>
        /// Each tab link id, tab plus Id, pairs with a section id, sec plus Id; every section
        /// starts hidden, 32px from the top.
        /// </summary>
        private void renderTabControl(List<TabData> tabs)
        {
            var tabListTags = "";
            var tabSectionTags = "";

            foreach (var tabData in tabs)
            {
                tabListTags += "<a class=\"tab-item tab-item-top\" id=\"tab" + tabData.Id + "\">" + tabData.Name + "</a>";
                tabSectionTags += "<div class=\"xConfigImporterSection\" id=\"sec" + tabData.Id + "\" style=\"top: 32px; padding: 0px; display: none;\">" + tabData.ContentHtml + "</div>";
            }

            // the margin-top must match the ".tab-item {...height...}" value to avoid odd colors showing
            var tabContent = "<div class=\"tab-control\" id=\"pgTabs\" style=\"margin-top: 0px;\">" + tabListTags + "</div>" + tabSectionTags;

            tabControl.Controls.Add(new LiteralControl(tabContent));
        }
        
        private TabData getIntegrationTabData(WebIntegratorProxy proxy, string importType, string importEngineId, string importOptionId)
        {
            // Every value is URL-encoded, and empty engine or option Ids are left out rather than
            // sent blank.
            var paramSet = "&fullInit=1&importType=" + HttpUtility.UrlEncode(importType);

            if (!String.IsNullOrEmpty(importEngineId))
            {
                paramSet += "&importEngineId=" + HttpUtility.UrlEncode(importEngineId);
            }

            if (!String.IsNullOrEmpty(importOptionId))
            {
                paramSet += "&importOptionId=" + HttpUtility.UrlEncode(importOptionId);
            }

            var iframeUrl = WebPath.GetPath(WebPathEntry.ConfiguratorErrorPages, "Picker.aspx?type=configPicker" + paramSet, WebPathType.VirtualNoSlash);

            var tabData = new TabData();
            // Spaces are removed so the name can form element ids; a system named Sample System
            // gets Id SampleSystem, giving tabSampleSystem and secSampleSystem.
            tabData.Id = proxy.IntegrationSystem.Replace(" ", "");
            tabData.Name = proxy.IntegrationSystem;
            // The URL is attribute-encoded before it goes into src.
            tabData.ContentHtml = "<iframe id=\"pickerFrame\" width=\"100%\" height=\"100%\" src=\"" + HttpUtility.HtmlAttributeEncode(iframeUrl) + "\" frameborder=\"0\"></iframe>";

            return tabData;
        }

        private TabData getThisConfigurationTabData(string importType, string importEngineId, string importOptionId)
        {
            // Without an engine Id this tab is left out.
            if (String.IsNullOrEmpty(importEngineId))
            {
                return null;
            }

            // Load an iframe with the this configuration app, but modifying the
            // app behaviour with the custom &key= token.

            var paramSet = "&key=" + ConfigSelectionToken.ThisConfiguration + "&importType=" + HttpUtility.UrlEncode(importType) + "&importEngineId=" + HttpUtility.UrlEncode(importEngineId);

            if (!String.IsNullOrEmpty(importOptionId))
            {
                paramSet += "&importOptionId=" + HttpUtility.UrlEncode(importOptionId);
            }

            var iframeUrl = WebPath.GetPath(WebPathEntry.ConfiguratorErrorPages, "ConfiguredLineSelector.aspx?action=CONFIGIMPORT" + paramSet, WebPathType.VirtualNoSlash);

            var tabData = new TabData();
            // The fixed Id gives the element ids tabThisConfiguration and secThisConfiguration.
            tabData.Id = "ThisConfiguration";
            tabData.Name = "This Configuration";
            tabData.ContentHtml = "<iframe id=\"thisConfigurationFrame\" width=\"100%\" height=\"100%" +
                "\" src=\"" + HttpUtility.HtmlAttributeEncode(iframeUrl) + "\" frameborder=\"0\"></iframe>";

            return tabData;
        }
    }
}
