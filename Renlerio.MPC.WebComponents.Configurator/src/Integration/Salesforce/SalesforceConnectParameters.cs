using Renlerio.Core.Network.Security;

namespace Renlerio.MPC.Common.Integration.Salesforce
{
    /// <summary>
    /// These are the parameters for connecting to Salesforce (production or sandbox) through the
    /// connected app ClientId/ClientSecret, optionally for a header record given by its API name and id.
    /// </summary>
    public class SalesforceConnectParameters : IWebIntegratorConnect
    {
        public IAuthCredential AuthCredentials { get; set; }

        public bool IsSandbox { get; set; }

        public string ClientId { get; set; }

        public string ClientSecret { get; set; }

        public string HeaderApiName { get; set; }

        public string HeaderId { get; set; }
    }
}
