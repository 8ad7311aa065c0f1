/*
 * Sends one request to a URL with optional server and proxy credentials and returns the HTTP
 * status code of the response.
 */
using System.Net;

namespace Renlerio.Common.Network
{
    public static class WebHelper
    {
        #region Test Connectivity
        public static HttpStatusCode InvokeWebRequest(string url, ICredentials credentials = null, ICredentials proxyCredentials = null)
        {
            HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(url);

            //proxy
            if (proxyCredentials != null)
            {
                // The system proxy is applied only when proxy credentials are given; otherwise the
                // request keeps its default proxy.
                request.Proxy = NetworkHelper.GetProxyServer(proxyCredentials);
            }

            // server
            if (credentials != null)
            {
                request.Credentials = credentials;
            }

            // GetResponse throws WebException for error statuses, so those surface as exceptions
            // rather than as return values. The response is disposed once its status has been
            // read.
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            {
                return response.StatusCode;
            }
        }
        #endregion
    }
}
