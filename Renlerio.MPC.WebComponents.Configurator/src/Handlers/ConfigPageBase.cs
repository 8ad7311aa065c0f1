using System;
using System.Web.UI;
using Renlerio.Common.Configuration;
using Renlerio.Common.Messaging;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.WebComponents.Configurator.Hubs;

namespace Renlerio.MPC.WebComponents.Configurator.Handlers
{
    public abstract class ConfigPageBase : Page, IMessageHandler
    {
        /// <summary>
        /// Both variance values are copied from GlobalState once per page instance, so a page sees
        /// one consistent pair for its whole request.
        /// </summary>
        protected ConfigPageBase()
        {
            StaticResourceVarianceParameter = GlobalState.StaticResourceVarianceParameter;
            LanguageResourceVarianceParameter = GlobalState.LanguageResourceVarianceParameter;
        }

        private IMessageChannel _diagOutputChannel;
        public IMessageChannel ClientChannel
        {
            get
            {
                // The setting is checked on every get; when SignalR is disabled the empty channel
                // is returned even if a hub channel was built earlier.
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

        /// <summary>
        /// Specifies the parameter placed on static resources (i.e. scripts, styles and images) to control caching version.
        /// This is exposed to UI pages as a convenience for use in master pages and view pages.
        /// 
        /// Example:  http://example.com/myscript.js?v=abc123
        /// </summary>
        public readonly string StaticResourceVarianceParameter;

        /// <summary>
        /// Specifies the parameter placed on language specific resources to control caching version.
        /// This is exposed to UI pages as a convenience for use in master pages and view pages.
        /// 
        /// Example:  http://example.com/messages.js?v=abc123
        /// </summary>
        public readonly string LanguageResourceVarianceParameter;
    }
}
