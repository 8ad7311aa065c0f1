using System;
using System.Collections.Generic;
using System.Linq;

namespace Renlerio.MPC.Common.Picker
{
    /// <summary>
    /// Contains all state information for a picker instance.
    /// </summary>
    public sealed class PickerCacheState
    {
        /// <summary>
        /// Also the value IsFiltered compares against, so "All" means no quick filter.
        /// </summary>
        public const string DefaultQuickFilterItem = "All";

        private readonly PickerConfigSettings _settings;
        private PickerSort[] _sort;
        private string _quickFilterItem = DefaultQuickFilterItem;

        public PickerCacheState(PickerParametersBase pickerParams, PickerConfigSettings settings)
        {
            PickerParameters = pickerParams;
            _settings = settings;
            Columns = pickerParams.InitFromConfig(_settings);
            // Without an explicit sort, _sort stays null and Sort falls back to the parameters'
            // default.
            if (_settings.HasExplicitSort) _sort = _settings.EnumExplicitSort().ToArray();
        }

        /// <summary>
        /// Gets the data for the picker.
        /// </summary>
        public IPickerStateData StateData { get; set; }

        /// <summary>
        /// Gets or sets the initial filtering criteria for the list picker.
        /// </summary>
        public string InitialFilter { get; set; }

        /// <summary>
        /// Gets or sets the pre-filtering criteria that should always be applied to the picker by default.
        /// </summary>
        public string PreFilter { get; set; }

        /// <summary>
        /// Gets the configured parameters for the underlying picker type.
        /// </summary>
        public PickerParametersBase PickerParameters { get; }

        /// <summary>
        /// Gets the type of picker.
        /// </summary>
        public PickerType PickerType => PickerParameters.PickerType;

        /// <summary>
        /// Gets the usage for the picker, which can be "Standard" or "Background".
        /// </summary>
        public PickerUsage Usage => _settings.Usage;

        /// <summary>
        /// Gets a flag for the number of pages that should be prefetched when the picker first loads.
        /// </summary>
        public int PrefetchPageCount => _settings.PrefetchPageCount;

        /// <summary>
        /// Gets the number of records to show per page in the picker data.
        /// </summary>
        public int PageSize => _settings.PageSize;

        /// <summary>
        /// Gets the Picker Cache State columns.
        /// </summary>
        public PickerColumnSet Columns { get; }

        /// <summary>
        /// Gets the logical operator that determines how filters are applied.
        /// </summary>
        public LogicalOp LogicalOperatorStyle => _settings.LogicalOperatorStyle;

        public bool ShowActiveFilter => _settings.ShowActiveFilter;

        /// <summary>
        /// Gets a value indicating whether the picker options can be deselected after being selected.
        /// </summary>
        public bool AllowDeselect => _settings.AllowDeselect;

        /// <summary>
        /// If only one result is returned by a filter, gets a value indicating whether that option should
        /// be automatically selected.
        /// </summary>
        public bool AutoSelectSingleResult => _settings.AutoSelectSingleResult;

        /// <summary>
        /// Gets a value indicating whether data should be immediately saved when 
        /// an option is selected.
        /// </summary>
        public bool AutoSaveOnSelect => _settings.AutoSaveOnSelect;

        /// <summary>
        /// Gets a value indicating if the all-records view should be shown when 
        /// the picker is first loaded.
        /// </summary>
        public bool StartWithData => _settings.StartWithData;

        /// <summary>
        /// Gets a value indicating if filtering options should be displayed based on Category / Sub-category
        /// selections.
        /// </summary>
        public bool AllowCategoryFilter => _settings.AllowCategoryFilter;

        /// <summary>
        /// Gets a value indicating if filtering options should be displayed based on Super-category selections.
        /// </summary>
        public bool AllowSuperCategoryFilter => _settings.AllowSuperCategoryFilter;

        /// <summary>
        /// Gets a value indicating if filtering options should be displayed based on Sub-category selections.
        /// </summary>
        public bool AllowSubCategoryFilter => _settings.AllowSubCategoryFilter;

