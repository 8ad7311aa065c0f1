/*
 * Holds what is needed to reach the publisher service: its URL, an auth type with optional service
 * credentials, host-system and proxy credentials, and optional OAuth and JWT values. Of the four
 * constructors, only the one taking a PublisherServiceAuthType can set Basic auth and service
 * credentials. The others fix the type to Anonymous with null service credentials. The
 * FromTargetSite factories build instances from a TargetSiteInfo or a TargetSite. Every value is
 * fixed at construction except OAuthAccessToken, which has a setter. The derived properties
 * recompute the user names, flags and full service URL on each read.
 */
using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.Core.Network;
using System;
using System.Net;
using Renlerio.MPC.Common.TargetSite;
using Renlerio.Common.Network;

namespace Renlerio.MPC.Common.Utility
{
    public sealed class PublisherServiceCredentials
    {
        private readonly string _pubServiceUrl;

        private readonly NetworkCredential _pubServiceCredentials;

        private readonly NetworkCredential _hostSystemCredentials;

        private readonly ProxyCredential _proxyCredentials;

        public PublisherServiceAuthType PubServiceAuthType { get; }

        public string PubServiceUrl => _pubServiceUrl;

        public string StatusUrl { get; }

        public string JwtBearerToken { get; }

        public string OAuthResourceUrl { get; }

        public Guid? OAuthClientId { get; }

        public string OAuthAccessToken { get; set; }

        /// <summary>
        /// A URL already ending in "publish.svc" is kept as it is; otherwise "/publish.svc" is
        /// appended, so ".../api" becomes ".../api/publish.svc". A null URL yields "/publish.svc".
        /// </summary>
        public string FullPubServiceUrl => (_pubServiceUrl != null && _pubServiceUrl.EndsWith("publish.svc")) ? _pubServiceUrl : (_pubServiceUrl + "/" + "publish.svc");

        public NetworkCredential PubServiceCredentials => _pubServiceCredentials;

        /// <summary>
        /// Null when no service credentials were supplied, which is the case for every constructor
        /// except the auth-type one.
        /// </summary>
        public string PubServiceUserName => _pubServiceCredentials?.GetDomainAndUserName();

        public string PubServicePassword => _pubServiceCredentials?.Password;

        public bool PubServiceUsesBasicAuth => PubServiceAuthType == PublisherServiceAuthType.Basic;

        public NetworkCredential HostSystemCredentials => _hostSystemCredentials;

        public string HostSystemUserName => _hostSystemCredentials?.GetDomainAndUserName();

        public string HostSystemPassword => _hostSystemCredentials?.Password;

        /// <summary>
        /// True when host credentials are null or have an empty user name, and false when a user
        /// name is present.
        /// </summary>
        public bool UseHostSystemCredentials => (_hostSystemCredentials == null || string.IsNullOrEmpty(HostSystemUserName));

        public ProxyCredential ProxyCredentials => _proxyCredentials;

        /// <summary>
        /// A proxy credential object with an empty user name counts as having no proxy credentials.
        /// </summary>
        public bool HasProxyCredentials => _proxyCredentials != null && !string.IsNullOrEmpty(_proxyCredentials.ProxyUserName);

        public string ProxyAccountUserName => _proxyCredentials?.ProxyUserName;

        public string ProxyAccountPassword => _proxyCredentials?.ProxyPassword;

        public PublisherServiceCredentials(string pubServiceUrl, NetworkCredential hostSystemCredentials, ProxyCredential proxyCredentials)
        {
            _pubServiceUrl = pubServiceUrl;

            PubServiceAuthType = PublisherServiceAuthType.Anonymous;
            _pubServiceCredentials = null;
            _hostSystemCredentials = hostSystemCredentials;
            _proxyCredentials = proxyCredentials;
        }

