/*
 * Guards diagnostic panel requests: each check writes a plain-text reason to the response and ends
 * it when the panel may not be used. Availability depends on the site operating mode, the panel
 * settings and, optionally, a loaded configurator engine. Inspectability depends on the
 * AllowInspect flag of three panel-settings types.
 */
using System;

using Renlerio.Common;
using Renlerio.Common.Configuration;
using Renlerio.Common.Configuration.Settings;
using Renlerio.MPC.Common;
using static Renlerio.MPC.Common.StateManagement.UserState;
using System.Web;

namespace Renlerio.MPC.WebComponents.Configurator.Diag
{
    #region DiagPanelHelper

    internal static class DiagPanelHelper
    {
        #region ValidatePanelAvailability()

        /// <summary>
        /// Example: in Production mode a panel is refused even when panel.Enabled is true; outside
        /// Production, with panels not Hidden and this panel enabled, the session check decides.
        /// </summary>
        internal static void ValidatePanelAvailability(HttpResponse response, DiagnosticsSettings.WebSettings.PanelSettingsBase panel, Boolean requiresActiveConfiguratorSession = true)
        {
            // All three conditions must hold: the site is not in production, the panels' initial
            // state is not Hidden, and this particular panel is enabled.
            var available = (ExpSettings.Site.OperatingMode != SiteOperatingMode.Production && ExpSettings.Diagnostics.Web.Panels.InitialState != PanelState.Hidden && panel.Enabled);
            if (!available)
            {
                response.ContentType = "text/plain";
                response.Write("The requested diagnostic panel is disabled.");
                // HttpResponse.End stops the request here, so the session check below matters only
                // for a panel that passed the first test.
                response.End();
            }

            var engine = Common.StateManagement.UserState.Util.GetEngine();
            // A null engine counts the same as one that has not finished loading.
            var loadState = engine?.LoadComplete ?? false;
            // Passing false for requiresActiveConfiguratorSession drops the session requirement
            // entirely.
            var valid = !requiresActiveConfiguratorSession || loadState;
            if (!valid)
            {
                response.ContentType = "text/plain";
                response.Write("The requested diagnostic panel is not available in the current context.\r\nYou must have configurator session in progress on the primary configuration screen.");
                response.End();
            }
        }

        #endregion ValidatePanelAvailability()

        #region ValidatePanelInspectability()

        internal static void ValidatePanelInspectability(HttpResponse response, DiagnosticsSettings.WebSettings.PanelSettingsBase panel)
        {
            // Each clause only restricts its own settings type, so any other panel type, or a null
            // panel, passes; for the three listed types, AllowInspect must be true.
            var inspectable = (!(panel is DiagnosticsSettings.WebSettings.RuleAnalyzerPanelSettings) || (panel as DiagnosticsSettings.WebSettings.RuleAnalyzerPanelSettings).AllowInspect) &&
                              (!(panel is DiagnosticsSettings.WebSettings.ConfigurationPanelSettings) || (panel as DiagnosticsSettings.WebSettings.ConfigurationPanelSettings).AllowInspect) &&
                              (!(panel is DiagnosticsSettings.WebSettings.FormulaAnalyzerPanelSettings) || (panel as DiagnosticsSettings.WebSettings.FormulaAnalyzerPanelSettings).AllowInspect);
            if (!inspectable)
            {
                response.ContentType = "text/plain";
                response.Write("The requested diagnostic panel is not inspectable in the current context.\r\nObject inspection is not currently allowed.");
                response.End();
            }
        }

        #endregion ValidatePanelInspectability()
    }

    #endregion DiagPanelHelper
}
