/*
 * Drives OAuth2 sign-in for a web session against an external token service (STS). Each request
 * first tries to keep or refresh an existing token. Failing that, it either accepts the token data
 * the service posts back or redirects the browser to the service. All state lives in the ASP.NET
 * session under fixed keys such as nonce, redirect_uri, provider, lasttokenrefresh, oauthtoken,
 * oauthexp and refreshtoken. storeOauthDataInSession writes these keys and
 * removeOauthDataFromSession clears them. A Nonce is created before every redirect or refresh call
 * and must come back unchanged and unexpired in the service's answer, or the data is rejected.
 */
using Renlerio.Common.Configuration;
using Renlerio.Common.Utility;
using Renlerio.Common.Security;
using Renlerio.Core.Network.Security;
using static Renlerio.MPC.WebComponents.Configurator.Handlers.ClientUpdate;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using System.Web.SessionState;

namespace Renlerio.MPC.WebComponents.Configurator.Authentication
{
    public static class OAuth2Util
    {
        /// <summary>
        /// Serves as both the lifetime of every nonce and the margin before oauthexp at which
        /// tryRefreshToken stops trusting the token, so changing it moves both.
        /// </summary>
        private const int NonceExpirationInMinutes = 5;

        #region ValidateSession (Async)

        /// <summary>
        /// Each request ends in one of four ways: the refresh path has handled it; a form post
        /// carrying oauthuniqueid with a pending nonce is accepted as the STS answer; an already
        /// authenticated session is only logged; or a fresh redirect to the STS is issued.
        /// Redirects use endResponse false followed by CompleteRequest, so no thread abort is
        /// raised and the method returns normally while the rest of the pipeline is skipped.
        /// </summary>
        public static async Task ValidateSessionAsync( HttpApplication application, string stsUrl, bool isKeepAliveRequest )
        {
            HttpRequest req = application.Request;
            HttpSessionState session = application.Session;

            // A true result means the work is done: the token is still fresh or was refreshed, a
            // keep-alive's failure response was already written, or the request is a keep-alive
            // whose session has no OAuth data.
            if ( await tryRefreshToken( application, stsUrl, isKeepAliveRequest ) )
            {
                return;
            }

            if ( isKeepAliveRequest )
            {
                throw new Exception( "OAuth redirection cannot be done on keep alive requests." + Environment.NewLine +
                                     "SessionId: " + session.SessionID + "." );
            }

            Nonce nonce = session["nonce"] as Nonce;
            string oAuthUniqueId = req.Form["oauthuniqueid"];
            // A post counts as the STS answer only if it carries oauthuniqueid and finds a nonce
            // left by an earlier redirect. A post with the id but no stored nonce falls through to
            // the checks below.
            if ( !string.IsNullOrEmpty( oAuthUniqueId ) && nonce != null )
            {
                OAuth2Data oAuth2Data = retrieveOauthData( req, oAuthUniqueId );

                // The token passes through redact, so the log shows only whether one was present.
                Log.WriteDiagIf( Log.DiagFlags.EnableTlsClientMessages, $"OAuth2 Validation: OAuth data received from STS.{Environment.NewLine}Token: {redact( oAuth2Data.Token )}.{Environment.NewLine}Expires: {oAuth2Data.Expires}.{Environment.NewLine}User Id: {oAuth2Data.UserId}.{Environment.NewLine}User Unique Id: {oAuth2Data.UniqueId}.{Environment.NewLine}Nonce: {oAuth2Data.Nonce}.{Environment.NewLine}SessionId: {session.SessionID}." );

                // The answer is rejected when the nonce is older than NonceExpirationInMinutes or
                // its encoded value differs from the posted one. For example, a post arriving six
                // minutes after the redirect fails even with a matching nonce.
                if ( nonce.Expiration < DateTimeOffset.UtcNow || nonce.EncodedNonce != oAuth2Data.Nonce )
                {
                    Exception ex = new ApplicationException( "A communication error was detected, preventing authentication." );
                    Log.WriteException( ex, "OAuth2 Validation: STS nonce failed validation." + Environment.NewLine + "SessionId: " + session.SessionID + "." );
                    // The OAuth keys and the nonce are cleared before throwing. The next request
                    // therefore finds no oauthuniqueid, no nonce and no authenticated flag, and
                    // ends in a fresh redirect.
                    removeOauthDataFromSession( session );
                    throw ex;
                }

                // The nonce is single-use. Once it is removed, a repeat of the same post is no
                // longer processed as an STS answer.
                session.Remove( "nonce" );
                storeOauthDataInSession( session, oAuth2Data );
                // tryRefreshToken later parses this posted value with Enum.Parse, so a value that
                // isn't an AuthenticationProvider name makes that parse throw on the next request.
                session["provider"] = req.Form["provider"];
                // Starts the refresh-interval clock at the moment of sign-in.
                session["lasttokenrefresh"] = DateTime.UtcNow;
                Log.WriteDiagIf( Log.DiagFlags.EnableTlsClientMessages, "OAuth2 Validation: OAuth data received from STS." + Environment.NewLine + "SessionId: " + session.SessionID + "." );

                // Sends the browser back to the page that started sign-in, which was saved in
                // redirect_uri before the STS redirect. If that key is gone, the current URL is
                // used instead.
                application.Response.Redirect( session["redirect_uri"] as string ?? req.Url.AbsoluteUri, endResponse: false );
                session.Remove( "redirect_uri" );
                application.Context.ApplicationInstance.CompleteRequest();
            }
            else if ( (bool?)session["authenticated"] == true )
            {
                // These values are only read for the log. Whether the token is fresh was already
                // decided by tryRefreshToken.
                string oauthHeader = session["oauthheader"] as string;
                DateTime? oauthExpires = session["oauthexp"] as DateTime?;
                string oauthUserId = session["oauthuserid"] as string;
                string oauthUniqueId = session["oauthuniqueid"] as string;
                Log.WriteDiagIf( Log.DiagFlags.EnableTlsClientMessages, $"OAuth2 Validation: User already authenticated.{Environment.NewLine}Header: {redact( oauthHeader )}.{Environment.NewLine}Expires: {oauthExpires}.{Environment.NewLine}User Id: {oauthUserId}.{Environment.NewLine}Unique User Id: {oauthUniqueId}.{Environment.NewLine}SessionId: {session.SessionID}." );
            }
            else
            {
                // A new nonce is made on every redirect and replaces any pending one.
                Nonce n = new Nonce( TimeSpan.FromMinutes( NonceExpirationInMinutes ) );

                // Saved so that the post-back branch can return the user to where they started.
                session["redirect_uri"] = req.Url.AbsoluteUri;
                string sstUrl = prepareStsUrl( stsUrl, req, application.Session, n );

                // removeOauthDataFromSession also deletes the nonce key, so it must run before the
                // new nonce is stored. Swapping these two lines would discard the new nonce.
                removeOauthDataFromSession( session );
                session["nonce"] = n;

                // A provider posted with this request replaces the one in session. A blank value
                // leaves the session value as it is.
                string provider = req.Form["provider"];
                if ( !string.IsNullOrWhiteSpace( provider ) )
                {
                    session["provider"] = provider;
                }

                Log.WriteDiagIf( Log.DiagFlags.EnableTlsClientMessages, "OAuth2 Validation: Redirecting to STS for authentication." + Environment.NewLine + "URL: " + sstUrl + "." + Environment.NewLine + "SessionId: " + session.SessionID + "." );
                application.Response.Redirect( sstUrl, endResponse: false );
                application.Context.ApplicationInstance.CompleteRequest();
            }

            return;
        }

