namespace Renlerio.MPC.Common.UI
{
    /// <summary>
    /// Defines the interface that must be implemented to describe an 
    /// <see cref="IUIAction"/>
    /// </summary>
    /// <remarks>
    /// Implementation details such as how the UI is performed (html+js, direct access to UI
    /// objects, etc...) are deliberately omitted from this interface.
    /// </remarks>
    public interface IUIAction
    {
        /// <summary>
        /// Defines the type of the UI Action.
        /// </summary>
        /// <value>The type of the action being performed in the UI.</value>
        string Type { get; }
    }
}
