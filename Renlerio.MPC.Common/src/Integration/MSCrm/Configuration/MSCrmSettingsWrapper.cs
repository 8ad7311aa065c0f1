using Renlerio.Core.Network.Security;

namespace Renlerio.MPC.Common.Integration.MSCrm.Configuration
{
    /// <summary>
    /// <see cref="IMSCrmSettings"/> over the active <see cref="MSCrmSettings"/>, so callers can be given
    /// other settings in its place.
    /// </summary>
    internal sealed class MSCrmSettingsWrapper : IMSCrmSettings
    {
        public CrmOrganizationSettings OrganizationSettings => MSCrmSettings.OrganizationSettings;

        public bool HasCredentials => MSCrmSettings.HasCredentials;

        public UserOverride Auth_UserOverride => MSCrmSettings.Auth_UserOverride;

        public IAuthCredential GetAuthCredentials() => MSCrmSettings.GetAuthCredentials();

        public string Auth_Password => MSCrmSettings.Auth_Password;
    }
}
