using Renlerio.Common.Configuration;
using Renlerio.Common.Configuration.Settings;
using Renlerio.Common.Core;
using Renlerio.Common.DataAccess;
using Renlerio.Core.Network.Security;
using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.WebComponents.Configurator.Hubs;
using Renlerio.MPC.WebComponents.Configurator.Hubs.Serialization;
using Renlerio.Common.Utility;
using Microsoft.AspNet.SignalR.Json;
using Microsoft.Owin;
using Newtonsoft.Json;
using Owin;

namespace Renlerio.MPC.WebComponents.Configurator
{
    /// <summary>
    /// This class represents the Web Configurator's ASP.NET application startup processing implementation.
    /// </summary>
    public class AppStartup
    {
        /// <summary>
        /// This OWIN-conventional method is executed once upon app initialization and provides an opportunity
        /// for the assembly to perform related app initialization work as defined via DI (i.e. IAppBuilder app).
        /// </summary>
        /// <param name="app">An IAppBuilder that can be used to define/link additional app components</param>
        public void Configuration(IAppBuilder app)
        {
            // Initialize the Configurator
            Initialize();

            // Initialize Microsoft SignalR
            if (app != null)
            {
                // SignalR is wired only when OWIN supplies a builder; Initialize above still runs
                // with a null app, so configurator setup never depends on the hub.
                var startup = new HubStartup();
                startup.Configuration(app);
            }
        }

        /// <summary>
        /// Performs necessary initialization.
        /// </summary>
        internal static void Initialize()
        {
            // Set configurator mode
            AzureAuthTokenHelper.IsNativeApplication = false;

            // Initialize Expl settings
            ExpSettingsModule.InitSettings();

            // Validate database specification
            Globals.CheckDatabaseSpecification();

            // Initialize data context from configuration files
            DataContext.Current = DataContext.InitFromConfig();
            // Everything after this line may read DataContext.Current, so the database check and
            // context creation must stay ahead of the mapper, service provider and cache setup.
            Log.WriteDiagIf(DiagLevel.One, "DataContext established.");

            // Create a reusable and static TimeZoneMapper object (doesn't change during the app's life).
            Globals.InitializeTimeZoneMapper();

            // Load strings/processor info/rule/model scripts on first compatibility engine session invocation.
            MasterServiceProvider.Initialize();

            // Load cached series/rule/model/rulebase assets on first compatibility engine session invocation.
            SeriesPreCacheHelper.Initialize();

            // Set the Renlerio CPQ instance to use SQL storage.
            ConfigStateMgr.SetInstance(() => new ConfigStateMgr(new SqlConfigStateStorage()));

            // Provide custom data contract resolution for SignalR
            // This is used to properly serialize the Connection class which contains an enumerator on the Subscriptions property.
            JsonConvert.DefaultSettings = () =>
            {
                // The factory runs on every JsonConvert call that takes default settings, so each
                // serializer gets fresh settings rather than a shared instance. It replaces the
                // process-wide defaults, which touches all Newtonsoft.Json use in the app domain,
                // not only SignalR.
                var jsonSettings = new JsonSerializerSettings
                {
                    ContractResolver = new SignalRContractResolver(),
                    ReferenceLoopHandling = ReferenceLoopHandling.Ignore
                };

                // Ignoring reference loops stops a cyclic object graph from throwing during
                // serialization; the looping member is left out of the output.
                return jsonSettings;
            };
        }
    }
}
