/*
 * Extends IAuthFederatedServiceIdentifier with a version string, a configurator root URL, a
 * settable sandbox flag, proxy credentials, and methods returning the authorize and token URIs.
 */
namespace Renlerio.MPC.Common.Integration.Salesforce
{
    using System.Net;
    using Renlerio.Core.Network.Security;

    public interface ISalesforceIdentifier : IAuthFederatedServiceIdentifier
    {
        string VersionString { get; }

        string ConfiguratorRootUrl { get; }

        bool IsSandbox { get; set; }

        NetworkCredential ProxyServerCredentials { get; }

        string GetAuthorizeUri();

        string GetTokenUri();
    }
}
