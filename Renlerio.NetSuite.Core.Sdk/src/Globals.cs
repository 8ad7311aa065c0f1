/*
 * Holds shared constants and helpers for talking to NetSuite web services: service and SSO
 * endpoint paths, an OAuth header template, the supported record types and name strings for
 * property and service types. The two URL builders turn an NsVersion plus a data-center base URL
 * into a full endpoint by plain string concatenation. They return a message string instead of a
 * URL for versions they do not list. A process-wide Random and the SupportedRecordTypes array are
 * exposed as mutable public static fields.
 */
using Renlerio.NetSuite.Core.Sdk.Svc.Proxy;
using System;

namespace Renlerio.NetSuite.Core.Sdk
{
    public static class Globals
    {
        /// <summary>
        /// Relative path appended to the data-center URL by GetSsoVerifyUrlFromVersion. It is the
        /// same for every listed version.
        /// </summary>
        public const string NetSuiteSsoVerifyUrl = "/app/common/integration/ssoapplistener.nl";
        /// <summary>
        /// Relative SOAP endpoint paths, one per listed service version.
        /// GetWebServiceUrlFromVersion appends the matching one to the data-center URL.
        /// </summary>
        public const string NetSuiteWebServiceUrl_2012_2 = "/services/NetSuitePort_2012_2";
        public const string NetSuiteWebServiceUrl_2013_1 = "/services/NetSuitePort_2013_1";
        public const string NetSuiteWebServiceUrl_2013_2 = "/services/NetSuitePort_2013_2";
        public const string NetSuiteWebServiceUrl_2014_1 = "/services/NetSuitePort_2014_1";
        public const string NetSuiteWebServiceUrl_2014_2 = "/services/NetSuitePort_2014_2";
        public const string NetSuiteWebServiceUrl_2015_1 = "/services/NetSuitePort_2015_1";
        public const string NetSuiteWebServiceUrl_2015_2 = "/services/NetSuitePort_2015_2";
        public const string NetSuiteWebServiceUrl_2016_1 = "/services/NetSuitePort_2016_1";
        public const string NetSuiteWebServiceUrl_2016_2 = "/services/NetSuitePort_2016_2";
        public const string NetSuiteWebServiceUrl_2017_1 = "/services/NetSuitePort_2017_1";
        public const string NetSuiteWebServiceUrl_2017_2 = "/services/NetSuitePort_2017_2";
        public const string NetSuiteWebServiceUrl_2018_1 = "/services/NetSuitePort_2018_1";
        public const string NetSuiteWebServiceUrl_2018_2 = "/services/NetSuitePort_2018_2";
        /// <summary>
        /// Verbatim string, so each doubled quote becomes one literal quote in the header. The
        /// placeholders are filled in order with {0} token, {1} consumer key, {2} signature, {3}
        /// timestamp and {4} nonce. The signature method is fixed to PLAINTEXT, and the template
        /// ends with a trailing space.
        /// </summary>
        public const string OAuthTokenAuthHeaderFormat = @"OAuth oauth_token=""{0}"", oauth_consumer_key=""{1}"", oauth_signature_method=""PLAINTEXT"", oauth_signature=""{2}"", oauth_timestamp=""{3}"", oauth_nonce=""{4}"" ";
        public const string AuthorizationHeader = "Authorization";
        /// <summary>
        /// Role id kept as a string so it can be compared with or passed as other string role ids.
        /// </summary>
        public const string AdminRoleId = "3";

        /// <summary>
        /// Builds the web-service URL by concatenating the data-center URL, the version's path and
        /// a "?c=" account query. For example, version NetSuite2015_1 with dataCenterUrl "D" and
        /// accountId "123" yields "D/services/NetSuitePort_2015_1?c=123". No separator or encoding
        /// is added, so dataCenterUrl must not end with a slash if a single slash is wanted.
        /// </summary>
        public static string GetWebServiceUrlFromVersion(MPC.Common.Integration.NetSuite.NsVersion version, string dataCenterUrl, string accountId)
        {
            switch (version)
            {
                case MPC.Common.Integration.NetSuite.NsVersion.NetSuite2012_2:
                    return dataCenterUrl + NetSuiteWebServiceUrl_2012_2 + "?c=" + accountId;
                case MPC.Common.Integration.NetSuite.NsVersion.NetSuite2013_1:
                    return dataCenterUrl + NetSuiteWebServiceUrl_2013_1 + "?c=" + accountId;
                case MPC.Common.Integration.NetSuite.NsVersion.NetSuite2013_2:
                    return dataCenterUrl + NetSuiteWebServiceUrl_2013_2 + "?c=" + accountId;
                case MPC.Common.Integration.NetSuite.NsVersion.NetSuite2014_1:
                    return dataCenterUrl + NetSuiteWebServiceUrl_2014_1 + "?c=" + accountId;
                case MPC.Common.Integration.NetSuite.NsVersion.NetSuite2014_2:
                    return dataCenterUrl + NetSuiteWebServiceUrl_2014_2 + "?c=" + accountId;
                case MPC.Common.Integration.NetSuite.NsVersion.NetSuite2015_1:
                    return dataCenterUrl + NetSuiteWebServiceUrl_2015_1 + "?c=" + accountId;
                case MPC.Common.Integration.NetSuite.NsVersion.NetSuite2015_2:
                    return dataCenterUrl + NetSuiteWebServiceUrl_2015_2 + "?c=" + accountId;
                case MPC.Common.Integration.NetSuite.NsVersion.NetSuite2016_1:
                    return dataCenterUrl + NetSuiteWebServiceUrl_2016_1 + "?c=" + accountId;
                case MPC.Common.Integration.NetSuite.NsVersion.NetSuite2016_2:
                    return dataCenterUrl + NetSuiteWebServiceUrl_2016_2 + "?c=" + accountId;
                case MPC.Common.Integration.NetSuite.NsVersion.NetSuite2017_1:
                    return dataCenterUrl + NetSuiteWebServiceUrl_2017_1 + "?c=" + accountId;
                case MPC.Common.Integration.NetSuite.NsVersion.NetSuite2017_2:
                    return dataCenterUrl + NetSuiteWebServiceUrl_2017_2 + "?c=" + accountId;
                case MPC.Common.Integration.NetSuite.NsVersion.NetSuite2018_1:
                    return dataCenterUrl + NetSuiteWebServiceUrl_2018_1 + "?c=" + accountId;
                case MPC.Common.Integration.NetSuite.NsVersion.NetSuite2018_2:
                    return dataCenterUrl + NetSuiteWebServiceUrl_2018_2 + "?c=" + accountId;
                // An unlisted version produces this text rather than a URL or an exception, so
                // callers receive a string either way.
                default:
                    return "Version not supported.";
            }
        }