        #endregion

        #region Token Refresh Methods

        /// <summary>
        /// Returns true when ValidateSessionAsync has nothing more to do. Only sessions whose
        /// provider is AzureAD, OAuth or EntraID and that hold both oauthuniqueid and oauthexp are
        /// considered. For those, the token is kept, refreshed over HTTP, or, if the refresh fails,
        /// either handed back for a browser redirect (false) or answered with a JSON error for
        /// keep-alives. Every other session returns isKeepAliveRequest.
        /// </summary>
        private static async Task<bool> tryRefreshToken( HttpApplication application, string stsUrl, bool isKeepAliveRequest )
        {
            HttpSessionState session = application.Session;

            AuthenticationProvider provider = getProvider( session );
            DateTime? oauthExpires = session["oauthexp"] as DateTime?;
            string oauthUniqueId = session["oauthuniqueid"] as string;

            DateTime? lastTokenRefresh = session["lasttokenrefresh"] as DateTime?;
            string refreshToken = session["refreshtoken"] as string;

            if ( ( provider == AuthenticationProvider.AzureAD
                || provider == AuthenticationProvider.OAuth
                || provider == AuthenticationProvider.EntraID )
                && oauthUniqueId != null
                && oauthExpires != null )
            {
                // A session with no recorded refresh time starts its interval now, so on this
                // request only closeness to expiry can force a refresh.
                if ( !lastTokenRefresh.HasValue )
                {
                    lastTokenRefresh = DateTime.UtcNow;
                    session["lasttokenrefresh"] = lastTokenRefresh.Value;
                }

                string oauthtoken = session["oauthtoken"] as string;

                String tokenInfo = "OAuth2 Validation: Determining if refresh is needed." + Environment.NewLine +
                                    $"Is Keep Alive Request: {isKeepAliveRequest}.{Environment.NewLine}" +
                                    "OAuth Unique Id: " + oauthUniqueId + "." + Environment.NewLine +
                                    $"Token Expires: {oauthExpires}{Environment.NewLine}" +
                                    $"Last Refresh: {lastTokenRefresh}.{Environment.NewLine}" +
                                    $"Token Refresh Interval: {WebAuthenticationSettings.TokenRefreshInterval}{Environment.NewLine}" +
                                    "Current Token: " + redact( oauthtoken );
                Log.WriteDiagIf( Log.DiagFlags.RenlerioExtendedMessages, tokenInfo );

                // no refresh while the token is not near expiration ( within 5 minutes ) and the token refresh interval has not elapsed
                if ( DateTime.UtcNow < oauthExpires.Value.AddMinutes( -NonceExpirationInMinutes )
                    && DateTime.UtcNow < lastTokenRefresh.Value.AddMinutes( WebAuthenticationSettings.TokenRefreshInterval ) )
                {
                    // Example: the token expires at 10:30, the last refresh was at 10:00 and the
                    // interval is 20. At 10:10 both tests pass and this branch returns. At 10:21
                    // the interval (ending 10:20) has run out, and at 10:26 the token is past
                    // 10:25, within five minutes of expiry, so either case leads to a refresh.
                    Log.WriteDiagIf( Log.DiagFlags.EnableTlsClientMessages, $"OAuth2 Validation: Token not expired; Refresh not attempted.{Environment.NewLine}Expires:{oauthExpires}.{Environment.NewLine}SessionId: {session.SessionID}." );
                    // return true since the token has not expired
                    return true;
                }

                try
                {
                    // Stamped before the call, so even an attempt that throws is recorded as the
                    // latest refresh.
                    session["lasttokenrefresh"] = DateTime.UtcNow;
                    Log.WriteDiagIf( Log.DiagFlags.EnableTlsClientMessages, "OAuth2 Validation: Requesting a token refresh for user " + oauthUniqueId + ", at " + stsUrl + "." + Environment.NewLine + "SessionId: " + session.SessionID + "." );
                    // refreshTokenAsync clears the session's OAuth data before contacting the
                    // service. If it throws, the session is left without oauthuniqueid, and later
                    // requests no longer enter this branch.
                    await refreshTokenAsync( application.Request, stsUrl, session, oauthUniqueId, refreshToken );
                    return true;
                }
                catch ( Exception ex )
                {
                    // if this is not a keep-alive request (user transition to new config interface, etc.) return false to attempt a normal js auth redirection using the browser
                    if ( !isKeepAliveRequest )
                    {
                        Log.WriteDiagIf( Log.DiagFlags.EnableTlsClientMessages, $"Failed to refresh OAuth token, attempting to redirect for a new token.{Environment.NewLine}SessionId: {session.SessionID}.{Environment.NewLine}Error: {ex}" );
                        return false;
                    }

                    // log to the client log
                    Log.WriteException( ex, $"Error refreshing OAuth token.{Environment.NewLine}SessionId: {session.SessionID}." );

                    // A keep-alive gets a JSON message asking the user to reload the page instead
                    // of a redirect. CompleteRequest then skips the rest of the pipeline.
                    application.Response.ContentType = "application/json; charset=utf-16";
                    ClientUpdateResponseBase responseMessage = new MessageClientUpdateResponse( "Security token could not be refreshed. Please refresh the page to re-authenticate.", null, true, true );

                    Serializer.WriteJson( application.Response.OutputStream, responseMessage );
                    application.CompleteRequest();
                    return true; // request is completed so no other processing is needed
                }
            }

            if ( provider == AuthenticationProvider.AzureAD
                || provider == AuthenticationProvider.OAuth
                || provider == AuthenticationProvider.EntraID )
            {
                Log.WriteDiagIf( Log.DiagFlags.EnableTlsClientMessages, "OAuth2 Validation: OAuth data not present; no refresh needed." + Environment.NewLine + "SessionId: " + session.SessionID + "." );
            }
            else
            {
                Log.WriteDiagIf( Log.DiagFlags.EnableTlsClientMessages, "OAuth2 Validation: Provider is not Azure or OAuth; no refresh needed." + Environment.NewLine + "SessionId: " + session.SessionID + "." );
            }
            // For other providers, or sessions without OAuth data, a keep-alive is treated as
            // handled. A normal request goes on to the post-back, authenticated or redirect checks
            // in ValidateSessionAsync.
            return isKeepAliveRequest;
        }

