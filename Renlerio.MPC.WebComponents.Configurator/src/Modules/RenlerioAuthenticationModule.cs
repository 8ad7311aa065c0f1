/*
 * An HTTP module that adds an async handler to AcquireRequestState, the first pipeline stage where
 * the session is available, and decides for each request whether OAuth2 validation is needed. Some
 * requests pass through untouched: .svc requests, requests without a session, requests that are
 * neither keep-alives nor carry a query string, and sessions identified as mobile client, Outlook
 * online or user override. Otherwise, when the configured authentication type is one of the two
 * OAuth kinds, the work is handed to OAuth2Util.ValidateSessionAsync. Several checks store a
 * positive result as a session flag, so after the first success they no longer inspect the
 * request.
 */
using Renlerio.Common.Configuration;
using Renlerio.Common.Configuration.Settings;
using Renlerio.Common.Identity;
using Renlerio.Common.Utility;
using Renlerio.Common.Web;
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Xml;
using Renlerio.MPC.Common.Integration.MSCrm;
using Renlerio.MPC.Common.Integration.MSCrm.Configuration;
using Renlerio.MPC.WebComponents.Configurator.Authentication;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Web;

namespace Renlerio.MPC.WebComponents.Configurator.Modules
{
    public class RenlerioAuthenticationModule : IHttpModule
    {
        public void Init( HttpApplication application )
        {
            // EventHandlerTaskAsyncHelper adapts the Task-returning method to the Begin/End pair
            // that AddOnAcquireRequestStateAsync expects.
            EventHandlerTaskAsyncHelper eventHandlerTaskAsyncHelper = new EventHandlerTaskAsyncHelper( AcquireRequestStateAsync );
            application.AddOnAcquireRequestStateAsync(
                eventHandlerTaskAsyncHelper.BeginEventHandler,
                eventHandlerTaskAsyncHelper.EndEventHandler ); ;
            // Mono resumes the pipeline after an async step without HttpContext.Current; restore it for the handler.
            application.PostAcquireRequestState += ( sender, e ) => HttpContext.Current = ( (HttpApplication) sender ).Context;
        }

