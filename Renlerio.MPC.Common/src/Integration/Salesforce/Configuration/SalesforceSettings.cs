/*
 * Reads the salesforceIntegratorSettings configuration section once and exposes its values through
 * static properties. ImplProvider fetches the section through ConfigurationManager and falls back
 * to an Impl with default values when the section is absent; every static property reads through
 * that single instance. Impl fills itself with a custom ReadXml that walks the elements, matches
 * names without regard to case, and parses booleans and integers. It also expands environment
 * variables in the output folder and tries to decrypt secret values, keeping the raw text when
 * decryption fails. The credential helpers build credential objects only when the required values
 * are present.
 */
namespace Renlerio.MPC.Common.Integration.Salesforce.Configuration
{
    using Renlerio.Common.Configuration;
    using Renlerio.Common.Utility;
    using Renlerio.Core.Network.Security;
    using Renlerio.Core.Utility;
    using Renlerio.Core.Utility.Xml;
    using System;
    using System.Configuration;
    using System.Globalization;
    using System.Xml;
    using System.Xml.Schema;
    using System.Xml.Serialization;

    /// <summary>
    /// Static facade over the "Renlerio/salesforceIntegratorSettings" section; the defaults below
    /// apply to elements that are absent or, for the integers, unparsable.
    /// </summary>
    public sealed class SalesforceSettings
    {
        /// <summary>
        /// Default API version when no version element is read; GetApiVersion turns it into 50.
        /// </summary>
        public const string DefaultVersionString = "v50.0";
        public const bool DefaultIsSandbox = false;

        public const bool DefaultCompressConfigurations = true;
        /// <summary>
        /// Used when maxconcurrentconnectionspersession is absent or not an integer.
        /// </summary>
        public const int DefaultMaxConcurrentRequests = 10;

        /// <summary>
        /// Used when batchsize is absent or not an integer.
        /// </summary>
        public const int DefaultBatchSize = 200;

        /// <summary>
        /// No instances are created; all access goes through the static members.
        /// </summary>
        private SalesforceSettings()
        {
        }

        public static bool SectionExists => Impl.Instance != null;

        /// <summary>
        /// Every static property reads the shared Impl, which is held in a static readonly field.
        /// The section is therefore loaded once, and later edits to the config file are not picked
        /// up.
        /// </summary>
        public static string VersionString => Impl.Instance.VersionString;

        public static bool IsSandbox => Impl.Instance.IsSandbox;

        public static bool CompressConfigurations => Impl.Instance.CompressConfigurations;

        public static bool CreateMissingProducts => Impl.Instance.CreateMissingProducts;

        public static string Pricebook2Name => Impl.Instance.Pricebook2Name;

        public static string OutputFolder => Impl.Instance.OutputFolder;

        public static bool PrettyPrintSvcResponses => Impl.Instance.PrettyPrintSvcResponses;

        public static int MaxConcurrentRequestLimit => Impl.Instance.MaxConcurrentRequestLimit;

        public static int BatchSize => Impl.Instance.BatchSize;

        public static string Auth_Username => Impl.Instance.Auth_Username;

        public static string Auth_Password => Impl.Instance.Auth_Password;

        public static string Auth_SecurityToken => Impl.Instance.Auth_SecurityToken;

        public static string AppId => Impl.Instance.AppId;

        public static string AppSecret => Impl.Instance.AppSecret;

        public static string ConfiguratorRootUrl => Impl.Instance.ConfiguratorRootUrl;

        /// <summary>
        /// True only for a non-empty, rooted path other than None; for example C:\out gives true,
        /// while out or None gives false.
        /// </summary>
        public static bool ShouldSaveToFile => Impl.Instance.ShouldSaveToFile;

        public static string Portal_Username => Impl.Instance.Portal_Username;

        public static string Portal_Password => Impl.Instance.Portal_Password;

        /// <summary>
        /// Provides a quick check of whether sufficient credentials exist to proceed with
        /// a sync that authenticates with Salesforce
        /// </summary>
        public static bool HasCredentials => (!string.IsNullOrEmpty(Auth_Username) && !string.IsNullOrEmpty(Auth_Password));

        /// <summary>
        /// Stricter than HasCredentials: the app id, app secret and security token must be
        /// non-empty, as well as the user name and password.
        /// </summary>
        public static bool HasAuthCredentials
        {
            get
            {
                if (string.IsNullOrEmpty(AppId)) return false;
                else if (string.IsNullOrEmpty(AppSecret)) return false;
                else if (string.IsNullOrEmpty(Auth_Username)) return false;
                else if (string.IsNullOrEmpty(Auth_Password)) return false;
                else if (string.IsNullOrEmpty(Auth_SecurityToken)) return false;
                else return true;
            }
        }