        /// <summary>
        /// Returns Unknown when no provider is in session. Otherwise it returns a case-sensitive
        /// Enum.Parse of the stored value, which throws for a name outside AuthenticationProvider
        /// or for a non-string value, because the as-cast yields null.
        /// </summary>
        private static AuthenticationProvider getProvider( HttpSessionState session )
        {
            AuthenticationProvider provider = AuthenticationProvider.Unknown;
            if ( session["provider"] != null )
            {
                provider = (AuthenticationProvider) Enum.Parse( typeof( AuthenticationProvider ), session["provider"] as string );
            }
            return provider;
        }

        /// <summary>
        /// Throws on every failure: no response, an unsuccessful result, missing data, or a nonce
        /// that is stale or different. Only a result that passes all checks reaches
        /// storeOauthDataInSession. The old OAuth data is removed first, so after any exception the
        /// session holds none of it, although the refresh token was already read into a parameter.
        /// </summary>
        private static async Task refreshTokenAsync( HttpRequest req, string stsUrl, HttpSessionState session, string oAuthUniqueId, string refreshToken )
        {
            removeOauthDataFromSession( session );

            Nonce nonce = new Nonce( TimeSpan.FromMinutes( NonceExpirationInMinutes ) );
            // A null here covers both an empty body and any exception in the HTTP call, which
            // getRefreshOAuthDataAsync has already logged.
            OAuth2RefreshResult result = await getRefreshOAuthDataAsync( req, session, stsUrl, oAuthUniqueId, refreshToken, nonce );
            if ( result == null )
            {
                throw new Exception( "No response received from OAuth2 token refresh request." + Environment.NewLine + "SessionId: " + session.SessionID + "." );
            }
            if ( !result.RefreshWasSuccessful )
            {
                throw new Exception( "OAuth2 refresh failed with error: " + result.Message + "." + Environment.NewLine + "SessionId: " + session.SessionID + "." );
            }
            if ( result.OAuth2Data == null )
            {
                throw new Exception( "OAuth2 refresh result has no data." + Environment.NewLine + "SessionId: " + session.SessionID + "." );
            }
            // This is the same nonce rule as the sign-in post: the nonce must be no older than
            // NonceExpirationInMinutes and must match exactly.
            if ( nonce.Expiration < DateTimeOffset.UtcNow || nonce.EncodedNonce != result.OAuth2Data.Nonce )
            {
                throw new Exception( "OAuth2 refresh result failed with error: Nonce mismatch." );

            }

            OAuth2Data oAuth2Data = result.OAuth2Data;
            Log.WriteDiagIf( Log.DiagFlags.EnableTlsClientMessages, $"OAuth2 Validation: Token refresh successful.{Environment.NewLine}Token: {redact( oAuth2Data.Token )}.{Environment.NewLine}Expires: {oAuth2Data.Expires}.{Environment.NewLine}User Id: {oAuth2Data.UserId}.{Environment.NewLine}User Unique Id: {oAuth2Data.UniqueId}.{Environment.NewLine}SessionId: {session.SessionID}." );

            storeOauthDataInSession( session, oAuth2Data );
        }

