using System;
using System.IO;
using System.Linq;
using System.Threading;
using Renlerio.Common.Configuration.Settings;
using Renlerio.Common.Utility;
using System.Web;
using eCon.Base.Utility;

namespace Renlerio.MPC.Common.Integration
{
    public sealed class ExpSettingsModule : IHttpModule
    {
        // To avoid race condition issues with the startup event, we must not store a
        // reference to the HttpApplication object itself.

        private static volatile bool _appStarted = false;
        private static readonly object _syncLock = new object();


        void IHttpModule.Init(HttpApplication application)
        {
            // Use managed locking around the check, lock free on the hot path.
            if (!_appStarted)
            {
                // Requests that fail TryEnter skip startup and go straight to onInit without
                // waiting, so they can run before the settings are loaded.
                if (Monitor.TryEnter(_syncLock))
                {
                    try
                    {
                        // Another request may have held the lock and finished startup between the
                        // first check and TryEnter.
                        if (!_appStarted)
                        {
                            // We must test the flag again because the call to "TryEnter" might have been concurrent.
                            onStart();
                            // The flag is set only after onStart returns, so if onStart throws, a
                            // later Init tries again.
                            _appStarted = true;
                        }
                    }
                    finally
                    {
                        Monitor.Exit(_syncLock);
                    }
                }
            }
            onInit(application);
        }


        void IHttpModule.Dispose()
        {
            // This isn't needed in the default implementation.
        }



        #region Event Handlers
        private void onStart()
        {
            // Relies on HttpContext.Current being available during module Init to resolve the site
            // root.
            string configFilePath = System.IO.Path.Combine(HttpContext.Current.Server.MapPath("~"), ExpSettings.SettingsConfigFileName);
            ExpSettingsModule.InitSettings(configFilePath);
        }


        private void onInit(HttpApplication app)
        {
            // Hook up whatever application event handlers your functionality needs here.
        }
        #endregion
        #region Helper
        public static void InitSettings(string settingsPath = null)
        {
            // Settings are loaded once per process, so a second call with a different path is
            // ignored.
            if (ExpSettings.Initialized)
                return;

            // Initialize the global settings from the settings file
            if (string.IsNullOrWhiteSpace(settingsPath))
                // Path is not specified. Use the standard path to the run-time web folder.
                settingsPath = WebPath.GetPath(WebPathEntry.RenlerioFolder, ExpSettings.SettingsConfigFileName, WebPathType.Physical);

            // The getter builds the global settings from the integrator's default theme, which may
            // be null.
            Func<WebConfigGlobalSettings> configGetter = new Func<WebConfigGlobalSettings>(() =>
            {
                Log.WriteDiagIf(WebDebugLevel.Extreme, "Initializing Renlerio CPQ globals.");
                // Get the default theme for UI
                var theme = WebIntegratorProxyFactory.GetDefaultIntegratorTheme();
                var result = new WebConfigGlobalSettings(theme);
                Log.WriteDiagIf(WebDebugLevel.Minimal, () => theme == null
                    ? "Integrator does not specify a default UI theme."
                    : "Integrator specifies a default theme: " + theme);
                Log.WriteDiagIf(WebDebugLevel.Extreme, "Initialization of Renlerio CPQ globals complete.");
                return result;
            }
            );

            // A false result is turned into an exception so startup does not go on with settings
            // missing.
            bool initOk = ExpSettings.Init(configGetter, settingsPath, true);
            if (!initOk)
                throw new Exception("Unable to initialize settings.");

            Log.WriteDiagIf(WebDebugLevel.Extreme, "Renlerio CPQ application startup.");
        }
        #endregion

    }

}
