/*
 * Finds the message channels for the current request. It falls back to the empty channels when
 * there is no HttpContext, the handler does not implement IMessageHandler, no factory is set, or
 * the lookup throws. Failures are logged and never propagate, so callers get a channel object
 * rather than an exception.
 */
using System;
using System.Web;
using Renlerio.Common.Utility;
using Renlerio.Common.Channels.ConfigState;
using Newtonsoft.Json;

namespace Renlerio.Common.Messaging
{
    /// <summary>
    /// Static class for getting the message channels provided by the current request's handler
    /// </summary>
    public static class MessageHelper
    {
        public static IMessageChannel GetDiagOutputChannel()
        {
            try
            {
                // The diagnostic channel comes from the current handler only when that handler
                // implements IMessageHandler.
                return HttpContext.Current is null ? EmptyMessageChannel.Instance : HttpContext.Current.CurrentHandler is IMessageHandler handler ? handler.DiagOutputChannel : EmptyMessageChannel.Instance;
            }
            catch (Exception e)
            {
                Log.WriteException(e, "Unable to retrieve diagnostic output IMessageChannel.");
                return EmptyMessageChannel.Instance;
            }
        }

        /// <summary>
        /// Static, so it is shared by every request and thread; the last factory set wins.
        /// </summary>
        private static Func<IConfigStateChannel> _configStateChannelFactory;

        /// <summary>
        /// Sets how the current request's config-state channel is made (the web host's handlers register theirs).
        /// </summary>
        public static void SetConfigStateChannelFactory(Func<IConfigStateChannel> factory)
        {
            _configStateChannelFactory = factory;
        }

        public static IConfigStateChannel GetConfigStateChannel()
        {
            try
            {
                // The factory runs on each call, so each caller may get a fresh channel. A null
                // factory or a null result gives EmptyConfigStateChannel.Instance.
                return _configStateChannelFactory?.Invoke() ?? EmptyConfigStateChannel.Instance;
            }
            catch (Exception e)
            {
                Log.WriteException(e, "Unable to create config state IConfigStateChannel.");
                return EmptyConfigStateChannel.Instance;
            }
        }

        public static IMessageChannel GetClientChannel()
        {
            try
            {
                // With no current HttpContext this line throws; the catch logs that and returns
                // the empty channel.
                return HttpContext.Current.CurrentHandler is IMessageHandler handler ? handler.ClientChannel : EmptyMessageChannel.Instance;
            }
            catch (Exception e)
            {
                Log.WriteException(e, "Unable to retrieve client IMessageChannel.");
                return EmptyMessageChannel.Instance;
            }
        }
    }

    /// <summary>
    /// The simplest concrete message: plain text serialized as content.
    /// </summary>
    public class StringMessage : MessageBase
    {
        [JsonProperty("content")]
        public string Content { get; set; }
    }
}
