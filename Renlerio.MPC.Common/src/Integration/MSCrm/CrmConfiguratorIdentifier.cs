using System;
using Renlerio.Common;
using Renlerio.Common.Utility;
using Renlerio.Core.Network.Security;
using Renlerio.Core.Utility;

namespace Renlerio.MPC.Common.Integration.MSCrm
{
	/// <summary>
	///     Represents a Microsoft CRM service identifier plus a configurator URL.
	/// </summary>
	/// <remarks>
	///     <para>http://urlroot/XRMServices/2011/Organization.svc</para>
	///     <para>http://urlroot/orgname/renlerio/default.aspx</para>
	/// </remarks>
	[Serializable]
	public sealed class CrmConfiguratorIdentifier : CrmIdentifier, ICrmConfiguratorIdentifier
	{
        /// <summary>
        /// "".  Used to assume the default configurator URL.
        /// </summary>
        public const string DefaultConfiguratorUrl = "";

        /// <summary>
        /// Never null, and always stored without a trailing slash.
        /// </summary>
        private string _configuratorUrl;

        #region Construction

        /// <summary>
        ///   This constructor should probably be used only for xml deserialization instantiation.
        /// </summary>
        public CrmConfiguratorIdentifier()
            : this( MSCrmVersion.None, string.Empty, DefaultConfiguratorUrl, DefaultConfiguratorUrl, CrmOrganizationIdentifier.Unspecified, null )
		{}

		public CrmConfiguratorIdentifier( MSCrmVersion crmVersion, string crmRootUrl, CrmOrganizationIdentifier organization, IAuthCredential authCredentials )
            : this( crmVersion, crmRootUrl, DefaultConfiguratorUrl, DefaultConfiguratorUrl, organization, authCredentials )
        {}

		public CrmConfiguratorIdentifier( MSCrmVersion crmVersion, string crmRootUrl, string configuratorUrl, 
			CrmOrganizationIdentifier organization, IAuthCredential authCredentials = null )
			: this( crmVersion, crmRootUrl, DefaultConfiguratorUrl, configuratorUrl, organization, authCredentials )
		{}

		public CrmConfiguratorIdentifier( MSCrmVersion crmVersion, string crmRootUrl, string crmServicesUrl, string configuratorUrl,
			CrmOrganizationIdentifier organization, IAuthCredential authCredentials )
            : base( crmVersion, crmRootUrl, crmServicesUrl, organization, authCredentials )
		{	
			ConfiguratorUrl = configuratorUrl;
		}

		#endregion

		#region Public methods

        public string ConfiguratorUrl
        {
            get { return _configuratorUrl; }
            set
            {
                if ( value == null )
                    throw new ArgumentNullException( "value", "Please specify a non-NULL Configurator URL." );

                _configuratorUrl = value.EndsWith( "/" ) ? value.Substring( 0, value.Length - 1 ) : value;
            }
        }

        public override string GetUrl(IdentifierPathUrl url)
        {
            // With no version set every URL is empty, including an explicit configurator URL.
            if (CrmVersion == MSCrmVersion.None)
                return string.Empty;

            // An empty configurator URL stands for the version's default URL.
            return IdentifierPathUrl.Configurator == url 
                ? (_configuratorUrl.Length == 0 ? this.GetDefaultUrl(IdentifierPathUrl.Configurator) : _configuratorUrl)
                : base.GetUrl( url );
        }

		public override bool IsDefaultUrl( IdentifierPathUrl url )
		{
            return (IdentifierPathUrl.Configurator == url
                ? IsPathDefault(ConfiguratorUrl, this.GetDefaultUrl(url))
                : base.IsDefaultUrl( url ));
		}

        public static string GetDefaultConfiguratorUrl(MSCrmVersion crmVersion, string crmUrl, CrmOrganizationIdentifier organization)
		{
			return BuildDefaultConfiguratorUrl( crmVersion, crmUrl, organization );
		}

		/// <summary>
		///     Returns whether the current configurator url is seemingly alright.
		/// </summary>
		public bool IsConfiguratorUrlAcceptable
		{
			get
			{
				string configUrl = this.GetUrl( IdentifierPathUrl.Configurator );

				// For 2011 endpoints and later the configurator must have its own URL in a site
				// other than the CRM one; past that, the URL must end with "/renlerio".
				if( CrmIdentifier.UsesCrm2011EndPoint( this.CrmVersion ) &&
					(this._configuratorUrl == DefaultConfiguratorUrl ||
                     MiscUtil.UrlsAreInSameSite(configUrl, this.GetUrl(IdentifierPathUrl.Crm))))
				{// CRM 2011 (& later) requires a configurator in its own site (til we figure out how to not require it...)
					return false;
				}
				else if( ! StringExt.EndsWith( configUrl, "/renlerio" ))
					return false;

                return true;
			}
		}

		#endregion

        #region ICrmConfiguratorIdentifier Members

        object ICloneable.Clone()
        {
            return Clone(null);
        }

        IAuthServiceIdentifier IAuthServiceIdentifier.Clone(IAuthCredential withCredential) => Clone(withCredential);

        public override CrmIdentifier Clone( IAuthCredential withCredential = null )
        {
	        // The root URL is carried over as given; the proxy credential is carried over by
	        // reference.
	        return new CrmConfiguratorIdentifier(
                CrmVersion,
                RootUrl,
                CrmServicesUrl,
                _configuratorUrl,
                Organization.Clone(),
                withCredential ?? AuthCredentials
	        )
	        {
		        ProxyCredential = ProxyCredential
	        };
        }
        #endregion
	}
}
