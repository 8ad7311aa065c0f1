/*
 * Exposes the settings used to connect to Dynamics CRM and to save transaction data, read from the
 * "Renlerio/mscrmIntegratorSettings" configuration section. The nested Impl class parses that
 * section element by element with a hand-written ReadXml and is held as one shared instance, which
 * is null when the section is absent. The static properties read through that instance. A few of
 * them add fallbacks: default SDK and Web API client settings, a built-in client id and built-in
 * authority URLs. Those fallbacks feed the credential checks and GetAuthCredentials, which picks
 * which kind of credential to build. Only properties written with ?. tolerate a missing section;
 * the others need SectionExists to be true first.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Renlerio.Common.Configuration;
using Renlerio.Common.Utility;
using Renlerio.Core.Network.Security;
using Renlerio.Core.Utility;

namespace Renlerio.MPC.Common.Integration.MSCrm.Configuration
{
    /// <summary>
    /// Provides access to settings for connecting to CRM and saving transaction information.
    /// </summary>
    public sealed class MSCrmSettings
    {
        /// <summary>
        /// The default combined save batch size.
        /// </summary>
        public const int DefaultSaveBatchSize = 1000;

        /// <summary>
        /// The default value (in seconds) for authentication message creation time tolerance
        /// measured as the maximum clock skew between systems.
        /// </summary>
        public const int DefaultAuthMaxClockSkew = 300;

        /// <summary>
        /// The default concurrency limit (i.e. return control to the server).
        /// </summary>
        public const int DefaultConcurrencyLimit = 0;

        /// <summary>
        /// The default web-request retry limit.
        /// </summary>
        public const int DefaultRetryLimit = 5;

        /// <summary>
        /// The default service-down activation transfer rate (in MiB/s).
        /// </summary>
        public const int DefaultServiceDownThroughput = 30;

        /// <summary>
        /// The default save-compression flag.
        /// </summary>
        public const bool DefaultCompressConfigurations = true;

        /// <summary>
        /// The default configuration-combining flag.
        /// </summary>
        public const bool DefaultCombineConfigurations = false;

        /// <summary>
        /// The default user-impersonation directive.
        /// </summary>
        public const UserOverride DefaultUserOverride = UserOverride.Never;

        /// <summary>
        /// The default save sequence.
        /// </summary>
        public const string DefaultSaveSequence = "lines;header,mappings";

        /// <summary>
        /// The default impersonation cache timeout.
        /// </summary>
        public const int DefaultCacheTimeoutMinutes = 20;

        /// <summary>
        /// Private constructor; the class is used only through its static members.
        /// </summary>
        private MSCrmSettings() { }

        /// <summary>
        /// Other settings classes check this before reading the CRM settings; it is false when the
        /// section is missing or could not be read as Impl.
        /// </summary>
        public static bool SectionExists => Impl.Instance != null;

        public static MSCrmVersion CrmVersion => Impl.Instance.CrmVersion;

        public static bool ShouldSaveToFile => Impl.Instance.ShouldSaveToFile;

        public static string OutputFolder => Impl.Instance.OutputFolder;

        public static string SaveSequence => Impl.Instance.SaveSequence;

        /// <summary>
        /// Gets the target CRM Organization simple name for FederatedOrganization, null for OnPremise.
        /// </summary>
        public static string CrmOrganization => Impl.Instance.CrmOrganization;

        /// <summary>
        /// Gets the organization settings for multi-tenant access, null for OnPremise.
        /// </summary>
        public static CrmOrganizationSettings OrganizationSettings => Impl.Instance?.OrganizationSettings;

        /// <summary>
        /// Gets the CRM root URL, including the final forward slash.
        /// </summary>
        public static string CrmRootUrl => Impl.Instance.CrmRootUrl;

        /// <summary>
        /// Gets the Configurator root URL, including the final forward slash.
        /// </summary>
        public static string ConfiguratorRootUrl => Impl.Instance.ConfiguratorRootUrl;

        /// <summary>
        /// Federation counts as enabled whenever a federation root URL is configured; ReadXml
        /// stores that URL with a trailing slash.
        /// </summary>
        public static bool UseFederatedAuthentication => !String.IsNullOrEmpty(Impl.Instance.FederationRootUrl);
        public static string FederationRootUrl => Impl.Instance.FederationRootUrl;

        public static Configuration.ApiPreference ApiPreference => Impl.Instance.ApiPreference;

        /// <summary>
        /// Default = 1000, Batch size of 0 yields no batching. Valid range is [0,1000]
        /// </summary>
        public static SdkClientSettings SdkSettings => Impl.Instance?.SdkSettings ?? DefaultSdkSettings;

        /// <summary>
        /// Returns the Web API configuration settings if specified, otherwise the default instance.
        /// </summary>
        public static WebApiClientSettings ApiSettings => Impl.Instance?.ApiSettings ?? DefaultApiSettings;

        /// <summary>
        /// Null unless the section contains a non-empty specialCopyFields element.
        /// </summary>
        public static XmlDocument SpecialCopyFields => Impl.Instance.SpecialCopyFields;

        public static string UserAccessRuleXml => Impl.Instance.UserAccessRuleXml;

        public static bool CompressConfigurations => Impl.Instance.CompressConfigurations;

        public static bool CombineConfigurations => Impl.Instance.CombineConfigurations;

        public static SkipPriceCalcFlags SkipPriceCalculation => Impl.Instance.SkipPriceCalculation;

        public static string ConfiguratorRemoteServerUrl => Impl.Instance.ConfiguratorRemoteServerUrl;

        public static bool ResolveUserSid => Impl.Instance.ResolveUserSid;

        public static UserOverride Auth_UserOverride => Impl.Instance.Auth_UserOverride;
        
        /// <summary>
        /// Uses the configured client id when one was read (ReadXml keeps only valid GUIDs);
        /// otherwise, or when the section is missing, it returns a fixed built-in client id.
        /// </summary>
        public static string Auth_ClientId => !String.IsNullOrEmpty(Impl.Instance?.Auth_ClientId) ? Impl.Instance.Auth_ClientId : "38361751-781a-4abd-a62d-af8de6975ecd";
        public static string Auth_ClientSecret => Impl.Instance.Auth_ClientSecret;
        /// <summary>
        /// A configured authority URL wins. Otherwise one built-in authority is used when a client
        /// secret is set and a different one when it is not, so this property always returns a
        /// non-empty URL.
        /// </summary>
        public static string Auth_AuthorityUrl => !String.IsNullOrEmpty(Impl.Instance?.Auth_AuthorityUrl) ? Impl.Instance.Auth_AuthorityUrl : !String.IsNullOrEmpty(Auth_ClientSecret) ? "https://login.microsoftonline.com/common" : "https://login.microsoftonline.com/organizations";
        public static string Auth_CrmApplicationUserid => Impl.Instance.Auth_CrmApplicationUserId;
        public static string Auth_Domain => Impl.Instance.Auth_Domain;
        public static string Auth_UserName => Impl.Instance.Auth_UserName;
        public static string Auth_Password => Impl.Instance.Auth_Password;
        public static bool   Auth_IdentifyCaller => Impl.Instance.Auth_IdentifyCaller;
        public static int    Auth_MaxClockSkew => Impl.Instance.Auth_MaxClockSkew;

        public static bool SaveChangesOnly => Impl.Instance.SaveChangesOnly;

        public static bool SaveConcurrent => Impl.Instance.SaveConcurrent;

        public static TimeSpan CacheTimeout => Impl.Instance.CacheTimeout;

        /// <summary>
        /// Checks for either Basic-Auth or On-Premise credentials.
        /// </summary>
        public static bool HasCredentials => !String.IsNullOrEmpty(Auth_UserName);

        /// <summary>
        /// Checks for ADFS credential settings or Microsoft (Azure) Public/Confidential Client credential settings.
        /// </summary>
        public static bool HasAuthCredentials => HasAuthClientCredentials || HasAuthUserNamePasswordCredentials;

        /// <summary>
        /// True when an authority URL, a client id and a client secret are all present; the secret
        /// is what separates this case from the user name and password case.
        /// </summary>
        public static bool HasAuthClientCredentials
        {
            get
            {
                if (String.IsNullOrEmpty(Auth_AuthorityUrl)) return false;
                if (String.IsNullOrEmpty(Auth_ClientId)) return false;
                if (String.IsNullOrEmpty(Auth_ClientSecret)) return false;

                return true;
            }
        }

        /// <summary>
        /// True when an authority URL, a client id, a user name and a password are all present,
        /// without needing a client secret.
        /// </summary>
        public static bool HasAuthUserNamePasswordCredentials
        {
            get
            {
                if (String.IsNullOrEmpty(Auth_AuthorityUrl)) return false;
                if (String.IsNullOrEmpty(Auth_ClientId)) return false;
                if (String.IsNullOrEmpty(Auth_UserName)) return false;
                if (String.IsNullOrEmpty(Auth_Password)) return false;

                return true;
            }
        }

        /// <summary>
        /// Builds a new object on every read, so a caller that changes the returned settings does
        /// not affect other callers. Failed requests returning 408, 500, 502, 503 or 504 are
        /// retried up to DefaultRetryLimit times.
        /// </summary>
        public static WebApiClientSettings DefaultApiSettings => new WebApiClientSettings
            {
                ConsistencyModel        = ConsistencyModel.Strong,
                ConcurrencyLimit        = DefaultConcurrencyLimit,
                RetryLimit              = DefaultRetryLimit,
                RetryDelayScale         = 50, // ms
                RetryStatusCodes        = new HashSet<HttpStatusCode>
                                                 {
                                                     HttpStatusCode.RequestTimeout,  // 408
                                                     HttpStatusCode.InternalServerError, // 500, service error
                                                     HttpStatusCode.BadGateway, // 502, service error likely
                                                     HttpStatusCode.ServiceUnavailable, // 503
                                                     HttpStatusCode.GatewayTimeout // 504
                                                     // 431 is actually a Sharepoint error, bad token size - Not retriable
                                                 },
                ServiceDownThreshold    = 0.8,
                ServiceDownSamplingWindow = TimeSpan.FromSeconds(5),
                ServiceDownDuration     = TimeSpan.FromSeconds(5),
                ServiceDownThroughput   = DefaultServiceDownThroughput // MB/s
            };

        /// <summary>
        /// Also built anew on each read; used by SdkSettings when the section has no sdkSettings
        /// element or the section is missing.
        /// </summary>
        public static SdkClientSettings DefaultSdkSettings => new SdkClientSettings
            {
                ConsistencyModel = ConsistencyModel.Strong,
                ConcurrencyLimit = DefaultConcurrencyLimit,
                BatchSize        = DefaultSaveBatchSize,
                RetryLimit       = DefaultRetryLimit,
                RetryDelayScale  = 50
            };

        /// <summary>
        /// Decides from the effective client id and the CRM root URL whether OAuth must be used;
        /// both inputs include this class's fallbacks and trailing-slash handling.
        /// </summary>
        public static bool IsOAuthRequired()
        {
            return CrmIdentifier.IsOAuthRequired(Auth_ClientId, CrmRootUrl);
        }

        /// <summary>
        /// Checks are made in order, and the first match wins. First comes a confidential client
        /// when a secret is set and OAuth is required, then a public client with user name and
        /// password. After that come plain user name, password and domain credentials, and
        /// otherwise null. For example, a user name and password with no secret give the public
        /// client when OAuth is required, but plain credentials when it is not.
        /// </summary>
        public static IAuthCredential GetAuthCredentials()
        {
            if ( HasAuthClientCredentials && IsOAuthRequired() )
                return new AzureConfidentialClientCredential(Auth_ClientId, Auth_ClientSecret, new Uri(Auth_AuthorityUrl));

            if ( HasAuthUserNamePasswordCredentials && IsOAuthRequired() )
                return new AzurePublicClientUserNamePasswordCredential(Auth_ClientId, new Uri(Auth_AuthorityUrl), Auth_UserName, Auth_Password);

            if ( HasCredentials )
                return new UserNamePasswordCredential(Auth_UserName, Auth_Password, Auth_Domain);

            return null;
        }

        /// <summary>
        /// Gets a class for accessing the active settings via a mockable interface.
        /// </summary>
        public static IMSCrmSettings Wrapper { get; } = new MSCrmSettingsWrapper();

        /// <summary>
        /// Parsed form of the mscrmIntegratorSettings section; ReadXml fills its private fields,
        /// and the field initializers below supply the defaults for elements that are absent.
        /// </summary>
        public sealed class Impl : IXmlSerializable
        {
            private CrmOrganizationSettings _organizationSettings;
            private XmlDocument _specialCopyFields;
            private ApiPreference _apiPreference;
            private SdkClientSettings _sdkSettings;
            private WebApiClientSettings _apiSettings;
            private string _userAccessRuleXml;
            private SkipPriceCalcFlags _skipPriceCalc;
            private string _outputFolder;
            private string _cfgRootUrl;
            private string _federationRootUrl;
            private string _cfgRemoteServerUrl;
            
            private string _auth_ClientId;
            private string _auth_ClientSecret;
            private string _auth_AuthorityUrl;
            private string _auth_CrmApplicationUserId;
            private string _auth_Domain;
            private string _auth_UserName;
            private string _auth_Password;

            private string _crmOrganization;
            private bool _saveChangesOnly;
            private bool _saveConcurrent;

            /// <summary>
            /// Null when the section is missing, because ImplProvider has no fallback.
            /// </summary>
            internal static Impl Instance => Impl.ImplProvider.Instance;

            public MSCrmVersion CrmVersion => _crmVersion;

            public string OutputFolder => _outputFolder;

            public string SaveSequence => _saveSequence;

            public string CrmRootUrl => _crmRootUrl;

            /// <summary>
            /// An explicit cfgRootUrl wins; otherwise a default is derived from the CRM version and
            /// the CRM root URL through CrmIdentifier.
            /// </summary>
            public string ConfiguratorRootUrl => _cfgRootUrl ?? CrmIdentifier.GetDefaultUrl(CrmVersion, _crmRootUrl, IdentifierPathUrl.Configurator);

            public string FederationRootUrl => _federationRootUrl;

            public string CrmOrganization => _crmOrganization;

            public CrmOrganizationSettings OrganizationSettings => _organizationSettings;

            public Configuration.ApiPreference ApiPreference => _apiPreference;

            public SdkClientSettings SdkSettings => _sdkSettings;

            public WebApiClientSettings ApiSettings => _apiSettings;

            public XmlDocument SpecialCopyFields => _specialCopyFields;

            public string UserAccessRuleXml => _userAccessRuleXml;

            public bool CompressConfigurations => _compressConfigurations;

            public bool CombineConfigurations => _combineConfigurations;

            public SkipPriceCalcFlags SkipPriceCalculation => _skipPriceCalc;

            public string ConfiguratorRemoteServerUrl => _cfgRemoteServerUrl;

            public bool ResolveUserSid => _resolveUserSid;

            public string Auth_ClientId => _auth_ClientId;
            public string Auth_ClientSecret => _auth_ClientSecret;
            public string Auth_AuthorityUrl => _auth_AuthorityUrl;
            public string Auth_CrmApplicationUserId => _auth_CrmApplicationUserId;
            public string Auth_Domain => _auth_Domain;
            public string Auth_UserName => _auth_UserName;
            public string Auth_Password => _auth_Password;
            public bool   Auth_IdentifyCaller => _auth_IdentifyCaller;
            public UserOverride Auth_UserOverride => _auth_userOverride;
            public int Auth_MaxClockSkew => _auth_maxClockSkew;

            public bool SaveChangesOnly => _saveChangesOnly;

            public bool SaveConcurrent => _saveConcurrent;

            public TimeSpan CacheTimeout => _cacheTimeout;

            /// <summary>
            /// Saving to file requires an output folder that is set, is not the literal "None", and
            /// is a rooted path after environment-variable expansion; a relative folder such as
            /// "out" gives false.
            /// </summary>
            public bool ShouldSaveToFile => !String.IsNullOrEmpty(_outputFolder) && "None" != _outputFolder && Path.IsPathRooted(_outputFolder);

            /// <summary>
            /// These initializers run before ReadXml, so each value holds unless the matching
            /// element appears with content.
            /// </summary>
            private MSCrmVersion     _crmVersion                   = MSCrmVersion.None;
            /// <summary>
            /// The default root URL already ends with a slash, matching the form that ReadXml gives
            /// configured URLs.
            /// </summary>
            private string           _crmRootUrl                   = "http://localhost/";
            private string           _saveSequence                 = MSCrmSettings.DefaultSaveSequence;
            private UserOverride     _auth_userOverride            = UserOverride.Never;
            private bool             _compressConfigurations       = MSCrmSettings.DefaultCompressConfigurations;
            private bool             _combineConfigurations        = MSCrmSettings.DefaultCombineConfigurations;
            private bool             _resolveUserSid               = false;
            private bool             _auth_IdentifyCaller          = true;
            private int              _auth_maxClockSkew            = MSCrmSettings.DefaultAuthMaxClockSkew;
            private TimeSpan         _cacheTimeout                 = TimeSpan.FromMinutes(MSCrmSettings.DefaultCacheTimeoutMinutes);

            private class ImplProvider
            {
                /// <summary>
                /// Unlike the CRM SQL settings, no default object is built here, so SectionExists
                /// can detect a missing section.
                /// </summary>
                internal static readonly Impl Instance = ConfigurationManager.GetSection("Renlerio/mscrmIntegratorSettings") as Impl;
            }

            void IXmlSerializable.WriteXml(XmlWriter writer)
            {
                // Too complex to handle (if at all) with XmlSerializer
            }

            /// <summary>
            /// No schema is supplied; the IXmlSerializable contract allows returning null here.
            /// </summary>
            XmlSchema IXmlSerializable.GetSchema()
            {
                return null;
            }

            /// <summary>
            /// Walks the section node by node and acts on non-empty elements by name. The five
            /// elements with nested content are read whole. Every other element has its text read
            /// and is converted by name. Order matters where two elements set the same field; for
            /// example, crmOrganization and the UrlName from crmOrganizationSettings overwrite each
            /// other, so the later one wins.
            /// </summary>
            void IXmlSerializable.ReadXml(XmlReader reader)
            {
                Guid normalizedGuid = Guid.Empty;
                bool keepRdrPosition = false;

                // ReadOuterXml and ReadInnerXml leave the reader on the node after the element
                // they consume, so calling Read again would skip that node; keepRdrPosition
                // suppresses that extra Read for one pass.
                while ( keepRdrPosition || reader.Read() ) // If keepRdrPosition set, position is correct and should not be read
                {
                    keepRdrPosition = false; // default for iteration after a keepRdrPosition == true one
                    string nodeName = reader.Name;

                    // Text, whitespace, end tags and self-closing elements are skipped, so an
                    // element written as an empty element leaves its setting at the default.
                    if ( XmlNodeType.Element != reader.NodeType || reader.IsEmptyElement ) continue;

                    switch (nodeName)
                    {
                        case "crmOrganizationSettings":
                            // The outer XML, including the crmOrganizationSettings tag itself, is
                            // handed to the deserializer; the other complex elements below pass
                            // only their inner content.
                            var orgXml = reader.ReadOuterXml();
                            _organizationSettings = Serializer.FromXml<CrmOrganizationSettings>(orgXml);
                            // Also sets the organization name from the nested settings' UrlName,
                            // so CrmOrganization follows the multi-tenant settings unless a later
                            // crmOrganization element overrides it.
                            _crmOrganization = _organizationSettings.UrlName;
                            keepRdrPosition = true;
                            break;

                        case "specialCopyFields":
                            _specialCopyFields = new XmlDocument();
                            // XmlDocument.LoadXml needs exactly one root element, so the content
                            // of specialCopyFields must be wrapped in a single element or loading
                            // throws.
                            _specialCopyFields.LoadXml(reader.ReadInnerXml());
                            keepRdrPosition = true;
                            break;

                        case "userAccessRules":
                            // Kept as raw inner XML text and not parsed here.
                            _userAccessRuleXml = reader.ReadInnerXml();
                            keepRdrPosition = true;
                            break;

                        case "sdkSettings":
                            _sdkSettings = Serializer.FromXml<SdkClientSettings>(reader.ReadInnerXml());
                            keepRdrPosition = true;
                            break;

                        case "apiSettings":
                            _apiSettings = Serializer.FromXml<WebApiClientSettings>(reader.ReadInnerXml());
                            keepRdrPosition = true;
                            break;

                        default:
                            // Moves onto the element's text node so Value holds the setting text;
                            // the loop's next Read then moves past it.
                            reader.Read();
                            string val = reader.Value;
                            switch (nodeName)
                            {
                                case "crmVersion":
                                    var version = CrmIdentifier.GetCrmVersionFromString(val);
                                    // An unrecognized version string throws, which stops reading
                                    // the whole section instead of keeping MSCrmVersion.None.
                                    if (version == MSCrmVersion.None)
                                        throw new ArgumentException(String.Concat("Invalid CRM version specification: ", val));
                                    _crmVersion = version;
                                    break;

                                case "outputFolder":
                                    // Environment variables are expanded when the section is read;
                                    // an empty value is stored as null, so ShouldSaveToFile is
                                    // false.
                                    _outputFolder = !String.IsNullOrEmpty(val) ? Environment.ExpandEnvironmentVariables(val) : null;
                                    break;

                                case "saveSequence":
                                    _saveSequence = val;
                                    break;

                                case "crmRootUrl":
                                    // A non-empty URL without a trailing slash gets one appended,
                                    // so later code can append relative paths; a URL already
                                    // ending in a slash is kept as is.
                                    if (!String.IsNullOrEmpty(val) && !val.EndsWith("/")) val += "/";
                                    _crmRootUrl = val;
                                    break;

                                case "cfgRootUrl":
                                    if (!String.IsNullOrEmpty(val) && !val.EndsWith("/")) val += "/";
                                    _cfgRootUrl = val;
                                    break;

                                case "federationRootUrl":
                                    if (!String.IsNullOrEmpty(val) && !val.EndsWith("/")) val += "/";
                                    _federationRootUrl = val;
                                    break;

                                case "apiPreference":
                                    // Matching is exact and case-sensitive: "SOAP" or "Web
                                    // API/OData"; an empty value keeps the current preference, and
                                    // any other text throws.
                                    if (String.IsNullOrEmpty(val))
                                    {
                                        // do not alter
                                    }
                                    else if ("SOAP" == val)
                                        _apiPreference = Configuration.ApiPreference.Soap;
                                    else if ("Web API/OData" == val)
                                        _apiPreference = Configuration.ApiPreference.WebApi;
                                    else
                                        throw new SerializationException("Invalid apiPreference value.");
                                    break;

                                case "compressConfigurations":
                                    // Boolean.Parse accepts "true" or "false" in any letter case
                                    // and throws FormatException on other text; the same holds for
                                    // the other boolean settings below.
                                    _compressConfigurations = Boolean.Parse(val);
                                    break;

                                case "combineConfigurations":
                                    _combineConfigurations = Boolean.Parse(val);
                                    break;

                                case "skipPriceCalculation":
                                    // Converted with the ToEnumValue extension, with
                                    // SkipPriceCalcFlags.Always passed as its default argument.
                                    _skipPriceCalc = val.ToEnumValue<SkipPriceCalcFlags>(SkipPriceCalcFlags.Always);
                                    break;

                                case "cfgRemoteServerUrl":
                                    _cfgRemoteServerUrl = val;
                                    break;

                                case "resolveUserSid":
                                    _resolveUserSid = Boolean.Parse(val);
                                    break;

                                case "oauth_ClientId":
                                    if (!String.IsNullOrEmpty(val))
                                    {
                                        // Only a value that parses as a GUID is stored; an invalid
                                        // one is logged and ignored, so Auth_ClientId falls back
                                        // to the built-in client id.
                                        if (GuidExt.TryParse(val, out normalizedGuid))
                                        {
                                            _auth_ClientId = val;
                                        }
                                        else
                                        {
                                            Log.WriteError("The Azure client id provided is not a valid Guid: " + val);
                                        }
                                    }
                                    break;

                                case "oauth_ClientSecret":
                                    string plaintext;
                                    // The decrypted text is stored when TryDecrypt succeeds;
                                    // otherwise the value is stored as written, so both encrypted
                                    // and plain secrets are accepted. The password below is
                                    // handled the same way.
                                    _auth_ClientSecret = StringEncryptor.TryDecrypt(val, out plaintext) ? plaintext : val;
                                    break;

                                case "oauth_AuthorityUrl":
                                    _auth_AuthorityUrl = val;
                                    break;

                                case "auth_crmApplicationUserId":
                                    // Stored in Guid.ToString form after GuidExt.ParseSafe, not in
                                    // the form written in the configuration.
                                    _auth_CrmApplicationUserId = GuidExt.ParseSafe(val).ToString();
                                    break;

                                case "auth_domain":
                                    _auth_Domain = val;
                                    break;

                                case "auth_userName":
                                    _auth_UserName = val;
                                    break;

                                case "auth_password":
                                    _auth_Password = StringEncryptor.TryDecrypt(val, out plaintext) ? plaintext : val;
                                    break;

                                case "auth_identifyCaller":
                                    _auth_IdentifyCaller = bool.Parse(val);
                                    break;

                                case "auth_userOverride":
                                    _auth_userOverride = val.ToEnumValue<UserOverride>(UserOverride.Never);
                                    break;

                                case "auth_maxClockSkew":
                                    // A whole number of seconds; int.Parse throws on any other
                                    // text.
                                    _auth_maxClockSkew = int.Parse(val);
                                    break;

                                case "crmOrganization":
                                    _crmOrganization = val;
                                    break;

                                case "saveChangesOnly":
                                    _saveChangesOnly = bool.Parse(val);
                                    break;

                                case "saveConcurrent":
                                    _saveConcurrent = bool.Parse(val);
                                    break;

                                case "cacheTimeout":
                                    // Read as minutes and may be fractional; for example, "1.5"
                                    // gives a timeout of 90 seconds.
                                    _cacheTimeout = TimeSpan.FromMinutes(Double.Parse(val));
                                    break;

                                default:
                                    // Unknown element names are logged at debug level and ignored
                                    // rather than rejected.
                                    Log.Write(String.Format("Undocumented or unknown configuration setting detected: {0}", nodeName), LogVerbosity.Debug);
                                    break;
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Config section handler that tells its base class to deserialize into Impl. It also
        /// supplies the root element name, mscrmIntegratorSettings.
        /// </summary>
        private sealed class Handler : ConfigSectionHandlerBase
        {
            protected override Type DeserializedType { get { return typeof(Impl); } }

            protected override XmlRootAttribute Root => new XmlRootAttribute("mscrmIntegratorSettings");
        }
    }
}
