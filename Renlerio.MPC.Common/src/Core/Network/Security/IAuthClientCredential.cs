using System;

namespace Renlerio.Core.Network.Security
{
    /// <summary>
    /// An OAuth client (application) credential: the client id, the authority that issues its tokens
    /// and a provider that acquires them.
    /// </summary>
    public interface IAuthClientCredential : IAuthCredential
    {
        string ClientId { get; }

        /// <summary> The token authority; null means the common multi-tenant authority. </summary>
        Uri Authority { get; }

        IAuthTokenProvider GetProvider();
    }
}
