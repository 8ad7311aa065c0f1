/*
 * Asks the configurator site to drop one named cache by requesting its CacheInvalidator handler
 * with the token as target. The request passes the AX user-name/password credential and the proxy
 * credential.
 */
namespace Renlerio.MSAx.Core.Web
{
    using System;
    using System.Net;
    using Renlerio.Core.Network;
    using Renlerio.Common.Network;
    using Renlerio.Core.Network.Security;
    using MPC.Common.Integration.MSAx;

    public static class CacheInvalidator
    {
        #region Public Methods

        /// <summary>
        /// Invokes the AX cache invalidator service.
        /// </summary>
        public static void InvalidateCache(AxIdentifier axIdentifier, CacheInvalidatorToken token)
        {
            var cacheInvalidatorUrl = axIdentifier.ConfiguratorRootUrl + "/site/pages/CacheInvalidator.ashx?target=" + token.ToString();
            Common.Utility.Log.WriteDiagIf((int)DebugLevel.Light, $"Invalidate AX Cache using URL: {cacheInvalidatorUrl}");
            try
            {
                // When AuthCredentials is not a user-name/password credential, null is passed as
                // the request credential.
                var status = WebHelper.InvokeWebRequest(cacheInvalidatorUrl, (axIdentifier.AuthCredentials as IAuthUserNamePasswordCredential)?.ToNetworkCredential(), (NetworkCredential)axIdentifier.ProxyCredential);
                if (status != System.Net.HttpStatusCode.OK) { throw new Exception($"Unexpected response code: ({(int)status}) {status}"); }
            }
            catch (Exception ex)
            {
                // Non-OK statuses land here too; every failure is logged and rethrown as a plain
                // Exception keeping the original message and inner exception.
                Common.Utility.Log.WriteException(ex, "Unable to invalidate " + token.ToString() + " cache.");
                throw new Exception(ex.Message, ex);
            }
        }

        #endregion Public Methods
    }
}
