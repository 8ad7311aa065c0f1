/*
 * Exposes the NetSuite integrator settings from the "Renlerio/netSuiteIntegratorSettings"
 * configuration section as static read-only properties. The section's XML is mapped onto
 * NetSuiteSettingsImpl, whose constructor supplies a value for any element the section leaves out.
 * The nested Handler tells the shared section-handler base which type to produce. The section is
 * read once, on first use, and cached in ImplProvider; when it is absent, every static accessor
 * reads a freshly built default instance instead. Several flags are stored as text and only become
 * booleans through bool.Parse when read, and CreateIdentifier combines the values into a
 * NetSuiteIdentifier, decrypting the secret ones.
 */
using System;
using System.Configuration;
using System.Xml.Serialization;
using Renlerio.Common.Configuration;
using Renlerio.Common.Utility;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common.Integration.NetSuite.Broker;
using Renlerio.MPC.Common.Integration.NetSuite.Configuration;

namespace Renlerio.MPC.Common.Integration.NetSuite.Configuration
{
    public sealed class NetSuiteSettings
    {
        /// <summary>
        /// Supplies NetSuiteSettingsImpl as the type the handler base deserializes this section
        /// into.
        /// </summary>
        private sealed class Handler : ConfigSectionHandlerBase
        {
            protected override Type DeserializedType
            {
                get { return typeof (NetSuiteSettingsImpl); }
            }
        }

        /// <summary>
        /// Provides implementation of the NetSuite Integrator settings.
        /// </summary>
        [XmlRoot("netSuiteIntegratorSettings")]
        public sealed class NetSuiteSettingsImpl
        {
            /// <summary>
            /// Its static constructor runs the section lookup only once, the first time Instance is
            /// touched, so later reads do not go back to the configuration file.
            /// </summary>
            private sealed class ImplProvider
            {
                static ImplProvider()
                {
                    // The as cast leaves Instance null when the section is missing or was not
                    // produced as a NetSuiteSettingsImpl; the Instance property below replaces
                    // null with defaults.
                    Instance = ConfigurationManager.GetSection("Renlerio/netSuiteIntegratorSettings") as NetSuiteSettingsImpl;
                }

                internal static readonly NetSuiteSettingsImpl Instance;
            }

            internal static NetSuiteSettingsImpl Instance
            {
                // The fallback is not cached. With no section, every call builds and returns a new
                // default object, so any value assigned to it is lost on the next access.
                get { return ImplProvider.Instance ?? new NetSuiteSettingsImpl(); }
            }

            #region Ctor

            /// <summary>
            /// Only the VersionStr setter writes this field, because Version has no setter.
            /// </summary>
            private NsVersion _version;
            /// <summary>
            /// WebServiceAuthType and WebServiceAuthTypeStr both read and write this field, so
            /// whichever is set last decides the value.
            /// </summary>
            private WebServiceAuthType _webServiceAuthType;

            /// <summary>
            /// XmlSerializer calls this parameterless constructor before it applies the elements it
            /// finds, so these assignments become the values of any element missing from the
            /// section. PartnerId, IntegrationKey, IntegrationSecret and CompressConfigXML are not
            /// assigned here, so they stay null or false.
            /// </summary>
            public NetSuiteSettingsImpl()
            {
                // This goes through the VersionStr setter: "Ns2015.2" contains a dot, becomes
                // "Ns2015_2", and is then converted to an NsVersion value.
                VersionStr = NetSuiteIdentifier.Ns2015_2;
                Account = string.Empty;
                UserEmail = string.Empty;
                Password = string.Empty;
                ConsumerKey = string.Empty;
                SharedSecret = string.Empty;
                TokenKey = string.Empty;
                TokenSecret = string.Empty;
                ConfiguratorRootUrl = string.Empty;
                // These flags are kept as text and parsed by bool.Parse each time they are read.
                // The section must hold "true" or "false" (case is ignored); any other text, an
                // empty element included, throws FormatException when the flag is read, not when
                // the file is loaded.
                RetrieveProductIds = "true";
                CreateMissingProducts = "false";
                // The enum is qualified with the namespace segment because the property being set
                // has the same name as its enum type.
                CreateDefaultAssembliesBehavior = Configuration.CreateDefaultAssembliesBehavior.Disabled;
                ValidateNetSuiteUser = "true";
                RequiredItem = "Renlerio Default";
                IsSandbox = "false";
                IsBeta = "false";
                DeleteExistingWorkorders = "true";
                UseItemCache = "true";
                // Connection limits default to one and the timeout to 15. These are int elements,
                // so XmlSerializer rejects non-numeric text while the section is being
                // deserialized.
                MaxConcurrentConnections = 1;
                MaxConcurrentConnectionsPerSession = 1;
                ConnectionTimeout = 15;
                WorkorderRequiredItem = "";
                WorkorderBehavior = Configuration.WorkorderBehavior.Clear;
                RouteCreateBehavior = Configuration.RouteCreateBehavior.Default;
                WebServiceAuthType = Configuration.WebServiceAuthType.ServiceCredentials;
            }
            #endregion

