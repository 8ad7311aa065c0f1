/*
 * Helpers that turn a SID reference into an account name and find the name of the current user.
 */
using System;
using System.Security.Principal;

namespace Renlerio.Common.Identity
{
    public static class IdentityUtil
    {
        public static string Translate(this IdentityReference identityReference)
        {
            // Null input returns null. If translation to an NTAccount throws for any reason, the
            // reference's raw Value is returned instead of the error.
            if (null == identityReference)
            {
                return null;
            }
            try
            {
                return identityReference.Translate(typeof(NTAccount)).Value;
            }
            catch (Exception)
            {
                return identityReference.Value;
            }
        }

        public static string GetCurrentUserName()
        {
            // The FRAME_USER_EMAIL environment variable wins when it is set and non-empty;
            // otherwise the process's Windows identity name is used.
            string userName = Environment.GetEnvironmentVariable("FRAME_USER_EMAIL");

            if (string.IsNullOrEmpty(userName))
            {
                userName = WindowsIdentity.GetCurrent()?.Name;
            }

            return userName;
        }
    }
}
