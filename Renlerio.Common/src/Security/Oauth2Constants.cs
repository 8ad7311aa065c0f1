/*
 * Names the query-string parameters and session keys used in the OAuth2 flow, plus plain data
 * holders for token details and refresh results.
 */
using System;

namespace Renlerio.Common.Security
{
    public class OAuth2Constants
    {
        /// <summary>
        /// These are the query-string parameter names. Several have the same text as the matching
        /// session keys below, and QSParam_oauthinstanceuri's text is instance_uri.
        /// </summary>
        public const string QSParam_oauthtoken = "oauthtoken";
        public const string QSParam_oauthuniqueid = "oauthuniqueid";
        public const string QSParam_redirect_uri = "redirect_uri";
        public const string QSParam_provider = "provider";
        public const string QSParam_oauthexp = "oauthexp";
        public const string QSParam_oauthuserid = "oauthuserid";
        public const string QSParam_refreshtoken = "refreshtoken";
        public const string QSParam_oauthinstanceuri = "instance_uri";
        public const string QSParam_nonce = "nonce";
        public const string QSParam_isFramed = "framed";
        public const string QSParam_authStrategy = "auth_strategy";

        /// <summary>
        /// These are the session-state keys. The keys oauthheader, authenticated, lasttokenrefresh
        /// and oauthconnectionrequired have no query-string counterpart.
        /// </summary>
        public const string SessionParam_oauthheader = "oauthheader";
        public const string SessionParam_oauthtoken = "oauthtoken";
        /// <summary>
        /// ConfiguratorIdentity.UserId reads this same key, oauthuserid, as a string.
        /// </summary>
        public const string SessionParam_oauthuserid = "oauthuserid";
        public const string SessionParam_oauthexp = "oauthexp";
        public const string SessionParam_oauthuniqueid = "oauthuniqueid";
        public const string SessionParam_provider = "provider";
        public const string SessionParam_redirect_uri = "redirect_uri";
        public const string SessionParam_authenticated = "authenticated";
        public const string SessionParam_refreshtoken = "refreshtoken";
        public const string SessionParam_oauthinstanceuri = "instance_uri";
        public const string SessionParam_lasttokenrefresh = "lasttokenrefresh";
        public const string SessionParam_oauthconnectionrequired = "oauthconnectionrequired";
        public const string SessionParam_nonce = "nonce";
        public const string SessionParam_isFramed = "framed";

        /// <summary>
        /// Includes the trailing space, so a header value is this prefix followed directly by the
        /// token.
        /// </summary>
        public const string BearerTokenPrefix = "Bearer ";
    }

    /// <summary>
    /// Token details carried together; every property can be set and none is required.
    /// </summary>
    public class OAuth2Data
    {
        public string Token { get; set; }
        public string UserId { get; set; }
        public string UserName { get; set; }
        /// <summary>
        /// Nullable, so a missing expiry can be represented.
        /// </summary>
        public DateTime? Expires { get; set; }
        public string UniqueId { get; set; }
        public string RefreshToken { get; set; }
        public string InstanceUrl { get; set; }
        public string Nonce { get; set; }
    }

    /// <summary>
    /// Result of a token refresh: a success flag, the new token data and a message.
    /// </summary>
    public class OAuth2RefreshResult
    {
        public bool RefreshWasSuccessful { get; set; }
        public OAuth2Data OAuth2Data { get; set; }
        public string Message { get; set; }
    }
}
