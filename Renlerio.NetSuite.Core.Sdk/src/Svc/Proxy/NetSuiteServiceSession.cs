namespace Renlerio.NetSuite.Core.Sdk.Svc.Proxy {
    using System;
    using System.Net;

    /// <summary>
    /// What the client adds to the generated proxy: the data center it talks to and an
    /// Authorization header sent with every request while it is set.
    /// </summary>
    public partial class NetSuiteService {

        /// <summary>
        /// Base address of the SuiteTalk host (scheme, host and port). When null, Create picks the
        /// production, sandbox or beta host from the account identifier.
        /// </summary>
        public static string DataCenterUrl { get; set; }

        /// <summary>
        /// OAuth header sent as Authorization; null or empty sends none.
        /// </summary>
        public string AuthenticationHeader { get; set; }

        protected override WebRequest GetWebRequest(Uri uri) {
            var request = base.GetWebRequest(uri);
            if (!string.IsNullOrEmpty(this.AuthenticationHeader)) {
                request.Headers[HttpRequestHeader.Authorization] = this.AuthenticationHeader;
            }
            return request;
        }
    }
}
