/*
 * Holds the settings of an AX target site as XML elements, with all connection state in one
 * AxIdentifier that the properties read and write through. InitFromConfig swaps in the identifier
 * built from the AX settings reader for the current company and keeps the existing credential.
 * Setting Url replaces the identifier through FromURL and carries over only the version, net.tcp
 * port, company name and credential, so the configurator URL and proxy credential must be set
 * after it. The OAuth setters store their value and rebuild the credential from the current
 * Version, so Version must be set before them.
 */
using System;
using System.Xml.Serialization;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Core.Network;
using Renlerio.Core.Network.Security;
using Renlerio.Core.Utility;

namespace Renlerio.MPC.Common.Integration.MSAx
{
#pragma warning restore 1591

    public sealed class MSAxIntegration : TargetSiteIntegrationBase
    {
        private AxIdentifier _axId = new AxIdentifier();
        /// <summary>
        /// These hold the values last given to the OAuth setters; getAuthCredentials prefers them
        /// to what the getters report.
        /// </summary>
        private string _authClientId;
        private string _authAuthorityUrl;

        /// <summary>
        /// Builds a fresh credential from the version. For Ax7 it makes an interactive OAuth
        /// credential whose client id and authority come from the stored fields, or else from the
        /// getters, which read the current credential or a default. Other versions get the default
        /// user name and password credential.
        /// </summary>
        private IAuthCredential getAuthCredentials()
        {
            if (AxIdentifier.IsOAuthRequired(this.Version))
            {
                var clientId = _authClientId ?? this.OAuth_ClientId;
                var authUri = _authAuthorityUrl ?? this.OAuth_AuthUri;
                return string.IsNullOrWhiteSpace(authUri)
                    ? new AzurePublicClientInteractiveCredential(clientId)
                    : new AzurePublicClientInteractiveCredential(clientId, new Uri(authUri));
            }

            return UserNamePasswordCredential.CreateDefault();
        }

        public override TargetSiteIntegrationBase Clone()
        {
            // Only the identifier is cloned, and the copy shares its credential object. The stored
            // OAuth fields start out null in the copy, so its getters read the credential or the
            // defaults.
            var ret = new MSAxIntegration { _axId = _axId.Clone() };
            return ret;
        }

        public override void InitFromConfig(string rootRenlerioPath)
        {
            // The cast expects the MSAx reader to be an MSAxConfigSettingsReader; any other type
            // throws InvalidCastException.
            var rdr = (MSAxConfigSettingsReader)
                ConfigSettingsReaderBase.GetSettingsReader(rootRenlerioPath, HostIntegrationType.MSAx);

            // Read before _axId is replaced, so the company name comes from the current
            // identifier.
            var company = new AxCompanyIdentifier(this.CompanyName);

            //Preserve any added IAuthCredentials
            IAuthCredential storedCredentials = null;

            // Saved because GetAxIdentifier returns a copy carrying the configuration's
            // credential, which would otherwise overwrite one set at run time.
            if (_axId != null && _axId.AuthCredentials != null)
            {
                storedCredentials = _axId.AuthCredentials; 
            }

            _axId = rdr.GetAxIdentifier(company);

            if (storedCredentials != null)
            {
                _axId.AuthCredentials = storedCredentials;
            }
        }

        public AxIdentifier CopyAxIdentifier()
        {
            return _axId.Clone();
        }

        #region props
        [XmlElement("url")]
        public string Url
        {
            get { return _axId.GetRootWebServiceUrl(); }
            // A URL that does not fit the scheme, host, port and instance pattern is taken whole
            // as the server, with port 80 or 443 chosen by the scheme.
            set { _axId = AxIdentifier.FromURL(_axId.AxVersion, value, _axId.NetTcpEndpointPort, _axId.Company.Name, _axId.AuthCredentials); }
        }

        [XmlElement("version")]
        public MSAxVersion Version
        {
            get { return _axId.AxVersion; }
            // Recomputes the root URL but leaves the credential unchanged.
            set { _axId.AxVersion = value; }
        }

