/*
 * Serves a diagnostics panel that dumps the current configurator session in three forms: formatted
 * line-item XML, bill-of-materials XML, or a state graph from the web configurator service. Every
 * entry point first calls the availability check, which writes a plain-text refusal and ends the
 * response when diagnostics are off or no configurator engine has finished loading. Both XML dumps
 * follow the same path. The session's engine is read and its line items are written to XML. An
 * optional XSLT named in the panel settings is applied, and the result is indented. Each page
 * method wraps its result in success, error and content fields; on failure it logs the exception
 * and rethrows it wrapped with a short message.
 */
using System;
using System.Web;
using System.Web.Services;
using System.Xml.XPath;

using Renlerio.Common.IO;
using Renlerio.Common.Utility;
using Renlerio.Common.Xml;
using Renlerio.Core.Utility.Xml;
using Renlerio.RegexLib;
using Renlerio.MPC.Common.Documents;
using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.WebComponents.Configurator.Handlers;
using Renlerio.Services.WebConfigurator.Contracts;
using Renlerio.Common;
using Renlerio.Common.Configuration.Settings;
using Renlerio.Services.WebConfigurator;

namespace Renlerio.MPC.WebComponents.Configurator.Diag
{
    /// <summary>
    /// Diagnostics page for dumping the current configuration.
    /// </summary>
    public partial class Configuration : ConfigPageBase
    {
        #region Public Events

        #region OnInit()

        /// <summary>
        /// Handles the initialization event when the page is created.
        /// </summary>
        /// <param name="e"><see cref="EventArgs"/> containing the event data.</param>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // Runs on normal page requests only; the static page methods below do not go through
            // the page lifecycle, so each one repeats this check itself.
            checkPanelAvailability();
        }

        #endregion OnInit()

        #endregion Public Events

        #region Private Methods

        #region checkPanelAvailability()

        /// <summary>
        /// Checks whether the panel is available for use.
        /// </summary>
        private static void checkPanelAvailability()
        {
            // Passing true also makes the panel refuse the request when the engine is missing or
            // not fully loaded, not just when diagnostics are disabled.
            DiagPanelHelper.ValidatePanelAvailability(HttpContext.Current.Response, ExpSettings.Diagnostics.Web.Panels.Configuration, true);
        }

        #endregion checkPanelAvailability()

        #endregion Private Methods

        #region Public Members

        #region SetSelectedView()

        /// <summary>
        /// Sets the selected view that retrieves the configuration state graph.
        /// </summary>
        /// <param name="value">The selected view key.</param>
        [WebMethod(true)]
        public static void SetSelectedView(String value)
        {
            checkPanelAvailability();

            var panelSettings = ExpSettings.Diagnostics.Web.Panels.Configuration;
            // The key is stored exactly as given, with no check against known view keys.
            panelSettings.SelectedView = value;
        }

        #endregion SetSelectedView()

        #region GetConfigXml()

        /// <summary>
        /// Gets the configuration XML.
        /// </summary>
        /// <returns>The configuration XML.</returns>
        [WebMethod(true)]
        public static object GetConfigXml()
        {
            checkPanelAvailability();

            try
            {
                // The anonymous object is what the caller receives; success and error are fixed at
                // 1 and 0 because every failure leaves through the exception below instead.
                return new
                {
                    success = 1,
                    error = 0,
                    content = getConfigurationXml()
                };
            }
            catch (Exception ex)
            {
                Log.WriteException(ex, "An unexpected error occurred in GetConfigXml().");
                // The original exception is logged first and then kept as the InnerException of
                // the one that is thrown.
                throw new Exception("Unable to retrieve the configuration XML.", ex);
            }
        }

        #endregion GetConfigXml()

        #region GetBomXml()

        /// <summary>
        /// Gets the BOM XML.
        /// </summary>
        /// <returns>The BOM XML.</returns>
        [WebMethod(true)]
        public static object GetBomXml()
        {
            checkPanelAvailability();

            try
            {
                return new
                {
                    success = 1,
                    error = 0,
                    content = getBomXml()
                };
            }
            catch (Exception ex)
            {
                Log.WriteException(ex, "An unexpected error occurred in GetBomXml().");
                throw new Exception("Unable to retrieve the BOM XML.", ex);
            }
        }

        #endregion GetBomXml()

        #region GetConfigGraph()

