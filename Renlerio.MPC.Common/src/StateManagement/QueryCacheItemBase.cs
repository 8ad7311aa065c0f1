namespace Renlerio.MPC.Common.StateManagement
{
    /// <summary>
    /// Represents a base class for a dynamic query cache item.
    /// </summary>
    public abstract class QueryCacheItemBase : IDynamicQueryCacheItem
    {
        /// <inheritdoc />
        public abstract int RowCount { get; }

        /// <inheritdoc />
        public abstract int ColumnCount { get; }

        /// <inheritdoc />
        public abstract object GetValue(int columnIndex = 0, int rowIndex = 0);

        /// <inheritdoc />
        public abstract object GetValue(string columnName = null, int rowIndex = 0);
    }
}
