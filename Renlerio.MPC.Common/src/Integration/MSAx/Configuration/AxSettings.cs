/*
 * Exposes the integrator's connection, authentication and processing settings as static properties
 * read from one configuration section. ImplProvider asks ConfigurationManager for the section, and
 * Handler names Impl as the type to build and msaxIntegratorSettings as its root. Impl.ReadXml
 * fills fields and properties from the section's child elements and hands the companySettings
 * element to AxCompanySettings. When the section is missing, Impl.Instance returns a fresh Impl
 * holding only defaults. The static getters forward to that instance, add fallbacks for the OAuth
 * client id and authority, and combine values into credential checks and a choice of
 * IAuthCredential; FieldDefaultInfo, FieldDefaultValue and FieldNameMapping model the per-company
 * defaults and mappings.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using Renlerio.Common.Configuration;
using Renlerio.Common.Utility;
using Renlerio.Core.Network.Security;
using Renlerio.Core.Utility.Xml;

namespace Renlerio.MPC.Common.Integration.MSAx.Configuration
{
    /// <summary>
    /// This class is a static facade. The private constructor prevents instances, and each getter
    /// reads Impl.Instance on every call, so without a section each read sees a new default Impl.
    /// </summary>
    public class AxSettings
    {
        private AxSettings() { }

        #region Public Properties

        /// <summary>
        /// Defaults to Ax2012 when no axVersion element is configured, and through IsOAuthRequired
        /// it decides whether the OAuth credential paths in GetAuthCredentials are used.
        /// </summary>
        public static MSAxVersion AxVersion
        {
            get { return Impl.Instance.AxVersion; }
        }

        public static string ServerInstance
        {
            get
            {
                return Impl.Instance.ServerInstance;
            }
        }

        public static string WebServiceServer
        {
            get
            {
                return Impl.Instance.WebServiceServer;
            }
        }

        /// <summary>
        /// The port values come from int.Parse in ReadXml, so unparsable text fails the section
        /// read. Without the element, the MSAxConstants default applies.
        /// </summary>
        public static int WebServicePort
        {
            get
            {
                return Impl.Instance.WebServicePort;
            }
        }

        public static int NetTcpEndpointPort
        {
            get
            {
                return Impl.Instance.NetTcpEndpointPort;
            }
        }

        public static bool WebServiceSSLEnabled
        {
            get
            {
                return Impl.Instance.WebServiceSSLEnabled;
            }
        }

        /// <summary>
        /// Impl.Instance never returns null, so the fallback applies when no odataServiceSettings
        /// element was read and _odataService is still null. Each such access builds a new default
        /// object.
        /// </summary>
        public static OdataServiceSettings OdataService => Impl.Instance?.OdataService ?? DefaultOdataServiceSettings;

        /// <summary>
        /// Gets a Active Directory domain or workgroup name that should be used to authorize
        /// the connections over SOAP to Microsoft Dynamics AX.
        /// </summary>
        public static string Auth_Domain
        {
            get
            {
                return Impl.Instance.Auth_Domain;
            }
        }
        
        /// <summary>
        /// Gets an Active Directory name that should be used to authorize
        /// the SOAP connections to Microsoft Dynamics AX.
        /// </summary>
        public static string Auth_UserName
        {
            get
            {
                return Impl.Instance.Auth_UserName;
            }
        }
        
        /// <summary>
        /// Gets an Active Directory password that should be used to authorize
        /// the SOAP connections to Microsoft Dynamics AX.
        /// </summary>
        public static string Auth_Password
        {
            get
            {
                return Impl.Instance.Auth_Password;
            }
        }

        /// <summary>
        /// An empty or missing oauth_ClientId falls back to MSAxConstants.FinOpsOAuthClientId.
        /// </summary>
        public static string OAuth_ClientId
        {
            get
            {
                return (!String.IsNullOrEmpty(Impl.Instance.OAuth_ClientId)) ? Impl.Instance.OAuth_ClientId : MSAxConstants.FinOpsOAuthClientId;
            }
        }

        /// <summary>
        /// ReadXml stores the decrypted text when the configured value decrypts, and the raw text
        /// otherwise.
        /// </summary>
        public static string OAuth_ClientSecret
        {
            get
            {
                return Impl.Instance.OAuth_ClientSecret;
            }
        }

        public static string OAuth_RedirectUri
        {
            get
            {
                return Impl.Instance.OAuth_RedirectUri;
            }
        }

        /// <summary>
        /// An explicit oauth_AuthUri wins. Otherwise a fixed sign-in authority is chosen by whether
        /// a client secret is configured: one for the client-secret path, and another used by the
        /// user name and password path when no secret exists.
        /// </summary>
        public static string OAuth_AuthUri
        {
            get
            {
                if (!String.IsNullOrEmpty(Impl.Instance.OAuth_AuthUri))
                {
                    return Impl.Instance.OAuth_AuthUri;
                }
                else if (!string.IsNullOrEmpty(OAuth_ClientSecret))
                {
                    return "https://login.microsoftonline.com/common";
                }
                else
                {
                    return "https://login.microsoftonline.com/organizations";
                }
            }
        }

        /// <summary>
        /// Gets a <see cref="AxClientSaveBehavior"/> enumeration value that identifies the strategy
        /// that should be used for saving client records to Microsoft Dynamics AX.
        /// </summary>
        public static AxClientSaveBehavior SaveBehavior
        {
            get
            {
                return Impl.Instance.SaveBehavior;
            }
        }

        public static string NoteDelimiter
        {
            get
            {
                return Impl.Instance.NoteDelimiter;
            }
        }

        public static bool CompressConfigXmlEnabled
        {
            get
            {
                return Impl.Instance.CompressConfigXmlEnabled;
            }
        }

        public static string BomCleanupXsl
        {
            get
            {
                return Impl.Instance.BomCleanupXsl;
            }
        }

        public static string BomMaterialXsl
        {
            get
            {
                return Impl.Instance.BomMaterialXsl;
            }
        }

        public static string BomOperationXsl
        {
            get
            {
                return Impl.Instance.BomOperationXsl;
            }
        }

        public static AxLineNumberBehavior AxLineNumberBehavior
        {
            get
            {
                return Impl.Instance.AxLineNumberBehavior;
            }
        }

        public static string ProductVariantFormat
        {
            get
            {
                return Impl.Instance.ProductVariantFormat;
            }
        }

        public static bool PerformLegacyVariantSearch
        {
            get
            {
                return Impl.Instance.PerformLegacyVariantSearch;
            }
        }

        /// <summary>
        /// Null unless styleDimensionId held valid integer text. Unparsable text is ignored rather
        /// than raising an error.
        /// </summary>
        public static int? StyleDimensionId
        {
            get
            {
                return Impl.Instance.StyleDimensionId;
            }
        }

        public static string HcmWorkerId
        {
            get
            {
                return Impl.Instance.HcmWorkerId;
            }
        }

        /// <summary>
        /// When true, causes default product variants to be created (and associated with) the new or unique (non-variants) products within Microsoft Dynamics AX.
        /// </summary>
        public static bool CreateDefaultProductVariants
        {
            get
            {
                return Impl.Instance.CreateDefaultProductVariants;
            }
        }

        /// <summary>
        /// Stays 25 unless axItemCreationConcurrencyLimit parses as an int. Non-numeric text keeps
        /// 25, while zero or negative numbers are stored as given.
        /// </summary>
        public static int AxItemCreationConcurrencyLimit
        {
            get
            {
                return Impl.Instance.AxItemCreationConcurrencyLimit;
            }
        }

        /// <summary>
        /// Only the user name is tested. If the password is not configured, GetAuthCredentials
        /// still builds a domain credential, passing a null password.
        /// </summary>
        public static bool HasCredentials
        {
            get { return !String.IsNullOrEmpty(AxSettings.Auth_UserName); }
        }

        /// <summary>
        /// This requires either the client-secret or the user/password credential set to be present.
        /// </summary>
        public static bool HasAuthCredentials => HasAuthClientCredentials || HasAuthUserNamePasswordCredentials;

        /// <summary>
        /// True when the authority and client id, after their fallbacks, and the client secret are
        /// all non-empty. GetAuthCredentials tries this path first when OAuth is required.
        /// </summary>
        public static bool HasAuthClientCredentials
        {
            get
            {
                if (string.IsNullOrEmpty(OAuth_AuthUri)) return false;
                if (string.IsNullOrEmpty(OAuth_ClientId)) return false;
                if (string.IsNullOrEmpty(OAuth_ClientSecret)) return false;
                return true;
            }
        }

        /// <summary>
        /// Applies the same authority and client id tests plus a non-empty user name and password.
        /// When both a secret and a user are configured, GetAuthCredentials still takes the
        /// client-secret path first.
        /// </summary>
        public static bool HasAuthUserNamePasswordCredentials
        {
            get
            {
                if (string.IsNullOrEmpty(OAuth_AuthUri)) return false;
                if (string.IsNullOrEmpty(OAuth_ClientId)) return false;
                if (string.IsNullOrEmpty(Auth_UserName)) return false;
                if (string.IsNullOrEmpty(Auth_Password)) return false;
                return true;
            }
        }

        /// <summary>
        /// Gets a <see cref="IAxCompanySettings"/> object that contains settings for the company
        /// specified, or an empty settings object if the company was not found in the configuration.
        /// </summary>
        public static IAxCompanySettings GetCompanySettings(string companyName)
        {
            // The lookup ignores case. Without a companySettings element DictCompany is null, and
            // every name yields an empty AxCompanySettings, as does an unknown name. That empty
            // object has null arrays, so GetMappedFieldName returns names unchanged while
            // GetDefaultValue throws ArgumentException. When companies exist, a null companyName
            // makes TryGetValue throw ArgumentNullException.
            var dict = Impl.Instance.DictCompany;
            if (dict == null) return new AxCompanySettings();

            IAxCompanySettings settings;
            var found = dict.TryGetValue(companyName, out settings);
            if (found)
            {
                return settings;
            }
            else
            {
                return new AxCompanySettings();
            }
        }

        public static bool IsOAuthRequired()
        {
            return AxIdentifier.IsOAuthRequired(AxVersion);
        }

        /// <summary>
        /// Takes the first option that applies: a confidential client with id, secret and authority
        /// when OAuth is required, then a public client with user name and password, then a plain
        /// domain credential whenever a user name exists, and otherwise null. For example, a
        /// version that does not require OAuth, configured with user "u" and a secret, skips both
        /// OAuth branches and returns a UserNamePasswordCredential. new Uri throws
        /// UriFormatException for a malformed authority.
        /// </summary>
        public static IAuthCredential GetAuthCredentials()
        {
            IAuthCredential credentials;

            if (AxSettings.HasAuthClientCredentials && AxSettings.IsOAuthRequired())
            {
                credentials = new AzureConfidentialClientCredential(AxSettings.OAuth_ClientId, AxSettings.OAuth_ClientSecret, new Uri(AxSettings.OAuth_AuthUri));
            }
            else if (AxSettings.HasAuthUserNamePasswordCredentials && AxSettings.IsOAuthRequired())
            {
                credentials = new AzurePublicClientUserNamePasswordCredential(AxSettings.OAuth_ClientId, new Uri(AxSettings.OAuth_AuthUri), AxSettings.Auth_UserName, AxSettings.Auth_Password);
            }
            else if (AxSettings.HasCredentials)
            {
                credentials = new UserNamePasswordCredential(AxSettings.Auth_UserName, AxSettings.Auth_Password, AxSettings.Auth_Domain);
            }
            else
            {
                credentials = null;
            }
            return credentials;
        }


        #endregion

        /// <summary>
        /// Built anew on every access, so a caller that changes the returned object affects no one
        /// else.
        /// </summary>
        public static OdataServiceSettings DefaultOdataServiceSettings => new OdataServiceSettings
        {
            ThrottleResilience = new ThrottleResilienceSettings
            {
                ThrottledResponseThreshold = MSAxConstants.DefaultThrottledResponseThreshold,
                ThrottledDownDuration = MSAxConstants.DefaultThrottledDownDuration,
                ThrottledDownRetryAfter = MSAxConstants.DefaultThrottledDownRetryAfter
            }
        };


        /// <summary>
        /// Supplies the base handler with Impl as the type to deserialize and
        /// msaxIntegratorSettings as the expected root element name.
        /// </summary>
        private sealed class Handler : ConfigSectionHandlerBase
        {
            protected override Type DeserializedType
            {
                get
                {
                    return typeof(AxSettings.Impl);
                }
            }

            protected override XmlRootAttribute Root
            {
                get
                {
                    return new XmlRootAttribute("msaxIntegratorSettings");
                }
            }
        }

        /// <summary>
        /// Holds the parsed section. Settings absent from the XML keep the field and property
        /// initializers, and the setters are private, so only ReadXml changes values after
        /// construction.
        /// </summary>
        public sealed class Impl : IXmlSerializable
        {
            private OdataServiceSettings _odataService;

            public Impl() { }
            /// <summary>
            /// Returns the object cached by ImplProvider, or a new default Impl on every call when
            /// GetSection returned null or an object of another type.
            /// </summary>
            internal static AxSettings.Impl Instance
            {
                get
                {
                    return AxSettings.Impl.ImplProvider.Instance ?? new AxSettings.Impl();
                }
            }

            #region Public Properties

            public AxCompanySettings[] Companies { get { return this._companies; } }

            public MSAxVersion AxVersion
            {
                get
                {
                    return this._axVersion;
                }
            }

            public string ServerInstance
            {
                get
                {
                    return this._serverInstance;
                }
            }

            public string WebServiceServer
            {
                get
                {
                    return this._webServiceServer;
                }
            }

            public int WebServicePort
            {
                get
                {
                    return this._webServicePort;
                }
            }

            public int NetTcpEndpointPort
            {
                get
                {
                    return this._netTcpEndpointPort;
                }
            }

            public bool WebServiceSSLEnabled
            {
                get
                {
                    return this._webServiceSSLEnabled;
                }
            }

            public OdataServiceSettings OdataService => this._odataService;

            public bool CompressConfigXmlEnabled
            {
                get
                {
                    return this._compressConfigXmlEnabled;
                }
            }

            /// <summary>
            /// Gets a Active Directory domain or workgroup name that should be used to authorize
            /// the connections over SOAP to Microsoft Dynamics AX.
            /// </summary>
            public string Auth_Domain { get; private set; }

            /// <summary>
            /// Gets an Active Directory name that should be used to authorize
            /// the SOAP connections to Microsoft Dynamics AX.
            /// </summary>
            public string Auth_UserName { get; private set; }

            /// <summary>
            /// Gets an Active Directory password that should be used to authorize
            /// the SOAP connections to Microsoft Dynamics AX.
            /// </summary>
            public string Auth_Password { get; private set; }

            public string OAuth_ClientId { get; private set; }

            public string OAuth_ClientSecret { get; private set; }

            public string OAuth_RedirectUri { get; private set; }

            public string OAuth_AuthUri { get; private set; }

            /// <summary>
            /// Gets a <see cref="AxClientSaveBehavior"/> enumeration value that identifies the strategy
            /// that should be used for saving client records to Microsoft Dynamics AX.
            /// </summary>
            public AxClientSaveBehavior SaveBehavior { get; private set; }
            public string NoteDelimiter { get; private set; }
            public string BomCleanupXsl { get; private set; }
            public string BomMaterialXsl { get; private set; }
            public string BomOperationXsl { get; private set; }

            public AxLineNumberBehavior AxLineNumberBehavior { get; private set; }

            public string ProductVariantFormat { get; private set; }
            public bool PerformLegacyVariantSearch { get; private set; }

            public int? StyleDimensionId { get; private set; }

            public string HcmWorkerId { get; private set; }
            /// <summary>
            /// When true, causes default product variants to be created (and associated with) the new or unique (non-variants) products within Microsoft Dynamics AX.
            /// </summary>
            public bool CreateDefaultProductVariants { get; private set; } = false;
            public int AxItemCreationConcurrencyLimit { get; private set; } = 25;

            #endregion



            /// <summary>
            /// Built from _companies on first access and then cached, and null when no
            /// companySettings element was read. Keys compare case-insensitively under the
            /// invariant culture, so "ABC" and "abc" collide. A duplicate name, or a company
            /// without a name attribute (a null key), makes ToDictionary throw.
            /// </summary>
            public Dictionary<string, IAxCompanySettings> DictCompany
            {
                get
                {
                    if (this._companies == null)
                        return null;

                    if (this._dictCompany == null)
                    {
                        this._dictCompany = this._companies.ToDictionary(
                            (c) => c.CompanyName, (c) => (IAxCompanySettings)c, StringComparer.InvariantCultureIgnoreCase);
                    }
                    return this._dictCompany;
                }
            }

            #region IXmlSerializable Implementation

            void IXmlSerializable.WriteXml(XmlWriter writer)
            {
            }

            /// <summary>
            /// Returns null, as IXmlSerializable implementations are expected to.
            /// </summary>
            System.Xml.Schema.XmlSchema IXmlSerializable.GetSchema()
            {
                return null;
            }

            /// <summary>
            /// Walks the following nodes in one flat loop instead of descending element by element.
            /// Non-element nodes and empty elements such as a self-closing tag are skipped, so
            /// those settings keep their defaults. For other elements the reader moves one node
            /// forward and takes that node's Value as the setting text. Errors from int.Parse,
            /// bool.Parse, Enum.Parse and the axVersion check propagate and abort the section read.
            /// </summary>
            void IXmlSerializable.ReadXml(XmlReader reader)
            {
                // ReadInnerXml and ReadOuterXml leave the reader on the node after the content
                // they consumed. This flag makes the loop handle that node instead of calling Read
                // and skipping past it.
                bool skipNextRead = false;
                while (skipNextRead || (reader.Read()))
                {
                    skipNextRead = false;

                    string elemName = reader.Name;

                    if ((XmlNodeType.Element != reader.NodeType) || reader.IsEmptyElement) continue;
                    else if ("companySettings" == elemName)
                    {
                        // ToArray runs the deferred company query once, so later reads through
                        // Companies and DictCompany reuse the same objects.
                        this._companies = AxCompanySettings.FromCompanySettingsXml(reader.ReadInnerXml()).ToArray();
                        skipNextRead = true;
                        continue;
                    }
                    // All others are simple elements

                    reader.Read();  // Read simple element value
                    // When the next node is an element rather than text, Value is empty. Only
                    // odataServiceSettings reads nested content.
                    string elemValue = reader.Value;
                    switch (elemName)
                    {
                        case "axVersion":
                            // GetAxVersionFromString maps unrecognized text to None, which is
                            // rejected here instead of being stored.
                            MSAxVersion axVersion = AxIdentifier.GetAxVersionFromString(elemValue);
                            if (axVersion == MSAxVersion.None)
                                throw new ArgumentException(string.Format("Invalid AX version specification: {0}", elemValue));
                            this._axVersion = axVersion;
                            break;
                        case "serverInstance":
                            this._serverInstance = elemValue;
                            break;
                        case "webServiceServer":
                            this._webServiceServer = elemValue;
                            break;
                        case "webServicePort":
                            // int.Parse throws FormatException on non-numeric text, which stops
                            // the whole section from loading.
                            this._webServicePort = int.Parse(elemValue);
                            break;
                        case "netTcpEndpointPort":
                            this._netTcpEndpointPort = int.Parse(elemValue);
                            break;
                        case "webServiceSSLEnabled":
                            this._webServiceSSLEnabled = bool.Parse(elemValue);
                            break;
                        case "odataServiceSettings":
                            this._odataService = new OdataServiceSettings();
                            // Takes the markup of the node the reader now stands on and
                            // deserializes it as ThrottleResilienceSettings. ReadOuterXml moves
                            // the reader past that node, hence skipNextRead.
                            var xml = reader.ReadOuterXml();
                            this._odataService.ThrottleResilience = Serializer.FromXml<ThrottleResilienceSettings>(xml);
                            skipNextRead = true;
                            break;
                        case "auth_domain":
                            this.Auth_Domain = elemValue;
                            break;
                        case "auth_userName":
                            this.Auth_UserName = elemValue;
                            break;
                        case "auth_password":
                            string decrypted;
                            var ok = StringEncryptor.TryDecrypt(elemValue, out decrypted);
                            if (ok)
                                this.Auth_Password = decrypted;
                            else
                            {
                                // Allow it to be a non-encrypted value
                                this.Auth_Password = elemValue;
                            }
                            break;
                        case "clientSaveBehavior":
                            // Enum.Parse is case-sensitive and throws ArgumentException for a name
                            // that is not a member. Numeric text is also accepted and cast as is.
                            this.SaveBehavior =
                                (AxClientSaveBehavior)Enum.Parse(typeof(AxClientSaveBehavior), elemValue);
                            break;
                        case "noteDelimiter":
                            this.NoteDelimiter = elemValue;
                            break;
                        case "compressConfigXml":
                            this._compressConfigXmlEnabled = bool.Parse(elemValue);
                            break;
                        case "bomCleanupXsl":
                            this.BomCleanupXsl = elemValue;
                            break;
                        case "bomMaterialXsl":
                            this.BomMaterialXsl = elemValue;
                            break;
                        case "bomOperationXsl":
                            this.BomOperationXsl = elemValue;
                            break;
                        case "axLineNumberBehavior":
                            this.AxLineNumberBehavior = (AxLineNumberBehavior)Enum.Parse(typeof(AxLineNumberBehavior), elemValue);
                            break;
                        case "productVariantFormat":
                            this.ProductVariantFormat = elemValue;
                            break;
                        case "performLegacyVariantSearch":
                            this.PerformLegacyVariantSearch = bool.Parse(elemValue);
                            break;
                        case "cfgRootUrl":
                            // DEPRECATED
                            break;
                        case "styleDimensionId":
                            // Non-integer text leaves StyleDimensionId null rather than failing.
                            int id = 0;
                            if (Int32.TryParse(elemValue, out id))
                            {
                                this.StyleDimensionId = id;
                            }
                            break;
                        case "hcmWorkerId":
                            this.HcmWorkerId = elemValue;
                            break;
                        case "createDefaultProductVariants":
                            bool createDefaultProductVariants = false;
                            // Only "true" or "false" in any case change the flag, and other text
                            // keeps the default false.
                            if (bool.TryParse(elemValue, out createDefaultProductVariants))
                            {
                                this.CreateDefaultProductVariants = createDefaultProductVariants;
                            }
                            break;
                        case "axItemCreationConcurrencyLimit":
                            int axItemCreationConcurrencyLimit;
                            // Invalid text keeps the initializer value of 25.
                            if (int.TryParse(elemValue, out axItemCreationConcurrencyLimit))
                            {
                                this.AxItemCreationConcurrencyLimit = axItemCreationConcurrencyLimit;
                            }
                            break;
                        case "oauth_ClientId":
                            this.OAuth_ClientId = elemValue;
                            break;
                        case "oauth_ClientSecret":
                            string decrypted2;
                            // Uses the same fallback as auth_password: the decrypted text when
                            // TryDecrypt succeeds, otherwise the configured text.
                            this.OAuth_ClientSecret = StringEncryptor.TryDecrypt(elemValue, out decrypted2)
                                ? decrypted2
                                : elemValue;
                            break;
                        case "oauth_RedirectUri":
                            this.OAuth_RedirectUri = elemValue;
                            break;
                        case "oauth_AuthUri":
                            this.OAuth_AuthUri = elemValue;
                            break;
                        default:
                            // Unrecognized elements are only logged at detailed verbosity, so a
                            // misspelled setting name leaves its default in place.
                            Log.Write(string.Format("Undocumented configuration setting detected: {0}", elemName), LogVerbosity.Detailed);
                            break;
                    }
                }
            }
            #endregion


            /// <summary>
            /// These values apply when the matching element is absent from the section.
            /// </summary>
            private MSAxVersion _axVersion = MSAxVersion.Ax2012;
            private string _serverInstance = MSAxConstants.DefaultServerInstance;
            private string _webServiceServer = MSAxConstants.DefaultWebServiceServer;
            private int _webServicePort = MSAxConstants.DefaultWebServicePort;
            private int _netTcpEndpointPort = MSAxConstants.DefaultNetTcpEndpointPort;
            private bool _webServiceSSLEnabled = false;
            private bool _compressConfigXmlEnabled = true;

            /// <summary>
            /// Stays null without a companySettings element, and DictCompany relies on that to
            /// return null.
            /// </summary>
            private AxCompanySettings[] _companies = null;
            private Dictionary<string, IAxCompanySettings> _dictCompany = null;

            /// <summary>
            /// The static field is initialized once by the runtime, and its result, null included,
            /// is reused on every later read, so a missing section is not looked up again.
            /// </summary>
            private class ImplProvider
            {
                internal static readonly Impl Instance = ConfigurationManager.GetSection("Renlerio/msaxIntegratorSettings") as Impl;
            }
        }
    }
    /// <summary>
    /// Each instance represents one default entry. The entityType, fieldId and fieldTypeName
    /// attributes identify the field, and each defaultValue child becomes an element of Values.
    /// </summary>
    public sealed class FieldDefaultInfo
    {
        private static readonly XName NodeName_defaultValue = XName.Get("defaultValue");

        private static readonly XName AttrName_entityType = XName.Get("entityType");
        private static readonly XName AttrName_fieldId = XName.Get("fieldId");
        private static readonly XName AttrName_fieldTypeName = XName.Get("fieldTypeName");

        public string EntityTypeWithHeir { get; set; }
        public string FieldName { get; set; }
        public string FieldTypeName { get; set; }
        public FieldDefaultValue[] Values { get; set; }

        private FieldDefaultInfo() { }

        /// <summary>
        /// Relies on Values being set, which FromXElement always does. An entry with no
        /// defaultValue children has an empty array, so HasValue is false.
        /// </summary>
        public bool HasValue { get { return ((this.Values.Length != 0) && (this.Values[0] != null)); } }

        #region Internal Methods

        /// <summary>
        /// Picks the first value in document order. The For attribute is not consulted here, so
        /// with values for "x" then "y" the "x" value is returned.
        /// </summary>
        internal FieldDefaultValue SelectValue()
        {
            FieldDefaultValue value = null;
            if (this.HasValue)
                value = this.Values[0];

            return value;
        }

        /// <summary>
        /// Missing attributes become null. A null entityType never matches in GetDefaultValue,
        /// because the enum name it is compared with is never null.
        /// </summary>
        internal static FieldDefaultInfo FromXElement(XElement defaultElem)
        {
            FieldDefaultInfo fieldDefault = new FieldDefaultInfo()
            {
                EntityTypeWithHeir = defaultElem.GetAttrValue(AttrName_entityType, (string)null),
                FieldName = defaultElem.GetAttrValue(AttrName_fieldId, (string)null),
                FieldTypeName = defaultElem.GetAttrValue(AttrName_fieldTypeName, (string)null)
            };

            var valueSetElems = defaultElem.Elements(NodeName_defaultValue);
            // Each value keeps a reference back to this entry through ParentDefault.
            var valueSets = valueSetElems.Select(v => FieldDefaultValue.FromXElement(fieldDefault, v));
            fieldDefault.Values = valueSets.ToArray();

            return fieldDefault;
        }

        #endregion
    }

    /// <summary>
    /// Each instance is one candidate value of a default entry, read from the value attribute and
    /// qualified by the optional for attribute.
    /// </summary>
    public sealed class FieldDefaultValue
    {
        private static readonly XName AttrName_value = XName.Get("value");
        private static readonly XName AttrName_for = XName.Get("for");

        public FieldDefaultInfo ParentDefault { get; private set; }

        public string For { get; private set; }
        public string Value { get; private set; }

        private FieldDefaultValue() { }

        #region Internal Methods

        internal static FieldDefaultValue FromXElement(FieldDefaultInfo parentDefault, XElement defaultValueElem)
        {
            FieldDefaultValue defaultValue = new FieldDefaultValue()
            {
                ParentDefault = parentDefault,
                For = defaultValueElem.GetAttrValue(AttrName_for, (string)null),
                Value = defaultValueElem.GetAttrValue(AttrName_value, (string)null),
            };

            return defaultValue;
        }

        #endregion
    }

    /// <summary>
    /// Maps a field identifier of one object type to the replacement name that GetMappedFieldName
    /// returns.
    /// </summary>
    public sealed class FieldNameMapping
    {
        private static readonly XName AttrName_objectType = XName.Get("objectType");
        private static readonly XName AttrName_fieldId = XName.Get("fieldId");
        private static readonly XName AttrName_fieldOverride = XName.Get("fieldOverride");

        public MSAxMappableObjectType ObjectType { get; private set; }
        public string OriginalFieldName { get; private set; }
        public string FieldNameReplacement { get; private set; }

        #region Internal Methods

        /// <summary>
        /// Enum.Parse throws ArgumentNullException when objectType is absent and ArgumentException
        /// when the text is not a member name or number, matching case-sensitively. A missing
        /// fieldId or fieldOverride becomes null, and a null fieldOverride is what
        /// GetMappedFieldName then returns.
        /// </summary>
        internal static FieldNameMapping FromXElement(XElement fieldMappingElem)
        {
            FieldNameMapping mapping = new FieldNameMapping()
            {
                ObjectType = (MSAxMappableObjectType)Enum.Parse(typeof(MSAxMappableObjectType),
                    fieldMappingElem.GetAttrValue(AttrName_objectType, (string)null)),
                OriginalFieldName = fieldMappingElem.GetAttrValue(AttrName_fieldId, (string)null),
                FieldNameReplacement = fieldMappingElem.GetAttrValue(AttrName_fieldOverride, (string)null),
            };

            return mapping;
        }
        #endregion
    }
}
