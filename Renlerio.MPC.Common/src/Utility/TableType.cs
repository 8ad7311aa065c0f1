namespace Renlerio.MPC.Common.Utility
{
    /// <summary>
    /// Identifies the types of tables. Used in <see cref="TableDesc"/>.
    /// <para>
    /// Current implementation does not restrict a table type to a particular
    /// property type.
    /// </para>
    /// </summary>
    public enum TableType
    {
        /// <summary>
        /// Values come from declaration order; List is the default (0).
        /// </summary>
        List,

        Lookup
    }
}
