/*
 * Holds the settings of a Microsoft CRM target site in two forms: loose fields filled by XML
 * deserialization, and a cached CrmConfiguratorIdentifier that getId builds from them when first
 * needed. Setters for the URL, configurator URL, version, organization id string and OAuth
 * settings drop the cache, so the next getId rebuilds it; their getters read from the cache
 * whenever it exists. InitFromConfig and Clone put a ready identifier in the cache and copy its
 * organization back into the loose fields. Validate and RetrieveTargetDatabaseInfo check or use
 * the resulting values.
 */
using System;
using System.Data;
using System.Xml.Serialization;
using Renlerio.Common;
using Renlerio.Common.DataAccess;
using Renlerio.Common.Utility;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Core.Network;
using Renlerio.Core.Network.Security;
using Renlerio.Core.Utility;
using Renlerio.RegexLib.Common;

namespace Renlerio.MPC.Common.Integration.MSCrm
{
	/// <summary>
	/// Represents a Microsoft CRM web integration.
	/// </summary>
	public sealed class MSCrmIntegration : TargetSiteIntegrationBase
	{
		private const   string                    DefaultOAuthClientId = "YOUR_AZURE_CLIENT_ID";
		private const   string                    DefaultAuthorityUrl  = "https://login.microsoftonline.com/organizations";

		/// <summary>
		/// Null means the identifier must be rebuilt from the loose fields below on the next getId
		/// call.
		/// </summary>
		private         CrmConfiguratorIdentifier _crmId         = null;
		private         string                    _url;
		private         string                    _cfgUrl;
		private         MSCrmVersion              _ver;
		private         string                    _crmOrgName;
		private         Guid                      _crmOrgId      = Guid.Empty;
		private         string                    _authClientId;
		private         string                    _authAuthorityUrl;
		
		public MSCrmIntegration()
		{}

		public MSCrmIntegration( MSCrmVersion version, string crmUrl, string crmServicesUrl,  
			 string configuratorUrl, CrmOrganizationIdentifier crmOrg, IAuthCredential authCredentials )
		{
			_crmId = new CrmConfiguratorIdentifier( version, crmUrl, crmServicesUrl, configuratorUrl, crmOrg, authCredentials );
		}


		private CrmConfiguratorIdentifier getId()
		{ 
			// Builds the identifier once and caches it, passing an empty services URL. A null
			// configurator URL makes the identifier's ConfiguratorUrl setter throw
			// ArgumentNullException.
			return _crmId ?? ( _crmId = new CrmConfiguratorIdentifier( _ver, _url, string.Empty, _cfgUrl, new CrmOrganizationIdentifier( _crmOrgName, _crmOrgId), getAuthCredentials() ));
		}

		IAuthCredential getAuthCredentials()
		{
			// Whether OAuth is needed is decided from the client id and root URL. When it is, an
			// interactive public-client credential is made, with the authority URI if one is set;
			// otherwise the default user name and password credential is used.
			return CrmIdentifier.IsOAuthRequired( OAuth_ClientId, RootUrl ) ? 
				string.IsNullOrWhiteSpace(OAuth_AuthUri) 
					? new AzurePublicClientInteractiveCredential( OAuth_ClientId ) 
					: new AzurePublicClientInteractiveCredential( OAuth_ClientId, new Uri( OAuth_AuthUri ) )
				: UserNamePasswordCredential.CreateDefault();
		}

		public override TargetSiteIntegrationBase Clone()
		{
			MSCrmIntegration copy = new MSCrmIntegration();
			// Only the identifier is copied; setCrmIdentifier then fills the copy's organization
			// fields from it, and the copy's other getters read from that identifier.
			copy.setCrmIdentifier( CopyCrmIdentifier() );
			return copy;
		}

		public override void InitFromConfig( string rootRenlerioPath )
		{
			MSCrmConfigSettingsReader reader = (MSCrmConfigSettingsReader)ConfigSettingsReaderBase.GetSettingsReader( rootRenlerioPath, HostIntegrationType.MSCrm );
			CrmConfiguratorIdentifier idNew = reader.GetCrmIdentifier();

			CrmConfiguratorIdentifier currentId = getId() as CrmConfiguratorIdentifier;
			// Credentials set explicitly on the current identifier survive the reload; otherwise
			// Clone(null) keeps the credentials read from configuration.
			IAuthCredential authCredentials = currentId.HasExplicitAuthCredentials ? currentId.AuthCredentials : null;
			idNew = (CrmConfiguratorIdentifier)idNew.Clone( authCredentials );
			setCrmIdentifier( idNew );
		}

		public CrmConfiguratorIdentifier CopyCrmIdentifier()
		{
			CrmConfiguratorIdentifier crmId = (CrmConfiguratorIdentifier )getId().Clone();
			return crmId ;
		}

