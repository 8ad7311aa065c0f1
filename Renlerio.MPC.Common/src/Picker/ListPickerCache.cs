/*
 * Keeps a list picker's state on the server between requests and turns its filtered, paged data
 * into rows and categories for the client. Init builds a PickerCacheState from the source and
 * arguments and attaches list data to it. UpdateState then applies sort, quick filter, per-column
 * filters and exact-match to that state. GetRowsForClient and GetRowCount both get a view through
 * getDataView, which also records TotalRecordCount, and then narrow that view to one page. String
 * cell values are converted by tryParse before formatting, and non-empty values that fail to
 * convert are logged as warnings.
 */
using Renlerio.Common.Utility;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common.StateManagement;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Renlerio.MPC.Common.Picker
{
    /// <summary>
    /// Represents the server-side part of a list picker that maintains the state between AJAX calls.
    /// </summary>
    public sealed class ListPickerCache : PickerCacheBase
    {
        /// <summary>
        /// Read by getDataView; while it is null, each call fetches a fresh view from the state
        /// data.
        /// </summary>
        private PickerStateDataView _dataView;
        private bool _disposed;
        /// <summary>
        /// Read once from the current user state when the cache is built, so every date conversion
        /// in this instance uses that zone.
        /// </summary>
        private readonly TimeZoneInfo _userTimeZoneInfo = UserState.Get(true).TimeZone;

        public ListPickerCache(PickerCacheState state) : base(state) { }

        protected override void Dispose(bool disposing)
        {
            // The flag makes repeated calls clear the fields only once, while base.Dispose still
            // runs on every call.
            if (!_disposed)
            {
                try
                {
                    _disposed = true;

                    _dataView = null;

                    // With Initialized false, a later Init call would build a new state instead of
                    // returning early.
                    Initialized = false;
                }
                catch (Exception) { }
            }
            base.Dispose(disposing);
        }

        public override bool Init(string source, PickerConfigSettings settings, IDictionary<string, string> args)
        {
            // When already initialized, the call changes nothing and reports success.
            if (!Initialized)
            {
                var plistArgs = new ListPickerParameters(source, args);
                // Invalid arguments return false and leave the existing State as it was.
                if (!plistArgs.IsValid) return false;

                State = new PickerCacheState(plistArgs, settings);
                // The list data is created after the state because it takes that state in its
                // constructor.
                State.StateData = new ListPickerListData(State, plistArgs);

                Initialized = true;
            }
            return true;
        }

        public override void UpdateState(string[] activeFilters, string quickFilter, PickerSort[] newSort, bool exactMatch, bool forceReInit)
        {
            Debug.Assert(State != null, "PickerCacheState is NULL.");

            // Unless the cache is uninitialized or a re-init is forced, the whole call is ignored.
            if (!Initialized || forceReInit)
            {
                // The sort is reset before the quick filter is set, because the QuickFilterItem
                // setter reads Sort.First() to pick its column index. A null sort leaves the
                // current sort in place.
                if (newSort != null) State.ResetSort(newSort);

                if (quickFilter != null)
                {
                    State.QuickFilterItem = quickFilter;

                    if (activeFilters == null || activeFilters.Length == 0)
                    {
                        foreach (var column in State.Columns.EnumColumns())
                            column.DisplaySettings.ColumnFilter = null;
                    }
                    else
                    {
                        // Filters are matched to columns by position: filter i goes to column i,
                        // and columns beyond the array keep their filters.
                        for (var i = 0; i < activeFilters.Length; i++)
                            State.Columns[i].DisplaySettings.ColumnFilter = activeFilters[i];
                    }

                    // A value of -1 marks the record count as unknown until getDataView stores it
                    // again. It is reset only when the filters change.
                    TotalRecordCount = -1;
                }
                // Exact-match is applied even when no quick filter is passed.
                State.ActiveFilterExactMatch = exactMatch;

                Initialized = true;
            }
        }

        private ListPickerParameters parameters => (ListPickerParameters)State.PickerParameters;

        /// <summary>
        /// For example, 3 pages gives a last index of 2, and 0 pages gives -1.
        /// </summary>
        public override int MaxKnownPageIndex => TotalPageCount - 1;

        public override PickerClientRow[] GetRowsForClient(int pageIndex)
        {
            // A page index of -1 returns null without fetching a view.
            if (pageIndex == -1) return null;

            var dataView = getDataView();

            dataView.FilterToPage(pageIndex, PageSize);

            var rows = new List<PickerClientRow>(PageSize);

            // The loop is bounded by the view's PageSize after FilterToPage, the same figure
            // GetRowCount returns for this page.
            for (var index = 0; index < dataView.PageSize; index++)
            {
                var value = dataView.GetListValue(index);

                // The row's category is found in two steps. First comes the first runtime cache
                // item whose list holds the value. Then comes the runtime category whose
                // RuntimeListId equals that item's QueryName. If either lookup finds nothing, the
                // row falls back to category 0.
                var runtimeCacheItem = parameters.RuntimeCacheItems.FirstOrDefault(x => x.IsValueInList(value));
                var runtimeCategory = parameters.RuntimeCategories.FirstOrDefault(x => x.RuntimeListId.AreEqual(runtimeCacheItem?.QueryName));
                var runtimeCategoryIndex = runtimeCategory != null ? parameters.RuntimeCategories.IndexOf(runtimeCategory) : 0;
                var row = new PickerClientRow
                {
                    Id = value,
                    UniqueId = dataView.GetRowKey(index, KeyColumnIndex + 1),
                    CatIdx = runtimeCategoryIndex,
                    Data = new string[Columns.Count]
                };

                // Each cell is read from the view by the column's ColumnIndex but stored in Data
                // at FinalSortOrder. A column that formats to an empty string leaves a null slot.
                var orderedColumns = Columns.EnumColumns().OrderBy(c => c.FinalSortOrder);
                foreach (var column in orderedColumns)
                {
                    var settings = column.DisplaySettings;

                    var valueObj = dataView[index, settings.ColumnIndex];

                    string displayString;
                    // When conversion fails, the raw text is shown unformatted.
                    if (tryParse(valueObj, column, out var parsedValue))
                    {
                        displayString = PickerCacheUtil.FormatListColumn(column, parsedValue, State, null);
                    }
                    else
                    {
                        displayString = valueObj.ToString();
                    }

                    if (!string.IsNullOrEmpty(displayString))
                    {
                        row.Data[column.FinalSortOrder] = displayString;
                    }
                }

                rows.Add(row);
            }

            return rows.ToArray();
        }

        private bool tryParse(object value, PickerColumn column, out object parsedValue)
        {
            // Only string values are converted; any other value is passed through as a success.
            if (value is string)
            {
                switch (column.DataType)
                {
                    case PropertyDataType.Number:
                        if (column.ColumnInfo.IsDateTime)
                        {
                            // Number columns flagged as date-time are parsed as dates first and
                            // never fall through to number parsing.
                            if (DateTime.TryParse(value.ToString(), out var dateTime))
                            {
                                // The text is treated as UTC and shown in the user's time zone
                                // held in _userTimeZoneInfo.
                                parsedValue = TimeZoneInfo.ConvertTimeFromUtc(dateTime, _userTimeZoneInfo);
                                return true;
                            }
                            else
                            {
                                parsedValue = value.ToString();
                                logDataTypeWarning(column, (string)parsedValue);
                                return false;
                            }
                        }

                        // Numbers are parsed with the current culture and NumberStyles.Any, so
                        // "1,234.5" in an en-US culture becomes 1234.5.
                        if (double.TryParse(value.ToString(), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.CurrentCulture, out var doubleValue))
                        {
                            parsedValue = doubleValue;
                            return true;
                        }
                        else
                        {
                            parsedValue = value.ToString();
                            logDataTypeWarning(column, (string)parsedValue);
                            return false;
                        }

                    case PropertyDataType.Boolean:
                        // Matching is case-insensitive, so "yes" gives true and "n" gives false.
                        // An unlisted value such as "off" is logged and returned as text.
                        switch (value.ToString().ToUpperInvariant())
                        {
                            case "0":
                            case "FALSE":
                            case "F":
                            case "NO":
                            case "N":
                                parsedValue = false;
                                return true;
                            case "1":
                            case "TRUE":
                            case "T":
                            case "YES":
                            case "Y":
                                parsedValue = true;
                                return true;
                            default:
                                {
                                    parsedValue = value.ToString();
                                    logDataTypeWarning(column, (string)parsedValue);
                                    return false;
                                }
                        }

                    // Other data types keep the string as it is and count as converted.
                    default:
                        parsedValue = value;
                        return true;
                }
            }
            else
            {
                parsedValue = value;
                return true;
            }
        }

        private void logDataTypeWarning(PickerColumn column, string value)
        {
            // Empty values are not logged.
            if (string.IsNullOrEmpty(value)) return;
            var warningMessage =
                "Data Type Warning: Unable to convert the value to the data type for the column." + Environment.NewLine +
                "List Id:\t\t" + ((ListPickerParameters)State.PickerParameters).ListId + Environment.NewLine +
                "Column:\t\t" + column.ColumnInfo.Name + Environment.NewLine +
                "DataType:\t" + column.DataType.ToString() + Environment.NewLine +
                "Format:\t\t" + column.DisplayFormat + Environment.NewLine +
                "Value:\t\t" + value;
            Log.WriteWarning(warningMessage);
        }

        public override int GetRowCount(int pageIndex)
        {
            var dataView = getDataView();
            // The page is narrowed the same way as in GetRowsForClient, so the count matches the
            // rows that call would return.
            dataView.FilterToPage(pageIndex, PageSize);
            return dataView.PageSize;
        }

        public override string InitialValue => parameters.InitialValue;

        public override int KeyColumnIndex
        {
            get
            {
                // A missing key column name, or one with no matching column, gives -1, which falls
                // back to the base key column index.
                var keyColumnIdx = getColumnIndex(parameters.KeyColumnName);
                return -1 == keyColumnIdx ? base.KeyColumnIndex : keyColumnIdx;
            }
        }

        private int getColumnIndex(string columnName) =>
            string.IsNullOrEmpty(columnName) ? -1 : parameters.ColumnInformation.FirstIndexOf(x => x.Name.AreEqual(columnName));

        public override PickerClientCategory[] GetCategoriesForClient(IEnumerable<PickerClientRow> pageRows)
        {
            // With no configured categories, one placeholder category at index 0 is returned. That
            // index matches the CatIdx of 0 that rows get when no runtime category matches.
            if (parameters.CategoryCount == 0)
            {
                // return a single dummy category with no properties
                var dummyCategory = new PickerClientCategory
                {
                    Index = 0,
                    Id = null,
                    SelMode = "solo",
                    OptionsPresent = true
                };

                return new[] { dummyCategory };
            }

            // A category's Index is its position in EnumCategories. OptionsPresent is true only
            // when some row on the current page carries that same CatIdx.
            return parameters.EnumCategories().Select((cat, index) => new PickerClientCategory
            {
                Index = index,
                Id = cat.ClientId,
                SelMode = PickerCacheUtil.GetSelectMode(cat),
                SelOptDispCol = parameters.GetCategoryDisplayFieldIndex(cat),
                OptionsPresent = pageRows.Any(r => r.CatIdx == index),
                DisplayProperties = PickerCacheUtil.GetDisplayProperties(cat, State)
            }).ToArray();
        }

        private PickerStateDataView getDataView()
        {
            PickerStateDataView dataView;

            if (_dataView == null)
            {
                dataView = State.StateData.GetDataView();
                // A view with no records is replaced by the shared empty view, and its total is
                // copied into TotalRecordCount.
                if (dataView.TotalRecordCount == 0) dataView = PickerStateDataView.Empty;

                TotalRecordCount = dataView.TotalRecordCount;
            }
            else
            {
                dataView = _dataView;
            }

            return dataView;
        }
    }
}
