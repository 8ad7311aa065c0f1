using Renlerio.Common.Network;
using System;
using Renlerio.Core.Network;

namespace Renlerio.Common
{
    /// <summary>
    /// Used to indicate what web service server and port number should be used by code to communicate
    /// with Renlerio web services.
    /// </summary>
    public interface IServiceIdentifier : ICloneable
    {
        /// <summary>
        /// Neither URL method takes a server, port or SSL argument, so those must be set through
        /// the properties below.
        /// </summary>
        string ServerInstance { get; set; }
        string WebServiceServer { get; set; }
        int WebServicePort { get; set; }
        bool IsWebServiceSSLEnabled { get; set; }
        ProxyCredential ProxyCredential { get; set; }

        bool IsEmpty { get; }

        string GetRootWebServiceUrl();
        string GetWebServiceUrl(string webServiceName);
    }
}
