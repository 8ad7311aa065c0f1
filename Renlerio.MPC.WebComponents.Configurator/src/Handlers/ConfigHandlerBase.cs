/*
 * Base class for the configurator's HTTP handlers. It supplies the client and diagnostic message
 * channels and registers a factory for config-state channels. Whenever
 * WebConfiguratorSettings.EnableSignalR is false, it uses the empty channel singletons instead.
 * Derived handlers implement only ProcessRequest, and the channels are created lazily per handler
 * instance.
 */
using System;
using System.Web;
using System.Web.SessionState;
using Renlerio.Common.Configuration;
using Renlerio.Common.Channels.ConfigState;
using Renlerio.Common.Messaging;
using Renlerio.MPC.WebComponents.Configurator.Hubs;

namespace Renlerio.MPC.WebComponents.Configurator.Handlers
{
    /// <summary>
    /// IMPORTANT: Any power-handlers that utilize SignalR need to be declared with IRequiresSessionState.
    /// </summary>
    public abstract class ConfigHandlerBase : IHttpHandler, IMessageHandler, IRequiresSessionState
    {
        protected ConfigHandlerBase()
        {
            // MessageHelper holds the factory outside this instance, so every new handler
            // registers it again, and the method group is bound to that newest instance.
            MessageHelper.SetConfigStateChannelFactory(CreateConfigStateChannel);
        }

        public abstract void ProcessRequest(HttpContext context);

        /// <summary>
        /// Returns false by default, so ASP.NET builds a fresh handler, with freshly built
        /// channels, for each request.
        /// </summary>
        public virtual bool IsReusable
        {
            get { return false; }
        }

        private IMessageChannel _diagOutputChannel;
        public IMessageChannel ClientChannel
        {
            get
            {
                // The setting is read on every get. When it is off, the empty channel replaces any
                // channel cached earlier.
                if (!WebConfiguratorSettings.EnableSignalR)
                    _clientChannel = EmptyMessageChannel.Instance;

                return _clientChannel ?? (_clientChannel = new MessageChannel<MainHub>());
            }
        }

        private IMessageChannel _clientChannel;
        public IMessageChannel DiagOutputChannel
        {
            get
            {
                if (!WebConfiguratorSettings.EnableSignalR)
                    _diagOutputChannel = EmptyMessageChannel.Instance;

                return _diagOutputChannel ?? (_diagOutputChannel = new MessageChannel<OutputHub>());
            }
        }

        public IMessageChannel BroadcastChannel
        {
            get { throw new NotImplementedException("BroadcastChannel is not yet supported."); }
        }

        private IConfigStateChannel CreateConfigStateChannel()
        {
            if (!WebConfiguratorSettings.EnableSignalR)
                return EmptyConfigStateChannel.Instance;

            return new ConfigStateChannel();
        }
    }
}
