/*
 * Stores a target-site integration as XML-serialized settings, most of which read and write
 * through one private NavIdentifier instead of fields of their own. InitFromConfig replaces that
 * identifier with one built from the configuration files and keeps only the company name already
 * set. Url, Version, UseNtlmOnly, AuthType, ExtensionModel and CompanyName are serialized views
 * over the identifier; the OAuth strings, client id and configurator URL are plain properties.
 * Validate adds a configurator URL check to the base result.
 */
using System;
using System.Net;
using System.Xml.Serialization;

using Renlerio.Core.Network;
using Renlerio.Core.Utility;

using Renlerio.RegexLib.Common;

namespace Renlerio.MPC.Common.Integration.MSNav
{
	public sealed class MSNavIntegration : TargetSiteIntegrationBase
	{
		private NavIdentifier _navId = new NavIdentifier();
		[XmlElement("oauthAuthorityUri")]
		public string OAuthAuthorityUri { get; set; } = NavOAuthParams.DefaultAuthorityUri;

		[XmlElement("oauthResourceUri")]
		public string OAuthResourceUri { get; set; } = NavOAuthParams.DefaultResourceUri;

		public override TargetSiteIntegrationBase Clone()
		{
			// The identifier, configurator URL, OAuth URIs and AuthClientId are copied to the clone.
			return new MSNavIntegration { _navId = _navId.Clone(), ConfiguratorUrl = ConfiguratorUrl,
				AuthClientId = AuthClientId, OAuthAuthorityUri = OAuthAuthorityUri, OAuthResourceUri = OAuthResourceUri };
		}

		public override void InitFromConfig(string rootRenlerioPath)
		{
			// The cast throws InvalidCastException if the reader returned for MSNav is of another
			// type.
			var navReader = (MSNavConfigSettingsReader)ConfigSettingsReaderBase.GetSettingsReader(rootRenlerioPath, HostIntegrationType.MSNav);
			// Built before _navId is replaced, so the current company survives into the new
			// identifier; every other setting comes from the configuration.
			var companyId = new NavCompanyIdentifier(CompanyName);
			_navId = navReader.GetNavIdentifier(companyId);
		}

		public NavIdentifier CopyNavIdentifier()
		{
			return _navId.Clone();
		}

		#region config storage properties
		[XmlElement("url")]
		public string Url
		{
			get { return _navId.GetRootWebServiceUrl(); }
			// Builds a fresh identifier from the URL and passes it only the current version, a
			// clone of the company and the NTLM flag, so AuthType, ExtensionModel or credentials
			// set before Url carry over only if FromURL sets them. While the identifier is empty,
			// NavVersion supplies None.
			set { _navId = NavIdentifier.FromURL(NavVersion, value, _navId.Company.Clone(), _navId.UseNtlmOnly); }
		}

		[XmlElement("version")]
		public string Version
		{
			get { return _navId.NavVersion.ToStringValue(); }
			set { _navId.NavVersion = NavIdentifier.GetBestNavVersionFromString(value); }
		}

		[XmlElement("useNtlmOnly")]
		public bool UseNtlmOnly
		{
			get { return _navId.UseNtlmOnly; }
			set { _navId.UseNtlmOnly = value; }
		}

		[XmlElement("authType")]
		public NavAuthType AuthType
		{
			get { return _navId.AuthType; }
			set { _navId.AuthType = value; }
		}

		[XmlElement("extensionModel")]
		public NavExtensionModel ExtensionModel
		{
			get { return _navId.ExtensionModel; }
			set { _navId.ExtensionModel = value; }
		}

		[XmlIgnore]
		public override Guid? OAuthClientId
		{
			// Only the string form is serialized; this view parses it on read and writes the
			// Guid's string form back, so assigning null clears AuthClientId.
			get => AuthClientId.ParseNullableSafe();
			set => AuthClientId = value?.ToString();
		}

		[XmlElement("oauthClientId")]
		public string AuthClientId { get; set; }

		[XmlElement("companyName")]
		public string CompanyName
		{
			get { return _navId.Company.Name; }
			set
			{
				// Null or empty becomes Unspecified rather than a company with an empty name.
				if (string.IsNullOrEmpty(value))
					_navId.Company = NavCompanyIdentifier.Unspecified;
				else
					_navId.Company = new NavCompanyIdentifier(value);
			}
		}

		[XmlElement("configuratorUrl")]
		public string ConfiguratorUrl { get; set; }
		#endregion

		#region xml ignore properties
		[XmlIgnore]
		public override ProxyCredential ProxyCredential
		{
			get { return _navId.ProxyCredential; }
			set { _navId.ProxyCredential = value; }
		}
		[XmlIgnore]
		public NetworkCredential ServiceCredential
		{
			get { return _navId.ServiceCredential; }
			set { _navId.ServiceCredential = value; }
		}

		[XmlIgnore]
		public NavOAuthParams OAuthParams => new NavOAuthParams(AuthClientId) {
			AuthorityUri = OAuthAuthorityUri,
			ResourceUri = OAuthResourceUri
		};


		[XmlIgnore]
		public MSNavVersion NavVersion
		{
			get { return _navId.IsEmpty ? MSNavVersion.None : _navId.NavVersion; }
		}

		[XmlIgnore]
		public override string FriendlyName
		{
			get { return "Microsoft NAV"; }
		}

		[XmlIgnore]
		public override bool SupportsDatabaseRedirection
		{
			get { return false; }
		}
		#endregion

		#region overrides
		public override void RetrieveTargetDatabaseInfo(Renlerio.Core.Mpc.DataAccess.DatabaseCredentials creds, int commandTimeout, out string targetDbServer, out string targetDbName)
		{
			// The server and database are returned as given in the credentials, with no lookup
			// against the target site.
			targetDbServer = creds.Server;
			targetDbName = creds.Database;
		}

		public override TargetSite.ValidateResult Validate()
		{
			TargetSite.ValidateResult ret = base.Validate();
			var urlRegExp = new RegFullUrl();
			// Results are flags combined with OR, so this failure adds to whatever the base
			// validation already reported.
			if (string.IsNullOrEmpty(ConfiguratorUrl) || !urlRegExp.IsMatch(ConfiguratorUrl))
				ret |= TargetSite.ValidateResult.InvalidConfiguratorUrl;
			return ret;
		}
		#endregion
	}  //  end of class MSNavIntegration

}  //  end of namespace Renlerio.MPC.Common.Integration.MSNav
