using System;
using System.Net;

namespace Renlerio.Core.Network.Security
{
    /// <summary>
    /// A user name, password and optional domain. <see cref="CreateDefault"/> gives the credential that
    /// stands for the process's own identity (<see cref="CredentialCache.DefaultNetworkCredentials"/>).
    /// </summary>
    [Serializable]
    public class UserNamePasswordCredential : IAuthUserNamePasswordCredential
    {
        public UserNamePasswordCredential(string userName, string password, string domain)
        {
            UserName = userName;
            Password = password;
            Domain = domain;
        }

        public UserNamePasswordCredential(NetworkCredential credential)
            : this(credential?.UserName, credential?.Password, credential?.Domain)
        { }

        public static UserNamePasswordCredential CreateDefault() => new UserNamePasswordCredential(null, null, null) { IsDefault = true };

        public string UserName { get; }
        public string Password { get; }
        public string Domain { get; }
        public bool IsDefault { get; private set; }

        /// <summary> The default credential is valid (the process authenticates as itself); otherwise a user name is needed. </summary>
        public bool IsValid => IsDefault || !string.IsNullOrEmpty(UserName);

        public virtual NetworkCredential ToNetworkCredential() =>
            IsDefault ? CredentialCache.DefaultNetworkCredentials : new NetworkCredential(UserName, Password, Domain);

        public override string ToString() => IsDefault ? "(default credentials)" : ToNetworkCredential().GetDomainAndUserName();
    }
}
