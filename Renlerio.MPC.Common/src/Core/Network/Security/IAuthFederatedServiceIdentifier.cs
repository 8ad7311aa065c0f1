using System.Collections.Generic;

namespace Renlerio.Core.Network.Security
{
    /// <summary>
    /// A service that authenticates through a federated (OAuth) authority, with the scopes its
    /// tokens are requested for.
    /// </summary>
    public interface IAuthFederatedServiceIdentifier : IAuthServiceIdentifier
    {
        ICollection<string> AuthScopes { get; }
    }
}
