/*
 * Holds a table of string values with one row per option id and one named column per runtime
 * field, plus a separate list of deleted option ids. Columns and rows must be added before values
 * are set. Values can be reached by column name or by column index, and the index forms first turn
 * the option id into a row index. The deleted list is created only on the first AddDeletedOption.
 */
using System.Collections;
using System.Collections.Generic;
using Renlerio.Core.Utility.Collections;

namespace Renlerio.MPC.Common.Sdk.ConfigModel
{
    public sealed class RuntimeOptionData : IRuntimeOptionData
    {
        private readonly KeyedTable<string> _runtimeData = new KeyedTable<string>();
        /// <summary>
        /// Stays null until the first AddDeletedOption, so readers below treat null as an empty
        /// list.
        /// </summary>
        private List<string> _deletedOptions;

        internal RuntimeOptionData()
        {
        }

        public IEnumerable<string> Columns => _runtimeData.EnumColumns();

        public int ColumnCount => _runtimeData.ColumnCount;

        public string this[int index] => getColumn(index);

        public string GetColumn(int index) => getColumn(index);

        public IEnumerable<string> Options => _runtimeData.EnumRowKeys();

        public int OptionCount => _runtimeData.RowCount;

        public bool HasOption(string optionId) => _runtimeData.HasRow(optionId);

        /// <summary>
        /// Pairs each row value with a column name by position: the first value gets column 0's
        /// name, the second column 1's, and so on.
        /// </summary>
        public IEnumerable<(string columnName, string value)> OptionValues(string optionId)
        {
            var columnIndex = 0;
            foreach (var value in _runtimeData.GetRow(optionId))
                yield return (_runtimeData.GetColumnName(columnIndex++), value);
        }

        IEnumerable<string> IRuntimeOptionData.RawOptionValues(string optionId)
        {
            return _runtimeData.GetRow(optionId);
        }

        public bool TryGetValue(string optionId, int columnIndex, out string value)
        {
            // Turns the option id into a row index first, then looks up the cell by row and column
            // position.
            var rowIndex = _runtimeData.GetRowIndex(optionId);
            return _runtimeData.TryGetValue(rowIndex, columnIndex, out value);
        }

        public string GetValue(string optionId, int columnIndex)
        {
            var rowIndex = _runtimeData.GetRowIndex(optionId);
            return _runtimeData.GetValue(rowIndex, columnIndex);
        }

        public bool TryGetValue(string optionId, string columnName, out string value)
        {
            return _runtimeData.TryGetValue(optionId, columnName, out value);
        }

        public string GetValue(string optionId, string columnName)
        {
            return _runtimeData.GetValue(optionId, columnName);
        }

        /// <summary>
        /// Yields nothing when no option has been marked deleted, instead of failing on the null
        /// list.
        /// </summary>
        public IEnumerable<string> DeletedOptions
        {
            get
            {
                if (_deletedOptions == null) yield break;
                foreach (var id in _deletedOptions)
                    yield return id;
            }
        }

        /// <summary>
        /// 0 until the first deleted option is added.
        /// </summary>
        public int DeletedOptionCount => _deletedOptions?.Count ?? 0;

        public string GetDeletedOption(int index) => getDeletedOption(index);

        public void AddColumn(string columnName)
        {
            _runtimeData.AddColumn(columnName);
        }

        public void AddOption(string optionId)
        {
            _runtimeData.AddRow(optionId);
        }

        /// <summary>
        /// Creates the list lazily and keeps every id in order, duplicates included.
        /// </summary>
        public void AddDeletedOption(string optionId)
        {
            if (_deletedOptions == null) _deletedOptions = new List<string>();
            _deletedOptions.Add(optionId);
        }

        public void SetValue(string optionId, string columnName, string value)
        {
            _runtimeData.SetValue(optionId, columnName, value);
        }

        /// <summary>
        /// Looks up the row index for the option, then writes the cell at that row and column
        /// position.
        /// </summary>
        public void SetValue(string optionId, int columnIndex, string value)
        {
            var rowIndex = _runtimeData.GetRowIndex(optionId);
            _runtimeData.SetValue(rowIndex, columnIndex, value);
        }

        private string getColumn(int index)
        {
            return _runtimeData.GetColumnName(index);
        }

        private string getDeletedOption(int index)
        {
            // Returns null when the list is unset or the index is out of range, for example index
            // 2 with two deleted ids.
            return _deletedOptions != null && index >= 0 && index < _deletedOptions.Count ? _deletedOptions[index] : null;
        }
    }
}
