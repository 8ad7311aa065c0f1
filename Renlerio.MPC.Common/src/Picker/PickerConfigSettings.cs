/*
 * Holds the options that shape a picker: usage, filtering, selection behaviour, paging,
 * prefetching, count input, display index, tooltips, and explicit columns and sort. Most options
 * are plain auto-properties with defaults. PageSize and PrefetchPageCount pass assigned values
 * through MiscUtil.ToRange with the bounds declared here. Explicit columns and sort are stored as
 * private copies that stay null when the input is empty.
 */
using System;
using System.Collections.Generic;
using Renlerio.Common;

namespace Renlerio.MPC.Common.Picker
{
    public sealed class PickerConfigSettings
    {
        public const int DefaultRowsPerPage = 50;
        public const int MinRowsPerPage = 1;
        public const int MaxRowsPerPage = 1000;

        public const int DefaultPrefetchPageCount = 8;
        public const int MinPrefetchPageCount = 4;
        public const int MaxPrefetchPageCount = 10;
        /// <summary>
        /// The PrefetchPageCount setter lets zero through unchanged, even though it lies outside
        /// the min and max prefetch bounds.
        /// </summary>
        public const int PrefetchUnsupported = 0;

        public const int DefaultMaxCountInput = 100;
        public const int MinMaxCountInput = 1;
        public const int MaxMaxCountInput = 1000;

        /// <summary>
        /// DisplayIndex starts at this value of -1.
        /// </summary>
        public const int DefaultColumnDisplayIndex = -1;

        /// <summary>
        /// These initial values are assigned directly rather than through the setters, so the
        /// prefetch count starts at 0, equal to PrefetchUnsupported, and not at
        /// DefaultPrefetchPageCount.
        /// </summary>
        private int _pageSize = DefaultRowsPerPage;
        private int _prefetchPageCount = 0;

        private string[] _explicitColumns = null;
        private PickerSort[] _explicitSort = null;

        #region Properties

        public bool AllowSettingsOverride { get; set; } = true;
        public PickerUsage Usage { get; set; } = PickerUsage.Picker;
        public LogicalOp LogicalOperatorStyle { get; set; } = LogicalOp.Or;

        public bool ShowActiveFilter { get; set; } = true;

        public bool AutoSelectSingleResult { get; set; } = true;
        public bool AllowDeselect { get; set; } = true;
        public bool AutoSaveOnSelect { get; set; } = false;
        public bool StartWithData { get; set; } = true;

        public bool AllowCategoryFilter { get; set; } = true;
        public bool AllowSuperCategoryFilter { get; set; } = true;
        public bool AllowSubCategoryFilter { get; set; } = true;

        public bool PerformDefaultActionOnRowClick { get; set; } = true;

        public bool AllowCountInput { get; set; } = false;

        public int MaxCountInput { get; set; } = DefaultMaxCountInput;

        public bool AutoFocusInput { get; set; } = false;

        public bool PreserveLineBreaks { get; set; } = false;

        public SelectionDisplayOrder SelectionDisplayOrder { get; set; } = SelectionDisplayOrder.Default;
        public string SearchConstraint { get; set; } = null;

        public int PageSize
        {
            get => _pageSize;
            // Every assigned value goes through ToRange with MinRowsPerPage and MaxRowsPerPage as
            // bounds.
            set => _pageSize = Renlerio.Common.MiscUtil.ToRange(value, MinRowsPerPage, MaxRowsPerPage);
        }
        public int PrefetchPageCount
        {
            get => _prefetchPageCount;
            // Example: assigning 0 stores 0, while any other value, such as 2 or 25, is handed to
            // ToRange with bounds 4 and 10.
            set => _prefetchPageCount =
                value == PrefetchUnsupported ? PrefetchUnsupported :
                Renlerio.Common.MiscUtil.ToRange(value, MinPrefetchPageCount, MaxPrefetchPageCount);
        }

        public MatchBehavior ActiveFilterMatchBehavior { get; set; } = MatchBehavior.And;

        public int DisplayIndex { get; set; } = DefaultColumnDisplayIndex;
        public bool UseLongDescriptionTooltip { get; set; } = false;
        public bool IncludeCurrentSelection { get; set; } = false;

        public bool HasExplicitColumns => _explicitColumns != null;
        /// <summary>
        /// Returns the stored array itself, which is null when HasExplicitColumns is false;
        /// EnumExplicitSort behaves the same way for the sort.
        /// </summary>
        public IEnumerable<string> EnumExplicitColumns() => _explicitColumns;

        public bool HasExplicitSort => _explicitSort != null;
        public IEnumerable<PickerSort> EnumExplicitSort() => _explicitSort;

        public IncompatibleOptionPickerBehavior IncompatibleOptionBehavior { get; set; } = IncompatibleOptionPickerBehavior.Default;
        public IncompatibleOptionPickerPosition IncompatibleOptionPosition { get; set; } = IncompatibleOptionPickerPosition.Interspersed;

        #endregion

        #region methods

        public void SetExplicitColumns(string[] value)
        {
            // Null or empty input clears the setting, so HasExplicitColumns becomes false.
            if (value == null || value.Length == 0)
            {
                _explicitColumns = null;
            }
            else
            {
                // Copies into a new array, so later changes to slots in the caller's array do not
                // alter the stored columns.
                string[] tmp = new string[value.Length];
                Array.Copy(value, tmp, value.Length);
                _explicitColumns = tmp;
            }
        }
        public void SetExplicitSort(PickerSort[] value)
        {
            if (value == null || value.Length == 0)
            {
                _explicitSort = null;
            }
            else
            {
                // Array.Copy copies the elements as they are, so only the array itself is new.
                PickerSort[] tmp = new PickerSort[value.Length];
                Array.Copy(value, tmp, value.Length);
                _explicitSort = tmp;
            }
        }
        #endregion
    }
}
