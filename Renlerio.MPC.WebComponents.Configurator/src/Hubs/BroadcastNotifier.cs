/*
 * Sends a string to every client connected to MainHub by calling their client-side broadcast
 * function through the hub context from NotifierBase.
 */
using Renlerio.CalcEngine.Data;
using Renlerio.CalcEngine.Diagnostics;
using Renlerio.Common.Messaging;

using Microsoft.AspNet.SignalR;
using Microsoft.AspNet.SignalR.Hubs;

namespace Renlerio.MPC.WebComponents.Configurator.Hubs
{
  internal sealed class BroadcastNotifier : NotifierBase<MainHub>
  {
    public void Send(string message) => HubContext.Clients.All.broadcast(message);
  }
}
