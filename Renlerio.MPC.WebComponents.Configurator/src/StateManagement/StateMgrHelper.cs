using Renlerio.MPC.Common.Utility;
using Renlerio.Common.Utility;
using System;
using System.Diagnostics;
using System.Security.Principal;
using System.Web;
using System.Web.SessionState;

namespace Renlerio.MPC.WebComponents.Configurator.StateManagement
{
    /// <summary>
    /// Helper class for Renlerio Session related state management operations
    /// </summary>
    [DebuggerStepThrough]
    internal static class StateMgrHelper
    {
        #region Fields (and friends)

            /// <summary>
            /// Session key for this component's data; every read and write must use the same key.
            /// </summary>
            const string SessionDataKey = "EXP_WebConfiguratorSessionData";

        #endregion

        #region Properties

            /// <summary>
            /// Provides access to the session specific data associated with the session;
            /// it's lazily created upon first invocation of GetSessionData.
            /// </summary>
            /// <exception cref="InvalidOperationException">
            /// Thrown when session state is not accessible.
            /// </exception>
            internal static SessionData GetSessionData()
            {
                return GetSessionData(false);
            }

            /// <summary>
            /// Provides access to the session specific data associated with the session,
            /// including an optional switch to extricate the old (if present) and create a
            /// new SessionData instance.
            /// </summary>
            /// <exception cref="InvalidOperationException">
            /// Thrown when session state is not accessible.
            /// </exception>
            internal static SessionData GetSessionData(bool createNew)
            {
                // Handlers that do not require session state have a null Session, and that case
                // throws here too.
                if (HttpContext.Current == null || 
                    HttpContext.Current.Session == null)
                {
                    throw new InvalidOperationException("The Renlerio CPQ website requires session state to operate properly.  Please enable session state on the web server.");
                }

                HttpSessionState session = HttpContext.Current.Session;

                SessionData data = 
                    createNew
                        ? null
                        : (session[SessionDataKey] as SessionData);

                // createNew replaces any stored instance, so data set before the call is dropped
                // for the rest of the session.
                if (createNew || data == null)
                {
                    data = new SessionData();
                    session[SessionDataKey] = data;
                }

                return data;
            }
        #endregion
    }
}
