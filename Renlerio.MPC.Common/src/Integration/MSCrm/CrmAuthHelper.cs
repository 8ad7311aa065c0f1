/*
 * Works out which CRM user a web request acts for, from the "uid" or "userId" query-string values.
 * GetUserIdFromRequest reads the configured UserOverride flags and adds Required for CRM mobile
 * and Outlook Online clients. It then tries TryDecryptUserId if encrypted ids are allowed, and a
 * plain Guid parse if simple ids are allowed, and returns the first success. getQueryStringValue
 * keeps both reads from throwing. TryDecryptUserId sets the static CryptoUtil.TimeWindowSeconds
 * before every decryption, so that shared setting always holds the latest configured clock skew.
 */
#region Namespace Imports

using Renlerio.Common.Utility;
using Renlerio.Common.Web;
using Renlerio.MPC.Common.Integration.MSCrm.Configuration;
using System;
using System.Web;
using System.Web.SessionState;

#endregion Namespace Imports

namespace Renlerio.MPC.Common.Integration.MSCrm
{
    public static class CrmAuthHelper
    {
        #region User Id and Authentication

        /// <summary>
        /// Returns Guid.Empty if there is no request or HTTP context, if the setting is Never, or
        /// if no enabled strategy yields a Guid. A failed required lookup is logged, not thrown.
        /// </summary>
        public static Guid GetUserIdFromRequest(HttpRequest req = null)
        {
            if(req == null)
            {
                if (HttpContext.Current == null) return Guid.Empty;
                req = HttpContext.Current.Request;
            }

            Guid retVal = Guid.Empty;

            // Determine whether the client is a CrmMobile or Outlook Online client.
            // Override the user settings accordingly.
            var uo = MSCrmSettings.Auth_UserOverride;
            var requestType = ClientBrowser.GetCurrentRequestBrowser();
            // The |= only adds Required and keeps any configured Allow flags, so these clients
            // still need an allowed strategy to succeed.
            if (ClientBrowser.IsCrmMobileClient(requestType) || ClientBrowser.IsOutlookOnlineClient(requestType)) uo |= UserOverride.Required;

            if (uo == UserOverride.Never) return Guid.Empty;

            string uidRaw = getQueryStringValue(req, "uid");

            // see if we need to decrypt the value
            if (uo.HasFlag(UserOverride.AllowEncrypted))
            {
                if (TryDecryptUserId(uidRaw, out retVal))
                {
                    return retVal;
                }
            }

            // Not encrypted... see if we can just read a guid from uid or userId list
            if (uo.HasFlag(UserOverride.AllowSimple))
            {
                // The "userId" key is read only when "uid" is absent; a "uid" that is present but
                // not a Guid is not replaced by "userId".
                if (Guid.TryParse(uidRaw ?? getQueryStringValue(req, "userId"), out retVal))
                {
                    // if we have a guid, just use it
                    return retVal;
                }
            }

            // finally if we still don't have it, raise an error
            if (uo.HasFlag(UserOverride.Required))
            {
                // field required, no dice
                Log.WriteError("Unable to resolve user; required parameter missing or has expired.");
            }

            // Every failing path above leaves retVal as Guid.Empty, because both TryDecryptUserId
            // and Guid.TryParse reset their out value on failure.
            return retVal;
        }

        /// <summary>
        /// Helper method to help gracefully retrieve a value from the current requests query string.
        /// </summary>
        /// <param name="req">Current http request to pull query string from.</param>
        /// <param name="key">Name of the required query string value.</param>
        /// <param name="defaultValue">Defaults to null. Value returned if the query string cannot be read.</param>
        /// <returns>Query string value (if found) or default (is specified)</returns>
        private static string getQueryStringValue(HttpRequest req, string key, string defaultValue = null)
        {
            try
            {
                // Any exception while reading, such as one from a null request, yields
                // defaultValue instead.
                return req.QueryString[key];
            }
            catch (Exception)
            {
                // whatever error
                return defaultValue;
            }
        }

        /// <summary>
        /// Tries to decrypt a given string to find an embedded user id.
        /// </summary>
        /// <param name="uid">Valid encoded guid.</param>
        /// <param name="result">Returned guid.</param>
        /// <returns>True if the guid was found, false when unable to decode.</returns>
        public static bool TryDecryptUserId(string uid, out Guid result)
        {
            bool retVal = false;
            // Because result starts as Guid.Empty, every false return, including the exception
            // path, hands back Guid.Empty.
            result = Guid.Empty;

            try 
            {
                // see if we need to decrypt the value
                if (!string.IsNullOrEmpty(uid))
                {
                    // repair any formerly odd characters from the url (security tokens may drop plus ('+') characters that we know are safe in a url)
                    uid = uid.Replace(" ", "+");

                    // first test for a simple set of string values
                    CryptoUtil.TimeWindowSeconds = MSCrmSettings.Auth_MaxClockSkew > 0 ? MSCrmSettings.Auth_MaxClockSkew : 300; // after 5 minutes our briefly encrypted new windows guid is no longer valid
                    // TimeWindowSeconds is static and is set just above, so this window holds for
                    // this call and for later CryptoUtil use until it is set again. A configured
                    // skew of 0 or less gives 300 seconds.
                    var decrypted = CryptoUtil.DecryptWithRollingKey(uid);
                    if (!string.IsNullOrEmpty(decrypted))
                    {
                        retVal = Guid.TryParse(decrypted, out result);
                    }
                }
            }
            catch (Exception e)
            {
                // The message only records whether uid, after the space-to-plus repair, already
                // parses as a plain Guid.
                Log.WriteDiagExceptionIf(DiagLevel.Max, e, () => Guid.TryParse(uid, out Guid _) ? "Unexpected error attempting to decrypt the override user id; it is already in simple form." : "Unexpected error attempting to decrypt the override user id.");
            }

            return retVal;
        }

        #endregion User Id and Authentication
    }
}
