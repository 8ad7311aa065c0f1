using Renlerio.Common.Configuration.Settings;
using Renlerio.MPC.Common.UI.Components;

namespace Renlerio.MPC.Common.Integration
{
    /// <summary>
    /// Represents the standard operations available to a WebIntegrator proxy instance regardless 
    /// of integration type.
    /// </summary>
    public interface IWebIntegratorProxy
    {        
        /// <summary>        
        /// Attempts to retrieve a client-side setting.
        /// </summary>
        /// <param name="settingName">the settings name (may be a nested reference if the setting is a compound type, e.g. "sitesettings/feedsettings")</param>
        /// <param name="result">the retrieved setting</param>
        /// <returns>true if the setting was found, false if it was not found.</returns>
        bool TryGetSetting(string settingName, out object result);

        bool Connect(IWebIntegratorConnect connectParameters);
    }

    /// <summary>
    /// AuthCredentials is settable, so the caller fills it in before passing this object to
    /// Connect.
    /// </summary>
    public interface IWebIntegratorConnect
    {
        Core.Network.Security.IAuthCredential AuthCredentials { get; set; }
    }

    /// <summary>
    /// Returns a transform delegate for the given forwarding settings;
    /// IConfigForwardingPolicy.GetPolicyEnforcementDelegate has this exact signature, so that
    /// method can be assigned to it directly.
    /// </summary>
    public delegate ConfigTransformDelegate PolicyBasedConfigTransformDelegateFactory( Renlerio.Common.Configuration.Settings.SiteSettings.CPQSettings.ConfigurationForwardingSettings settings );
}
