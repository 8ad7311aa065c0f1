/*
 * Compile-time defaults for the AX integration: the FinOps OAuth client id and authority URLs, the
 * default AX version, the default web service server, path and ports, a product-variant flag, and
 * item-creation and throttling numbers. A second class names the AX web services as plain strings.
 */
namespace Renlerio.MPC.Common.Integration.MSAx
{
    public static class MSAxConstants
    {
        public const string FinOpsOAuthClientId = "00000000-0000-0000-0000-000000000000";
        public const string FinOpsOAuthAuthorityCommonUrl = "https://login.microsoftonline.com/common";
        public const string FinOpsOAuthAuthorityOrganizationsUrl = "https://login.microsoftonline.com/organizations";

        /// <summary>
        /// Ax2012 has value 2 in MSAxVersion.
        /// </summary>
        public const MSAxVersion DefaultVersion = MSAxVersion.Ax2012;

        public const string DefaultServerInstance= "DynamicsAx/Services";
        public const string DefaultWebServiceServer = "localhost";
        public const int DefaultWebServicePort = 8101;
        public const int DefaultNetTcpEndpointPort = 8201;
        public const bool DefaultWebServiceSSLEnabled = false;
        public const bool CreateDefaultProductVariants = false;

        public const int DefaultItemCreationConcurrencyLimit = 25;
        public const int DefaultThrottledResponseThreshold = 2;
        public const int DefaultThrottledDownDuration = 3;
        public const int DefaultThrottledDownRetryAfter = 100;
    }

    /// <summary>
    /// Service names used as plain strings; changing one changes the service name every user of the
    /// constant addresses.
    /// </summary>
    public static class MSAxWebServices
    {
        public const string SalesQuote = "RenlerioQuotationService";
        public const string SalesOrder = "RenlerioOrderService";
        public const string SystemService = "QueryService";
        public const string RenlerioServices = "RenlerioServices";
    }
}