		private void setCrmIdentifier( CrmConfiguratorIdentifier ccId )
		{
			_crmId = ccId;
			CrmOrganizationIdentifier orgId = ccId.Organization as CrmOrganizationIdentifier;
			// Keeps OrganizationId and OrganizationName in step with the new identifier, so a
			// later rebuild from the loose fields keeps the same organization.
			_crmOrgId = orgId.Id;
			_crmOrgName = orgId.Name;
		}

		#region Property Management

		[XmlElement( "url" )]
		public string Url
		{
			// Once the identifier exists, the value comes from its GetDiscoveryUrlRoot, so it can
			// differ from the string last assigned.
			get { return _crmId != null ? _crmId.GetDiscoveryUrlRoot() : _url; }
			set { _url = value; _crmId = null; }
		}

		/// <summary>
		/// Wrapper around <see cref="OAuth_ClientId"/> property but as a nullable <see langword="Guid"/> value.
		/// </summary>
		[XmlIgnore]
		public override Guid? OAuthClientId
		{
			get => OAuth_ClientId.ParseNullableSafe();
			// A null Guid passes null on, which the setter turns into the default client id.
			set => OAuth_ClientId = value?.ToString();
		}

		[XmlElement( "oauth_clientId" )]
		public string OAuth_ClientId
		{
			// A client credential on the cached identifier takes precedence over the stored value;
			// with no such credential, an unset value falls back to the default client id.
			get => ( _crmId?.AuthCredentials is IAuthClientCredential credentials ) ? credentials.ClientId : _authClientId ?? DefaultOAuthClientId;
			set { _authClientId = !string.IsNullOrWhiteSpace( value ) ? value : DefaultOAuthClientId; _crmId = null; }
		}

		[XmlElement( "oauth_authUri" )]
		public string OAuth_AuthUri
		{
			// Uses the same precedence as OAuth_ClientId; a client credential with no authority
			// gives null here.
			get => (_crmId?.AuthCredentials is IAuthClientCredential credentials) ? credentials.Authority?.AbsoluteUri : _authAuthorityUrl ?? DefaultAuthorityUrl;
			set { _authAuthorityUrl = !string.IsNullOrWhiteSpace(value) ? value : DefaultAuthorityUrl; _crmId = null; }
		}

		/// <summary>
		/// Gets or sets the Microsoft CRM serivices path.
		/// </summary>
		/// <example>
		///     <para>http://myserver/MyOrg/XRMServices</para>
		/// </example>
		[XmlIgnore]
		public override string RootUrl
		{
			get { return Url; }
		}

		[XmlElement( "configuratorUrl" )]
		public string ConfiguratorUrl
		{
			get { return _crmId != null ? _crmId.ConfiguratorUrl : _cfgUrl; }
			set { _cfgUrl = value; _crmId = null; }
		}

        // The GUID of the MS CRM tenant database that corresponds to this integration.
        [XmlElement("organizationId")]
        public string OrganizationIdString
        {
            get 
            {
                return _crmOrgId.ToString();
            }
            set
            {
                try
                {
                  // Any string that can't be parsed, including null, leaves the organization id
                  // empty instead of failing deserialization.
                  _crmOrgId = new Guid(value);
                }
                catch (Exception )
                {
                  _crmOrgId = Guid.Empty;
                }
                _crmId = null;
            }
        }

        /// <summary>
        /// Gets/Sets the Target Site organization identifier.
        /// </summary>
        [XmlIgnore]
        public Guid OrganizationId
        {
            get
            {
                return _crmOrgId;
            }
            set
            {
                // Unlike OrganizationIdString, this leaves the cached identifier in place, so its
                // organization changes only when something else forces a rebuild.
                _crmOrgId = value;
            }
        }

        /// <summary>
        /// Gets/Sets the Proxy Credential used to authenticate through an external proxy, if any.
        /// </summary>
        [XmlIgnore]
        public override ProxyCredential ProxyCredential 
		{ get { return getId().ProxyCredential; } set { getId().ProxyCredential = value; } }

		/// <summary>
		/// Gets/Sets the Microsoft CRM portal authentication credentials.
		/// </summary>
		[XmlIgnore]
		public IAuthCredential AuthCredentials
		{
			// Reads and writes the credentials of the cached identifier, building it first if
			// needed. Any later setter that drops the cache discards credentials assigned here,
			// and the rebuild uses getAuthCredentials.
			get { return getId().AuthCredentials;  }
			set { getId().AuthCredentials = value; }
		}

		/// <summary> The user name and password the site authenticates to CRM with; none for other credentials. </summary>
		[XmlIgnore]
		public System.Net.NetworkCredential ServiceCredential => ( AuthCredentials as IAuthUserNamePasswordCredential )?.ToNetworkCredential();

