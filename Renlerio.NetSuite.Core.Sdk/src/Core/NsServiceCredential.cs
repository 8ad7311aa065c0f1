using System;
using System.Collections.Generic;
using System.Globalization;
using Renlerio.MPC.Common.Integration.NetSuite;
using Renlerio.NetSuite.Core.Sdk;

namespace Renlerio.NetSuite.Core
{
    /// <summary>
    /// Who talks to NetSuite: the account identifier plus either email and password (with an
    /// optional role) or a token-based OAuth key set, with the single sign-on user's email, id
    /// and roles.
    /// </summary>
    public class NsServiceCredential
    {
        public NsServiceCredential(INetSuiteIdentifier identifier, string email = null, string password = null, string roleId = null)
        {
            Identifier = identifier;
            Email = email;
            Password = password;
            RoleId = roleId ?? identifier?.RoleId;
            SsoRoles = new List<NsRoleRef>();
        }

        public INetSuiteIdentifier Identifier { get; }
        public string Email { get; }
        public string Password { get; }
        public string RoleId { get; }

        public NsOAuth NsOAuth { get; set; }
        public string SsoEmail { get; set; }
        public string SsoInternalId { get; set; }
        public IList<NsRoleRef> SsoRoles { get; set; }

        public bool IsOAuthCredential => NsOAuth != null;

        public bool IsLoginReady => !string.IsNullOrEmpty(Email) && !string.IsNullOrEmpty(Password);

        /// <summary>
        /// Throws unless there is an account and a complete OAuth key set.
        /// </summary>
        public void Validate()
        {
            if (Identifier == null || string.IsNullOrEmpty(Identifier.Account))
                throw new ApplicationException("The NetSuite credential has no account.");
            if (NsOAuth == null)
                throw new ApplicationException("The NetSuite credential has no OAuth token.");
            NsOAuth.Validate();
        }
    }

    /// <summary>
    /// Token-based authentication keys. AuthorizationHeader signs with PLAINTEXT (the two secrets,
    /// each percent-encoded, joined by "&amp;") and a fresh timestamp and nonce on every read.
    /// </summary>
    public class NsOAuth
    {
        public NsOAuth(string consumerKey, string consumerSecret, string token, string tokenSecret)
        {
            ConsumerKey = consumerKey;
            ConsumerSecret = consumerSecret;
            Token = token;
            TokenSecret = tokenSecret;
        }

        public string ConsumerKey { get; }
        public string ConsumerSecret { get; }
        public string Token { get; }
        public string TokenSecret { get; }

        public string AuthorizationHeader
        {
            get
            {
                var signature = Uri.EscapeDataString(Uri.EscapeDataString(ConsumerSecret) + "&" + Uri.EscapeDataString(TokenSecret));
                var timestamp = ((long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds).ToString(CultureInfo.InvariantCulture);
                string nonce;
                lock (Globals.Random)
                {
                    nonce = Globals.Random.Next().ToString("x8", CultureInfo.InvariantCulture) + Globals.Random.Next().ToString("x8", CultureInfo.InvariantCulture);
                }
                return string.Format(Globals.OAuthTokenAuthHeaderFormat, Token, ConsumerKey, signature, timestamp, nonce);
            }
        }

        public void Validate()
        {
            if (string.IsNullOrEmpty(ConsumerKey) || string.IsNullOrEmpty(ConsumerSecret) || string.IsNullOrEmpty(Token) || string.IsNullOrEmpty(TokenSecret))
                throw new ApplicationException("The NetSuite OAuth token needs a consumer key and secret and a token id and secret.");
        }
    }
}
