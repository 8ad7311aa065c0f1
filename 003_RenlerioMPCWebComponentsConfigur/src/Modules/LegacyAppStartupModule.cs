using System.Threading;
using System.Web;

namespace Renlerio.MPC.WebComponents.Configurator.Modules
{
    public sealed class LegacyAppStartupModule : IHttpModule
    {
        private static volatile bool _appStarted = false;
        private static readonly object _syncLock = new object();

        void IHttpModule.Init( HttpApplication application )
        {
            if ( !_appStarted
              && Monitor.TryEnter( _syncLock ) )
            {
                // Leave this lock open so other instances don't start up until after this app/worker process is recycled

                if ( !_appStarted )
                {
                    onStart();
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
            AppStartup.Initialize();
        }

        private void onInit( HttpApplication app )
        {
        }
    }
}
