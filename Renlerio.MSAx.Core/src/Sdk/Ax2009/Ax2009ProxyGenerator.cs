/*
 * Builds WCF clients for three AX 2009 services (configuration, query and BOM configuration) that
 * all share one basic HTTP binding authenticated with Windows credentials. Each service has three
 * overloads that all end in the one taking domain, user name and password: the bare overload
 * passes empty strings, and the NetworkCredential overload unpacks its fields. That final overload
 * builds the endpoint through getEndpoint from the service's .svc file name and then copies the
 * credential onto the client. Nothing here opens the client, and the caller disposes it, as the
 * query proxy does with a using block.
 */
using System;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml;

using Renlerio.MPC.Common.Integration.MSAx;
using Renlerio.MSAx.Core.Ax2009Exp_BomConfigService;
using Renlerio.MSAx.Core.Ax2009Exp_ConfigurationService;
using Renlerio.MSAx.Core.Ax2009ExpQueryService;

namespace Renlerio.MSAx.Core.Sdk.Ax2009
{
    public static class Ax2009ProxyGenerator
    {
        public static BasicHttpBinding GetAxProxyBinding()
        {
            // TransportCredentialOnly authenticates the caller at the HTTP layer without requiring
            // HTTPS, and the Windows credential type makes WCF use the domain, user name and
            // password set on ClientCredentials.Windows.
            BasicHttpBinding result = new BasicHttpBinding(BasicHttpSecurityMode.TransportCredentialOnly);
            result.Security.Transport.ClientCredentialType = HttpClientCredentialType.Windows;

            // Every size limit is raised to int.MaxValue (2147483647) so large AX documents are
            // not rejected by the default quotas. In buffered mode WCF expects MaxBufferSize to
            // equal MaxReceivedMessageSize, which holds here.
            result.MaxBufferSize = int.MaxValue;
            result.MaxBufferPoolSize = 2147483647;
            result.MaxReceivedMessageSize = 2147483647;

            // Max quotas lift the XML reader limits on depth, string length, array length and name
            // table size for the same large payloads.
            result.ReaderQuotas = XmlDictionaryReaderQuotas.Max;

            // The TimeSpan arguments are days, hours, minutes and seconds, so every phase of the
            // channel waits up to 15 minutes.
            result.OpenTimeout = new TimeSpan(0, 0, 15, 0);
            result.ReceiveTimeout = new TimeSpan(0, 0, 15, 0);
            result.SendTimeout = new TimeSpan(0, 0, 15, 0);
            result.CloseTimeout = new TimeSpan(0, 0, 15, 0);

            return result;
        }

        /// <summary>
        /// An SPN identity of the form "user@server" is attached only when both the user name and
        /// the identifier's web service server are non-empty. Otherwise the identity stays null and
        /// WCF falls back to its default. The URL comes from the identifier, which is given the
        /// service file name.
        /// </summary>
        private static EndpointAddress getEndpoint(AxIdentifier axIdentifier, string username, string serviceName)
        {
            SpnEndpointIdentity identity = null;
            if (!string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(axIdentifier.WebServiceServer))
            {
                identity = new SpnEndpointIdentity(username + "@" + axIdentifier.WebServiceServer);
            }

            EndpointAddress endpoint = new EndpointAddress(new Uri(axIdentifier.GetWebServiceUrl(serviceName)), identity, new AddressHeaderCollection());

            return endpoint;
        }

        public static Exp_ConfigurationServiceClient GenerateConfigurationProxy(AxIdentifier axIdentifier)
        {
            // Sends empty domain, user and password, so getEndpoint attaches no SPN identity.
            return GenerateConfigurationProxy(axIdentifier, string.Empty, string.Empty, string.Empty);
        }
        public static Exp_ConfigurationServiceClient GenerateConfigurationProxy(AxIdentifier axIdentifier, NetworkCredential networkCredential)
        {
            // The credential is dereferenced directly, so a null NetworkCredential throws here
            // before any client is built.
            return GenerateConfigurationProxy(axIdentifier, networkCredential.Domain, networkCredential.UserName, networkCredential.Password);
        }
        public static Exp_ConfigurationServiceClient GenerateConfigurationProxy(AxIdentifier axIdentifier, string domain, string username, string password)
        {
            // Each call builds a new binding and endpoint, so clients never share binding state.
            var client = new Exp_ConfigurationServiceClient(GetAxProxyBinding(), getEndpoint(axIdentifier, username, "exp_configurationservice.svc"));
            client.ClientCredentials.Windows.ClientCredential.Domain = domain;
            client.ClientCredentials.Windows.ClientCredential.UserName = username;
            client.ClientCredentials.Windows.ClientCredential.Password = password;
            return client;
        }

        public static ExpQueryServiceClient GenerateExpQueryServiceProxy(AxIdentifier axIdentifier)
        {
            return GenerateExpQueryServiceProxy(axIdentifier, string.Empty, string.Empty, string.Empty);
        }
        public static ExpQueryServiceClient GenerateExpQueryServiceProxy(AxIdentifier axIdentifier, System.Net.NetworkCredential networkCredential)
        {
            return GenerateExpQueryServiceProxy(axIdentifier, networkCredential.Domain, networkCredential.UserName, networkCredential.Password);
        }
        public static ExpQueryServiceClient GenerateExpQueryServiceProxy(AxIdentifier axIdentifier, string domain, string username, string password)
        {
            var client = new ExpQueryServiceClient(GetAxProxyBinding(), getEndpoint(axIdentifier, username, "expqueryservice.svc"));
            client.ClientCredentials.Windows.ClientCredential.Domain = domain;
            client.ClientCredentials.Windows.ClientCredential.UserName = username;
            client.ClientCredentials.Windows.ClientCredential.Password = password;
            return client;
        }

        public static Exp_BomConfigServiceClient GenerateBomConfigProxy(AxIdentifier axIdentifier)
        {
            return GenerateBomConfigProxy(axIdentifier, string.Empty, string.Empty, string.Empty);
        }
        public static Exp_BomConfigServiceClient GenerateBomConfigProxy(AxIdentifier axIdentifier, NetworkCredential networkCredential)
        {
            return GenerateBomConfigProxy(axIdentifier, networkCredential.Domain, networkCredential.UserName, networkCredential.Password);
        }
        public static Exp_BomConfigServiceClient GenerateBomConfigProxy(AxIdentifier axIdentifier, string domain, string username, string password)
        {
            var client = new Exp_BomConfigServiceClient(GetAxProxyBinding(), getEndpoint(axIdentifier, username, "exp_bomconfigservice.svc"));
            client.ClientCredentials.Windows.ClientCredential.Domain = domain;
            client.ClientCredentials.Windows.ClientCredential.UserName = username;
            client.ClientCredentials.Windows.ClientCredential.Password = password;
            return client;
        }
    }
}
