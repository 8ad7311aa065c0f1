/*
 * String constants for the CRM integration: a session key, an OAuth client id and authority URLs,
 * and two solution version strings.
 */
namespace Renlerio.MPC.Common.Integration.MSCrm
{
    public static class Constants
    {
        public const string CrmUserSessionKey = "EXP_FederatedCrmUser";
        public const string CrmOAuthClientId = "00000000-0000-0000-0000-000000000000";
        public const string CrmOAuthAuthorityCommonUrl = "https://login.microsoftonline.com/common";
        public const string CrmOAuthAuthorityOrganizationsUrl = "https://login.microsoftonline.com/organizations";

        /// <summary>
        /// Passing true as the second argument makes any reference to this constant a compile
        /// error, not just a warning.
        /// </summary>
        [System.Obsolete( "Microsoft CRM 4.0 is no longer supported.", true )]
        public const string Crm4SchemaVersion = "2.0";

        public const string CrmSolutionVersionPreCrm91 = "8.0.0.9";
        public const string CrmSolutionVersion = "9.0.0.7";
    }
}
