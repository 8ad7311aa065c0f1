/*
 * ASP.NET module that, after authentication on each request, replaces the current user with a
 * ConfiguratorPrincipal that wraps that user's identity. For the rest of the request,
 * HttpContext.Current.User is that principal.
 */
using System;
using System.Security.Principal;
using System.Web;
using Renlerio.Common.Identity;
using Renlerio.Common.Utility;

namespace Renlerio.Common.Security
{
    public sealed class ConfiguratorAuthenticationModule : IHttpModule
    {
        #region IHttpModule Members
        void IHttpModule.Init(HttpApplication application)
        {
            application.PostAuthenticateRequest += new EventHandler(WebSite_PostAuthenticateRequest);
        }

        void IHttpModule.Dispose()
        {
        }
        #endregion

        private static void WebSite_PostAuthenticateRequest(object sender, EventArgs e)
        {
            LoadAndRetrieveConfiguratorPrincipal();
        }

        public static ConfiguratorPrincipal LoadAndRetrieveConfiguratorPrincipal()
        {
            // A request with no user keeps none and gets null back; HttpContext.Current itself
            // must exist.
            if (HttpContext.Current.User == null)
                return null;

            var cp = new ConfiguratorPrincipal(HttpContext.Current.User.Identity);
            HttpContext.Current.User = cp;

            return cp;
        }
    }
}
