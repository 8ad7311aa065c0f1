/*
 * Holds a picker list in memory as column definitions, an ordered list of row keys, and a
 * dictionary from each key to that row's cell values. Lookups by key go through the dictionary.
 * Enumeration, Count and FirstListValue follow the ordered list, so a key present only in the
 * dictionary can be looked up but is never listed. The Copy methods return new arrays that callers
 * can change without touching the stored rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Renlerio.Common.Utility;
using Renlerio.Core.Utility;

using Renlerio.MPC.Common.Compiler;
using Renlerio.MPC.Common.StateManagement;

namespace Renlerio.MPC.Common.Picker
{
    [System.Diagnostics.DebuggerDisplay("{DisplayName} ({ActualName}) Visual={IsVisual}, Hidden={IsHidden}, Width={Width}")]
    public class RuntimeListColumnDefn
    {
        /// <summary>
        /// DisplayName falls back to actualName when no display name is given, so both can end up
        /// null.
        /// </summary>
        public RuntimeListColumnDefn(string actualName = null, string displayName = null, bool isVisual = false, bool isHidden = false, float? width = null)
        {
            ActualName = actualName;
            DisplayName = displayName ?? ActualName;
            IsVisual = isVisual;
            IsHidden = isHidden;
            Width = width;
        }

        public string ActualName { get; }

        public string DisplayName { get; }

        public bool IsVisual { get; }

        public bool IsHidden { get; }

        public float? Width { get; }
    }

    [System.Diagnostics.DebuggerDisplay("FirstListValue={FirstListValue} (Count={Count}, ColumnCount={ColumnCount})")]
    public class RuntimeListCacheItemBase : IDynamicQueryCacheItem
    {
        /// <summary>
        /// The arrays and the dictionary are stored as given, not copied, so later changes by the
        /// caller show through. columns may be null: ColumnCount and GetColumnMetadata treat that
        /// as no columns, and CopyColumns returns null.
        /// </summary>
        public RuntimeListCacheItemBase(RuntimeListColumnDefn[] columns, Dictionary<string, string[]> contents, string[] orderedList)
        {
            _columns = columns;
            _contents = contents;
            _orderedList = orderedList;
        }

        /// <summary>
        /// An empty ordered list gives null rather than throwing.
        /// </summary>
        public string FirstListValue => _orderedList.Length > 0 ? _orderedList[0] : null;

        public bool IsValueInList(string value)
        {
            return _contents.ContainsKey(value);
        }

        public int Count => _orderedList.Length;

        public int ColumnCount => _columns?.Length ?? 0;

        public int GetColumnIndex(string columnName)
        {
            return _columns.FirstIndexOf(c => c.ActualName.AreEqual(columnName));
        }

        public IEnumerable<string> GetColumnMetadata()
        {
            List<string> rv = new List<string>();

            foreach (var c in _columns ?? new RuntimeListColumnDefn[0])
            {
                // The flags and width are passed as strings, and a missing width stays null,
                // before each column is serialized to one JSON string.
                ColumnMetadata md = ColumnMetadata.Build(c.IsVisual.ToString(), c.IsHidden.ToString(), c.Width != null ? c.Width.ToString() : null);
                rv.Add(Serializer.ToJson(md));
            }

            return rv;
        }

        public IEnumerable<string> EnumValues()
        {
            return _orderedList;
        }

        public IEnumerable<string> EnumValues(Func<string, bool> predicate)
        {
            return _orderedList.Where(predicate);
        }

        public string GetValue(int rowIndex)
        {
            return _orderedList[rowIndex];
        }

        public string GetListColumnValue(string value, int columnIndex)
        {
            // Returns null when the index is negative, the value is not a row key, or the row has
            // too few cells. For example, index 2 against a two-cell row gives null.
            return (columnIndex >= 0 && _contents.TryGetValue(value, out string[] columnContents) && columnIndex < columnContents.Length) ? columnContents[columnIndex] : null;
        }

        public string GetListColumnValue(string value, string columnName)
        {
            // Returns null when there are no column definitions or the value is not a row key. The
            // index found by name is then range-checked against this row's own cell count.
            if (_columns == null || !_contents.TryGetValue(value, out string[] columnContents)) return null;

            int index = GetColumnIndex(columnName);
            return (index >= 0 && index < columnContents.Length) ? columnContents[index] : null;
        }

        /// <summary>
        /// Only the array is new. It holds the same definition objects, whose properties are all
        /// read-only.
        /// </summary>
        public RuntimeListColumnDefn[] CopyColumns()
        {
            if (_columns == null) return null;
            if (_columns.Length == 0) return new RuntimeListColumnDefn[0];

            RuntimeListColumnDefn[] rv = new RuntimeListColumnDefn[_columns.Length];
            Array.Copy(_columns, rv, _columns.Length);

            return rv;
        }

        public string[] CopyValues(string value)
        {
            // An unknown value yields an empty array rather than null.
            if (!_contents.TryGetValue(value, out string[] content)) return new string[0];

            string[] copy = new string[content.Length];
            Array.Copy(content, copy, content.Length);

            return copy;
        }

        /// <summary>
        /// Rows follow the ordered list and are resized to ColumnCount. A 5-cell row with 3 columns
        /// is cut to 3 cells, and a 2-cell row gets a null third cell. Keys missing from the
        /// dictionary are skipped, and the work runs lazily as the result is enumerated.
        /// </summary>
        public IEnumerable<string[]> CopyContents()
        {
            int colCount = ColumnCount;

            foreach (string value in _orderedList)
            {
                if (_contents.TryGetValue(value, out string[] values))
                {
                    string[] result = new string[colCount];
                    Array.Copy(values, result, Math.Min(colCount, values.Length));

                    yield return result;
                }
            }
        }

        /// <summary>
        /// Uses the same order and skipping as CopyContents, but yields the stored arrays
        /// themselves, neither resized nor copied, so any writes through them change this item.
        /// </summary>
        internal IEnumerable<string[]> GetContentsInternal()
        {
            foreach (string value in _orderedList)
            {
                if (_contents.TryGetValue(value, out string[] values))
                {
                    yield return values;
                }
            }
        }

        #region Private members

        private readonly RuntimeListColumnDefn[] _columns;
        private readonly string[] _orderedList;
        private readonly Dictionary<string, string[]> _contents;

        #endregion
    }
}
