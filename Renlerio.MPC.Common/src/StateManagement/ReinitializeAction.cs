namespace Renlerio.MPC.Common.StateManagement
{
    /// <summary>
    /// Chosen after a change to decide how far back the configurator is reinitialized, from keeping
    /// the current item to restarting at a given step.
    /// </summary>
    public enum ReinitializeAction
    {
        /// <summary>
        /// Allows the selected option to remain in a selected state if it is valid to be selected.
        /// </summary>
        KeepSameLineItemActive,

        /// <summary>
        /// Resets the CoreContext to the state of the current LineItem as known by the underlying SalesLine and MasterLineItem selection.
        /// </summary>
        ResetSameLineItem,

        /// <summary>
        ///  Requests that the application reinitialize the Configurator using the Quote Line Item selection.
        /// </summary>
        GoToLineItemSelection,

        /// <summary>
        /// Requests that the application reinitialize the Configurator using the Series selection.
        /// </summary>
        GoToSeries,

        /// <summary>
        /// Requests that the application reinitialize the Configurator using the Model selection.
        /// </summary>
        GoToModel,

        /// <summary>
        /// Requests that the application reinitialize the Configurator using the Configure step.
        /// </summary>
        GoToConfigure
    }
}
