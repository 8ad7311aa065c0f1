/*
 * Holds string keys shared across the assembly, all but the last prefixed Cache_ as property cache
 * keys; Helpers reads the OAuth bearer token under Cache_OAuthToken.
 */
namespace Renlerio.Salesforce
{
	static class SharedConstants
	{
		/// <summary>
		/// Property Cache Keys
		/// </summary>
		public const string Cache_OAuthToken = "OAuthBearerToken";
		public const string Cache_HeaderId = "HeaderId";
		public const string Cache_CreateNewHeader = "CreateNewHeader";
		public const string Cache_HeaderLogicalName = "HeaderLogicalName";
		public const string Cache_PortalUserId = "PortalUserId";
		public const string Cache_PortalWebsiteId = "PortalWebsiteId";
		public const string Cache_PortalCompanyId = "PortalCompanyId";
		public const string Cache_LineItemId = "LineItemId";
		public const string Cache_SalesforceOrganizationName = "SalesforceOrganizationName";
		public const string Cache_SalesforceUserId = "SalesforceUserId";
		public const string Cache_FormattingCultureId = "FmtCultureId";
        /// <summary>
        /// This key carries no Cache_ prefix, unlike the constants above it.
        /// </summary>
        public const string SalesforceConfigNew = "ConfigNewJSON";
    }
}
