using System.Configuration;
using System.Net;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Core.Network;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common.Integration.NetSuite.Configuration;
using NetSuiteSettings = Renlerio.MPC.Common.Integration.NetSuite.Configuration.NetSuiteSettings;

namespace Renlerio.MPC.Common.Integration.NetSuite
{
    /// <summary>
    /// Wraps a NetSuiteIdentifier and exposes its fields as XML elements. Every property reads and
    /// writes through the private _nsId, so the identifier is the single store of state.
    /// </summary>
    public sealed class NetSuiteIntegration : TargetSiteIntegrationBase
    {
        public override TargetSiteIntegrationBase Clone()
        {
            // The identifier is cloned so the copy and the original never share one mutable _nsId;
            // editing one leaves the other unchanged.
            return new NetSuiteIntegration {_nsId = _nsId.Clone()};
        }

        public override void InitFromConfig(string rootRenlerioPath)
        {
            // The cast assumes GetSettingsReader returns a NetSuiteConfigSettingsReader for
            // HostIntegrationType.NetSuite. Any other reader type throws InvalidCastException
            // here.
            NetSuiteConfigSettingsReader reader = (NetSuiteConfigSettingsReader)ConfigSettingsReaderBase.GetSettingsReader(rootRenlerioPath, HostIntegrationType.NetSuite);
            // This replaces the whole identifier, so values set earlier through the properties are
            // discarded.
            _nsId = reader.GetNetSuiteIdentifier();
        }

        /// <summary>
        /// Returns a clone of this integration's <see cref="NetSuiteIdentifier"/>.
        /// </summary>
        /// <returns>A clone of this integration's <see cref="NetSuiteIdentifier"/>.</returns>
        public NetSuiteIdentifier CopyNetSuiteIdentifier()
        {
            // Callers get a copy, so changes they make do not reach this integration's state.
            return _nsId.Clone();
        }

        #region XML serialization

        /// <summary>
        /// The NetSuite version.
        /// </summary>
        [System.Xml.Serialization.XmlElement("version")]
        public NsVersion Version
        {
            get { return _nsId.Version; }
            set { _nsId.Version = value; }
        }

        /// <summary>
        /// The NetSuite account.
        /// </summary>
        [System.Xml.Serialization.XmlElement("account")]
        public string Account
        {
            get { return _nsId.Account; }
            set { _nsId.Account = value; }
        }

        /// <summary>
        /// The URL of the Renlerio Configurator.
        /// </summary>
        [System.Xml.Serialization.XmlElement("configuratorUrl")]
        public string ConfiguratorUrl
        {
            get { return _nsId.ConfiguratorRootUrl; }
            // The identifier's setter trims a trailing slash and calls TrimSlash on the value, so
            // a null assignment depends on how TrimSlash handles null.
            set { _nsId.ConfiguratorRootUrl = value; }
        }

        /// <summary>
        /// If true, indicates that the provided NS credentials correspond to a sandbox account.
        /// </summary>
        [System.Xml.Serialization.XmlElement("isSandbox")]
        public bool IsSandbox
        {
            get { return _nsId.IsSandbox; }
            set { _nsId.IsSandbox = value; }
        }

        /// <summary>
        /// If true, indicates that the provided NS credentials correspond to a beta account.
        /// </summary>
        [System.Xml.Serialization.XmlElement("isBeta")]
        public bool IsBeta
        {
            get { return _nsId.IsBeta; }
            set { _nsId.IsBeta = value; }
        }

        /// <summary>
        /// Credentials (if any) to use to connect to a proxy server that may be required to do NetSuite web service calls.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public override ProxyCredential ProxyCredential
        {
            // This is excluded from XML serialization. It survives Clone but is not written out
            // with the other elements.
            get { return _nsId.ProxyCredential; }
            set { _nsId.ProxyCredential = value; }
        }

        /// <summary>
        /// Credentials to use to connect to the designated NetSuite account.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public NetworkCredential ServiceCredential
        {
            // This returns a new NetworkCredential built from the stored email and password on
            // every read. Changing the returned object does not change the identifier.
            get { return _nsId.ServiceCredential; }
            set { _nsId.ServiceCredential = value; }
        }
        #endregion


        #region TargetSiteIntegrationBase implementations

        /// <summary>
        /// The name of this kind of integration.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public override string FriendlyName { get { return "NetSuite"; } }

        /// <summary>
        /// NetSuite integrations never redirect to another database, so RetrieveTargetDatabaseInfo
        /// just echoes the given credentials.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public override bool SupportsDatabaseRedirection { get { return false; } }

        /// <summary>
        /// The target server and database are the ones in creds. commandTimeout is not used, and a
        /// null creds throws NullReferenceException.
        /// </summary>
        public override void RetrieveTargetDatabaseInfo(DatabaseCredentials creds, int commandTimeout, out string targetDbServer, out string targetDbName)
        {
            targetDbServer = creds.Server;
            targetDbName = creds.Database;
        }
        /// <summary>
        /// Called to perform the majority of validation of the integration's properties. When overriden
        /// in a derived class, derived implementations should perform their own validation and call this base class method.
        /// </summary>
        /// <returns>The result of the validation.</returns>
        public override TargetSite.ValidateResult Validate()
        {
            // No NetSuite-specific checks are added, so validation is the base class result.
            TargetSite.ValidateResult baseRes = base.Validate();
            return baseRes;
        }

        #endregion

        /// <summary>
        /// This is initialized at construction, so the property accessors never see a null _nsId
        /// unless Clone or InitFromConfig assigns null.
        /// </summary>
        private NetSuiteIdentifier _nsId = new NetSuiteIdentifier();
    }
}
