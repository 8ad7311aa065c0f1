using System.Net;
using System.Xml.Serialization;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Core.Network;
using Renlerio.MPC.Common.Integration.Salesforce.Configuration;

namespace Renlerio.MPC.Common.Integration.Salesforce
{
    /// <summary>
    /// A Salesforce target site: the org's API version, sandbox flag and connected app, written to
    /// the site file as XML elements; the user's credentials stay out of the file.
    /// </summary>
    public sealed class SalesforceIntegration : TargetSiteIntegrationBase
    {
        public SalesforceIntegration()
        {
            Version = SalesforceSettings.DefaultVersionString;
            IsSandbox = SalesforceSettings.DefaultIsSandbox;
            CompressConfigurations = SalesforceSettings.DefaultCompressConfigurations;
        }

        public override TargetSiteIntegrationBase Clone() => (SalesforceIntegration)MemberwiseClone();

        /// <summary>
        /// Replaces the connection settings with those of the Salesforce section of the web.config
        /// under <paramref name="rootRenlerioPath"/>.
        /// </summary>
        public override void InitFromConfig(string rootRenlerioPath)
        {
            var reader = (SalesforceConfigSettingsReader)ConfigSettingsReaderBase.GetSettingsReader(rootRenlerioPath, HostIntegrationType.Salesforce);
            var sfId = reader.GetSalesforceIdentifier();
            Version = sfId.VersionString;
            IsSandbox = sfId.IsSandbox;
            AppId = sfId.AppId;
            AppSecret = sfId.AppSecret;
            SecurityToken = sfId.SecurityToken;
            ServiceCredential = sfId.ServiceCredentials;
            ConfiguratorUrl = sfId.ConfiguratorRootUrl;
        }

        /// <summary>
        /// A new identifier for this site; changes made to it do not reach this integration.
        /// </summary>
        public SalesforceIdentifier CopySalesforceIdentifier()
            => new SalesforceIdentifier(Version, ServiceCredential, AppId, AppSecret, SecurityToken, IsSandbox)
            {
                ConfiguratorRootUrl = ConfiguratorUrl,
                ProxyCredential = ProxyCredential
            };

        #region XML serialization

        [XmlElement("version")]
        public string Version { get; set; }

        [XmlElement("isSandbox")]
        public bool IsSandbox { get; set; }

        [XmlElement("app_id")]
        public string AppId { get; set; }

        [XmlElement("app_secret")]
        public string AppSecret { get; set; }

        [XmlElement("configuratorUrl")]
        public string ConfiguratorUrl { get; set; }

        [XmlElement("compressConfigurations")]
        public bool CompressConfigurations { get; set; }

        [XmlIgnore]
        public override ProxyCredential ProxyCredential { get; set; }

        /// <summary> The user the site authenticates as; kept out of the site file. </summary>
        [XmlIgnore]
        public NetworkCredential ServiceCredential { get; set; }

        [XmlIgnore]
        public string SecurityToken { get; set; }

        #endregion

        #region TargetSiteIntegrationBase implementations

        [XmlIgnore]
        public override string FriendlyName => "Salesforce";

        /// <summary> Salesforce sites never redirect to another database. </summary>
        [XmlIgnore]
        public override bool SupportsDatabaseRedirection => false;

        public override void RetrieveTargetDatabaseInfo(DatabaseCredentials creds, int commandTimeout, out string targetDbServer, out string targetDbName)
        {
            targetDbServer = creds.Server;
            targetDbName = creds.Database;
        }

        #endregion
    }
}