        /// <summary>
        /// Returns null unless HasAuthCredentials holds, so callers must check for null before
        /// authenticating.
        /// </summary>
        public static IAuthCredential GetAuthCredentials()
        {
            return HasAuthCredentials
                ? new SalesforceUserNamePasswordCredential(AppId, AppSecret, Auth_Username, Auth_Password, Auth_SecurityToken)
                : null;
        }

        /// <summary>
        /// The configured user name and password, or null when <see cref="HasCredentials"/> is false.
        /// </summary>
        public static System.Net.NetworkCredential GetServiceCredentials()
        {
            return HasCredentials ? new System.Net.NetworkCredential(Auth_Username, Auth_Password) : null;
        }

        /// <summary>
        /// Attempts to convert VersionString (v##.#) to an integer.
        /// </summary>
        public static int GetApiVersion()
        {
            try
            {
                double nDec;
                // TrimStart removes only leading lowercase v characters; the rest is parsed with
                // the invariant culture and truncated. For example, v50.0 gives 50 and v49.9 gives
                // 49, while an empty, null or V50.0 string gives 0.
                if (string.IsNullOrEmpty(VersionString) == false
                    && double.TryParse(VersionString.TrimStart(new char[] { 'v' }), NumberStyles.Float, CultureInfo.InvariantCulture, out nDec))
                {
                    return (int)nDec;
                }

                return 0;
            }
            catch
            {
                return 0;
            }

        }

        /// <summary>
        /// Section handler that maps the salesforceIntegratorSettings root element to Impl.
        /// </summary>
        private sealed class Handler : ConfigSectionHandlerBase
        {

            protected override System.Type DeserializedType => typeof(Impl);

            protected override XmlRootAttribute Root => new XmlRootAttribute("salesforceIntegratorSettings");
        }

        /// <summary>
        /// Field initializers hold the values for elements the file omits; ReadXml overwrites only
        /// the fields whose elements it finds.
        /// </summary>
        public sealed class Impl : IXmlSerializable
        {

            private string _versionString = DefaultVersionString;

            private bool _isSandbox = DefaultIsSandbox;

            /// <summary>
            /// When omitted, prettyprintsvcresponses defaults to false and createmissingproducts
            /// defaults to true.
            /// </summary>
            private bool _prettyPrintSvcResponses = false;

            private bool _createMissingProducts = true;
            private bool _compressConfigurations = DefaultCompressConfigurations;

            private int _maxConcurrentRequestLimit = DefaultMaxConcurrentRequests;
            private int _batchSize = DefaultBatchSize;

            private string _outputFolder;

            private string _pricebook2Name;

            private string _authUsername;
            private string _authPassword;
            private string _authSecurityToken;

            private string _appId;
            private string _appSecret;

            private string _cfgRootUtl;

            private string _portalUsername;
            private string _portalPassword;

            /// <summary>
            /// Never null, because ImplProvider substitutes a default Impl when the section cannot
            /// be read as one.
            /// </summary>
            internal static Impl Instance => ImplProvider.Instance;

            public string VersionString => _versionString;

            public bool IsSandbox => _isSandbox;

            public bool CompressConfigurations => _compressConfigurations;

            public bool PrettyPrintSvcResponses => _prettyPrintSvcResponses;

            public int MaxConcurrentRequestLimit => _maxConcurrentRequestLimit;
            public int BatchSize => _batchSize;

            public string OutputFolder => _outputFolder;


            public string Pricebook2Name => _pricebook2Name;

            public bool CreateMissingProducts => _createMissingProducts;


            public string Auth_Username => _authUsername;

            public string Auth_Password => _authPassword;

            public string Auth_SecurityToken => _authSecurityToken;

            public string AppId => _appId;

            public string AppSecret => _appSecret;

            public string ConfiguratorRootUrl => _cfgRootUtl;

            public bool ShouldSaveToFile => (false == string.IsNullOrEmpty(_outputFolder)
                            && "None" != _outputFolder
                            && System.IO.Path.IsPathRooted(_outputFolder));

            public string Portal_Username => _portalUsername;

            public string Portal_Password => _portalPassword;

            void IXmlSerializable.WriteXml(XmlWriter writer)
            {
            }

            XmlSchema IXmlSerializable.GetSchema()
            {
                return null;
            }

