namespace Renlerio.MPC.Common.StateManagement
{
    /// <summary>
    /// Represents a <see cref="QueryCacheItemBase"/> to represent multiple row-values from the cache.
    /// </summary>
    public sealed class QueryCacheItem_Multiple : QueryCacheItemBase
    {
        /// <inheritdoc />
        public override int ColumnCount => 0;

        /// <inheritdoc />
        public override int RowCount => 0;

        /// <inheritdoc />
        public override object GetValue(int columnIndex = 0, int rowIndex = 0)
        {
            // Always reports no rows or columns, yet still returns an empty string rather than
            // null.
            return string.Empty;
        }

        /// <inheritdoc />
        public override object GetValue(string columnName = null, int rowIndex = 0)
        {
            return string.Empty;
        }
    }
}