        /// <summary>
        /// Builds the STS URL with oauthuniqueid and refreshtoken added, issues a GET, and
        /// deserializes the JSON body into OAuth2RefreshResult. Network errors, non-success status
        /// codes (which GetStringAsync raises as exceptions) and JSON errors are all logged and
        /// turned into null.
        /// </summary>
        private static async Task<OAuth2RefreshResult> getRefreshOAuthDataAsync( HttpRequest req, HttpSessionState session, string stsUrl, string oAuthUniqueId, string refreshToken, Nonce nonce )
        {
            HttpClient httpClient = new HttpClient();
            string tokenUrl = prepareStsUrl( stsUrl, req, session, nonce, oAuthUniqueId, refreshToken );

            try
            {
                string result = await httpClient.GetStringAsync( new Uri( tokenUrl ) );
                return string.IsNullOrEmpty( result ) ? null : JsonConvert.DeserializeObject<OAuth2RefreshResult>( result );
            }
            catch ( Exception exception )
            {
                Log.WriteException( exception, "Error refreshing OAuth token." + Environment.NewLine + "OAuth Unique Id: " + oAuthUniqueId + "." );
                return null;
            }
        }

        #endregion

        #region Utility Methods

        /// <summary>
        /// Decodes the posted oauthexp and parses it with DateTime.TryParse under the current
        /// culture. Missing, blank or unparseable values give null. That null is then stored as
        /// oauthexp, and a null oauthexp keeps tryRefreshToken out of its refresh branch.
        /// </summary>
        private static DateTime? getExpirationTime( HttpRequest req )
        {
            string oauthexp = req.Form["oauthexp"];

            oauthexp = decode( oauthexp );

            if ( oauthexp == null ) return null;

            if ( DateTime.TryParse( oauthexp, out DateTime theTime ) )
            {
                return theTime;
            }
            return null;
        }

