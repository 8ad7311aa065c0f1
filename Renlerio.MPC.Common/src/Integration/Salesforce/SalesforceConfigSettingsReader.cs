using System.Net;
using System.Xml.XPath;
using Renlerio.Common.Utility;
using Renlerio.Core.Utility.Xml;

namespace Renlerio.MPC.Common.Integration.Salesforce
{
    /// <summary>
    /// Reads the Salesforce connection settings (the salesforceIntegratorSettings section) from
    /// the config node. A null navigator gives an identifier with the default version.
    /// </summary>
    public class SalesforceConfigSettingsReader : ConfigSettingsReaderBase
    {
        private readonly SalesforceIdentifier _sfId;

        internal SalesforceConfigSettingsReader(string configPath, XPathNavigator nav) : base(configPath, nav)
        {
            if (nav != null)
            {
                // SalesforceSettings matches element names in any case; the unions accept both spellings seen in configs.
                var version = XmlCommon.GetNodeValue(nav, "version", Configuration.SalesforceSettings.DefaultVersionString);
                var isSandbox = XmlCommon.GetNodeValue(nav, "isSandbox|issandbox", Configuration.SalesforceSettings.DefaultIsSandbox);
                var userName = XmlCommon.GetNodeValue(nav, "auth_username", null as string);
                // Secrets may be stored encrypted or as plain text.
                var password = decrypt(XmlCommon.GetNodeValue(nav, "auth_password", null as string));
                var securityToken = decrypt(XmlCommon.GetNodeValue(nav, "auth_securityToken|auth_securitytoken", null as string));
                var appId = XmlCommon.GetNodeValue(nav, "app_id", null as string);
                var appSecret = decrypt(XmlCommon.GetNodeValue(nav, "app_secret", null as string));

                _sfId = new SalesforceIdentifier(version, userName == null ? null : new NetworkCredential(userName, password),
                    appId, appSecret, securityToken, isSandbox)
                {
                    ConfiguratorRootUrl = XmlCommon.GetNodeValue(nav, "cfgRootUrl|cfgrooturl", null as string)
                };
            }
            else
            {
                _sfId = new SalesforceIdentifier(Configuration.SalesforceSettings.DefaultVersionString, null, Configuration.SalesforceSettings.DefaultIsSandbox);
            }
        }

        private static string decrypt(string value)
            => value != null && StringEncryptor.TryDecrypt(value, out var plain) ? plain : value;

        /// <summary> Returns a clone, so callers cannot change the reader's stored identifier. </summary>
        public SalesforceIdentifier GetSalesforceIdentifier() => _sfId.Clone();

        public string VersionString => _sfId.VersionString;

        public string ConfiguratorRootUrl => _sfId.ConfiguratorRootUrl;

        public bool IsSandbox => _sfId.IsSandbox;
    }
}
