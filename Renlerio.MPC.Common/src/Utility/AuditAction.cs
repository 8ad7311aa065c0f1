namespace Renlerio.MPC.Common.Utility
{
    /// <summary>
    /// Identifies the action that generated an <see cref="AuditInfo"/>
    /// object.
    /// </summary>
    /// <example>
    /// <code>
    /// AuditInfo projectRenaming = program.Series.Audit(
    ///     AuditAction.Rename, ... );
    /// </code>
    /// </example>
    public enum AuditAction
    {
        /// <summary>
        /// Values come from declaration order; add new actions only at the end.
        /// </summary>
        Create,
        Update,
        Delete,
        Rename,
        Copy,
        Move
    }
}
