/*
 * Places each MainHub connection in a SignalR group named after the caller's ASP.NET session id,
 * read from the session cookie, so TargetedNotifier<MainHub> can reach every connection of one
 * session.
 */
using System;
using System.Threading.Tasks;
using Renlerio.Common.Utility;
using Microsoft.AspNet.SignalR;
using Microsoft.AspNet.SignalR.Hubs;

using Cookie = Microsoft.AspNet.SignalR.Cookie;

namespace Renlerio.MPC.WebComponents.Configurator.Hubs
{
    [CLSCompliant(false)]
    [HubName("mainHub")]
    public class MainHub : Hub
    {
        private const string SessionCookieName = "ASP.NET_SessionId";

        public override Task OnConnected()
        {
            associateConnectionWithSessionGroup();

            return base.OnConnected();
        }

        /// <summary>
        /// Repeats the association on reconnect so the connection is back in its session group.
        /// </summary>
        public override Task OnReconnected()
        {
            associateConnectionWithSessionGroup();

            return base.OnReconnected();
        }

        private void associateConnectionWithSessionGroup()
        {
            var expId = getSessionId();
            // Without the session cookie the connection stays ungrouped and only a warning is
            // logged.
            if (expId == null)
            {
                Log.WriteWarningIf(1, "A MessageChannel connection was established, but no session id was available to associate with it.");
                return;
            }
            Groups.Add(Context.ConnectionId, expId);
        }

        private string getSessionId()
        {
            Cookie sessionIdCookie;
            Context.RequestCookies.TryGetValue(SessionCookieName, out sessionIdCookie);
            return sessionIdCookie?.Value;
        }
    }
}
