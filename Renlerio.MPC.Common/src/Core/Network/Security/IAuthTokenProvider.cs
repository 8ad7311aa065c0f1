using System.Collections.Generic;

namespace Renlerio.Core.Network.Security
{
    /// <summary>
    /// Acquires OAuth access tokens for an <see cref="IAuthClientCredential"/>.
    /// </summary>
    public interface IAuthTokenProvider
    {
        /// <summary>
        /// Returns an access token for the first of <paramref name="scopes"/> (the resource);
        /// <paramref name="forceRefresh"/> skips tokens cached earlier.
        /// </summary>
        string AcquireToken(ICollection<string> scopes, bool forceRefresh);
    }
}
