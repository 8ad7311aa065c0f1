/*
 * Reads AX connection settings from an XML settings node into one template AxIdentifier, then
 * hands out per-company copies and exposes the template's parts as read-only properties. Missing
 * nodes fall back to constants or built-in defaults. The version decides the credential: Ax7 gets
 * an interactive OAuth credential, and every other version gets a user name, password and domain
 * credential. With no node at all, the template is a default AxIdentifier.
 */
namespace Renlerio.MPC.Common.Integration.MSAx
{
    using System;
    using System.Xml.XPath;
    using Renlerio.Core.Network.Security;
    using Renlerio.Core.Utility.Xml;
    using Core.Utility;

    // ReSharper disable once CheckNamespace
    public class MSAxConfigSettingsReader : ConfigSettingsReaderBase
    {
        private readonly AxIdentifier _axId;

        internal MSAxConfigSettingsReader(string configPath, XPathNavigator nav)
            : base(configPath, nav)
        {
            if (nav != null)
            {
                // The version is read as text and converted below; when the node is missing, the
                // text defaults to AX 2012.
                var axVersion = XmlCommon.GetNodeValue(nav, "axVersion", "AX 2012");
                var serverInstance = XmlCommon.GetNodeValue(nav, "serverInstance", MSAxConstants.DefaultServerInstance);
                var webServiceServer = XmlCommon.GetNodeValue(nav, "webServiceServer", MSAxConstants.DefaultWebServiceServer);
                var configuratorUrl = XmlCommon.GetNodeValue(nav, "cfgRootUrl", default(string));
                var clientId = XmlCommon.GetNodeValue(nav, "oauth_ClientId", MSAxConstants.FinOpsOAuthClientId);
                var authUrl = XmlCommon.GetNodeValue(nav, "oauth_AuthUri", default(string));
                var domain = XmlCommon.GetNodeValue(nav, "auth_domain", default(string));
                var userName = XmlCommon.GetNodeValue(nav, "auth_userName", default(string));
                var password = XmlCommon.GetNodeValue(nav, "auth_password", default(string));
                // A client id that is present but blank is also replaced with the default.
                if (string.IsNullOrWhiteSpace(clientId))
                    clientId = MSAxConstants.FinOpsOAuthClientId;
                var webServicePort = XmlCommon.GetNodeValue(nav, "webServicePort", MSAxConstants.DefaultWebServicePort);
                var tcpEndpointPort = XmlCommon.GetNodeValue(nav, "netTcpEndpointPort", MSAxConstants.DefaultNetTcpEndpointPort);
                var webServiceSslEnabled = XmlCommon.GetNodeValue(nav, "webServiceSSLEnabled", false);
                var version = axVersion.ToEnumValue(MSAxVersion.None);
                // For Ax7, the authority is passed only when oauth_AuthUri is non-blank, and a
                // non-blank value that is not an absolute URI makes new Uri throw. Every other
                // version, None included, uses the auth_ nodes, each of which is null when its
                // node is missing.
                var authCredentials = version == MSAxVersion.Ax7
                    ? string.IsNullOrWhiteSpace(authUrl)
                        ? new AzurePublicClientInteractiveCredential(clientId)
                        : (IAuthCredential) new AzurePublicClientInteractiveCredential(clientId, new Uri(authUrl))
                    : new UserNamePasswordCredential(userName,password,domain);

                // The template's company stays Unspecified; GetAxIdentifier sets the company on
                // each copy.
                _axId = new AxIdentifier(version, serverInstance, webServiceServer, webServicePort, tcpEndpointPort, webServiceSslEnabled, AxCompanyIdentifier.Unspecified, authCredentials);
                // Set after construction because the constructor takes no configurator URL.
                _axId.ConfiguratorRootUrl = configuratorUrl;
            }
            else
                _axId = new AxIdentifier();
        }

        public AxIdentifier GetAxIdentifier(AxCompanyIdentifier company)
        {
            // Cloning leaves the shared template unchanged, but the copy refers to the same
            // credential object as the template.
            var ret = _axId.Clone();
            ret.Company = company.Clone();
            return ret;
        }

        public MSAxVersion AxVersion => _axId.AxVersion;

        public string AxRootWebServiceUrl => _axId.GetRootWebServiceUrl();

        public string ConfiguratorRootUrl => _axId.ConfiguratorRootUrl;

        public string OAuth_AuthUri => (_axId.AuthCredentials as IAuthClientCredential)?.Authority.AbsoluteUri;

        public string OAuth_ClientId => (_axId.AuthCredentials as IAuthClientCredential)?.ClientId;

        public string ServerInstance => _axId.ServerInstance;

        public string WebServiceServer => _axId.WebServiceServer;

        public int WebServicePort => _axId.WebServicePort;

        public int NetTcpEndpointPort => _axId.NetTcpEndpointPort;

        public bool IsWebServiceSslEnabled => _axId.IsWebServiceSslEnabled;
    }
}