        /// <summary>
        /// Adds OAuth values to the anonymous setup; StatusUrl and JwtBearerToken stay null.
        /// </summary>
        public PublisherServiceCredentials(string pubServiceUrl, NetworkCredential hostSystemCredentials, ProxyCredential proxyCredentials, string authResourceUrl, Guid? authClientId, string authAccessToken)
        {
            _pubServiceUrl = pubServiceUrl;

            PubServiceAuthType = PublisherServiceAuthType.Anonymous;
            _pubServiceCredentials = null;
            _hostSystemCredentials = hostSystemCredentials;
            _proxyCredentials = proxyCredentials;

            OAuthResourceUrl = authResourceUrl;
            OAuthClientId = authClientId;
            OAuthAccessToken = authAccessToken;
        }

        /// <summary>
        /// The OAuth values are optional and default to null.
        /// </summary>
        public PublisherServiceCredentials(string pubServiceUrl, PublisherServiceAuthType pubServiceAuthType, NetworkCredential pubServiceCredentials, NetworkCredential hostSystemCredentials, ProxyCredential proxyCredentials, string authResourceUrl = null, Guid? authClientId = null, string authAccessToken = null)
        {
            _pubServiceUrl = pubServiceUrl;

            PubServiceAuthType = pubServiceAuthType;
            _pubServiceCredentials = pubServiceCredentials;
            _hostSystemCredentials = hostSystemCredentials;
            _proxyCredentials = proxyCredentials;

            OAuthResourceUrl = authResourceUrl;
            OAuthClientId = authClientId;
            OAuthAccessToken = authAccessToken;
        }

        /// <summary>
        /// This is the only constructor that sets StatusUrl and JwtBearerToken.
        /// </summary>
        public PublisherServiceCredentials(string pubServiceUrl, NetworkCredential hostSystemCredentials, ProxyCredential proxyCredentials, string statusUrl, string jwtBearerToken, string authResourceUrl, Guid? authClientId, string authAccessToken)
        {
            _pubServiceUrl = pubServiceUrl;

            PubServiceAuthType = PublisherServiceAuthType.Anonymous;
            _pubServiceCredentials = null;
            _hostSystemCredentials = hostSystemCredentials;
            _proxyCredentials = proxyCredentials;
            StatusUrl = statusUrl;
            JwtBearerToken = jwtBearerToken;

            OAuthResourceUrl = authResourceUrl;
            OAuthClientId = authClientId;
            OAuthAccessToken = authAccessToken;
        }

        public static PublisherServiceCredentials FromTargetSite(TargetSiteInfo targetSiteInfo, NetworkCredential hostSystemCredentials, string authAccessToken = null)
        {
            // Uses the OAuth constructor. The integration's RootUrl becomes the OAuth resource URL
            // and its OAuthClientId becomes the client id.
            return new PublisherServiceCredentials(targetSiteInfo.PublisherServiceUrl, hostSystemCredentials, targetSiteInfo.ProxyCredential, targetSiteInfo.Integration.RootUrl, targetSiteInfo.Integration.OAuthClientId, authAccessToken);
        }

        public static PublisherServiceCredentials FromTargetSite(Common.Integration.TargetSite targetSite, NetworkCredential hostSystemCredentials)
        {
            // Basic auth is chosen from the target site's flag, and service credentials are built
            // only in that case. A null Integration gives null OAuth resource URL and client id.
            // The access token comes from the target site itself.
            return new PublisherServiceCredentials(targetSite.PublisherServiceUrl, targetSite.PubServiceUsesBasicAuth ? PublisherServiceAuthType.Basic : PublisherServiceAuthType.Anonymous, targetSite.PubServiceUsesBasicAuth ? NetworkHelper.BuildCredentials(targetSite.PubServiceBasicAuthUserName, targetSite.PubServiceBasicAuthPassword) : null, hostSystemCredentials, targetSite.ProxyCredential, targetSite.Integration?.RootUrl, targetSite.Integration?.OAuthClientId, targetSite.PubServiceOAuthAccessToken);
        }
    }
}
