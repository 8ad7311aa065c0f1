/*
 * Holds what a NetSuite connection needs for one entity: optional credentials plus the entity's ID
 * and configurable type.
 */
using Renlerio.Core.Network.Security;

namespace Renlerio.MPC.Common.Integration.NetSuite
{
    public class NetSuiteConnectParameters : IWebIntegratorConnect
    {
        public IAuthCredential AuthCredentials
        {
            get;
            set;
        }

        public string EntityId
        {
            get;
            set;
        }

        public NsConfigurableType EntityType
        {
            get;
            set;
        }

        public bool HasAuthCredentialsSpecified
        {
            get
            {
                // This stays false until AuthCredentials is set to a non-null value.
                return AuthCredentials != null;
            }
        }
    }
}
