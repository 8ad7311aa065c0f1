/*
 * Stores a two-dimensional grid in which every row key and column name maps to a position in an
 * insertion-ordered list. The name lookups resolve to indices, and every read or write then goes
 * through the index-based methods. Columns must exist before values are set in them, and rows grow
 * lazily as cells are written.
 */
using System;
using System.Collections.Generic;

namespace Renlerio.Core.Utility.Collections
{
	/// <summary>
	/// Table of values with rows keyed by string and named columns, both kept in the order they
	/// were added and looked up without regard to case. Cells not set hold default(T).
	/// </summary>
	public sealed class KeyedTable<T>
	{
		private readonly List<string> _columns = new List<string>();
		private readonly Dictionary<string, int> _columnIndex = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
		private readonly List<string> _rowKeys = new List<string>();
		private readonly Dictionary<string, int> _rowIndex = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
		/// <summary>
		/// A row may hold fewer cells than ColumnCount, and missing trailing cells read as
		/// default(T). For example, a row with 2 stored cells in a 4-column table yields default
		/// for columns 2 and 3.
		/// </summary>
		private readonly List<List<T>> _rows = new List<List<T>>();

		public int ColumnCount => _columns.Count;

		public int RowCount => _rows.Count;

		public IEnumerable<string> EnumColumns() => _columns;

		public IEnumerable<string> EnumRowKeys() => _rowKeys;

		public bool HasRow(string key) => _rowIndex.ContainsKey(key);

		public string GetColumnName(int index) => _columns[index];

		/// <summary>
		/// Returns -1 when no row has the key.
		/// </summary>
		public int GetRowIndex(string key) => _rowIndex.TryGetValue(key, out var ix) ? ix : -1;

		/// <summary>
		/// The row's values in column order, one a column.
		/// </summary>
		public IEnumerable<T> GetRow(string key)
		{
			// An unknown key throws KeyNotFoundException. Because the method is an iterator, that
			// exception comes on the first MoveNext, not on the call.
			var row = _rows[_rowIndex[key]];
			for (var i = 0; i < _columns.Count; i++)
				yield return i < row.Count ? row[i] : default(T);
		}

		public void AddColumn(string name)
		{
			// Add throws ArgumentException on a duplicate name, including one that differs only in
			// case, before the list is touched. This keeps the list and the index map in step.
			_columnIndex.Add(name, _columns.Count);
			_columns.Add(name);
		}

		public void AddRow(string key)
		{
			_rowIndex.Add(key, _rows.Count);
			_rowKeys.Add(key);
			_rows.Add(new List<T>());
		}

		public bool TryGetValue(int rowIndex, int columnIndex, out T value)
		{
			value = default(T);
			// Out-of-range indices return false. An in-range cell that was never set returns true
			// with default(T).
			if (rowIndex < 0 || rowIndex >= _rows.Count || columnIndex < 0 || columnIndex >= _columns.Count)
				return false;
			var row = _rows[rowIndex];
			if (columnIndex < row.Count) value = row[columnIndex];
			return true;
		}

		public T GetValue(int rowIndex, int columnIndex)
		{
			if (!TryGetValue(rowIndex, columnIndex, out var value))
				throw new ArgumentOutOfRangeException(nameof(columnIndex), $"No cell at row {rowIndex}, column {columnIndex}.");
			return value;
		}

		public bool TryGetValue(string rowKey, string columnName, out T value)
		{
			if (_rowIndex.TryGetValue(rowKey, out var r) && _columnIndex.TryGetValue(columnName, out var c))
				return TryGetValue(r, c, out value);
			value = default(T);
			return false;
		}

		public T GetValue(string rowKey, string columnName)
		{
			// Unlike the Try form, an unknown key or name throws KeyNotFoundException.
			return GetValue(_rowIndex[rowKey], _columnIndex[columnName]);
		}

		public void SetValue(int rowIndex, int columnIndex, T value)
		{
			if (columnIndex < 0 || columnIndex >= _columns.Count)
				throw new ArgumentOutOfRangeException(nameof(columnIndex));
			// The row index is not range-checked here, so a bad one surfaces as the list's
			// ArgumentOutOfRangeException. Setting column 3 on an empty row pads the row to 4
			// default cells, then overwrites the last one.
			var row = _rows[rowIndex];
			while (row.Count <= columnIndex) row.Add(default(T));
			row[columnIndex] = value;
		}

		public void SetValue(string rowKey, string columnName, T value)
		{
			SetValue(_rowIndex[rowKey], _columnIndex[columnName], value);
		}
	}
}
