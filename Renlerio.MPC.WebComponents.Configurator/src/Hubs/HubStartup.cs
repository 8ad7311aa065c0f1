/*
 * Maps the SignalR pipeline onto the OWIN app at a path chosen by deployment model, unless SignalR
 * is disabled in settings, in which case nothing is mapped.
 */
using Renlerio.Common.Configuration;
using Renlerio.Common.Utility;

using Microsoft.AspNet.SignalR;
using Microsoft.AspNet.SignalR.Json;
using Newtonsoft.Json;
using Owin;
using Renlerio.MPC.Common.Integration;

namespace Renlerio.MPC.WebComponents.Configurator.Hubs
{
  public sealed class HubStartup
  {
    public void Configuration(IAppBuilder app)
    {
      if (!WebConfiguratorSettings.EnableSignalR)
      {
        Log.WriteDiagIf(1, "Renlerio CPQ SignalR hub not started per configuration setting.");
        return;
      }
      
      const string cloudPath = "/signalr";
      // Cloud deployments always use /signalr; other models use the WebComponents API path from
      // WebPath.
      string path = WebConfiguratorSettings.DeploymentModel==DeploymentModel.Cloud?cloudPath:WebPath.GetPath(WebPathEntry.WebComponents, WebPathType.Api);
      Log.WriteDiagIf(1, "Renlerio CPQ SignalR hub startup: " + path);
      GlobalHost.DependencyResolver.Register(typeof(JsonSerializer), () => JsonSerializer.CreateDefault());
      app.Map(path, map =>
      {
        // Detailed errors send server exception details to connected clients.
        var hubConfiguration = new HubConfiguration 
        {
          EnableDetailedErrors = true
        };
        // Run the SignalR pipeline under the mapped path.
        map.RunSignalR(hubConfiguration);
      });
    }
  }
}
