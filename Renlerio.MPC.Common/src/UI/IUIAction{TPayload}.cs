namespace Renlerio.MPC.Common.UI
{
    /// <summary>
    /// Defines the interface that must be implemented to describe an 
    /// <see cref="IUIAction{TPayload}"/>
    /// </summary>
    /// <typeparam name="TPayload">The type of the payload.</typeparam>
    public interface IUIAction<out TPayload> : IUIAction
    {
        /// <summary>
        /// Defines the state payload that is being sent from the UI to the
        /// implementer.
        /// </summary>
        /// <remarks>
        /// Individual implementers must decide how the specific payload type
        /// data is interpreted.
        /// TPayload can be a primitive, POCO, or complex type.
        /// </remarks>
        /// <value>The payload.</value>
        TPayload Payload { get; }
    }
}
