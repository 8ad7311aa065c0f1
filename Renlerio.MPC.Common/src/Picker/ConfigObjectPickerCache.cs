using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using Renlerio.MPC.Common.StateManagement;

namespace Renlerio.MPC.Common.Picker {
    /// <summary>
    /// Picker over configurator objects: no categories, single selection, and rows formatted per
    /// column after converting stored text to numbers, dates or yes/no values.
    /// </summary>
    public sealed class ConfigObjectPickerCache : PickerCacheBase {
        private PickerStateDataView _dataView;


        public ConfigObjectPickerCache(PickerCacheState state) : base(state) {
        }

        private bool _disposed = false;

        /// <summary>
        /// Safe to call more than once; only the first call clears the cached view and the
        /// initialized flag, and the base disposal always runs.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (!_disposed) {
                try {
                    _disposed = true;
                    _dataView = null;
                    this.Initialized = false;
                } catch (Exception) {
                    // ignored
                }
            }
            base.Dispose(disposing);
        }

        #region PickerBase Overrides

        /// <summary>
        /// Initializes only once; later calls return true without re-reading the source or args.
        /// Returns false when the parameters are invalid, leaving the picker uninitialized.
        /// </summary>
        public override bool Init(string source, PickerConfigSettings settings, IDictionary<string, string> args) {
            if (!this.Initialized) {
                ConfigObjectPickerParameters p = new ConfigObjectPickerParameters(source, args);
                if (!p.IsValid)
                    return false;

                this.State = new PickerCacheState(p, settings);
                this.State.StateData = new ConfigObjectPickerData(this.State, p);
                this.Initialized = true;
            }

            return true;
        }

        private readonly TimeZoneInfo _userTimeZoneInfo = UserState.Get(true).TimeZone;

        /// <summary>
        /// Does nothing unless the picker is uninitialized or forceReInit is set. A null sort keeps
        /// the current sort, and a null quick filter leaves both the quick filter and the column
        /// filters unchanged.
        /// </summary>
        public override void UpdateState(string[] activeFilters, string quickFilter, PickerSort[] newSort, bool exactMatch, bool forceReInit) {
            Debug.Assert(this.State != null, "PickerCacheState is NULL.");

            if (this.Initialized == false | forceReInit) {

                if (newSort != null) {
                    this.State.ResetSort(newSort);
                }

                if (quickFilter != null) {

                    this.State.QuickFilterItem = quickFilter;
                    if (activeFilters == null || activeFilters.Length == 0) {
                        // Remove any active filters from the COLUMNS, so that it isn't created 
                        // in the ObjectPickerData class.
                        foreach (PickerColumn col in this.State.Columns.EnumColumns()) col.DisplaySettings.ColumnFilter = null;
                    } else {
                        // Filters are applied by position, so activeFilters must not be longer
                        // than the column set; extra entries would index past the last column.
                        for (int ix = 0; ix < activeFilters.Length; ix++)
                             this.State.Columns[ix].DisplaySettings.ColumnFilter = activeFilters[ix];
                    }
                }

                this.State.ActiveFilterExactMatch = exactMatch;
                this.Initialized = true;
            }
        }

        private ConfigObjectPickerParameters parameters {
            get { return (ConfigObjectPickerParameters)this.State.PickerParameters; }
        }


        /// <summary>
        /// Zero-based, so with 3 pages the last index is 2; with no pages it is -1.
        /// </summary>
        public override int MaxKnownPageIndex {
            get { return TotalPageCount - 1; }
        }

        /// <summary>
        /// A page index of -1 returns null rather than an empty array.
        /// </summary>
        public override PickerClientRow[] GetRowsForClient(int pageIndex) {
            /* PickerClientRow rows are composed of:
             * 
             * Id           - Paging Id
             * ClientId     -- DataTable Column Index #3
             * UniqueId     - unique ID open runtime list dialog, for listvalue prop types
             * Data[]       -- DataTable Columns Indexes #0-(CfgObjColumns)
             * 
             */
            if (pageIndex == -1) return null;

            PickerStateDataView view = getDataView();
            view.FilterToPage(pageIndex, this.PageSize);
            List<PickerClientRow> rows = new List<PickerClientRow>(this.PageSize);

            // Uses the page size reported by the view after filtering, which can be smaller than
            // PageSize on the last page.
            for (int rx = 0; rx < view.PageSize; rx++) {
                // Get the Paging ID we use for User Defined Category assignments.
                string pagingId = view.GetListValue(rx);
                // Column 3 holds the client ID because ColumnIndex_ClientID is 3 in the parameters'
                // layout, while ColumnIndex_RowType is 4.
                PickerClientRow row = new PickerClientRow {
                    Id = pagingId,
                    UniqueId = pagingId,
                    ClientId = (string)view[rx, 3],
                    Data = new string[Columns.Count]
                };

                // Add data for each VISIBLE column.
                var sortedCols = Columns.EnumColumns().OrderBy(c => c.FinalSortOrder);
                // Data is indexed by FinalSortOrder, so each column's sort order must lie between
                // 0 and Columns.Count - 1 and be unique, or values overwrite each other or go out
                // of range.
                foreach (PickerColumn col in sortedCols) {
                    PickerColumnDisplaySettings colSettings = col.DisplaySettings;

                    object colValue = view[rx, colSettings.ColumnIndex];
                    object parsedObj;
                    string formattedValue;
                    // Values that fail to convert are sent as their raw text, unformatted.
                    formattedValue = tryParse(colValue, col, out parsedObj)
                        ? PickerCacheUtil.FormatListColumn(col, parsedObj, this.State, null)
                        : colValue.ToString();

                    // NOTE: Only add non-empty columns. This cuts back on the JSON payload the client has to deal with.
                    if (string.IsNullOrEmpty(formattedValue) == false)
                        row.Data[col.FinalSortOrder] = formattedValue;
                }

                rows.Add(row);
            }

            return rows.ToArray();
        }

        /// <summary>
        /// Converts string values to the column's data type so they can be formatted. Returns
        /// false, with the raw text and a logged warning, only when a Number or Boolean column
        /// holds text that cannot be converted. Non-string values and other data types pass through
        /// unchanged.
        /// </summary>
        private bool tryParse(object value, PickerColumn column, out object parsedValue) {
            if (value is string) { // System.String
                switch (column.DataType) {
                    case PropertyDataType.Number:
                        // Number columns also hold dates; the column info decides which parse
                        // applies.
                        if (column.ColumnInfo.IsDateTime) { // assume DateTime data-type for the constant
                            if (DateTime.TryParse(value.ToString(), out DateTime dtParsed)) {
                                parsedValue = dtParsed;
                                return true;
                            } else {
                                parsedValue = value.ToString();
                                // we couldn't parse it, so lets log it as a warning so we can find these values
                                logDataTypeWarning(column, parsedValue.ToString());
                                return false;
                            }
                        } else { // assume a double value
                            // Parsed with the current culture, so "1,5" is 1.5 under a
                            // comma-decimal culture but 15 under en-US, where the comma counts as
                            // a group separator.
                            if (double.TryParse(value.ToString(), NumberStyles.Any, CultureInfo.CurrentCulture, out double dParsed)) {
                                parsedValue = dParsed;
                                return true;
                            } else {
                                parsedValue = value.ToString();
                                // we couldn't parse it, so lets log it as a warning so we can find these values
                                logDataTypeWarning(column, parsedValue.ToString());
                                return false;
                            }
                        }
                    case PropertyDataType.Boolean:
                        // Update boolean columns to bool type, so they get the "Yes"/"No" format.
                        switch (value.ToString().ToUpperInvariant()) {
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
                                parsedValue = value.ToString();
                                // we couldn't parse it, so lets log it as a warning so we can find these values
                                logDataTypeWarning(column, parsedValue.ToString());
                                return false;
                        }
                    default:
                        parsedValue = value;
                        return true;
                }
            } else {
                parsedValue = value;
                return true;
            }
        }


        /// <summary>
        /// Empty values are skipped, so blank cells of typed columns produce no warnings.
        /// </summary>
        private void logDataTypeWarning(PickerColumn column, string value ) {
            if (string.IsNullOrEmpty(value))
                return; // we only want to log data that couldn't be converted and is non-empty

            string msg = 
                "Data Type Warning: Unable to convert the value to the data type for the column." + Environment.NewLine +
                "List Id:\t\t" + ((ListPickerParameters)this.State.PickerParameters).ListId + Environment.NewLine +
                "Column:\t\t" + column.ColumnInfo.Name + Environment.NewLine +
                "DataType:\t" + column.DataType.ToString() + Environment.NewLine +
                "Format:\t\t" + column.DisplayFormat + Environment.NewLine +
                "Value:\t\t" + value;
            Renlerio.Common.Utility.Log.WriteWarning(msg);
        }

        /// <summary>
        /// Filters the shared view to the page as a side effect, just like GetRowsForClient does.
        /// </summary>
        public override int GetRowCount(int pageIndex) {
            var view = getDataView();
            view.FilterToPage(pageIndex, this.PageSize);
            return view.PageSize;
        }

        public override string InitialValue {
            get { return string.Empty; }
        }

        #endregion

        public override PickerClientCategory[] GetCategoriesForClient(IEnumerable<PickerClientRow> pageRows) {
            return new PickerClientCategory[] {};
        }


        /// <summary>
        /// When the source has no records, the shared empty view is used. TotalRecordCount is
        /// updated on every call where no view is cached.
        /// </summary>
        private PickerStateDataView getDataView() {
            PickerStateDataView view;
            if (_dataView == null) {
                view = this.State.StateData.GetDataView();
                if (view.TotalRecordCount == 0) // cannot return the requested view, no data, return empty
                    view = PickerStateDataView.Empty;
                this.TotalRecordCount = view.TotalRecordCount;

            }
            else {
                view = _dataView;
            }
            return view;
        }
    }
}
