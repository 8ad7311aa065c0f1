/*
 * Empty hub exposed as configStateHub; ConfigStateChannel pushes through its context, and
 * ConfiguratorHubAuthorize screens connections.
 */
using System;
using Microsoft.AspNet.SignalR;
using Microsoft.AspNet.SignalR.Hubs;

namespace Renlerio.MPC.WebComponents.Configurator.Hubs
{
    [CLSCompliant(false)]
    [HubName("configStateHub")]
    [ConfiguratorHubAuthorize]
    public class ConfigStateHub : Hub
	{
	}
}
