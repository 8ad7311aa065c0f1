using System;
using Renlerio.Core.Utility;

namespace Renlerio.MPC.Common.StateManagement
{
    /// <summary>
    /// Represents a <see cref="QueryCacheItemBase"/> to represent a single row from the cache.
    /// </summary>
    public sealed class QueryCacheItem_SingleRow : QueryCacheItemBase
    {
        private readonly string[] _names;
        private readonly object[] _values;

        /// <summary>
        /// Constructs an instance of <see cref="QueryCacheItem_SingleRow"/>.
        /// </summary>
        public QueryCacheItem_SingleRow(int columnCount)
        {
            // Names start null until SetColumnValue fills each slot; the column count is fixed at
            // creation.
            _names = new string[columnCount];
            _values = new object[columnCount];
        }

        /// <inheritdoc />
        public override int ColumnCount => _names.Length;

        /// <inheritdoc />
        public override int RowCount => 1;

        /// <inheritdoc />
        public override object GetValue(int columnIndex = 0, int rowIndex = 0)
        {
            // rowIndex is ignored because there is only one row; an index outside the column count
            // throws.
            return _values[columnIndex];
        }

        /// <inheritdoc />
        public override object GetValue(string columnName = null, int rowIndex = 0)
        {
            // An unknown name throws here, unlike the single-value item, which returns null.
            var index = _names.FirstIndexOf(x => StringExt.AreEqual(x, columnName));
            if (-1 == index)
                throw new Exception("Unable to resolve column name from query: " + (columnName ?? "[NULL]"));

            return _values[index];
        }

        /// <summary>
        /// Sets the value of a column in the query results.
        /// </summary>
        /// <param name="columnIndex">The index of the column.</param>
        /// <param name="columnName">The name of the column.</param>
        /// <param name="value">The value of the column.</param>
        public void SetColumnValue(int columnIndex, string columnName, object value)
        {
            _names[columnIndex] = columnName;
            _values[columnIndex] = value;
        }
    }
}
