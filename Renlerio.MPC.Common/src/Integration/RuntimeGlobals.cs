/*
 * Holds process-wide network credentials, one static field per integration kind, and returns one
 * of them by integration type name. It also provides the command timeout that TargetSiteV1 starts
 * from.
 */
using Renlerio.Common.Configuration.Settings;
using Renlerio.Common.Utility;
using Renlerio.Core.Utility;
using System.Net;


namespace Renlerio.MPC.Common.Integration
{
    public static class RuntimeGlobals
    {
        public static NetworkCredential MruPubSvcCredentials;
        public static NetworkCredential MruCrmCredentials;
        public static NetworkCredential MruNavCredentials;
        public static NetworkCredential MruNSCredentials;
        public static NetworkCredential MruAxCredentials;
        public static NetworkCredential MruSfCredentials;

        public static NetworkCredential GetCredentialForIntegrationTypeByName(string integrationTypeName)
        {
            // Matching is exact and case-sensitive, so "MSCrmIntegration" returns
            // MruCrmCredentials but "mscrmintegration" returns null. A null name also matches no
            // case and returns null.
            switch (integrationTypeName)
            {
                case "MSCrmIntegration":
                    return MruCrmCredentials;
                case "MSNavIntegration":
                    return MruNavCredentials;
                case "NetSuiteIntegration":
                    return MruNSCredentials;
                case "MSAxIntegration":
                    return MruAxCredentials;
                case "SalesforceIntegration":
                    return MruSfCredentials;
            }
            return null;
        }

        /// <summary>
        /// TargetSiteV1 uses this as its initial timeout, and it lies inside that class's range of
        /// 0 to 3600.
        /// </summary>
        public const int DefaultCommandTimeout = 180;
    }

}
