namespace Renlerio.MPC.Common.StateManagement
{
    /// <summary>
    /// Represents a <see cref="QueryCacheItemBase"/> to represent a single <see langword="null"/> value.
    /// </summary>
    public sealed class QueryCacheItem_Null : QueryCacheItemBase
    {
        /// <summary>
        /// Private: the single shared instance is Value.
        /// </summary>
        QueryCacheItem_Null() { }

        /// <inheritdoc />
        public override int ColumnCount => 0;

        /// <inheritdoc />
        public override int RowCount => 0;

        /// <inheritdoc />
        public override object GetValue(int columnIndex = 0, int rowIndex = 0)
        {
            // Both lookups always return null for any column or row.
            return null;
        }

        /// <inheritdoc />
        public override object GetValue(string columnName = null, int rowIndex = 0)
        {
            return null;
        }

        /// <summary>
        /// Implementation of <see cref="QueryCacheItem_Null"/>.
        /// </summary>
        public static QueryCacheItem_Null Value { get; } = new QueryCacheItem_Null();
    }
}