        /// <summary>
        /// Blank or whitespace input gives null. HTML entities are decoded first and URL escapes
        /// second, so for example "x+y%21" becomes "x y!".
        /// </summary>
        private static string decode( string value )
        {
            return string.IsNullOrWhiteSpace( value ) ? null : HttpUtility.UrlDecode( HttpUtility.HtmlDecode( value ) );
        }

        /// <summary>
        /// Leaves null and empty unchanged so the logs still show that a value was absent. Any
        /// other value becomes a fixed placeholder.
        /// </summary>
        private static string redact( string secret )
        {
            return string.IsNullOrEmpty( secret ) ? secret : "[redacted]";
        }

        /// <summary>
        /// login_uri comes already encoded from getStsReturnUrl, and the nonce is inserted as it
        /// is. Every other parameter is added only when present and is URL-encoded. Example:
        /// provider OAuth, query framed=1, no referer and no refresh data give
        /// stsUrl?login_uri=…&amp;nonce=…&amp;provider=OAuth&amp;framed=1.
        /// </summary>
        private static String prepareStsUrl( string stsUrl, HttpRequest req, HttpSessionState session, Nonce nonce, String oAuthUniqueId = null, String refreshToken = null )
        {
            string url = $"{stsUrl}?login_uri={getStsReturnUrl( req )}&nonce={nonce.EncodedNonce}";

            // The HttpRequest indexer searches the query string, form, cookies and server
            // variables in turn, so a value in the request wins over the one in session.
            string provider = ( req["provider"] ?? session["provider"] ) as string;
            if ( !string.IsNullOrEmpty( provider ) )
            {
                url += $"&provider={HttpUtility.UrlEncode( provider )}";
            }

            if ( oAuthUniqueId != null )
            {
                url += $"&oauthuniqueid={HttpUtility.UrlEncode( oAuthUniqueId )}";
            }

            if ( refreshToken != null )
            {
                url += $"&refreshtoken={HttpUtility.UrlEncode( refreshToken )}";
            }

            if ( req.QueryString["framed"] == "1" )
            {
                url += "&framed=1";
            }

            string authStrategy = req.QueryString["auth_strategy"];
            if ( !string.IsNullOrEmpty( authStrategy ) )
            {
                url += $"&auth_strategy={HttpUtility.UrlEncode( authStrategy )}";
            }

            // The referer is found through the same indexer's server-variable lookup.
            string origRef = req["HTTP_REFERER"];
            if ( !string.IsNullOrEmpty( origRef ) )
            {
                url += $"&orig_referer={HttpUtility.UrlEncode( origRef )}";
            }

            return url;
        }

