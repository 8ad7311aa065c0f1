/*
 * Obtains an OAuth token from the given authority using a user's name and password, and returns it
 * in the form of an HTTP Authorization header value.
 */
using Renlerio.Common.Utility;
using Renlerio.MPC.Common.Integration.MSNav;
using Microsoft.IdentityModel.Clients.ActiveDirectory;
using System.Net;
using Renlerio.Core.Network;

namespace Renlerio.MSNav.Core
{
    public static class OAuthHelper
    {

        public static string AcquireOAuthToken(NavOAuthParams tokenRequestParams, NetworkCredential userCreds)
        {
            var authenticationContext = new AuthenticationContext(tokenRequestParams.AuthorityUri);
            UserCredential userCredential = new UserPasswordCredential(userCreds.GetDomainAndUserName(), userCreds.SecurePassword);

            var task = authenticationContext.AcquireTokenAsync(tokenRequestParams.ResourceUri, tokenRequestParams.ClientId, userCredential);
            // Blocks until the token request finishes; a failed request surfaces here as an
            // AggregateException.
            task.Wait();

            return task.Result.CreateAuthorizationHeader();

        }
    }
}
