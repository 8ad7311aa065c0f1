namespace Renlerio.MPC.Common.StateManagement.Undo
{
    /// <summary>
    /// Wrapper that represent the outcome of an individual history entry application.
    /// </summary>
    public struct ApplyHistoryResult
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="requiresFullReload">Flag indicating whether the application of the undos requires a complete reload of the configuration.</param>
        public ApplyHistoryResult(bool requiresFullReload = false)
        {
            RequiresFullReload = requiresFullReload;
        }

        public bool RequiresFullReload { get; }
    }

    /// <summary>
    /// Wrapper that represents the outcome(s) of an undo operation.
    /// </summary>
    public struct UndoResult
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="requiresFullReload">Flag indicating whether the undo request requires a complete reload of the configuration.</param>
        public UndoResult(bool requiresFullReload = false)
        {
            RequiresFullReload = requiresFullReload;
        }

        public bool RequiresFullReload { get; }
    }
}
