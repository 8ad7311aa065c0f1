namespace Renlerio.MPC.Common.Integration.Salesforce
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using Renlerio.Core.Network;
    using Renlerio.Core.Network.Security;
    using Renlerio.Core.Utility;

    /// <summary>
    /// Where and how to reach a Salesforce org: the API version, sandbox or production login host,
    /// and either a connected app with a user's name, password and security token (OAuth
    /// username-password flow) or an access token obtained elsewhere.
    /// </summary>
    [Serializable]
    public sealed class SalesforceIdentifier : ISalesforceIdentifier, ICloneable
    {
        public const string ProductionLoginUrl = "https://login.salesforce.com";
        public const string SandboxLoginUrl = "https://test.salesforce.com";

        private string _loginUrl;
        private string _configuratorUrl;
        private IAuthTokenCredential _tokenCredential;

        public SalesforceIdentifier(string version, NetworkCredential serviceCredentials, string appId, string appSecret, string securityToken, bool isSandbox)
        {
            VersionString = version;
            ServiceCredentials = serviceCredentials;
            AppId = appId;
            AppSecret = appSecret;
            SecurityToken = securityToken;
            IsSandbox = isSandbox;
        }

        public SalesforceIdentifier(string version, string accessToken, bool isSandbox)
            : this(version, null, null, null, null, isSandbox)
        {
            AccessToken = accessToken;
        }

        public string VersionString { get; }

        public string ConfiguratorRootUrl
        {
            get { return _configuratorUrl; }
            set { _configuratorUrl = value?.TrimSlash(); }
        }

        public bool IsSandbox { get; set; }

        /// <summary> The OAuth host; unless set, the sandbox or production login host. </summary>
        public string LoginUrl
        {
            get { return _loginUrl ?? (IsSandbox ? SandboxLoginUrl : ProductionLoginUrl); }
            set { _loginUrl = string.IsNullOrEmpty(value) ? null : value.TrimSlash(); }
        }

        public ProxyCredential ProxyCredential { get; set; }

        public NetworkCredential ProxyServerCredentials => ProxyCredential;

        /// <summary> The user's name and password for the username-password flow; null with an access token. </summary>
        public NetworkCredential ServiceCredentials { get; private set; }

        /// <summary> The connected app's consumer key. </summary>
        public string AppId { get; private set; }

        /// <summary> The connected app's consumer secret. </summary>
        public string AppSecret { get; private set; }

        /// <summary> Salesforce expects it appended to the password. </summary>
        public string SecurityToken { get; private set; }

        public string AccessToken { get; private set; }

        /// <summary>
        /// The connected app with the user's name, password and security token; otherwise the token
        /// credential a copy was made with (<see cref="Clone(IAuthCredential)"/>), or null.
        /// </summary>
        public IAuthCredential AuthCredentials
            => !string.IsNullOrEmpty(ServiceCredentials?.UserName)
                ? new SalesforceUserNamePasswordCredential(AppId, AppSecret, ServiceCredentials.UserName, ServiceCredentials.Password, SecurityToken)
                : _tokenCredential;

        /// <summary> The REST API scope, the one the configurator's calls need. </summary>
        public ICollection<string> AuthScopes => new[] { "api" };

        public string GetAuthorizeUri() => LoginUrl + "/services/oauth2/authorize";

        public string GetTokenUri() => LoginUrl + "/services/oauth2/token";

        public SalesforceIdentifier Clone() => Clone(null);

        /// <summary>
        /// A copy that authenticates with <paramref name="withCredential"/>: a Salesforce user name
        /// and password credential, any user name and password, or an access token; null keeps this
        /// identifier's own.
        /// </summary>
        public SalesforceIdentifier Clone(IAuthCredential withCredential)
        {
            var copy = (SalesforceIdentifier)MemberwiseClone();
            switch (withCredential)
            {
                case null:
                    break;
                case SalesforceUserNamePasswordCredential sf:
                    copy.ServiceCredentials = new NetworkCredential(sf.UserName, sf.Password);
                    copy._tokenCredential = null;
                    copy.AppId = sf.ClientId;
                    copy.AppSecret = sf.ClientSecret;
                    copy.SecurityToken = sf.SecurityToken;
                    copy.AccessToken = null;
                    break;
                case IAuthUserNamePasswordCredential up:
                    copy.ServiceCredentials = new NetworkCredential(up.UserName, up.Password);
                    copy.AccessToken = null;
                    copy._tokenCredential = null;
                    break;
                case IAuthTokenCredential token:
                    copy.ServiceCredentials = null;
                    copy.AccessToken = token.AccessToken;
                    copy._tokenCredential = token;
                    break;
                default:
                    throw new ArgumentException("Salesforce takes a user name and password or an access token, not " + withCredential.GetType().Name + ".", nameof(withCredential));
            }
            return copy;
        }

        IAuthServiceIdentifier IAuthServiceIdentifier.Clone(IAuthCredential withCredential) => Clone(withCredential);

        object ICloneable.Clone() => Clone();
    }
}
