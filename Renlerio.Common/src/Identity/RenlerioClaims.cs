using System.Security.Claims;

namespace Renlerio.Common.Identity
{
    /// <summary>
    /// Constants for common Renlerio Claim types
    /// </summary>
    public static class RenlerioClaims
    {
        /// <summary> Claim type constant for Renlerio user identifiers </summary>
        public const string RenlerioUserIdentifier = "http://schemas.renlerio.com/2011/01/identity/claims/renlerioidentifier";

        /// <summary> Claim type constant for Renlerio user names </summary>
        public const string RenlerioUserName = "http://schemas.renlerio.com/2011/01/identity/claims/renleriousername";

        /// <summary> Claim type constant for Renlerio user principal names (formatted) </summary>
        public const string RenlerioUPN = "http://schemas.renlerio.com/2011/01/identity/claims/renlerioupn";

        /// <summary>
        /// Claim types are matched by string, so altering any URI here stops claims issued under
        /// the old value from matching.
        /// </summary>
        public const string RenlerioIdentityProvider = "http://schemas.renlerio.com/2011/01/identity/claims/renlerioidentityprovider";
    }
}