        /// <summary>
        /// Returns either the full current URL or the application's Login.aspx return page, always
        /// URL-encoded. Example: with authority A, ApplicationPath /app and a request under
        /// A/app/renlerio/…, appUrl A/app is extended to A/app/renlerio, giving
        /// A/app/renlerio/configurator/ui/Login.aspx?action=return.
        /// </summary>
        private static string getStsReturnUrl( HttpRequest req )
        {
            if ( WebAuthenticationSettings.UseOriginalUrlForRedirect )
            {
                return HttpUtility.UrlEncode( req.Url.ToString() );
            }

            // TrimEnd prevents a double slash when ApplicationPath is the root "/".
            string appUrl = ( req.Url.GetLeftPart( UriPartial.Authority ) + req.ApplicationPath ).TrimEnd( '/' );

            if ( appUrl.EndsWith( "/renlerio" ) == false && req.Url.ToString().StartsWith( appUrl + "/renlerio" ) )
            {
                appUrl = appUrl + "/renlerio";
            }

            string url = HttpUtility.UrlEncode( $"{appUrl}/configurator/ui/Login.aspx?action=return" );
            return url;
        }

        /// <summary>
        /// Removes the token data, the authenticated flag and the nonce. It leaves provider,
        /// redirect_uri, lasttokenrefresh and oauthtoken in the session.
        /// </summary>
        private static void removeOauthDataFromSession( HttpSessionState session )
        {
            session.Remove( "oauthuserid" );
            session.Remove( "oauthusername" );
            session.Remove( "oauthuniqueid" );
            session.Remove( "oauthheader" );
            session.Remove( "oauthexp" );
            session.Remove( "authenticated" );
            session.Remove( "instance_uri" );
            session.Remove( "refreshtoken" );
            session.Remove( "nonce" );
        }

        /// <summary>
        /// Every field except Nonce goes through decode, so blank fields become null. The nonce is
        /// taken verbatim and compared exactly with EncodedNonce.
        /// </summary>
        private static OAuth2Data retrieveOauthData( HttpRequest req, string uniqueId )
        {
            OAuth2Data data = new OAuth2Data
            {
                Token = decode( req.Form["oauthtoken"] ),
                UserId = decode( req.Form["oauthuserid"] ),
                UserName = decode( req.Form["oauthusername"] ),
                Expires = getExpirationTime( req ),
                UniqueId = decode( uniqueId ),
                RefreshToken = decode( req.Form["refreshtoken"] ),
                InstanceUrl = decode( req.Form["instance_uri"] ),
                Nonce = req.Form["nonce"]
            };

            return data;
        }

        /// <summary>
        /// oauthheader is written only when the token is non-empty, so an answer without a token
        /// leaves any earlier header in place. Every other key, including authenticated, is always
        /// set, even to null.
        /// </summary>
        private static void storeOauthDataInSession( HttpSessionState session, OAuth2Data oAuth2Data )
        {
            if ( !string.IsNullOrEmpty( oAuth2Data.Token ) )
            {
                session["oauthheader"] = @"Bearer " + oAuth2Data.Token;
            }

            session["oauthuserid"] = oAuth2Data.UserId;
            session["oauthusername"] = oAuth2Data.UserName;
            session["oauthtoken"] = oAuth2Data.Token;
            session["oauthexp"] = oAuth2Data.Expires;
            session["oauthuniqueid"] = oAuth2Data.UniqueId;
            session["refreshtoken"] = oAuth2Data.RefreshToken;
            session["instance_uri"] = oAuth2Data.InstanceUrl;
            session["authenticated"] = true;
        }

        #endregion
    }
}
