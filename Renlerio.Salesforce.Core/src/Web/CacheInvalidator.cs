/*
 * Requests the configurator's cache-invalidator page for a Salesforce site, using the site's
 * service and proxy credentials. Any status other than 200 OK counts as a failure, and every
 * failure is logged with the token before being rethrown.
 */
namespace Renlerio.Salesforce.Core.Web
{
    using System;
    using System.Net;
    using Renlerio.Common.Network;
    using Renlerio.Common.Utility;
    using Renlerio.MPC.Common.Integration.Salesforce;

    /// <summary>
    /// Selects which of the Salesforce configurator's caches to reset.
    /// </summary>
    public enum CacheInvalidatorToken
    {
        Cpq,
        All
    }

    public static class CacheInvalidator
    {
        /// <summary>
        /// Invokes the configurator's cache invalidator for a Salesforce site.
        /// </summary>
        public static void InvalidateCache(SalesforceIdentifier sfIdentifier, CacheInvalidatorToken token)
        {
            // The enum name becomes the target, so Cpq gives "…/CacheInvalidator.ashx?target=Cpq".
            var cacheInvalidatorUrl = sfIdentifier.ConfiguratorRootUrl + "/site/pages/CacheInvalidator.ashx?target=" + token.ToString();
            Log.WriteDiagIf(1, $"Invalidate Salesforce Cache using URL: {cacheInvalidatorUrl}");
            try
            {
                var status = WebHelper.InvokeWebRequest(cacheInvalidatorUrl, sfIdentifier.ServiceCredentials, (NetworkCredential)sfIdentifier.ProxyCredential);
                if (status != HttpStatusCode.OK) { throw new Exception($"Unexpected response code: ({(int)status}) {status}"); }
            }
            catch (Exception ex)
            {
                Log.WriteException(ex, "Unable to invalidate " + token.ToString() + " cache.");
                // Callers get a plain Exception with the same message and the original as its
                // inner exception. This includes the non-OK status exception raised above.
                throw new Exception(ex.Message, ex);
            }
        }
    }
}
