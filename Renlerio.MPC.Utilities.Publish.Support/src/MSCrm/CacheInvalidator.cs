// The product's Dynamics CRM connector (Renlerio.MSCrm.Core): the CRM configurator's cache invalidator.
namespace Renlerio.MSCrm.Core.Web
{
    using System;
    using System.Net;
    using Renlerio.Common.Network;
    using Renlerio.Common.Utility;
    using Renlerio.Core.Network.Security;
    using Renlerio.MPC.Common.Integration.MSCrm;

    /// <summary>
    /// Selects which of the CRM configurator's caches to reset.
    /// </summary>
    public enum CacheInvalidatorToken
    {
        Cpq,
        All
    }

    public static class CacheInvalidator
    {
        /// <summary>
        /// Invokes the configurator's cache invalidator for a CRM site.
        /// </summary>
        public static void InvalidateCache(CrmConfiguratorIdentifier crmIdentifier, CacheInvalidatorToken token)
        {
            var cacheInvalidatorUrl = crmIdentifier.ConfiguratorUrl.TrimEnd('/') + "/site/pages/CacheInvalidator.ashx?target=" + token.ToString();
            Log.WriteDiagIf(1, $"Invalidate CRM Cache using URL: {cacheInvalidatorUrl}");
            try
            {
                var status = WebHelper.InvokeWebRequest(cacheInvalidatorUrl, (crmIdentifier.AuthCredentials as IAuthUserNamePasswordCredential)?.ToNetworkCredential(), (NetworkCredential)crmIdentifier.ProxyCredential);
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