            void IXmlSerializable.ReadXml(XmlReader reader)
            {
                bool bIncompleteLoopIteration = false;
                // Each pass advances the reader one node and acts only on non-empty start
                // elements, at any depth.
                while (bIncompleteLoopIteration || reader.Read())
                {
                    bIncompleteLoopIteration = false;

                    var sName = reader.Name;

                    // Empty elements such as <batchSize/> are skipped, so their fields keep their
                    // defaults.
                    if (XmlNodeType.Element != reader.NodeType || true == reader.IsEmptyElement) { }
                    else
                    {
                        // Steps onto the node after the start tag and takes its Value as the
                        // setting, so each element is expected to contain text only.
                        reader.Read();
                        var sVal = reader.Value;

                        // Names are matched after lowercasing, so batchSize and BATCHSIZE are the
                        // same setting.
                        switch (sName.ToLowerInvariant())
                        {
                            case "version":
                                _versionString = sVal;
                                break;

                            case "issandbox":
                                // bool.Parse accepts only true or false, in any case; any other
                                // text throws, and the exception propagates out of ReadXml.
                                _isSandbox = bool.Parse(sVal);
                                break;

                            case "compressconfigurations":
                                _compressConfigurations = bool.Parse(sVal);
                                break;

                            case "maxconcurrentconnectionspersession":
                                // TryParse writes 0 into the field on failure, hence the reset.
                                // For example, abc leaves 10, while -1 or 0 parse and are kept as
                                // written.
                                if (!int.TryParse(sVal, out _maxConcurrentRequestLimit))
                                {
                                    _maxConcurrentRequestLimit = DefaultMaxConcurrentRequests;
                                }
                                break;

                            case "batchsize":
                                if (!int.TryParse(sVal, out _batchSize))
                                {
                                    _batchSize = DefaultBatchSize;
                                }
                                break;

                            case "outputfolder":
                                // An empty value becomes null, which ShouldSaveToFile treats as no
                                // folder; otherwise variables such as %TEMP% are expanded before
                                // the rooted check.
                                _outputFolder = string.IsNullOrEmpty(sVal) ? null : Environment.ExpandEnvironmentVariables(sVal);
                                break;

                            case "prettyprintsvcresponses":
                                // Default, as compared by IsEqualTo, maps to false; any other text
                                // goes through bool.Parse and may throw.
                                _prettyPrintSvcResponses = "Default".IsEqualTo(sVal) ? false : bool.Parse(sVal);
                                break;

                            case "pricebook2name":
                                _pricebook2Name = sVal;
                                break;

                            case "createmissingproducts":
                                _createMissingProducts = bool.Parse(sVal);
                                break;


                            case "auth_username":
                                _authUsername = sVal;
                                break;

                            case "auth_password":
                                // A value that TryDecrypt accepts is stored decrypted; any other
                                // value is stored as written, so both encrypted and plain entries
                                // load.
                                _authPassword = StringEncryptor.TryDecrypt(sVal, out string decryptedPassword) ? decryptedPassword : sVal;
                                break;

                            case "auth_securitytoken":
                                _authSecurityToken = StringEncryptor.TryDecrypt(sVal, out string decryptedSecurityToken) ? decryptedSecurityToken : sVal;
                                break;

                            case "app_id":
                                _appId = sVal;
                                break;

                            case "app_secret":
                                _appSecret = StringEncryptor.TryDecrypt(sVal, out string decryptedAppSecret) ? decryptedAppSecret : sVal;
                                break;

                            case "cfgrooturl":
                                _cfgRootUtl = sVal;
                                break;

                            case "portal_username":
                                _portalUsername = sVal;
                                break;

                            case "portal_password":
                                _portalPassword = StringEncryptor.TryDecrypt(sVal, out string decryptedPortalPassword) ? decryptedPortalPassword : sVal;
                                break;

                            default:
                                // Unknown element names are logged and ignored instead of failing
                                // the load.
                                Log.Write(string.Format("Undocumented or unknown configuration setting detected: {0}", sName), LogVerbosity.Minimal);
                                break;
                        }
                    }
                }
            }

            private class ImplProvider
            {
                /// <summary>
                /// GetSection is called once, when this nested type is initialized. A missing
                /// section, or one of another type, gives null through as, and a default Impl is
                /// used instead.
                /// </summary>
                internal static readonly Impl Instance = ConfigurationManager.GetSection("Renlerio/salesforceIntegratorSettings") as Impl ?? new Impl();

            }
        }

    }
}
