/*
 * Exposes the generic integrator's connection and credential settings as static properties backed
 * by a single Impl. Impl is either set through setInstance or loaded once from the
 * Renlerio/genericIntegratorSettings configuration section, whose handler deserializes it through
 * ReadXml. ReadXml keeps the text of known elements and decrypts the client secret and password
 * when decryption succeeds. The Has* properties tell which credential fields are non-empty.
 */
using System;
using System.Configuration;
using System.Xml;
using Renlerio.Core.Network.Security;
using Renlerio.Common.Configuration;
using Renlerio.Common.Utility;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Renlerio.MPC.Common.Integration.GenericIntegrator.Configuration {
    public sealed class GenericIntegratorSettings {
        private GenericIntegratorSettings() { }

        /// <summary>
        /// Instance is null when the section is missing or is not an Impl; the getters below then
        /// throw NullReferenceException, so this is the check to make first.
        /// </summary>
        public static bool SectionExists => Impl.Instance != null;
        /// <summary>
        /// Checks only the user name, not the password or client id.
        /// </summary>
        public static bool HasCredentials => !string.IsNullOrEmpty(GenericIntegratorSettings.Auth_UserName);
        /// <summary>
        /// True only when client id, client secret, user name and password are all non-empty.
        /// </summary>
        public static bool HasAuthCredentials => HasAuthClientCredentials && HasAuthUserNamePasswordCredentials;
        public static bool HasAuthClientCredentials {
            get {
                if (string.IsNullOrEmpty(GenericIntegratorSettings.Auth_ClientId)) return false;
                if (string.IsNullOrEmpty(GenericIntegratorSettings.Auth_ClientSecret)) return false;
                return true;
            }
        }
        public static bool HasAuthUserNamePasswordCredentials {
            get {
                if (string.IsNullOrEmpty(GenericIntegratorSettings.Auth_ClientId)) return false;
                if (string.IsNullOrEmpty(GenericIntegratorSettings.Auth_UserName)) return false;
                if (string.IsNullOrEmpty(GenericIntegratorSettings.Auth_Password)) return false;
                return true;
            }
        }
        /// <summary>
        /// Does not check any Has* property; empty or null fields are passed through unchanged.
        /// </summary>
        public static IAuthCredential GetAuthCredentials() =>
            new UserNamePasswordCredential(GenericIntegratorSettings.Auth_UserName, GenericIntegratorSettings.Auth_Password, null);
        public static string TokenEndpointUrl => Impl.Instance.TokenEndpointUrl;
        public static string Auth_ClientId => Impl.Instance.OAuth_ClientId;
        public static string Auth_ClientSecret => Impl.Instance.OAuth_ClientSecret;
        public static string Auth_UserName => Impl.Instance.Auth_UserName;
        public static string Auth_Password => Impl.Instance.Auth_Password;
        public static string IntegrationApiUrl => Impl.Instance.IntegrationApiUrl;

        private sealed class Handler : ConfigSectionHandlerBase {
            protected override Type DeserializedType => typeof(Impl);
            protected override XmlRootAttribute Root => new XmlRootAttribute("genericIntegratorSettings");
        }

        [XmlRoot("genericIntegratorSettings")]
        public sealed class Impl : IXmlSerializable {
            private static Impl _instance = default(Impl);
            /// <summary>
            /// An instance set through setInstance takes precedence; setInstance(null) falls back
            /// to the one loaded from configuration.
            /// </summary>
            internal static Impl Instance => _instance ?? ImplProvider.Instance;
            public static void setInstance(Impl instance) => _instance = instance;
            /// <summary>
            /// The explicit static constructor keeps the section from being read until Instance is
            /// first reached, and the result is then kept for the life of the process.
            /// </summary>
            private class ImplProvider {
                static ImplProvider() { }
                internal static readonly Impl Instance
                    = ConfigurationManager.GetSection("Renlerio/genericIntegratorSettings") as Impl;
            }

            private string _auth_ClientId;
            private string _auth_ClientSecret;
            private string _auth_UserName;
            private string _auth_Password;
            private string _tokenEndpointUrl;
            private string _integrationApiUrl;

            public string OAuth_ClientId => this._auth_ClientId;
            public string OAuth_ClientSecret => this._auth_ClientSecret;
            public string Auth_UserName => this._auth_UserName;
            public string Auth_Password => this._auth_Password;
            public string TokenEndpointUrl => this._tokenEndpointUrl;
            public string IntegrationApiUrl => this._integrationApiUrl;

            void IXmlSerializable.WriteXml(XmlWriter writer) {
            }

            XmlSchema IXmlSerializable.GetSchema() {
                return null;
            }

            /// <summary>
            /// Loops until the reader has no more nodes. For each non-empty element it steps to the
            /// next node and takes its Value, so &lt;auth_userName&gt;svc&lt;/auth_userName&gt;
            /// yields svc; self-closing elements are skipped and leave the field null.
            /// </summary>
            void IXmlSerializable.ReadXml(XmlReader reader) {
                while (true) {
                    if (!reader.Read()) break;

                    // Taken before the Read below, which moves the reader onto the text node and
                    // would change Name.
                    var elementName = reader.Name;

                    if (reader.NodeType != XmlNodeType.Element) continue;
                    if (reader.IsEmptyElement) continue;

                    reader.Read();
                    var text = reader.Value;

                    switch (elementName) {
                        case "oauth_ClientId":
                            _auth_ClientId = text;
                            break;
                        case "oauth_ClientSecret":
                            // When TryDecrypt fails the raw text is kept, so the value may be
                            // stored either encrypted or plain.
                            _auth_ClientSecret = StringEncryptor.TryDecrypt(text, out string decryptedClientSecret) ? decryptedClientSecret : text;
                            break;
                        case "auth_userName":
                            this._auth_UserName = text;
                            break;
                        case "auth_password":
                            this._auth_Password = StringEncryptor.TryDecrypt(text, out string decryptedPassword) ? decryptedPassword : text;
                            break;
                        case "tokenEndpointUrl":
                            this._tokenEndpointUrl = text;
                            break;
                        case "integrationApiUrl":
                            this._integrationApiUrl = text;
                            break;
                        default:
                            // Unknown names are only logged at Debug level and otherwise ignored.
                            Log.Write($"Undocumented or unknown configuration setting detected: {elementName}", LogVerbosity.Debug);
                            break;
                    }
                }
            }
        }
    }
}
