/*
 * Resets the NetSuite configurator's caches by sending a web request to its CacheInvalidator
 * handler, with the token's name as the target. Any exception from the request, including a non-OK
 * status, is logged and rethrown wrapped in a new exception.
 */
namespace Renlerio.NetSuite.Core.Web
{
    using System;
    using System.Net;
    using Renlerio.Common.Network;
    using Renlerio.Common.Utility;
    using Renlerio.MPC.Common.Integration.NetSuite;

    /// <summary>
    /// Selects which of the NetSuite configurator's caches to reset.
    /// </summary>
    public enum CacheInvalidatorToken
    {
        Cpq,
        All
    }

    public static class CacheInvalidator
    {
        /// <summary>
        /// Invokes the configurator's cache invalidator for a NetSuite site.
        /// </summary>
        public static void InvalidateCache(NetSuiteIdentifier nsIdentifier, CacheInvalidatorToken token)
        {
            // The enum member's name becomes the query value, so Cpq yields
            // "...CacheInvalidator.ashx?target=Cpq".
            var cacheInvalidatorUrl = nsIdentifier.ConfiguratorRootUrl + "/site/pages/CacheInvalidator.ashx?target=" + token.ToString();
            Log.WriteDiagIf(1, $"Invalidate NetSuite Cache using URL: {cacheInvalidatorUrl}");
            try
            {
                var status = WebHelper.InvokeWebRequest(cacheInvalidatorUrl, nsIdentifier.ServiceCredential, (NetworkCredential)nsIdentifier.ProxyCredential);
                // A non-OK status is thrown here so that the catch below logs it just as it logs a
                // failed request.
                if (status != HttpStatusCode.OK) { throw new Exception($"Unexpected response code: ({(int)status}) {status}"); }
            }
            catch (Exception ex)
            {
                Log.WriteException(ex, "Unable to invalidate " + token.ToString() + " cache.");
                throw new Exception(ex.Message, ex);
            }
        }
    }
}
