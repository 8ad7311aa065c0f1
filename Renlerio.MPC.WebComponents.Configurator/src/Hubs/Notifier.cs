/*
 * Gives notifiers the hub context of hub T from SignalR's global connection manager.
 * TargetedNotifier sends to the group named by a session id, calling client-side functions by name
 * through dynamic dispatch.
 */
using Renlerio.CalcEngine.Data;
using Renlerio.CalcEngine.Diagnostics;
using Renlerio.Common.Messaging;
using Microsoft.AspNet.SignalR;
using Microsoft.AspNet.SignalR.Hubs;

namespace Renlerio.MPC.WebComponents.Configurator.Hubs
{
  internal abstract class NotifierBase<T> where T : Hub
  {
    private readonly IHubContext _hubContext;

    protected NotifierBase()
    {
      _hubContext = GlobalHost.ConnectionManager.GetHubContext<T>();
    }

    protected IHubContext HubContext => _hubContext;
  }

  internal sealed class TargetedNotifier<T> : NotifierBase<T> where T : Hub
  {
    private readonly dynamic _sessionGroup;

    public TargetedNotifier(string sessionId)
    {
      // A null session id leaves _sessionGroup null, and the notify methods then cannot be used.
      _sessionGroup = sessionId != null ? HubContext.Clients.Group(sessionId) : null;
    }

    public void Notify(MessageBase message) => _sessionGroup.notify(message);

    public void ResetState(ConfigData data) => _sessionGroup.resetState(data);

    public void RecalculationCompleted(ConfigData data, CalculationDiagnostics diagnostics) => _sessionGroup.recalculationCompleted(data, diagnostics);
  }
}