		[XmlElement( "organizationName" )]
		public string OrganizationName
		{
			get { return _crmOrgName; }
			// An empty name is stored as null, and the cached identifier is not reset.
			set { _crmOrgName = string.IsNullOrEmpty( value ) ? null : value;  }
		}

		[XmlElement("crmVersion")]
		public MSCrmVersion CrmVersion
		{
			get { return _crmId != null ? _crmId.CrmVersion : _ver; }
			set { _ver = value; _crmId = null; }
		}


		/// <summary>
		///     Gets a value indicating that this Microsoft CRM instance resides within the Microsoft Cloud (e.g. CRM Online).
		/// </summary>
		[XmlIgnore]
		public bool IsCrmOnline
		{
			// Reading any of these derived flags builds the identifier if it isn't cached yet.
			get { return getId().IsCrmOnline; }
		}

		/// <summary>
		///     Gets a value indicating that this Microsoft CRM instance resides on the Internet.
		/// </summary>
		[XmlIgnore]
		public bool IsInternetFacing
		{
			get { return getId().IsInternetFacing; }
		}

		/// <summary>
		///     Gets the Microsoft CRM authentication mode.
		/// </summary>
		[XmlIgnore]
		public MSCrmAuthMode CrmAuthMode
		{
			get {  return getId().CrmAuthMode; }
		}

		[XmlIgnore]
		public override string FriendlyName
		{
			get { return "Microsoft CRM";  }
		}

		/// <summary>
		///     Gets a value indicating whether the Target Site supports database redirection.
		/// </summary>
		[XmlIgnore]
		public override bool SupportsDatabaseRedirection
		{
			get { return true; }
		}

		#endregion

		public void SetOrganization( CrmOrganizationIdentifier crmOrg )
		{
            // Changes only the loose fields; an identifier that is already cached keeps its
            // organization until it is rebuilt.
            _crmOrgId = crmOrg.Id;
            _crmOrgName = crmOrg.Name;
        }

        /// <exception cref="System.ArgumentException">"CRM Organization not specified.  Unable to get Target Site database information."</exception>
		public override void RetrieveTargetDatabaseInfo( DatabaseCredentials creds, int commandTimeout, out string targetDbServer, out string targetDbName )
		{
            // This check sits outside the try block, so its exception reaches the caller
            // unwrapped.
            if (string.IsNullOrEmpty(OrganizationName))
                throw new ArgumentException("CRM Organization not specified.  Unable to get Target Site database information.");

			try
			{
				using( DataCommand cmd = new DataCommand( "GetConnectionInfo", CommandType.StoredProcedure ))
				{
					cmd.Credentials      = creds;
					cmd.CommandTimeout   = commandTimeout;
					// The organization name is sent as the association id, together with the fixed
					// role WebConfigUser.
					cmd.AddParameter( "@AssociationID", DataType.NVarChar, 32 ).Value = this.OrganizationName;
					cmd.AddParameter( "@Role", DataType.NVarChar, 128 ).Value = "WebConfigUser";

					using( IDataReader reader = cmd.GetDataReader() )
					{
						// Only the first returned row is used.
						if( reader.Read() )
						{
							targetDbServer = (string)reader["Server"];
							targetDbName = (string)reader["DbName"];
						}
						else
						{
							throw new ArgumentException("The specified organization association does not exist within the target database.");
						}
					}
				}
			}
			catch( Exception e )
			{
                // Every failure inside the try, including the missing-row case, is rethrown as an
                // ArgumentException with the original as its inner exception.
                throw new ArgumentException(string.Format("Unable to retrieve destination database information from {0}.", "Renlerio_CONFIG"), e);
            }
		}

        /// <returns>all of the base's flags while validating the MS CRM URLs and Organization.</returns>
		public override TargetSite.ValidateResult Validate()
		{
			// Starts from the base flags and ORs in one flag for each failed check, so several
			// problems can be reported at once.
			TargetSite.ValidateResult result = base.Validate();

			RegFullUrl regUrl = new RegFullUrl();
            if (!regUrl.IsMatch( getId().ConfiguratorUrl ))
                result |= TargetSite.ValidateResult.InvalidConfiguratorUrl;

			if( !regUrl.IsMatch( getId().CrmUrl ) )
				result |= TargetSite.ValidateResult.InvalidCrmUrl;

			// The organization counts as valid only when it has both a non-empty id and a name.
			if( _crmOrgId == Guid.Empty || string.IsNullOrEmpty( _crmOrgName ) )
				result |= TargetSite.ValidateResult.InvalidCrmIdentifier;
			
			return result;
		}
	}
}
