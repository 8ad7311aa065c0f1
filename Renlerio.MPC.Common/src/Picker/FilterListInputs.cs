using System.Collections.Generic;

namespace Renlerio.MPC.Common.Picker
{
	/// <summary>
	/// A picker's filter-list configuration, read once from its config reader: which list filters
	/// each column and how the list is shown.
	/// </summary>
	public sealed class FilterListInputs
	{
		private readonly PickerConfigReaderBase _reader;
		private readonly Dictionary<string, string> _filterLists;

		internal FilterListInputs(PickerConfigReaderBase reader)
		{
			_reader = reader;
			_filterLists = reader.GetFilterLists() ?? new Dictionary<string, string>();
		}

		/// <summary>
		/// The filter list (a list name or a "[cat.prop]" reference) configured for the column.
		/// </summary>
		public bool TryGetFilterList(string columnName, out string filterList)
		{
			return _filterLists.TryGetValue(columnName, out filterList) && !string.IsNullOrEmpty(filterList);
		}

		public string ShowHeaders(string columnName) => _reader.GetFilterListShowHeaders(columnName);

		public bool ShowAllColumns(string columnName) => _reader.GetFilterListShowAllColumns(columnName);

		public string PromotedColumnName(string columnName) => _reader.GetFilterListPromotedColumnName(columnName);
	}
}
