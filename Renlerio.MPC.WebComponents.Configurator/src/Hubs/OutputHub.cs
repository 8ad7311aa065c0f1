/*
 * Greets each client connecting to outputHub with a message giving the server machine name and
 * current UTC time, sent only to that caller before base connection handling runs.
 */
using System;
using Renlerio.Common.Messaging;
using Microsoft.AspNet.SignalR;
using Microsoft.AspNet.SignalR.Hubs;
using System.Threading.Tasks;

namespace Renlerio.MPC.WebComponents.Configurator.Hubs
{
    [CLSCompliant(false)]
    [HubName("outputHub")]
    [ConfiguratorHubAuthorize]
    public class OutputHub : Hub
    {
        public override Task OnConnected()
        {
            var caller = Clients.Caller as dynamic;

           caller.notify(new StringMessage
            {
                Content = string.Format("Connection established to Renlerio CPQ.\r\n\r\nServer Name: {0}\r\nServer Time: {1} UTC", Environment.MachineName, DateTime.UtcNow)
            });

            return base.OnConnected();
        }
    }
}
