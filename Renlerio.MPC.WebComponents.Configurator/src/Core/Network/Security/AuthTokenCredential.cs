using System;

namespace Renlerio.Core.Network.Security
{
    /// <summary>
    /// A bearer access token that a client hands over (an OAuth token from the integrating host).
    /// </summary>
    [Serializable]
    public class AuthTokenCredential : IAuthTokenCredential
    {
        public AuthTokenCredential(string accessToken)
        {
            AccessToken = accessToken;
        }

        public string AccessToken { get; }

        /// <summary> A token is needed to authenticate. </summary>
        public bool IsValid => !string.IsNullOrEmpty(AccessToken);
    }
}