            #region Accessor properties

            /// <summary>
            /// Left out of the XML because only its string form, VersionStr, maps to the nsVersion
            /// element.
            /// </summary>
            [XmlIgnore]
            public NsVersion Version
            {
                get { return _version; }
            }

            [XmlElement("nsVersion")]
            public string VersionStr
            {
                get { return _version.ToStringValue(); }
                set
                {
                    // eConfig app backwards compat; if the version is specified as a dotted value, convert it to enum form
                    // ex: Ns2015.2 => Ns2015_2
                    if (!string.IsNullOrEmpty(value) && value.Contains("."))
                    {
                        // For example, "Ns2016.1" becomes "Ns2016_1" before ToEnumValue converts
                        // it, with NsVersion.None passed alongside.
                        _version = value.Replace(".", "_").ToEnumValue(NsVersion.None, false);
                    }
                    else
                    {
                        // Undotted text is converted as written; null and empty strings also take
                        // this branch.
                        _version = value.ToEnumValue(NsVersion.None, false);
                    }
                }
            }

            [XmlElement("auth_account")]
            public string Account { get; set; }

            [XmlElement("auth_userEmail")]
            public string UserEmail { get; set; }

            /// <summary>
            /// Password, SharedSecret, TokenSecret and IntegrationSecret are held exactly as
            /// written in the file; CreateIdentifier passes each one through
            /// StringEncryptor.Decrypt before use.
            /// </summary>
            [XmlElement("auth_password")]
            public string Password { get; set; }

            /// <summary> The partner id sent in single sign-on passports. </summary>
            [XmlElement("partnerId")]
            public string PartnerId { get; set; }

            [XmlElement("nsConsumerKey")]
            public string ConsumerKey { get; set; }

            [XmlElement("nsSharedSecret")]
            public string SharedSecret { get; set; }

            [XmlElement("nsTokenKey")]
            public string TokenKey { get; set; }

            [XmlElement("nsTokenSecret")]
            public string TokenSecret { get; set; }

            [XmlElement("nsIntegrationKey")]
            public string IntegrationKey { get; set; }

            [XmlElement("nsIntegrationSecret")]
            public string IntegrationSecret { get; set; }

            [XmlElement("cfgRootUrl")]
            public string ConfiguratorRootUrl { get; set; }

            /// <summary>
            /// Because this is typed bool, XmlSerializer parses it on load, and it is false when
            /// absent, unlike the string flags around it.
            /// </summary>
            [XmlElement("compressConfigXml")]
            public bool CompressConfigXML { get; set; }

            [XmlElement("retrieveProductIds")]
            public string RetrieveProductIds { get; set; }

            [XmlElement("createMissingProducts")]
            public string CreateMissingProducts { get; set; }

            /// <summary>
            /// XmlSerializer matches enum elements against the enum's member names, so an unknown
            /// value fails deserialization.
            /// </summary>
            [XmlElement("createDefaultAssembliesBehavior")]
            public CreateDefaultAssembliesBehavior CreateDefaultAssembliesBehavior { get; set; }

            [XmlElement("useItemCache")]
            public string UseItemCache { get; set; }

            [XmlElement("maxConcurrentConnections")]
            public int MaxConcurrentConnections { get; set; }

            [XmlElement("maxConcurrentConnectionsPerSession")]
            public int MaxConcurrentConnectionsPerSession { get; set; }

            [XmlElement("connectionTimeout")]
            public int ConnectionTimeout { get; set; }

            /// <summary>
            /// IsSandbox, IsBeta and DeleteExistingWorkorders have no parsed counterpart in this
            /// class; the outer NetSuiteSettings applies bool.Parse to them instead.
            /// </summary>
            [XmlElement("issandbox")]
            public string IsSandbox { get; set; }

