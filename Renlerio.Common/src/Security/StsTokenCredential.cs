using System;
using System.Web;
using System.Web.SessionState;
using Renlerio.Core.Network.Security;

namespace Renlerio.Common.Security
{
    /// <seealso cref="Renlerio.Core.Network.Security.IAuthTokenCredential" />
    [Serializable]
    public class StsTokenCredential : IAuthTokenCredential
    {
        #region Private Vars

        private string _accessToken;
        /// <summary>
        /// Holds the last session seen, so the credential can still answer outside a request whose
        /// HttpContext has a session.
        /// </summary>
        private HttpSessionState _session;
        private string _userId;
        private string _uniqueId;

        #endregion

        #region Public constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="StsTokenCredential"/> class.
        /// </summary>
        public StsTokenCredential() => sync();

        #endregion

        #region Public properties

        /// <summary>
        /// Gets the access token.
        /// </summary>
        /// <value>The access token.</value>
        public string AccessToken
        {
            get
            {
                sync();
                return _accessToken;
            }
        }

        /// <summary>
        /// Gets the stable credential identifier (i.e., same user and nonce UID).
        /// </summary>
        /// <value>The identifier.</value>
        public string Id
        {
            get
            {
                sync();
                // With no session data the id is only the type name, because null strings
                // concatenate as empty.
                return GetType().Name
                       + _userId 
                       + _uniqueId;
            }
        }

        /// <summary>
        /// Gets the HTTP session state object.
        /// </summary>
        /// <value>The session.</value>
        public HttpSessionState Session
        {
            get
            {
                sync();
                return _session;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is valid.
        /// </summary>
        /// <value><c>true</c> if this instance is valid; otherwise, <c>false</c>.</value>
        public bool IsValid
        {
            get
            {
                sync();
                // Valid means only that a non-empty token is present in the session; no expiry is
                // checked here.
                return !String.IsNullOrEmpty(_accessToken);
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Syncs this instance.
        /// </summary>
        private void sync()
        {
            // Each property re-reads the current request's session first, so values follow the
            // session rather than what was captured at construction.
            var sessionMaybe = HttpContext.Current?.Session;
            // Without a current session the previous one is kept, not cleared.
            if (sessionMaybe != null)
            {
                _session = sessionMaybe;
            }

            if (_session != null)
            {
                // Values that are missing or not strings become null.
                _accessToken = _session["oauthtoken"] as string;
                _userId = _session["oauthuserid"] as string;
                _uniqueId = _session["oauthuniqueid"] as string;
            }
        }

        #endregion
    }
}