        /// <summary>
        /// Returns without authenticating as soon as a pass-through rule matches. The order
        /// matters: the later checks read HttpContext.Current.Session, which the null check guards.
        /// </summary>
        protected async Task AcquireRequestStateAsync( object sender, EventArgs e )
        {
            HttpApplication application = (HttpApplication) sender;
            HttpRequest req = application.Request;

            if ( req.Url.AbsolutePath.EndsWith( ".svc", StringComparison.InvariantCultureIgnoreCase ) )
            {
                Log.WriteDiagIf( Log.DiagFlags.EnableTlsClientMessages, "RenlerioAuthenticationModule received svc request. Authentication processing complete." + Environment.NewLine + "URL: " + req.Url.PathAndQuery );
                return;
            }

            if ( HttpContext.Current.Session == null )
            {
                Log.WriteDiagIf( Log.DiagFlags.EnableTlsClientMessages, "RenlerioAuthenticationModule received request but session is null. Authentication processing complete." + Environment.NewLine + "URL: " + req.Url.PathAndQuery );
                return;
            }

            Log.WriteDiagIf( Log.DiagFlags.EnableTlsClientMessages, "Entered Renlerio Authentication module." + Environment.NewLine + $"SessionId: {HttpContext.Current.Session.SessionID}. " + Environment.NewLine + "URL: " + req.Url.PathAndQuery );
            bool isKeepAliveRequest = isKeepAlive( req );
            // A request that isn't a keep-alive and has no query string is left alone. For
            // example, /page.aspx skips validation while /page.aspx?id=1 goes through it.
            if ( !isKeepAliveRequest && req.Url.Query.Length == 0 )
            {
                Log.WriteDiagIf( Log.DiagFlags.EnableTlsClientMessages, "RenlerioAuthenticationModule received non-keepalive request. Authentication processing complete."
                            + Environment.NewLine + $"SessionId: {HttpContext.Current.Session.SessionID}."
                            + Environment.NewLine + "URL: " + req.Url.PathAndQuery );
                return;
            }

            if ( ClientBrowser.IsCrmMobileClient( ClientBrowser.GetCurrentRequestBrowser() ) )
            {
                Log.WriteDiagIf( Log.DiagFlags.EnableTlsClientMessages, "RenlerioAuthenticationModule received a request while in a CRM Mobile Client session. Authentication processing complete." + Environment.NewLine + $"SessionId: {HttpContext.Current.Session.SessionID}." + Environment.NewLine + "URL: " + req.Url.PathAndQuery );
                return;
            }

            // Reading this property can write a flag into the session. Once any request has been
            // recognised as Outlook online, the whole session passes through.
            if ( IsOutlookOnlineSession )
            {
                Log.WriteDiagIf( Log.DiagFlags.EnableTlsClientMessages, "RenlerioAuthenticationModule received a request while in an Outlook Client Online session. Authentication processing complete." + Environment.NewLine + $"SessionId: {HttpContext.Current.Session.SessionID}." + Environment.NewLine + "URL: " + req.Url.PathAndQuery );
                return;
            }

            if ( IsValidUserOverrideSession( req ) )
            {
                Log.WriteDiagIf( Log.DiagFlags.EnableTlsClientMessages, "RenlerioAuthenticationModule received a request while in a User Override session. Authentication processing complete." + Environment.NewLine + $"SessionId: {HttpContext.Current.Session.SessionID}." + Environment.NewLine + "URL: " + req.Url.PathAndQuery );
                return;
            }

            // Any authentication type other than the two OAuth kinds ends the method without
            // validation.
            AuthenticationType authType = WebAuthenticationSettings.AuthenticationType;
            string stsUrl = WebAuthenticationSettings.STSUrl;

            if ( authType == AuthenticationType.ConfiguratorOAuth || authType == AuthenticationType.MSCRMOAuth )
            {
                // Sets oauthconnectionrequired for this session while no PortalUserId has been
                // seen in its requests.
                if ( !IsPortalSession( req ) )
                {
                    Log.WriteDiagIf( Log.DiagFlags.EnableTlsClientMessages, $"RenlerioAuthenticationModule request received while in a CRM Online Portal session.{Environment.NewLine}SessionId: {HttpContext.Current.Session.SessionID}." );
                    HttpContext.Current.Session["oauthconnectionrequired"] = true;
                }

                ConfiguratorIdentity identity = HttpContext.Current.User.Identity as ConfiguratorIdentity;  // can be null
                // Captured before validation so that a change of user can be detected afterwards.
                string preAuthUserId = identity?.UserId;

                Log.WriteDiagIf( Log.DiagFlags.EnableTlsClientMessages, $"RenlerioAuthenticationModule validating OAuth 2 request.{Environment.NewLine}SessionId: {HttpContext.Current.Session.SessionID}." );
                await OAuth2Util.ValidateSessionAsync( application, stsUrl, isKeepAliveRequest );
                // Restored after the await, because the lines that follow read
                // HttpContext.Current.Session.
                HttpContext.Current = application.Context;

                // If the user id differs from the one captured before validation,
                // ExpSettings.InvalidateUserConfiguration is called. Equal ids, including both
                // being null, leave it alone.
                if ( !string.Equals( identity?.UserId, preAuthUserId ) )
                {
                    ExpSettings.InvalidateUserConfiguration();
                }
                Log.WriteDiagIf( Log.DiagFlags.EnableTlsClientMessages, $"RenlerioAuthenticationModule OAuth 2 validation complete.{Environment.NewLine}SessionId: {HttpContext.Current.Session.SessionID}." );
            }
        }

