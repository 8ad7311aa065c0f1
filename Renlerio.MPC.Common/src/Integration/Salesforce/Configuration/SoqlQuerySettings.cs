/*
 * Exposes the soqlquery configuration section through static properties, reading it into
 * SoqlQuerySettingsImpl, whose XML attributes map the element names. IsSalesforceWebsite does not
 * come from that section: each Impl constructor sets it from whether the separate
 * salesforceIntegratorSettings section can be obtained. HasCredentials requires the user name,
 * password, consumer key, consumer secret and API version, but not the token endpoint.
 */
namespace Renlerio.MPC.Common.Integration.Salesforce.Configuration
{
    using Renlerio.Common.Configuration;
    using Renlerio.Common.Utility;
    using System;
    using System.Configuration;
    using System.Xml.Serialization;

    /// <summary>
    /// Static facade over the "Renlerio/soqlquery" section; every property reads through
    /// SoqlQuerySettingsImpl.Instance.
    /// </summary>
    public sealed class SoqlQuerySettings
    {
        /// <summary>
        /// No instances are created; all access goes through the static members.
        /// </summary>
        private SoqlQuerySettings()
        {
        }

        public static bool IsSalesforceWebsite => SoqlQuerySettingsImpl.Instance.IsSalesforceWebsite;

        public static string UserName => SoqlQuerySettingsImpl.Instance.UserName;

        public static string Password => SoqlQuerySettingsImpl.Instance.Password;

        public static string ConsumerKey => SoqlQuerySettingsImpl.Instance.ConsumerKey;

        public static string ConsumerSecret => SoqlQuerySettingsImpl.Instance.ConsumerSecret;

        public static string ApiVersion => SoqlQuerySettingsImpl.Instance.ApiVersion;

        public static string TokenRequestEndpointUrl => SoqlQuerySettingsImpl.Instance.TokenRequestEndpointUrl;

        public static bool HasCredentials
        {
            get
            {
                if (string.IsNullOrEmpty(UserName)) return false;
                else if (string.IsNullOrEmpty(Password)) return false;
                else if (string.IsNullOrEmpty(ConsumerKey)) return false;
                else if (string.IsNullOrEmpty(ConsumerSecret)) return false;
                else if (string.IsNullOrEmpty(ApiVersion)) return false;
                else return true;
            }
        }

        private sealed class Handler : ConfigSectionHandlerBase
        {
            protected override System.Type DeserializedType => typeof(SoqlQuerySettingsImpl);
        }

        [XmlRoot("soqlquery")]
        public sealed class SoqlQuerySettingsImpl
        {
            private readonly bool _isSalesforceWebsite;

            /// <summary>
            /// When the section is absent, a new default instance is built on every access. Each
            /// property read then repeats the constructor's section lookup and yields null strings.
            /// </summary>
            internal static SoqlQuerySettingsImpl Instance => ImplProvider.Instance ?? new SoqlQuerySettingsImpl();

            public SoqlQuerySettingsImpl()
            {
                try
                {
                    // The cast throws if that section is of some other type, and GetSection can
                    // throw on bad configuration; both cases are caught and read as false.
                    var cfg = (SalesforceSettings.Impl)ConfigurationManager.GetSection("Renlerio/salesforceIntegratorSettings");
                    _isSalesforceWebsite = cfg != null;
                }
                catch (Exception)
                {
                    _isSalesforceWebsite = false;
                }
            }

            public bool IsSalesforceWebsite => _isSalesforceWebsite;

            [XmlElement("userName")]
            public string UserName { get; set; }

            private string _password;
            [XmlElement("password")]
            public string Password
            {
                get => _password;
                // Only a value that TryDecrypt accepts is stored. Any other value leaves the field
                // as it was, which is null on a fresh instance, so a plain-text password reads
                // back as null.
                set { _password = ((true == StringEncryptor.TryDecrypt(value, out string sRtn)) ? sRtn : _password); }
            }

            [XmlElement("consumerKey")]
            public string ConsumerKey { get; set; }

            private string _consumerSecret;
            [XmlElement("consumerSecret")]
            public string ConsumerSecret
            {
                get => _consumerSecret;
                // Same rule as Password: a consumer secret that TryDecrypt does not accept is not
                // stored.
                set { _consumerSecret = (true == StringEncryptor.TryDecrypt(value, out string sRtn)) ? sRtn : _consumerSecret; }
            }

            [XmlElement("apiVersion")]
            public string ApiVersion { get; set; }

            [XmlElement("tokenRequestEndpointUrl")]
            public string TokenRequestEndpointUrl { get; set; }

            private class ImplProvider
            {
                /// <summary>
                /// Read once, when this nested type is initialized; it is null when the section is
                /// missing or of another type, and Instance handles that case.
                /// </summary>
                internal static readonly SoqlQuerySettingsImpl Instance = ConfigurationManager.GetSection("Renlerio/soqlquery") as SoqlQuerySettingsImpl;
            }
        }
    }
}
