using System;
using System.Collections.Generic;
using Renlerio.MPC.Common.Integration.Salesforce;
using Renlerio.Salesforce.Core.Contracts;

namespace Renlerio.Salesforce.Core
{
	public partial class HttpHelper : IHttpHelper
	{
		/// <summary>
		/// Signs in as the identifier says: the OAuth username-password flow when it carries
		/// service credentials, else its access token. No usable credentials give
		/// <see cref="TokenResponse.Empty"/>.
		/// </summary>
		public TokenResponse Authenticate(ISalesforceIdentifier identifier)
		{
			ProxyCredentials = identifier.ProxyServerCredentials;
			var sfIdentifier = identifier as SalesforceIdentifier;
			var credentials = sfIdentifier?.ServiceCredentials;

			if (credentials != null && !String.IsNullOrEmpty(credentials.UserName))
			{
				return RequestToken(identifier.GetTokenUri(), new Dictionary<String, String>
				{
					["grant_type"] = "password",
					["client_id"] = sfIdentifier.AppId,
					["client_secret"] = sfIdentifier.AppSecret,
					["username"] = credentials.UserName,
					// Salesforce takes the security token appended to the password.
					["password"] = credentials.Password + sfIdentifier.SecurityToken
				});
			}
			if (!String.IsNullOrEmpty(sfIdentifier?.AccessToken))
			{
				return UseAccessToken(new Uri(new Uri(identifier.GetTokenUri()), "userinfo").AbsoluteUri, sfIdentifier.AccessToken);
			}
			return TokenResponse.Empty;
		}
	}
}