        /// <summary>
        /// Every listed version falls through to the same result: the data-center URL with
        /// NetSuiteSsoVerifyUrl appended. Only unlisted versions take the default branch.
        /// </summary>
        public static string GetSsoVerifyUrlFromVersion(MPC.Common.Integration.NetSuite.NsVersion version, string dataCenterUrl)
        {
            switch (version)
            {
                case MPC.Common.Integration.NetSuite.NsVersion.NetSuite2012_2:
                case MPC.Common.Integration.NetSuite.NsVersion.NetSuite2013_1:
                case MPC.Common.Integration.NetSuite.NsVersion.NetSuite2013_2:
                case MPC.Common.Integration.NetSuite.NsVersion.NetSuite2014_1:
                case MPC.Common.Integration.NetSuite.NsVersion.NetSuite2014_2:
                case MPC.Common.Integration.NetSuite.NsVersion.NetSuite2015_1:
                case MPC.Common.Integration.NetSuite.NsVersion.NetSuite2015_2:
                case MPC.Common.Integration.NetSuite.NsVersion.NetSuite2016_1:
                case MPC.Common.Integration.NetSuite.NsVersion.NetSuite2016_2:
                case MPC.Common.Integration.NetSuite.NsVersion.NetSuite2017_1:
                case MPC.Common.Integration.NetSuite.NsVersion.NetSuite2017_2:
                case MPC.Common.Integration.NetSuite.NsVersion.NetSuite2018_1:
                case MPC.Common.Integration.NetSuite.NsVersion.NetSuite2018_2:
                    return dataCenterUrl + NetSuiteSsoVerifyUrl;
                default:
                    // Unlisted versions get this message text in place of a URL, matching the
                    // default of GetWebServiceUrlFromVersion.
                    return "Version not supported.";
            }
        }

        /// <summary>
        /// Eight record types, held in a public static array whose elements any caller can change.
        /// </summary>
        public static RecordType[] SupportedRecordTypes = new RecordType[] { RecordType.estimate, RecordType.opportunity, RecordType.salesOrder, RecordType.workOrder, RecordType.customer, RecordType.inventoryItem, RecordType.assemblyItem, RecordType.kitItem };

        /// <summary>
        /// Shared generator seeded with the current millisecond, so the seed is only in the range 0
        /// to 999 and two processes started in the same millisecond draw the same sequence.
        /// </summary>
        public static Random Random = new Random(DateTime.Now.Millisecond);

        /// <summary>
        /// Lower-case type names for property kinds. Primitive, enum and record-reference names sit
        /// alongside one name per custom-field reference kind.
        /// </summary>
        internal static class PropTypes
        {
            #region propTypes cache

            public const string String = "string";
            public const string Boolean = "boolean";
            public const string Int32 = "int32";
            public const string Int64 = "int64";
            public const string Double = "double";
            public const string DateTime = "datetime";
            public const string Enum = "enum";
            public const string SelectCustomFieldRef = "selectcustomfieldref";
            public const string MultiSelectCustomFieldRef = "multiselectcustomfieldref";
            public const string BooleanCustomFieldRef = "booleancustomfieldref";
            public const string DateCustomFieldRef = "datecustomfieldref";
            public const string DoubleCustomFieldRef = "doublecustomfieldref";
            public const string LongCustomFieldRef = "longcustomfieldref";
            public const string StringCustomFieldRef = "stringcustomfieldref";
            public const string RecordRef = "recordref";
            public const string CustomRecordRef = "customrecordref";

            #endregion propTypes cache
        }

        /// <summary>
        /// Fully qualified names of the Svc custom-field reference types, one per custom-field kind
        /// also listed in PropTypes.
        /// </summary>
        internal static class ServiceTypes
        {
            #region serviceTypes cache

            public const string SelectCustomFieldRef = "Renlerio.NetSuite.Core.Sdk.Svc.SelectCustomFieldRef";
            public const string MultiSelectCustomFieldRef = "Renlerio.NetSuite.Core.Sdk.Svc.MultiSelectCustomFieldRef";
            public const string BooleanCustomFieldRef = "Renlerio.NetSuite.Core.Sdk.Svc.BooleanCustomFieldRef";
            public const string DateCustomFieldRef = "Renlerio.NetSuite.Core.Sdk.Svc.DateCustomFieldRef";
            public const string DoubleCustomFieldRef = "Renlerio.NetSuite.Core.Sdk.Svc.DoubleCustomFieldRef";
            public const string LongCustomFieldRef = "Renlerio.NetSuite.Core.Sdk.Svc.LongCustomFieldRef";
            public const string StringCustomFieldRef = "Renlerio.NetSuite.Core.Sdk.Svc.StringCustomFieldRef";

            #endregion serviceTypes cache
        }
    }
}
