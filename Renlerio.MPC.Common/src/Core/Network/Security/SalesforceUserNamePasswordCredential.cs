using System;
using System.Net;

namespace Renlerio.Core.Network.Security
{
    /// <summary>
    /// Salesforce's OAuth user name and password flow: the connected app's consumer key and secret
    /// with a user's name, password and security token (Salesforce expects the password and the
    /// security token joined).
    /// </summary>
    [Serializable]
    public class SalesforceUserNamePasswordCredential : IAuthUserNamePasswordCredential
    {
        public SalesforceUserNamePasswordCredential(string clientId, string clientSecret, string userName, string password, string securityToken)
        {
            ClientId = clientId;
            ClientSecret = clientSecret;
            UserName = userName;
            Password = password;
            SecurityToken = securityToken;
        }

        public string ClientId { get; }
        public string ClientSecret { get; }
        public string UserName { get; }
        public string Password { get; }
        public string SecurityToken { get; }
        public string Domain => null;
        public bool IsDefault => false;

        public bool IsValid => !string.IsNullOrEmpty(ClientId) && !string.IsNullOrEmpty(ClientSecret) && !string.IsNullOrEmpty(UserName);

        /// <summary> The password sent to Salesforce is the password followed by the security token. </summary>
        public NetworkCredential ToNetworkCredential() => new NetworkCredential(UserName, Password + SecurityToken);
    }
}
