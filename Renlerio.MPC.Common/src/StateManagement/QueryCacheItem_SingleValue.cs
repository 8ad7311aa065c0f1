using Renlerio.Core.Utility;

namespace Renlerio.MPC.Common.StateManagement
{
    /// <summary>
    /// Represents a <see cref="QueryCacheItemBase"/> to represent a single value from the cache.
    /// </summary>
    public sealed class QueryCacheItem_SingleValue : QueryCacheItemBase
    {
        private readonly string _name;
        private readonly object _value;

        /// <summary>
        /// Constructs an instance of <see cref="QueryCacheItem_SingleValue"/>.
        /// </summary>
        public QueryCacheItem_SingleValue(string name, object value)
        {
            _name = name;
            _value = value;
        }

        /// <inheritdoc />
        public override int ColumnCount => 1;

        /// <inheritdoc />
        public override int RowCount => 1;

        /// <inheritdoc />
        public override object GetValue(int columnIndex = 0, int rowIndex = 0)
        {
            // Any column index other than 0 gives null instead of throwing.
            return (columnIndex == 0) ? _value : null;
        }

        /// <inheritdoc />
        public override object GetValue(string columnName = null, int rowIndex = 0)
        {
            // A null column name always matches the single value.
            return (columnName == null || StringExt.AreEqual(columnName, _name)) ? _value : null;
        }
    }
}
