/*
 * An HTTP module that runs AppStartup.Initialize once per worker process, the first time any
 * application instance is initialized. If initialization fails, the error is logged instead of
 * rethrown.
 */
using System;
using System.Threading;
using System.Web;
using Renlerio.Common.Utility;

namespace Renlerio.MPC.WebComponents.Configurator.Modules
{
    public sealed class LegacyAppStartupModule : IHttpModule
    {
        /// <summary>
        /// Being volatile lets instances skip the lock once startup is done. The flag is checked
        /// again inside the lock.
        /// </summary>
        private static volatile bool _appStarted = false;
        private static readonly object _syncLock = new object();

        void IHttpModule.Init( HttpApplication application )
        {
            // TryEnter doesn't wait. An instance that finds the lock held skips startup and goes
            // straight to onInit, so it may serve requests before startup finishes.
            if ( !_appStarted
              && Monitor.TryEnter( _syncLock ) )
            {
                // Leave this lock open so other instances don't start up until after this app/worker process is recycled

                if ( !_appStarted )
                {
                    onStart();
                    // Set after onStart even when startup failed, since onStart catches every
                    // exception. Startup is never retried in this process.
                    _appStarted = true;
                }
            }

            onInit( application );
        }

        void IHttpModule.Dispose()
        {
        }

        private void onStart()
        {
            try
            {
                AppStartup.Initialize();
            }
            catch ( Exception ex )
            {
                // Without its database the site still answers: the failure is logged, and pages that need the data context report it through the error page.
                Log.WriteException( ex, "Renlerio CPQ application startup failed." );
            }
        }

        private void onInit( HttpApplication app )
        {
        }
    }
}
