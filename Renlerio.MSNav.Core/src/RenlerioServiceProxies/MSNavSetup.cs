using System;
using System.Net;
using Renlerio.Common.Diagnostics;
using Renlerio.Common.Utility;
using Renlerio.MPC.Common.Integration.MSNav;
using Renlerio.MSNav.Core.ObjectVersions;
using Renlerio.MSNav.Core.WebService;
using Renlerio.Core.Utility.Diagnostics;

namespace Renlerio.MSNav.Core.RenlerioServiceProxies
{
    /// <summary>
    /// A result-of-inspection container type for server-specific setup metadata.
    /// </summary>
    public sealed class MSNavSetupMetadata : IDiagnosticOutputable
    {
        /// <summary>
        /// Web services path.
        /// </summary>
        public string ApplicationPath;

        /// <summary>
        /// Internal NAV Database name.
        /// </summary>
        public string DatabaseName;

        /// <summary>
        /// Current incremental extension version.
        /// </summary>
        public VersionTag RenlerioVersion;

        /// <summary>
        /// Custom DiagnosticFormat implementation allowing instances to control their own DiagLog serialization.
        /// </summary>
        /// <param name="linePrefix">Optional text placed at the beginning of each interior line.</param>
        /// <returns>Formated string.</returns>
        public string ToDebugString(string linePrefix = "")
        {
            // The verbatim string begins with a newline, so the fields start on a new line under
            // whatever label the caller writes first.
            return
$@"
{linePrefix}ApplicationPath   : {Diag.StringInfo(ApplicationPath)}
{linePrefix}DatabaseName      : {Diag.StringInfo(DatabaseName)}
{linePrefix}RenlerioVersion : {Diag.ObjectInfo(RenlerioVersion)}";
        }
    }

    /// <summary>
    /// This class is a wrapper for the "Renlerio MSNav Setup" UI Web Service on the specified server instance.
    /// </summary>
    public sealed class UISetupServiceProxy : IDisposable
    {
        // ---------------------------------------------------------------------
        // Class Members/Constructors
        // ---------------------------------------------------------------------
        private const string ServiceName = "RenlerioUiSetup";
        /// <summary>
        /// Same ten-minute limit, in milliseconds, as the integration service.
        /// </summary>
        private const int DefaultTimeout_ms = 600 * 1000;     // from Renlerio.Integration.WSDL.
        private readonly RenlerioUiSetup_Service _svc;

        /// <summary>
        /// Constructor providing an optional override for the middle tier's default service NT Authority credentials.
        /// <para>If credentialOverride is not specified, then default to NavIdentifier.ServiceCredential (if specified).</para>
        /// <para>If NavIdentifier.ServiceCredential is not specified, then default to system network default credentials.</para>
        /// </summary>
        /// <param name="navContext"></param>
        /// <param name="credentialOverride"></param>
        public UISetupServiceProxy(NavContext navContext, NetworkCredential credentialOverride = null)
        {
            // Checked before CheckOnlineAuth and before NavIdentifier is used, both of which would
            // otherwise fail on a null context.
            if (navContext == null)
            {
                throw new ArgumentNullException(nameof(navContext));
            }

            // Verify OAuth login if online

            navContext.CheckOnlineAuth();

            // Same credential precedence as IntegrationServiceProxy: override, then a service
            // credential with a user name, then the process defaults.
            var navIdentifier = navContext.NavIdentifier;
            var serviceCredential = string.IsNullOrEmpty(navIdentifier.ServiceCredential?.UserName)
                                        ? null
                                        : navIdentifier.ServiceCredential;

            // Create web service endpoint

            _svc = new RenlerioUiSetupServiceWrapper(navContext.OAuthHeaderToken)
                {
                    Url = navIdentifier.GetWebServiceUrl(ServiceName, MSNavObjectType.Page),
                    Credentials = credentialOverride ?? serviceCredential ?? CredentialCache.DefaultNetworkCredentials,
                    Timeout = DefaultTimeout_ms
                };
        }

        /// <summary>
        /// Internal implementation of web-service connection wrapper with OAuth header injection.
        /// </summary>
        private class RenlerioUiSetupServiceWrapper : RenlerioUiSetup_Service
        {
            private readonly string _oauthHeaderToken;

