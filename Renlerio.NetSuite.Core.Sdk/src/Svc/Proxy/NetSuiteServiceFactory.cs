namespace Renlerio.NetSuite.Core.Sdk.Svc.Proxy {
    using System.Net;
    using Renlerio.MPC.Common.Integration.NetSuite;

    public partial class NetSuiteService {

        /// <summary>
        /// A client for the account's web service endpoint of its version, keeping the session
        /// cookie of a login for the calls that follow, and going through the proxy server when
        /// the identifier names its credentials.
        /// </summary>
        public static NetSuiteService Create(INetSuiteIdentifier identifier) {
            var dataCenterUrl = DataCenterUrl
                ?? (identifier.IsSandbox ? "https://webservices.sandbox.netsuite.com"
                : identifier.IsBeta ? "https://webservices.beta.netsuite.com"
                : "https://webservices.netsuite.com");
            var client = new NetSuiteService {
                Url = Globals.GetWebServiceUrlFromVersion(identifier.Version, dataCenterUrl, identifier.Account),
                CookieContainer = new CookieContainer()
            };
            if (identifier.ProxyServerCredentials != null) {
                client.Proxy = WebRequest.GetSystemWebProxy();
                client.Proxy.Credentials = identifier.ProxyServerCredentials;
            }
            return client;
        }
    }
}
