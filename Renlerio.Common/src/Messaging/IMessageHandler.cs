namespace Renlerio.Common.Messaging
{
	/// <summary>
	/// Provides access to different message outputs pipes.
	/// </summary>
	public interface IMessageHandler
	{
		/// <summary>
		/// Returns the client message channel.
		/// </summary>
		IMessageChannel ClientChannel { get; }

		/// <summary>
		/// Returns the diagnostic output channel.
		/// </summary>
		IMessageChannel DiagOutputChannel { get; }

		/// <summary>
		/// Returns the broadcast message channel.
		/// </summary>
		IMessageChannel BroadcastChannel { get; }
	}
}
