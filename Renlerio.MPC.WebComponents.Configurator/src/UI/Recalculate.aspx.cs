/*
 * Renders the recalculate dialog. OnInit loads localized strings into _strings and clears the
 * state's engine graph. OnLoad asks RecalculateHelper for metadata and fills recalcContent with
 * either a status message or an XSLT transform of the configuration XML. OnPreRender sets the page
 * title and builds the toolbar. _metadata, set in OnLoad, is read in OnPreRender, so the
 * recalculate button appears only when metadata loaded and is configured and writable. An access
 * fault during load is logged and shown as an access-denied message instead.
 */
using Renlerio.Common.Configuration.Settings;
using Renlerio.Common.Xml;
using Renlerio.MPC.Common;
using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.UI.TransformHelpers;
using Renlerio.MPC.Common.Web;
using Renlerio.MPC.WebComponents.Configurator.Controls;
using Renlerio.MPC.WebComponents.Configurator.Handlers;
using Renlerio.MPC.WebComponents.Configurator.UI.RecalculateLogic;
using Renlerio.Services.WebConfigurator.Contracts;
using System;
using System.IO;
using System.ServiceModel;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Xml.Xsl;
using Renlerio.Common.Utility;

namespace Renlerio.MPC.WebComponents.Configurator.UI
{
    public class Recalculate : ConfigPageBase
    {
        /// <summary>
        /// Set in OnLoad and read by OnPreRender. It stays null if loading throws before
        /// assignment, which hides the recalculate button.
        /// </summary>
        private ConfigurationMetadata _metadata = null;
        /// <summary>
        /// Loaded once in OnInit, and later handlers index into it, so OnInit must run before
        /// OnLoad and OnPreRender.
        /// </summary>
        private StringCacheEntry _strings = null;

        protected HtmlHead pageHead;

        protected HtmlForm form1;

        protected Renlerio.MPC.WebComponents.Configurator.Controls.CustomSurface exp;

        protected Literal recalcContent;

        protected PlaceHolder serverGenScripts;
        protected override void OnInit(EventArgs e)
        {
            var state = UserState.Get(true);
            _strings = StringCache.GetStrings(state, null);
            exp.CustomResetPromptMessage = _strings["RC_WRN_UNLOAD"];
            // The null-conditional call means nothing is cleared when the state holds no graph.
            state.CompatEngineGraph?.Clear();
        }
        protected override void OnLoad(EventArgs e)
        {
            try
            {
                // Initialize API
                var helper = new RecalculateHelper();
                _metadata = helper.GetMetadata();
                string transformedContent;

                if (!_metadata.IsConfigured)
                {
                    transformedContent = StringCache.GetString("RC_NOCONFIG");
                }
                else if (_metadata.IsReadOnly)
                {
                    transformedContent = StringCache.GetString("RC_CONFIGREADONLY");
                }
                else
                {
                    // SYSTYPE becomes "CRM", "NS" or an empty string, depending on the helper's
                    // integration target.
                    var clientScript = $"<script type=\"text/javascript\">var SYSTYPE = '{this.getClientIntegrationSys(helper)}';</script>";

                    // Add all of the client-side JavaScript (if needed)
                    this.serverGenScripts.Controls.Add(new LiteralControl(clientScript));

                    string xslPath = Path.Combine(WebPath.GetPath(WebPathEntry.HostTransforms), ExpSettings.Site.UserInterface.RecalculateXslt);
                    // The factory registers an extension object under urn:recalcXmlUtil that the
                    // stylesheet can call, built over the same configuration XML being
                    // transformed.
                    transformedContent = Renlerio.Common.Xml.XmlTransformCommon.Transform(_metadata.ConfigurationXml, xslPath, () =>
                    {
                        var args = new XsltArgumentList();
                        args.AddExtensionObject("urn:recalcXmlUtil", new RecalculateXmlUtil(_metadata.ConfigurationXml));
                        return args;
                    });
                }

                recalcContent.Text = transformedContent;
            }
            catch (FaultException<IntegratorUserAccessFault> exception)
            {
                Log.WriteException(exception, "Unable to display recalculate page: " + exception.Detail.Message);
                recalcContent.Text = "<div class='xRCTitle'>" + StringCache.GetString("ACCESSDENIED_TITLE") + "</div>" + StringCache.GetString("ACCESSDENIED_BODY");
            }
        }

        /// <summary>
        /// Maps known integration target names to short client codes; any other name, null
        /// included, falls to default and yields an empty string.
        /// </summary>
        private string getClientIntegrationSys(RecalculateHelper helper)
        {
            var sysName = helper.IntegrationTarget;
            switch (sysName)
            {
                case "Microsoft CRM":
                    return "CRM";
                case "NetSuite":
                    return "NS";
                default:
                    return string.Empty;
            }
                
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            //Set Page Title from Global Resources
            this.pageHead.Title = _strings["DLG_TITLE_RC"];
            try
            {
                // Uses the same configured-and-writable test as the OnLoad branch that emits the
                // transform, so the button only accompanies editable content.
                if (_metadata != null && _metadata.IsConfigured && _metadata.IsReadOnly == false)
                {
                    //Add buttons to toolbar
                    ToolBarButton recalculateButton = new ToolBarButton();
                    recalculateButton.ID = "expTBRecalculate";
                    recalculateButton.ButtonId = "1";
                    recalculateButton.Text = _strings["BT_RC_RC"];
                    recalculateButton.TooltipText = _strings["TT_RC_RC"];
                    recalculateButton.ImageUrl = "btnSave.png";
                    exp.ToolBar.Controls.Add(recalculateButton);
                }

                // The close button is added in every state, as long as nothing before it has
                // thrown.
                ToolBarButton closeButton = new ToolBarButton();
                closeButton.ID = "expTBClose";
                closeButton.ButtonId = "13";
                closeButton.Text = _strings["BT_RC_CL"];
                closeButton.TooltipText = _strings["TT_RC_CL"];
                closeButton.ImageUrl = "btnCancel.png";
                exp.ToolBar.Controls.Add(closeButton);
            }
            catch (Exception)
            {
                // do nothing
            }
        }
    }
}
