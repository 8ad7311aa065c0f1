using System;

namespace Renlerio.MPC.WebComponents.Configurator.UI
{
    /// <summary>
    /// Raised when the CRM settings of the site cannot serve the request at run time (no organization
    /// settings for an OAuth token, no credentials without one).
    /// </summary>
    public class CrmSettingsRuntimeIncompatibilityException : Exception
    {
        public CrmSettingsRuntimeIncompatibilityException(string message)
            : base(message)
        {

        }
    }
}
