/*
 * Forwards configuration state pushes to the ConfigStateHub clients in the current ASP.NET
 * session's group, through a TargetedNotifier bound to that session id.
 */
using System;
using System.Web;
using Renlerio.CalcEngine.Data;
using Renlerio.CalcEngine.Diagnostics;
using Renlerio.Common.Channels.ConfigState;

namespace Renlerio.MPC.WebComponents.Configurator.Hubs
{
    [CLSCompliant(false)]
    public class ConfigStateChannel : IConfigStateChannel
    {
        private readonly TargetedNotifier<ConfigStateHub> _notifier;

        /// <summary>
        /// Must run inside a request with session state enabled, or construction throws, so an
        /// instance never exists without a session group to target.
        /// </summary>
        public ConfigStateChannel()
        {
            if (HttpContext.Current != null && HttpContext.Current.Session != null)
            {
                var sessionId = HttpContext.Current.Session.SessionID;
                _notifier = new TargetedNotifier<ConfigStateHub>(sessionId);
            }
            else
            {
                throw new InvalidOperationException("ASP.NET Session State is required to use a session-based ConfigStateChannel.");
            }
        }

        public void ResetState(ConfigData data) => _notifier.ResetState(data);

        public void RecalculationCompleted(ConfigData data, CalculationDiagnostics diagnostics) => _notifier.RecalculationCompleted(data, diagnostics);
    }
}