        [XmlElement("companyName")]
        public string CompanyName
        {
            get { return _axId.Company.Name; }
            // An empty or null name maps to Unspecified.
            set { _axId.Company = string.IsNullOrEmpty(value) ? AxCompanyIdentifier.Unspecified : new AxCompanyIdentifier(value); }
        }

        [XmlIgnore]
        public override Guid? OAuthClientId
        {
            // Only the string form is serialized; this Guid view is parsed from that string and
            // written back as its ToString text.
            get => OAuth_ClientId.ParseNullableSafe();
            set => OAuth_ClientId = value?.ToString();
        }

        [XmlElement("oauth_clientId")]
        public string OAuth_ClientId
        {
            // A client credential's own id comes first; otherwise the stored value, then the
            // default client id constant.
            get => _axId?.AuthCredentials is IAuthClientCredential clientCredential ? clientCredential.ClientId : _authClientId ?? MSAxConstants.FinOpsOAuthClientId;
            set
            {
                // Blank input stores the default. Rebuilding the credential replaces whatever
                // credential was set before, for every version; a non-Ax7 site gets the default
                // user name credential, and the field still keeps the id.
                _authClientId = !string.IsNullOrWhiteSpace(value) ? value : MSAxConstants.FinOpsOAuthClientId;
                _axId.AuthCredentials = getAuthCredentials();
            }
        }

        [XmlElement("oauth_authUri")]
        public string OAuth_AuthUri
        {
            // With a client credential, this returns its authority, or null when it has none;
            // otherwise it returns the stored value or the organizations authority.
            get => _axId?.AuthCredentials is IAuthClientCredential clientCredential ? clientCredential.Authority?.AbsoluteUri : _authAuthorityUrl ?? "https://login.microsoftonline.com/organizations";
            set
            {
                // Follows the client id setter: blank input falls back to the organizations
                // authority, and the credential is rebuilt.
                _authAuthorityUrl = !string.IsNullOrWhiteSpace(value) ? value : "https://login.microsoftonline.com/organizations";
                _axId.AuthCredentials = getAuthCredentials();
            }
        }

        [XmlIgnore]
        public override string RootUrl => this.Url;

        [XmlElement("configuratorUrl")]
        public string ConfiguratorUrl
        {
            get { return _axId.ConfiguratorRootUrl; }
            set { _axId.ConfiguratorRootUrl = value; }
        }

        [XmlIgnore]
        public override ProxyCredential ProxyCredential
        {
            get { return _axId.ProxyCredential; }
            set { _axId.ProxyCredential = value; }
        }

        [XmlIgnore]
        public MSAxVersion AxVersion
        {
            // Reports None while no server is set, whatever version is stored; Version returns the
            // stored value as it is.
            get { return _axId.IsEmpty ? MSAxVersion.None : _axId.AxVersion; }
        }

        [XmlElement("netTcpEndpointPort")]
        public int NetTcpEndpointPort
        {
            get { return _axId.NetTcpEndpointPort; }
            set { _axId.NetTcpEndpointPort = value; }
        }

        [XmlIgnore]
        public override string FriendlyName
        {
            get { return "Microsoft AX"; }
        }

        [XmlIgnore]
        public override bool SupportsDatabaseRedirection
        {
            get { return false; }
        }

        [XmlIgnore]
        public IAuthCredential AuthCredentials
        {
            get => _axId.AuthCredentials;
            set => _axId.AuthCredentials = value;
        }

        /// <summary> The user name and password the site authenticates to AX with; none for other credentials. </summary>
        [XmlIgnore]
        public System.Net.NetworkCredential ServiceCredential => (AuthCredentials as IAuthUserNamePasswordCredential)?.ToNetworkCredential();

        #endregion

        public override void RetrieveTargetDatabaseInfo(DatabaseCredentials creds, int commandTimeout, out string targetDbServer, out string targetDbName)
        {
            // Returns the server and database named by the given credentials without contacting
            // AX.
            targetDbServer = creds.Server;
            targetDbName = creds.Database;
        }

        public override TargetSite.ValidateResult Validate()
        {
            var ret = base.Validate();

            return ret;
        }
    }
}
