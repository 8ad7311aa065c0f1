using System;

namespace Renlerio.Common.Messaging
{
    /// <seealso cref="System.EventArgs" />
    public class MessageSentEventArgs : EventArgs
    {
        /// <summary>
        /// <para>Instantiate with a message-generating method reference</para>
        /// </summary>
        /// <param name="messageType">Type of the message.</param>
        /// <param name="messageHandling">The message handling.</param>
        /// <param name="messageName">Name of the message.</param>
        /// <param name="fnGetMessage">Method reference that returns an error/exception/diagnostic message (e.g.,
        /// <code>(Func&lt;string&gt;)(() => "Message blah")</code>).</param>
        /// <param name="diagnosticLevel">The diagnostic level.</param>
        /// <exception cref="System.ArgumentException">Arguments must not be null.</exception>
        public MessageSentEventArgs
        (
            MessageType messageType,
            MessageHandling messageHandling,
            string messageName,
            Func<string> fnGetMessage,
            int? diagnosticLevel = default
        )
        {
            MessageType = messageType;
            Handling = messageHandling;
            MessageName = messageName;
            _funcGetMessage = fnGetMessage;
            DiagnosticLevel = diagnosticLevel;

            // The properties are assigned before the check, but the constructor still throws when
            // the name or the delegate is null.
            if (default == MessageName || fnGetMessage == default)
            {
                throw new ArgumentException("Arguments must not be null.");
            }
        }

        /// <summary>
        /// <para>Instantiate with a precomputed message</para>
        /// </summary>
        /// <param name="messageType">Type of the message.</param>
        /// <param name="messageHandling">The message handling.</param>
        /// <param name="messageName">Name of the message.</param>
        /// <param name="message">Error/exception/diagnostic message.</param>
        /// <param name="diagnosticLevel">The diagnostic level.</param>
        /// <exception cref="System.ArgumentException">Arguments must not be null.</exception>
        public MessageSentEventArgs
        (
            MessageType messageType,
            MessageHandling messageHandling,
            string messageName,
            string message,
            int? diagnosticLevel = default
        )
        {
            MessageType = messageType;
            Handling = messageHandling;
            MessageName = messageName;
            _message = message;
            DiagnosticLevel = diagnosticLevel;

            // A null message is rejected here too, so the no-delegate fallback in FuncGetMessage
            // never returns null from a constructed instance.
            if (default == MessageName || default == _message)
            {
                throw new ArgumentException("Arguments must not be null.");
            }
        }

        /// <summary>
        /// Set only by the delegate constructor; null otherwise.
        /// </summary>
        private Func<string> _funcGetMessage;
        /// <summary>
        /// Message-generating method reference
        /// </summary>
        /// <value>The FN get message.</value>
        public Func<string> FuncGetMessage
            => _funcGetMessage ?? (() => _message);

        private string _message = default;

        /// <summary>
        /// Name of the message ("Error", "Exception", etc.)
        /// </summary>
        /// <value>The name of the message.</value>
        public string MessageName { get; }

        /// <summary>
        /// Handling verb ("Logged", "Emailed", etc.)
        /// </summary>
        /// <value>The handling.</value>
        public MessageHandling Handling { get; }

        /// <summary>
        /// Unlike Handling and MessageName, these two stay settable after construction.
        /// </summary>
        public MessageType MessageType { get; set; }

        public int? DiagnosticLevel { get; set; }
    }
}