        /// <summary>
        /// Gets a value indicating if Default SELECT action should occur as soon as the picked row is clicked.
        /// </summary>
        public bool PerformDefaultActionOnRowClick => _settings.PerformDefaultActionOnRowClick;

        /// <summary>
        /// Gets a value indicating if a Count should be presented as a text input.
        /// </summary>
        public bool AllowCountInput => _settings.AllowCountInput;

        /// <summary>
        /// Gets the maximum count allowed in the input.
        /// </summary>
        public int MaxCountInput => _settings.MaxCountInput;

        /// <summary>
        /// Determines whether the count input should be automatically focused upon picker open.
        /// </summary>
        public bool AutoFocusInput => _settings.AutoFocusInput;

        public bool UseLongDescriptionTooltip => _settings.UseLongDescriptionTooltip;

        /// <summary>
        /// Gets a value indicating whether the picker should provide non-purchasable options to the client when 
        /// "Incompatible Option Behavior" is set to "Remove".
        /// </summary>
        public bool IncludeCurrentSelection => _settings.IncludeCurrentSelection;

        public bool PreserveLineBreaks => _settings.PreserveLineBreaks;

        /// <summary>
        /// Gets the "Incompatible Option Behavior" setting which defines whether options that are not compatible with a product should appear in a picker or not.
        /// </summary>
        public IncompatibleOptionPickerBehavior IncompatibleOptionBehavior => _settings.IncompatibleOptionBehavior;

        /// <summary>
        /// Gets the <see cref="IncompatibleOptionPickerPosition"/> value that defines where incompatible options should appear.
        /// </summary>
        public IncompatibleOptionPickerPosition ExcludedOptionsPosition => _settings.IncompatibleOptionPosition;

        /// <summary>
        /// Gets or sets a value indicating the total number of records when fully filtered against the
        /// Configurator PickerData.
        /// </summary>
        public int MaxRecordCount { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the MaxRecordCount has been computed
        /// </summary>
        public bool IsMaxRecordCountKnown { get; set; }

        public SelectionDisplayOrder SelectionDisplayOrder => _settings.SelectionDisplayOrder;

        /// <summary>
        /// Gets or sets a value indicating whether the active-filter should behave like
        /// a case-sensitive equality or a general case-insensitive search.
        /// </summary>
        public bool ActiveFilterExactMatch { get; set; }

        /// <summary>
        /// Gets a value indicating whether the active-filter should behave like
        /// a general case-insensitive search, a case-sensitive equality, or use the 
        /// query/picker sort settings.
        /// </summary>
        public MatchBehavior ActiveFilterMatchBehavior => _settings.ActiveFilterMatchBehavior;

        /// <summary>
        /// Gets a value indicating the current sort configuration.
        /// </summary>
        public IEnumerable<PickerSort> Sort => _sort ?? PickerParameters.DefaultSort;

        public string SearchConstraint => _settings.SearchConstraint;

        /// <summary>
        /// Resets the sort column.
        /// </summary>
        public void ResetSort(PickerSort[] sort = null) => _sort = sort;

        /// <summary>
        /// Gets or sets the index of the column that the quick filter applies to.
        /// </summary>
        public int QuickFilterColumnIndex { get; set; }

        public string QuickFilterItem
        {
            get => _quickFilterItem;
            set
            {
                // Null becomes "All", so the quick filter can never be null.
                _quickFilterItem = value ?? DefaultQuickFilterItem;
                // Throws when Sort is empty, so a sort entry must exist before any quick filter is
                // set.
                QuickFilterColumnIndex = Sort.First().ColumnIndex;
            }
        }

        /// <summary>
        /// Uses _sort directly, not Sort, so it throws when only the default sort is in effect.
        /// </summary>
        public IEnumerable<PickerColumn> GetSortColumns() =>
            _sort.Select(sort => Columns[sort.ColumnIndex]);

        /// <summary>
        /// A quick filter other than "All" or any non-null column filter counts as filtered; an
        /// empty string column filter counts too.
        /// </summary>
        public bool IsFiltered => _quickFilterItem != DefaultQuickFilterItem ||
                                  Columns.EnumColumns().Count(c => c.DisplaySettings.ColumnFilter != null) > 0;
    }
}