            /// <summary>
            /// The token is fixed for the life of this proxy; an empty one means Windows
            /// credentials alone.
            /// </summary>
            public RenlerioUiSetupServiceWrapper(string oauthHeaderToken)
            {
                _oauthHeaderToken = oauthHeaderToken;
            }

            /// <summary>
            /// Need to customize the web-service request to add the OAuth header token to each call.
            /// </summary>
            /// <param name="uri">Endpoint</param>
            /// <returns></returns>
            protected override WebRequest GetWebRequest(Uri uri)
            {
                var webRequest = base.GetWebRequest(uri);
                if (!string.IsNullOrEmpty(_oauthHeaderToken))
                {
                    // The header is added through the AddAuthHeader extension here, not
                    // Headers.Add directly as the integration proxy does.
                    webRequest.AddAuthHeader(_oauthHeaderToken);
                }
                return webRequest;
            }
        }

        // -------------------------------------------------------------------------
        // UI Setup Buttons
        // -------------------------------------------------------------------------
        #region UI Setup Button Management

        /// <summary>
        /// Get existing button states.
        /// </summary>
        /// <param name="throwOnError"> False to return null on BC errors; true to throw instead.</param>
        /// <returns>
        /// MS Nav RenlerioUiSetup[] class instances representing the existing button settings, or null if none, or if the record's not found.
        /// </returns>
        public RenlerioUiSetup[] GetButtonStates(bool throwOnError = true)
        {
            RenlerioUiSetup[] buttonStates = null;
            try
            {
                // No filters, no bookmark key and a size of 0 request every row in a single call.
                buttonStates = _svc.ReadMultiple(null, null, 0);
            }
            catch (Exception ex)
            {
                string msg = "Error reading UI button states";
                // throwOnError defaults to true here, the opposite of the setting methods; passing
                // false turns a failure into null, the same result as having no rows.
                if (throwOnError)
                {
                    throw new Exception(msg, ex);
                }
                Log.WriteException(ex, msg);
                buttonStates = null;
            }

            return buttonStates;
        }

        /// <summary>
        /// Create a new button state entry in the RenlerioUiSetup table.
        /// </summary>
        /// <param name="buttonState">A RenlerioUiSetup instance identifying the new state.</param>
        /// <param name="throwOnError"> False to return false on BC errors; true to throw instead.</param>
        /// <returns>True if successful, false otherwise (if !throwOnError).</returns>
        public bool CreateButtonState(RenlerioUiSetup buttonState, bool throwOnError = true)
        {
            bool success = true;
            try
            {
                // Passed by ref because the service returns the created record, including its key,
                // into buttonState.
                _svc.Create(ref buttonState);
            }
            catch (Exception ex)
            {
                // Builds the message from buttonState, so a null argument throws
                // NullReferenceException from inside the catch instead of the wrapped error.
                string msg = "Error creating UI button state:\r\n" +
                             $"{(MSNavObjectType)buttonState.ObjectType} {buttonState.ObjectID}, button {buttonState.ButtonID}, enabled={buttonState.IsUIEnabled}";
                if (throwOnError)
                {
                    throw new Exception(msg, ex);
                }
                Log.WriteException(ex, msg);
                success = false;
            }

            return success;
        }

        /// <summary>
        /// Update an existing button state entry in the RenlerioUiSetup table.
        /// </summary>
        /// <param name="buttonState">A RenlerioUiSetup instance representing the modified state to save.</param>
        /// <param name="throwOnError"> False to return false on BC errors; true to throw instead.</param>
        /// <returns>True if successful, false otherwise (if throwOnError false).</returns>
        public bool UpdateButtonState(RenlerioUiSetup buttonState, bool throwOnError = true)
        {
            bool success = true;
            try
            {
                // Passed by ref so the record comes back refreshed; the caller's instance is
                // replaced after a successful update.
                _svc.Update(ref buttonState);
            }
            catch (Exception ex)
            {
                string msg = "Error updating UI button state:\r\n" +
                             $"{(MSNavObjectType)buttonState.ObjectType} {buttonState.ObjectID}, button {buttonState.ButtonID}, enabled={buttonState.IsUIEnabled}";
                if (throwOnError)
                {
                    throw new Exception(msg, ex);
                }
                Log.WriteException(ex, msg);
                success = false;
            }

            return success;
        }
        #endregion

        #region Dispose

        /// <summary>
        /// Cleanup allocated resources.
        /// </summary>
        public void Dispose()
        {
            _svc.Dispose();
        }
        #endregion
    }
}