        /// <summary>
        /// Checks the session flag first and only then falls back to browser detection. A positive
        /// detection is saved in session and a negative one is not, so detection runs again on each
        /// request until it succeeds.
        /// </summary>
        private static bool IsOutlookOnlineSession
        {
            get
            {
                var outlookOnlineClientFlag = (bool?) HttpContext.Current.Session["IsOutlookOnlineClient"];
                if ( outlookOnlineClientFlag != null && outlookOnlineClientFlag == true )
                {
                    return true;
                }

                if ( ClientBrowser.IsOutlookOnlineClient( ClientBrowser.GetCurrentRequestBrowser() ) )
                {
                    HttpContext.Current.Session["IsOutlookOnlineClient"] = true;
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Returns true once any request in the session has carried a non-empty PortalUserId query
        /// value. That first sighting is stored as IsPortalSession.
        /// </summary>
        private static bool IsPortalSession( HttpRequest req )
        {
            bool? portalSessionFlag = (bool?) HttpContext.Current.Session["IsPortalSession"];
            if ( portalSessionFlag != null && portalSessionFlag == true )
            {
                return true;
            }

            string portalUserId = getPortalUserIdFromRequest( req );
            if ( string.IsNullOrEmpty( portalUserId ) )
            {
                return false;
            }

            HttpContext.Current.Session["IsPortalSession"] = true;
            return true;
        }

        /// <summary>
        /// Requires an MSCrm settings section whose Auth_UserOverride isn't Never, plus a non-empty
        /// user id from CrmAuthHelper.GetUserIdFromRequest. Without the section, the setting counts
        /// as Never. A success is remembered in the session.
        /// </summary>
        private static bool IsValidUserOverrideSession( HttpRequest req )
        {
            bool? userOverrideSessionFlag = (bool?) HttpContext.Current.Session["IsValidUserOverrideSession"];
            if ( userOverrideSessionFlag != null && userOverrideSessionFlag == true )
            {
                return true;
            }

            UserOverride userOverride = UserOverride.Never;
            if ( MSCrmSettings.SectionExists )
            {
                userOverride = MSCrmSettings.Auth_UserOverride;
            }
            if ( userOverride == UserOverride.Never )
            {
                return false;
            }

            Guid userId = CrmAuthHelper.GetUserIdFromRequest( req );
            if ( GuidExt.IsEmpty( userId ) )
            {
                return false;
            }

            HttpContext.Current.Session["IsValidUserOverrideSession"] = true;
            return true;
        }

        private static string getPortalUserIdFromRequest( HttpRequest req )
        {
            string result = getQueryStringValue( req, "PortalUserId", null );
            return result;
        }

        /// <summary>
        /// Returns defaultValue only when reading the query string throws. A missing key gives
        /// null, not defaultValue.
        /// </summary>
        private static string getQueryStringValue( HttpRequest req, string key, string defaultValue )
        {
            try
            {
                return req.QueryString[key];
            }
            catch ( Exception )
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Inspects only ClientUpdate.ashx requests. The body is copied into a memory buffer and
        /// parsed as XML. It counts as a keep-alive when the first child of the document element is
        /// named action and its value is KEEPALIVE.
        /// </summary>
        private bool isKeepAlive( HttpRequest req )
        {
            if ( !req.Url.AbsolutePath.EndsWith( "ClientUpdate.ashx", StringComparison.InvariantCultureIgnoreCase ) )
            {
                return false;
            }

            string inputFromBody;
            using ( MemoryStream inputFromQueryStream = new MemoryStream() )
            {
                req.InputStream.CopyTo( inputFromQueryStream );
                // Rewinding the input stream to 0 lets the handler later read the full body.
                // Without it, the handler would start at the end of the stream and see no body.
                req.InputStream.Position = 0;
                inputFromQueryStream.Position = 0;
                using ( StreamReader reader = new StreamReader( inputFromQueryStream ) )
                {
                    inputFromBody = reader.ReadToEnd();
                }
            }

            if ( string.IsNullOrEmpty( inputFromBody ) )
            {
                return false;
            }

            var actionNav = XmlCommon.GetNavigator( inputFromBody );
            actionNav.MoveToRoot();
            // Example: a body of <request><action>KEEPALIVE</action>…</request> matches. A
            // different first child, or the lowercase keepalive, doesn't, since the comparison is
            // exact.
            if ( actionNav.MoveToFirstChild() && actionNav.MoveToFirstChild() && actionNav.Name == "action" && actionNav.Value == "KEEPALIVE" )
            {
                return true;
            }

            return false;
        }

        public void Dispose()
        {
        }
    }
}
