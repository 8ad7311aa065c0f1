/*
 * Turns one CRM configuration XML node into a CrmConfiguratorIdentifier and hands out copies of
 * it. The constructor reads the version, root URLs, OAuth client id and authority, and domain
 * account values, and picks a credential type from the CRM URL. It stores the result in _crmId, or
 * a default identifier if there is no navigator. GetCrmIdentifier returns clones with the
 * organization filled in, and the read-only properties forward to _crmId.
 */
using Renlerio.Core.Network.Security;
using Renlerio.Core.Utility.Xml;
using System;
using System.Xml.XPath;

namespace Renlerio.MPC.Common.Integration.MSCrm
{
    public class MSCrmConfigSettingsReader : ConfigSettingsReaderBase
    {
        // fields
        private readonly CrmConfiguratorIdentifier _crmId;

        internal MSCrmConfigSettingsReader(string configPath, XPathNavigator nav) : base(configPath, nav)
        {
            if (nav != null)
            {
                string version = XmlCommon.GetNodeValue(nav, "crmVersion");
                string url = XmlCommon.GetNodeValue(nav, "crmRootUrl");
                // Only cfgRootUrl is given an explicit default, an empty string, when its node is
                // missing.
                string endPointBase = XmlCommon.GetNodeValue(nav, "cfgRootUrl", "");
                string clientId = XmlCommon.GetNodeValue(nav, "oauth_ClientId");
                string azureLogin = XmlCommon.GetNodeValue(nav, "oauth_AuthorityUrl");
                var authDomain = XmlCommon.GetNodeValue(nav, "auth_domain");
                var userName = XmlCommon.GetNodeValue(nav, "auth_userName");
                var password = XmlCommon.GetNodeValue(nav, "auth_password");

                // A blank or whitespace client id falls back to Constants.CrmOAuthClientId, so the
                // Azure credentials below always get a client id.
                clientId = !string.IsNullOrWhiteSpace(clientId) ? clientId : Constants.CrmOAuthClientId;

                // A URL that is not CRM Online uses the domain user name and password. An online
                // URL uses an interactive Azure public-client credential: with the configured
                // authority when one is given, and with the single-argument constructor otherwise.
                // new Uri throws UriFormatException if the authority is not an absolute URI.
                IAuthCredential authCredential =
                    (!CrmIdentifier.IsCrmOnlineUrl(url))
                    ? new UserNamePasswordCredential(userName, password, authDomain)
                    : (!string.IsNullOrWhiteSpace(azureLogin))
                       ? new AzurePublicClientInteractiveCredential(clientId, new Uri(azureLogin))
                       : (IAuthCredential)new AzurePublicClientInteractiveCredential(clientId);
                
                // The same url fills both URL arguments, and the organization is left Unspecified;
                // callers choose an organization through GetCrmIdentifier.
                _crmId = new CrmConfiguratorIdentifier(CrmIdentifier.GetCrmVersionFromString(version), url, url, endPointBase,
                    CrmOrganizationIdentifier.Unspecified, authCredential);
            }
            else
            {
                // no document nav, 
                _crmId = new CrmConfiguratorIdentifier();
            }
        }

        public CrmConfiguratorIdentifier GetCrmIdentifier()
        {
            // Working on a clone leaves _crmId unchanged when Organization is set on the copy, so
            // one reader can serve several organizations.
            CrmConfiguratorIdentifier retVal = _crmId.Clone() as CrmConfiguratorIdentifier;
            retVal.Organization = CrmOrganizationIdentifier.Unspecified;
            return retVal;
        }

        public CrmConfiguratorIdentifier GetCrmIdentifier(CrmOrganizationIdentifier organization)
        {
            CrmConfiguratorIdentifier retVal = _crmId.Clone() as CrmConfiguratorIdentifier;
            // The organization is stored through its Clone(), not as the caller's instance itself.
            retVal.Organization = organization.Clone();
            return retVal;
        }

        public MSCrmVersion CrmVersion { get => _crmId.CrmVersion; }
        public bool IsCrmOnline { get => _crmId.IsCrmOnline; }
        public bool IsInternetFacing { get => _crmId.IsInternetFacing; }
        public string CrmUrl { get => _crmId.GetDiscoveryUrlRoot(); }
        public string CrmServicesUrl { get => _crmId.CrmServicesUrl; }
        public string ConfiguratorUrl { get => _crmId.GetUrl(IdentifierPathUrl.Configurator); }
        /// <summary>
        /// Null when the stored credential does not implement IAuthClientCredential.
        /// </summary>
        public string AuthClientId { get => (_crmId.AuthCredentials as IAuthClientCredential)?.ClientId; }
        public IAuthCredential AuthCredentials { get => _crmId.AuthCredentials; }
    }
}
