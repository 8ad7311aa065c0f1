using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.IdentityModel.Clients.ActiveDirectory;

namespace Renlerio.Core.Network.Security
{
    /// <summary>
    /// An Azure AD application credential; the subclasses say how a token is acquired (interactive
    /// sign-in, client secret, or user name and password).
    /// </summary>
    [Serializable]
    public abstract class AzureClientCredentialBase : IAuthClientCredential
    {
        /// <summary> The authority used when none is given. </summary>
        public const string CommonAuthorityUrl = "https://login.microsoftonline.com/common";

        protected AzureClientCredentialBase(string clientId, Uri authority)
        {
            ClientId = clientId;
            Authority = authority;
        }

        public string ClientId { get; }
        public Uri Authority { get; }

        public virtual bool IsValid => !string.IsNullOrWhiteSpace(ClientId);

        public IAuthTokenProvider GetProvider() => new Provider(this);

        /// <summary> Acquires a token for <paramref name="resource"/> through <paramref name="context"/>. </summary>
        protected abstract Task<AuthenticationResult> AcquireTokenAsync(AuthenticationContext context, string resource);

        private sealed class Provider : IAuthTokenProvider
        {
            private readonly AzureClientCredentialBase _credential;
            private readonly AuthenticationContext _context;

            public Provider(AzureClientCredentialBase credential)
            {
                _credential = credential;
                _context = new AuthenticationContext(credential.Authority?.AbsoluteUri ?? CommonAuthorityUrl);
            }

            public string AcquireToken(ICollection<string> scopes, bool forceRefresh)
            {
                var resource = scopes?.FirstOrDefault(s => !string.IsNullOrEmpty(s))
                               ?? throw new ArgumentException("No scope (resource) to acquire a token for.", nameof(scopes));
                if (forceRefresh)
                {
                    _context.TokenCache.Clear();
                }
                return _credential.AcquireTokenAsync(_context, resource).GetAwaiter().GetResult().AccessToken;
            }
        }
    }

    /// <summary> A public client that signs the user in interactively. </summary>
    [Serializable]
    public class AzurePublicClientInteractiveCredential : AzureClientCredentialBase
    {
        /// <summary> The redirect URI of native (public) clients. </summary>
        public static readonly Uri NativeClientRedirectUri = new Uri("urn:ietf:wg:oauth:2.0:oob");

        public AzurePublicClientInteractiveCredential(string clientId, Uri authority = null)
            : base(clientId, authority)
        { }

        protected override Task<AuthenticationResult> AcquireTokenAsync(AuthenticationContext context, string resource) =>
            context.AcquireTokenAsync(resource, ClientId, NativeClientRedirectUri, new PlatformParameters(PromptBehavior.Auto));
    }

    /// <summary> A confidential client that authenticates with its client secret. </summary>
    [Serializable]
    public class AzureConfidentialClientCredential : AzureClientCredentialBase
    {
        public AzureConfidentialClientCredential(string clientId, string clientSecret, Uri authority)
            : base(clientId, authority)
        {
            ClientSecret = clientSecret;
        }

        public string ClientSecret { get; }

        public override bool IsValid => base.IsValid && !string.IsNullOrEmpty(ClientSecret);

        protected override Task<AuthenticationResult> AcquireTokenAsync(AuthenticationContext context, string resource) =>
            context.AcquireTokenAsync(resource, new ClientCredential(ClientId, ClientSecret));
    }

    /// <summary> A public client that signs in with a user name and password (no prompt). </summary>
    [Serializable]
    public class AzurePublicClientUserNamePasswordCredential : AzureClientCredentialBase, IAuthUserNamePasswordCredential
    {
        public AzurePublicClientUserNamePasswordCredential(string clientId, Uri authority, string userName, string password)
            : base(clientId, authority)
        {
            UserName = userName;
            Password = password;
        }

        public string UserName { get; }
        public string Password { get; }
        public string Domain => null;
        public bool IsDefault => false;

        public override bool IsValid => base.IsValid && !string.IsNullOrEmpty(UserName);

        public System.Net.NetworkCredential ToNetworkCredential() => new System.Net.NetworkCredential(UserName, Password);

        protected override Task<AuthenticationResult> AcquireTokenAsync(AuthenticationContext context, string resource) =>
            context.AcquireTokenAsync(resource, ClientId, new UserPasswordCredential(UserName, Password));
    }
}
