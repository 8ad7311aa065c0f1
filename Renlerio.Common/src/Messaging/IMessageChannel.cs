using System;

namespace Renlerio.Common.Messaging
{
	/// <summary>
	/// Provides a queueing mechanism for sending messages through an external source (such as a callback, output queue, or output message box)
	/// and provides a mechanism for introducing message delay for rendering asynchronositcity.
	/// </summary>
	public interface IMessageChannel
	{
		/// <summary>
		/// Channel a text string as an output message (of type MessageType.Info);
		/// </summary>
		/// <param name="message">The message to send.</param>
		void Send(string message, MessageType type = MessageType.Info);

		/// <summary>
		/// Channel the text string value of the provided delegate result as an output message (of type MessageType.Info);
		/// </summary>
		/// <param name="message">The callback delegate that generates the desired on-demand message.</param>
        void Send(Func<string> message, MessageType type = MessageType.Info);

        /// <summary>
        /// Channel a text string as a diagnostic generated output message (of type MessageType.Info, only sent to the client at runtime when the specified
        /// diagnostic level matches that configured with HttpContext.Current.Request["diagnostic"] command query parameter).
        /// </summary>
        /// <param name="diagnosticLevel">The diagnostic level assigned to this diagnostic message to be sent.</param>
        /// <param name="message">The message to send.</param>
        void Send(int diagnosticLevel, string message, MessageType type = MessageType.Info);

		/// <summary>
		/// Channel the text string value of the provided delegate result as a diagnostic generated output message (of type MessageType.Info, only sent to the client at runtime when the specified
		/// diagnostic level matches that configured with HttpContext.Current.Request["diagnostic"] command query parameter).
		/// </summary>
		/// <param name="diagnosticLevel">The diagnostic level assigned to this diagnostic message to be sent.</param>
		/// <param name="message">The callback delegate that generates the desired on-demand message.</param>
        void Send(int diagnosticLevel, Func<string> message, MessageType type = MessageType.Info);

		/// <summary>
		/// Channel a MessageBase-derived instance as an output message.
		/// </summary>
		/// <param name="message">The message to send.</param>
		/// <remarks>
		/// Semantically the same as the generic version of Channel</remarks>
		void Send(MessageBase message);

        /// <summary>
        /// Channel a MessageBase-derived instance as an output message using the Type (required) and Level (optional) properties set in the MessageBase</summary>
        /// <param name="message">Callback method that returns the MessageBase to send.</param>
        void Send(Func<MessageBase> message);

        /// <summary>
		/// Channel a MessageBase-derived instance as a diagnostic generated output message (type of MessageType.Info, and is only sent to the client at runtime when the specified
		/// diagnostic level matches that configured with HttpContext.Current.Request["diagnostic"] command query parameter).
		/// </summary>
		/// <param name="diagnosticLevel">The diagnostic level assigned to this diagnostic message to be sent.</param>
		/// <param name="message">The message to send.</param>
        void Send(int diagnosticLevel, MessageBase message);

        /// <summary>
        /// Channel a MessageBase-derived instance as a diagnostic generated output message (type of MessageType.Info, and is only sent to the client at runtime when the specified
        /// diagnostic level matches that configured with HttpContext.Current.Request["diagnostic"] command query parameter).
        /// </summary>
        /// <param name="diagnosticLevel">The diagnostic level assigned to this diagnostic message to be sent.</param>
        /// <param name="message">Callback method that returns the MessageBase to send.</param>
        void Send(int diagnosticLevel, Func<MessageBase> message);
	}
}
