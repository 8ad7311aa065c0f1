/*
 * Holds the credential, company, entity type and entity id for one AX connection;
 * HasAuthCredentialsSpecified is true only when a credential object has been set.
 */
using Renlerio.Common;
using Renlerio.Core.Network.Security;

namespace Renlerio.MPC.Common.Integration.MSAx
{
    public class AxConnectParameters : IWebIntegratorConnect
    {
        public IAuthCredential AuthCredentials { get; set; }

        public string Company { get; set; }

        public MSAxConfigurableType EntityType { get; set; }

        public string EntityId { get; set; }

        public bool HasAuthCredentialsSpecified => AuthCredentials != null;
    }
}
