/*
 * Null-object message channel. A single shared instance whose Send overloads all discard their
 * input; MessageHelper falls back to it when no real channel is available.
 */
using Renlerio.Common.Utility;

namespace Renlerio.Common.Messaging
{
    public sealed class EmptyMessageChannel : IMessageChannel
    {
        private static readonly IMessageChannel _instance = new EmptyMessageChannel();
        /// <summary>
        /// The private constructor keeps Instance as the only object of this type.
        /// </summary>
        private EmptyMessageChannel() { }
        public static IMessageChannel Instance => _instance;

        #region Implementation of IMessageChannel
        public void Send(string message, MessageType type = MessageType.Info) { }
        /// <summary>
        /// The delegate overloads never invoke their delegate, so the cost of building the message
        /// is never paid.
        /// </summary>
        public void Send(System.Func<string> message, MessageType type = MessageType.Info) { }
        public void Send(int diagnosticLevel, string message, MessageType type = MessageType.Info) { }
        public void Send(int diagnosticLevel, System.Func<string> message, MessageType type = MessageType.Info) { }
        public void Send(MessageBase message) { }
        public void Send(System.Func<MessageBase> message) { }
        public void Send(int diagnosticLevel, MessageBase message) { }
        public void Send(int diagnosticLevel, System.Func<MessageBase> message) { }
        #endregion
    }
}