            [XmlElement("isbeta")]
            public string IsBeta { get; set; }

            [XmlElement("deleteExistingWorkorders")]
            public string DeleteExistingWorkorders { get; set; }


            [XmlElement("validateNetSuiteUser")]
            public string ValidateNetSuiteUser { get; set; }

            [XmlElement("requiredItem")]
            public string RequiredItem { get; set; }

            /// <summary>
            /// Defaults to an empty string, while RequiredItem has a non-empty default.
            /// </summary>
            [XmlElement("workorderRequiredItem")]
            public string WorkorderRequiredItem { get; set; }

            [XmlElement("workorderBehavior")]
            public WorkorderBehavior WorkorderBehavior { get; set; }

            [XmlElement("routeCreateBehavior")]
            public RouteCreateBehavior RouteCreateBehavior { get; set; }
            #endregion

            #region Not serialized to XML

            /// <summary>
            /// True if the RetrieveProductIds setting is set to true in the configuration file; false otherwise.
            /// </summary>
            [XmlIgnore]
            public bool RetrieveProductIdsEnabled
            {
                // Parsed again on every read and never cached; the same holds for the three
                // Enabled properties below.
                get { return bool.Parse(RetrieveProductIds); }
            }

            /// <summary>
            /// True if the CreateMissingProducts setting is set to true in the configuration file; false otherwise.
            /// </summary>
            [XmlIgnore]
            public bool CreateMissingProductsEnabled
            {
                get { return bool.Parse(CreateMissingProducts); }
            }

            /// <summary>
            /// True if the ValidateNetSuiteUser setting is set to true in the configuration file; false otherwise.
            /// </summary>
            [XmlIgnore]
            public bool ValidateNetSuiteUserEnabled
            {
                get { return bool.Parse(ValidateNetSuiteUser); }
            }

            /// <summary>
            /// True if the UseItemCache setting is set to true in the configuration file; false otherwise.
            /// </summary>
            [XmlIgnore]
            public bool UseItemCacheEnabled
            {
                get { return bool.Parse(UseItemCache); }
            }

            /// <summary>
            /// This property has no XML attribute, so XmlSerializer also maps it as an element
            /// named after the property. Both it and WebServiceAuthTypeStr write the same field.
            /// </summary>
            public WebServiceAuthType WebServiceAuthType
            {
                get => _webServiceAuthType;
                set => _webServiceAuthType = value;
            }

            [XmlElement("webServiceAuthType")]
            public string WebServiceAuthTypeStr
            {
                get { return _webServiceAuthType.ToStringValue(); }
                // The conversion is given ServiceCredentials, the same default the constructor
                // sets.
                set { _webServiceAuthType = value.ToEnumValue(WebServiceAuthType.ServiceCredentials, true); }
            }

            #endregion
        }

        #region Accessor properties

        /// <summary>
        /// Private, so the class is used only through its static members.
        /// </summary>
        private NetSuiteSettings() { }

        public static NsVersion Version
        {
            // Each static property reads NetSuiteSettingsImpl.Instance afresh. With the section
            // present, that is the single cached object; without it, a new default object on every
            // call.
            get { return NetSuiteSettingsImpl.Instance.Version; }
        }

        public static string Account
        {
            get { return NetSuiteSettingsImpl.Instance.Account; }
        }

        public static string UserEmail
        {
            get { return NetSuiteSettingsImpl.Instance.UserEmail; }
        }

        public static string Password
        {
            get { return NetSuiteSettingsImpl.Instance.Password; }
        }

        public static string PartnerId
        {
            get { return NetSuiteSettingsImpl.Instance.PartnerId; }
        }

        public static string ConsumerKey
        {
            get { return NetSuiteSettingsImpl.Instance.ConsumerKey; }
        }

        public static string SharedSecret
        {
            get { return NetSuiteSettingsImpl.Instance.SharedSecret; }
        }

        public static string IntegrationKey
        {
            get { return NetSuiteSettingsImpl.Instance.IntegrationKey; }
        }

        public static string IntegrationSecret
        {
            get { return NetSuiteSettingsImpl.Instance.IntegrationSecret; }
        }

        public static string TokenKey
        {
            get { return NetSuiteSettingsImpl.Instance.TokenKey; }
        }

        public static string TokenSecret
        {
            get { return NetSuiteSettingsImpl.Instance.TokenSecret; }
        }