        /// <summary>
        /// Gets the configuration state graph.
        /// </summary>
        /// <returns>The configuration state graph.</returns>
        [WebMethod(true)]
        public static Object GetConfigGraph()
        {
            checkPanelAvailability();

            try
            {
                // The state graph goes into content exactly as the service returned it, without
                // the XML formatting applied to the other two dumps.
                return new
                {
                    success = 1,
                    error = 0,
                    content = getConfigurationGraph()
                };
            }
            catch (Exception ex)
            {
                Log.WriteException(ex, "An unexpected error occurred in GetConfiguration().");
                throw new Exception("Unable to retrieve the configuration.", ex);
            }
        }

        #endregion GetConfigGraph()

        #endregion Public Members

        #region Private Members

        #region getLineItemXml()

        /// <summary>
        /// Builds a configuration document over the given engine and returns its line-item XML
        /// string with no options set.
        /// </summary>
        private static String getLineItemXml(Common.CompatEngine compatEngine)
        {
            var config = new Common.Documents.Configuration(compatEngine);
            // Every line item is written; hidden properties carry hide='1'. Both the configuration
            // dump and the BOM dump start from this XML.
            return config.GetLineItemXml(Common.Documents.ConfigurationOptions.None);
        }

        #endregion getLineItemXml()

        #region getConfigurationXml()

        private static Object getConfigurationXml()
        {
            var compatEngine = Common.StateManagement.UserState.Util.GetEngineDirect();
            var xml = getLineItemXml(compatEngine);

            // The transform is optional: an empty CfgXslt setting, or a file not found at the path
            // resolved under VaultAssetDynamicXsl, leaves the line-item XML untransformed and
            // raises no error.
            var cfgXsl = ExpSettings.Diagnostics.Web.Panels.Configuration.CfgXslt;
            if (!String.IsNullOrEmpty(cfgXsl))
            {
                var cfgXslFilePath = WebPath.GetPath(WebPathEntry.VaultAssetDynamicXsl, cfgXsl);
                if (FileExt.SafeExists(cfgXslFilePath))
                {
                    xml = XmlTransformCommon.TransformDirect(xml, cfgXslFilePath);
                }
            }

            // Formatting runs on whichever XML comes out of the step above, transformed or not.
            return XmlCommon.FormatXml(xml);
        }

        #endregion getConfigurationXml()

        #region getBomXml()

        private static Object getBomXml()
        {
            var compatEngine = Common.StateManagement.UserState.Util.GetEngineDirect();
            // The BOM starts from the same line-item XML as the configuration dump, so hidden
            // properties reach it as well.
            var ali = getLineItemXml(compatEngine);

            // The line-item XML is converted to BOM XML first; the optional BomXslt transform then
            // follows the same empty-setting and missing-file rules as CfgXslt.
            var xml = BillOfMaterials.GetXml(ali);

            var bomXsl = ExpSettings.Diagnostics.Web.Panels.Configuration.BomXslt;
            if (!String.IsNullOrEmpty(bomXsl))
            {
                var bomXslFilePath = WebPath.GetPath(WebPathEntry.VaultAssetDynamicXsl, bomXsl);
                if (FileExt.SafeExists(bomXslFilePath))
                {
                    xml = XmlTransformCommon.TransformDirect(xml, bomXslFilePath);
                }
            }

            return XmlCommon.FormatXml(xml);
        }

        #endregion getBomXml()

        #region getConfigurationGraph()

        private static Object getConfigurationGraph()
        {
            var compatEngine = Common.StateManagement.UserState.Util.GetEngineDirect();

            // The wrapper is disposed when the using block ends, after the graph has been fetched
            // and handed back.
            using (IWebConfig webConfigWrapper = new WebConfig())
            {
                // The request targets the current engine's Id and asks for the Full graph type
                // with the ComplexIdAndIndented spec; the paging values are passed on unchanged.
                var parameters = new ConfigStateGraphParameters()
                {
                    Id = compatEngine.Id,
                    Spec = StateGraphSpec.ComplexIdAndIndented,
                    DefaultPagingInfo = new StateGraphPagingInfo(-1, 0),
                    UseExistingSession = true,
                    GraphType = StateGraphType.Full
                };

                var result = webConfigWrapper.GetStateGraph(parameters);
                return result;
            }
        }

        #endregion getConfigurationGraph()

        #endregion Private Members
    }
}
