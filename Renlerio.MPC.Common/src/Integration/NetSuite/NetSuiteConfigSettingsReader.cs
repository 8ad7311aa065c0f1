/*
 * Reads NetSuite connection settings from an XML settings node once, in the constructor, and keeps
 * them in a single NetSuiteIdentifier. Each setting falls back to a default when its node is
 * absent, and the stored password is decrypted before use. The read-only properties and
 * GetNetSuiteIdentifier all read from that one identifier.
 */
using Renlerio.Common.Utility;
using System;
using System.Xml.XPath;
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Xml;

namespace Renlerio.MPC.Common.Integration.NetSuite
{
    public class NetSuiteConfigSettingsReader : ConfigSettingsReaderBase
    {
        private readonly NetSuiteIdentifier _nsId;

        /// <summary>
        /// With no navigator, a default-constructed identifier is kept so the properties still have
        /// an object to read from.
        /// </summary>
        internal NetSuiteConfigSettingsReader(string configPath, XPathNavigator nav) : base(configPath, nav)
        {
            if (nav != null)
            {
                var nsVersionStr = XmlCommon.GetNodeValue(nav, "nsVersion", "Ns2012.2");
                var account = XmlCommon.GetNodeValue(nav, "auth_account", null as string);
                var userEmail = XmlCommon.GetNodeValue(nav, "auth_userEmail", null as string);
                var password = XmlCommon.GetNodeValue(nav, "auth_password", null as string);
                var cfgRootUrl = XmlCommon.GetNodeValue(nav, "cfgRootUrl", null as string);
                var sandbox = XmlCommon.GetNodeValue(nav, "issandbox", false);
                var beta = XmlCommon.GetNodeValue(nav, "isbeta", false);

                // The configured password is stored encrypted; decryption is skipped when the node
                // is missing, so a null password stays null.
                if (null != password) password = StringEncryptor.Decrypt(password);                

                _nsId = new NetSuiteIdentifier(nsVersionStr.ToEnumValue(NsVersion.Ns2012_2),
                                         account, userEmail, password, sandbox, beta, string.Empty);
                _nsId.ConfiguratorRootUrl = cfgRootUrl;
            }
            else
            {
                _nsId = new NetSuiteIdentifier();
            }
        }

        public NetSuiteIdentifier GetNetSuiteIdentifier()
        {
            // Callers get the result of Clone rather than the identifier the reader holds.
            var result = _nsId.Clone();
            return result;
        }

        public NsVersion NsVersion { get { return _nsId.Version; } }

        public string ConfiguratorRootUrl { get { return _nsId.ConfiguratorRootUrl; } }

        public string Account { get { return _nsId.Account; } }

        public bool IsSandbox { get { return _nsId.IsSandbox; } }

        public bool IsBeta { get { return _nsId.IsBeta; } }
    }
}