        public static string ConfiguratorRootUrl
        {
            get { return NetSuiteSettingsImpl.Instance.ConfiguratorRootUrl; }
        }

        public static bool CompressConfigXML
        {
            get { return NetSuiteSettingsImpl.Instance.CompressConfigXML; }
        }

        public static string RequiredItem
        {
            get { return NetSuiteSettingsImpl.Instance.RequiredItem; }
        }

        /// <summary>
        /// These forward to the Impl parsing, so a malformed flag throws here, at the caller.
        /// </summary>
        public static bool RetrieveProductIdsEnabled
        {
            get { return NetSuiteSettingsImpl.Instance.RetrieveProductIdsEnabled; }
        }

        public static bool CreateMissingProductsEnabled
        {
            get { return NetSuiteSettingsImpl.Instance.CreateMissingProductsEnabled; }
        }

        public static CreateDefaultAssembliesBehavior CreateDefaultAssembliesBehavior
        {
            get { return NetSuiteSettingsImpl.Instance.CreateDefaultAssembliesBehavior; }
        }

        public static bool ValidateNetSuiteUserEnabled
        {
            get { return NetSuiteSettingsImpl.Instance.ValidateNetSuiteUserEnabled; }
        }

        public static bool UseItemCacheEnabled
        {
            get { return NetSuiteSettingsImpl.Instance.UseItemCacheEnabled; }
        }

        public static int MaxConcurrentConnections
        {
            get { return NetSuiteSettingsImpl.Instance.MaxConcurrentConnections; }
        }

        public static int MaxConcurrentConnectionsPerSession
        {
            get { return NetSuiteSettingsImpl.Instance.MaxConcurrentConnectionsPerSession; }
        }

        public static int ConnectionTimeout
        {
            get { return NetSuiteSettingsImpl.Instance.ConnectionTimeout; }
        }

        public static bool IsSandbox
        {
            // Parsed here rather than in the Impl class, so text other than "true" or "false"
            // throws FormatException on every read.
            get { return bool.Parse(NetSuiteSettingsImpl.Instance.IsSandbox); }
        }

        public static bool IsBeta
        {
            get { return bool.Parse(NetSuiteSettingsImpl.Instance.IsBeta); }
        }

        public static string WorkorderRequiredItem
        {
            get { return NetSuiteSettingsImpl.Instance.WorkorderRequiredItem; }
        }

        public static WorkorderBehavior WorkorderBehavior
        {
            get { return NetSuiteSettingsImpl.Instance.WorkorderBehavior; }
        }

        public static bool DeleteExistingWorkorders
        {
            // This is true when the element is absent, from the constructor default "true".
            get { return bool.Parse(NetSuiteSettingsImpl.Instance.DeleteExistingWorkorders); }
        }

        public static RouteCreateBehavior RouteCreateBehavior
        {
            get { return NetSuiteSettingsImpl.Instance.RouteCreateBehavior; }
        }

        /// <summary>
        /// Returns the field shared by both Impl auth-type properties, which is ServiceCredentials
        /// unless the section sets another value.
        /// </summary>
        public static WebServiceAuthType WebServiceAuthType
        {
            get { return NetSuiteSettingsImpl.Instance.WebServiceAuthType; }
        }

        #endregion

        #region Other utility methods
        /// <summary>
        /// Instantiate a new <see cref="NetSuiteIdentifier"/> based on the settings loaded in this instance.
        /// </summary>
        /// <returns>A new <see cref="NetSuiteIdentifier"/> based on the settings loaded in this instance.</returns>
        public static INetSuiteIdentifier CreateIdentifier()
        {
            // Builds the identifier with the 13-argument constructor. The four secret values are
            // decrypted, while account, email and keys pass through unchanged and the role ID is
            // left empty. ConfiguratorRootUrl goes through the identifier's setter, which applies
            // TrimSlash. IsSandbox and IsBeta are parsed during this call, so a malformed flag
            // makes it throw before any identifier is returned.
            return new NetSuiteIdentifier(Version, Account, UserEmail, StringEncryptor.Decrypt(Password), ConsumerKey, StringEncryptor.Decrypt(SharedSecret), IsSandbox, IsBeta, string.Empty, TokenKey, StringEncryptor.Decrypt(TokenSecret), IntegrationKey, StringEncryptor.Decrypt(IntegrationSecret)) { ConfiguratorRootUrl = ConfiguratorRootUrl };
        }

        #endregion
    }
}
