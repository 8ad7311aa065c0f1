/*
 * Holds a fixed snapshot of a resolved CRM connection: URLs, version, online and internet-facing
 * flags, auth mode, organization, proxy credentials and auth credentials. One constructor copies
 * every value from another ICrmIdentifier as it stands. The other takes raw URLs and works out the
 * web API URL, the online and internet-facing flags, the auth mode and the services path from
 * them. Clone always goes through the second constructor, so a clone recomputes those derived
 * values from its URLs instead of copying them.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;
using Renlerio.Common.Utility;
using Renlerio.Core.Network.Security;
using Renlerio.Core.Utility;

namespace Renlerio.MPC.Common.Integration.MSCrm
{
    /// <summary>
    ///     Holds information of a resolved Microsoft CRM connection.
    /// </summary>
    public sealed class CrmConnectionInfo : ICrmIdentifier, ICloneable, IAuthFederatedServiceIdentifier
    {
        /// <summary>
        /// Takes each value as the source identifier reports it, including its services path and
        /// derived flags; only the auth credentials and the impersonation flag come from the
        /// arguments.
        /// </summary>
        public CrmConnectionInfo( ICrmIdentifier crmIdentifier, IAuthCredential authCredentials = null, bool allowOAuthImpersonation = true )
        {
	        CrmVersion = crmIdentifier.CrmVersion;
            CrmWebUrl = crmIdentifier.CrmWebUrl;
            CrmServiceUrl = crmIdentifier.CrmServiceUrl;
	        CrmServicePath = crmIdentifier.CrmServicePath;
            CrmMetadataServiceUrl = crmIdentifier.CrmMetadataServiceUrl;
            CrmWebApiUrl = crmIdentifier.CrmWebApiUrl;
            CrmGlobalDiscoveryServiceUrl = crmIdentifier.CrmGlobalDiscoveryServiceUrl;
            CrmDiscoveryServiceUrl = crmIdentifier.CrmDiscoveryServiceUrl;

            IsCrmOnline = crmIdentifier.IsCrmOnline;
            IsInternetFacing = crmIdentifier.IsInternetFacing;
            CrmAuthMode = crmIdentifier.CrmAuthMode;
            OrganizationName = crmIdentifier.OrganizationName;
            OrganizationId = crmIdentifier.OrganizationId;
            
	        ProxyServerCredentials = crmIdentifier.ProxyServerCredentials;

	        AuthCredentials = authCredentials;
            AllowOAuthImpersonation = allowOAuthImpersonation;
        }

        public CrmConnectionInfo(MSCrmVersion crmVersion, string crmWebUrl, string crmServiceUrl, string crmMetadataServiceUrl,
            string crmGlobalDiscoveryServiceUrl, string crmDiscoveryServiceUrl, string organizationName, Guid organizationId,
            IAuthCredential authCredentials, NetworkCredential proxyServerCredentials, bool allowOAuthImpersonation = true)
        {
            CrmVersion = crmVersion;
            CrmVersionString = crmVersion.ToStringValue();
            CrmWebUrl = crmWebUrl;
            CrmServiceUrl = crmServiceUrl;
            CrmMetadataServiceUrl = crmMetadataServiceUrl;
            CrmGlobalDiscoveryServiceUrl = crmGlobalDiscoveryServiceUrl;
            CrmDiscoveryServiceUrl = crmDiscoveryServiceUrl;
            CrmWebApiUrl = CrmIdentifier.BuildWebApiUrl( crmVersion, crmWebUrl, organizationName );

            // When a discovery URL is given, it decides the online, internet-facing and auth-mode
            // values; only a null discovery URL falls back to the web URL, and an empty string
            // does not.
            IsCrmOnline = CrmIdentifier.IsCrmOnlineUrl(crmDiscoveryServiceUrl ?? crmWebUrl);
            IsInternetFacing = CrmIdentifier.IsInternetFacingUrl(crmDiscoveryServiceUrl ?? crmWebUrl);
            CrmAuthMode = CrmIdentifier.GetCrmAuthMode(crmDiscoveryServiceUrl ?? crmWebUrl);
            OrganizationName = organizationName;
            OrganizationId = organizationId;
            ProxyServerCredentials = proxyServerCredentials;

            AuthCredentials = authCredentials;
            AllowOAuthImpersonation = allowOAuthImpersonation;

            Match m = _regCleanServicesPath.Match( crmServiceUrl );
			CrmServicePath = m.Success ? m.Groups["PATH"].Value : string.Empty;
        }


        #region Properties

        public MSCrmVersion CrmVersion { get; }

        public string CrmVersionString { get; }

        public string CrmWebUrl { get; }

        public string CrmServiceUrl { get; }
        public string CrmServicePath { get; }

        public string CrmMetadataServiceUrl { get; }

        public string CrmWebApiUrl { get; }

        public string CrmGlobalDiscoveryServiceUrl { get; }

        public string CrmDiscoveryServiceUrl { get; }

        public bool IsCrmOnline { get; }

        public bool IsInternetFacing { get; }

        public bool AllowOAuthImpersonation { get; }

        public MSCrmAuthMode CrmAuthMode { get; }

        public string OrganizationName { get; }

        public Guid OrganizationId { get; }

        public NetworkCredential ProxyServerCredentials { get; }

        public IAuthCredential AuthCredentials { get; }

        /// <summary>
        /// Builds a new one-element array from the web URL on each call, so callers never share a
        /// collection.
        /// </summary>
        public ICollection<string> AuthScopes => new[] {CrmWebUrl};
        #endregion

        #region ICloneable Members

        object ICloneable.Clone()
        {
            return Clone(null);
        }

        IAuthServiceIdentifier IAuthServiceIdentifier.Clone(IAuthCredential withCredential) => Clone(withCredential);

        /// <summary>
        /// The proxy credential is rebuilt as a new NetworkCredential from its user name and
        /// password, so the clone doesn't share that object; the auth credential is replaced only
        /// when withCredential is non-null.
        /// </summary>
        public CrmConnectionInfo Clone( IAuthCredential withCredential = null )
        {
            NetworkCredential proxyCredential = ProxyServerCredentials != null
                ? new NetworkCredential(ProxyServerCredentials.UserName, ProxyServerCredentials.Password)
                : null;

            // The impersonation flag is passed on, so every clone keeps the original setting.
            return new CrmConnectionInfo(CrmVersion, CrmWebUrl, CrmServiceUrl, CrmMetadataServiceUrl,
                CrmGlobalDiscoveryServiceUrl, CrmDiscoveryServiceUrl, OrganizationName, OrganizationId,
                withCredential ?? AuthCredentials, proxyCredential, AllowOAuthImpersonation);
        }
        #endregion

        /// <summary>
        ///     Returns whether this is an OAuth connection.
        /// </summary>
        public static bool IsOAuthRequired()
        {
            // Outside an HTTP request, or when the request has no session, OAuth is never reported
            // as required.
            if( System.Web.HttpContext.Current == null || System.Web.HttpContext.Current.Session == null )
                return false;

            // A missing session key gives null, which counts as false; only a stored true makes
            // the method return true.
            bool? isOAuthConnectionRequiredValue = ( bool? )System.Web.HttpContext.Current.Session["oauthconnectionrequired"];  
			Log.WriteDiagIf(3, () => string.Format( "Is OAuth Required: {0}", isOAuthConnectionRequiredValue != default(bool?) && isOAuthConnectionRequiredValue != false ));

			return isOAuthConnectionRequiredValue == true;
		}

        #region Private

        private static readonly Regex                            _regCleanServicesPath = new Regex( "(?'PATH'^https?://.+?/XRMServices)", RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.Singleline );

        #endregion
    }
}
