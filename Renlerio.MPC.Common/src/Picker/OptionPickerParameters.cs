/*
 * Turns a picker source string into the option categories to show, then builds the picker's
 * columns from config. The constructor sets PickerType, LookupName and _categories. InitFromConfig
 * must run afterwards: it sets the column data, applies the display constraints and default sort,
 * and then fills the category map that GetCategoryDisplayFieldIndex and GetCategoryIndex read. The
 * nested helper passes FilterFormula's filter-list lookups back to this object with the "option"
 * kind. Members that read _categories directly throw when it is null, so callers check IsValid
 * first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Renlerio.Common.Utility;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Collections;
using Renlerio.MPC.Common.CustomFunctions;
using Renlerio.MPC.Common.StateManagement;
using static Renlerio.MPC.Common.StateManagement.UserState;
using Renlerio.MPC.Common.UI;


namespace Renlerio.MPC.Common.Picker
{
    public sealed class OptionPickerParameters : PickerParametersBase
    {
        #region fields

        /// <summary>
        /// Null means a named set or a failed constructor; an empty list means no id resolved to a
        /// shown category. Both make IsValid false.
        /// </summary>
        private readonly List<UserCategory> _categories;

        /// <summary>
        /// Only an exact match selects the global branch, so a source such as "*,ABC" falls through
        /// to the comma-separated branch.
        /// </summary>
        public const string GlobalPopupSource = "*";

        #endregion

        #region ctor

        /// <summary>
        /// "*" selects every shown global popup category; a leading '$' names a set whose
        /// categories are not loaded here, so IsValid is false; otherwise the comma-separated ids
        /// are resolved, and unknown or hidden ids are skipped.
        /// </summary>
        public OptionPickerParameters(string source, IDictionary<string, string> args)
            : base(args)
        {
            // Set before the try, so Source is recorded even when the constructor fails.
            Source = source;

            try
            {
                // This check runs first, so the source[0] test below never sees an empty string.
                if (string.IsNullOrEmpty(source))
                    throw new ArgumentException("Unexpected category designation for Option Picker: " + (source == null ? "[NULL]" : "[EMPTY]"));
                if (GlobalPopupSource == source)
                {
                    _categories = StateManagement.UserState.Util.GetEngineDirect(null).CategoryOptionInfo.EnumCategories()
                        .Where(c => c.IsGlobalPopupCategory && IsCategoryShown(c))
                        .ToList();
                    PickerType = PickerType.Option_Global;
                    LookupName = GlobalPopupSource;
                }
                else if ('$' == source[0])
                {
                    // LookupName drops the leading '$', so "$ABC" gives "ABC".
                    _categories = null;
                    PickerType = PickerType.Option_NamedSet;
                    LookupName = source.Substring(1);
                }
                else
                {
                    _categories = new List<UserCategory>();
                    // Ids are not trimmed, so " ABC" is looked up with its space. A repeated id
                    // such as "ABC,ABC" adds the category twice, and buildCatSettingsMap later
                    // throws on the duplicate key.
                    foreach (string catId in source.Split(','))
                    {
                        UserCategory cat = StateManagement.UserState.Util.GetEngineDirect(null).CategoryOptionInfo.GetCategoryByClientId(catId);
                        // Unlike the list picker, unknown ids are checked for null and skipped
                        // here instead of failing the whole source.
                        if (cat != null && IsCategoryShown(cat))
                            _categories.Add(cat);
                    }

                    if (1 == _categories.Count)
                    {
                        // One category gives a single-category picker with its Id as the lookup
                        // name; zero or several give Option_Subset, and zero also leaves IsValid
                        // false.
                        PickerType = PickerType.Option_SingleCategory;
                        LookupName = _categories[0].Id;
                    }
                    else
                    {
                        PickerType = PickerType.Option_Subset;
                        LookupName = null;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.WriteException(ex, "Error initializing the OptionPickerCategoryParameters.");
                // Forces IsValid to false after any failure, including a bad '$' or global source.
                _categories = null;
            }
        }

        #endregion


        #region IPickerParameters overrides

        public override PickerColumnSet InitFromConfig(PickerConfigSettings settings)
        {
            OptionPickerConfigReader reader = new OptionPickerConfigReader(this, settings);

            // The helper is handed to FilterFormula so its filter-list lookups reach
            // DetermineFilterList with the "option" kind and this reader's inputs.
            var optionPickerParamHelper = new OptionPickerParamHelper(this, new FilterListInputs(reader));
            IEnumerable<FilterFormulaColumnInfo> lookupColumnInfos = FilterFormula.GetLookupColumns(this, settings, null, optionPickerParamHelper);

            // Columns are set before the constraints are applied, because "intersect" filters the
            // current ColumnInformation.
            SetColumnData(lookupColumnInfos.Cast<PickerColumnInfo>());
            // A null result is allowed; applyConstraints then keeps every column.
            PickerColumnSetConstraints displayConstraints = reader.GetDisplayProperties();
            applyConstraints(displayConstraints);
            // Runs after the constraints, so the sort spec is resolved once the column data is
            // final.
            SetDefaultSort(reader.GetSortSpec(GetColumnIndex));

            PickerColumnSet columnSet = new PickerColumnSet(this, reader);
            // The display column index is stored exactly as returned. The list picker clamps
            // negative values to 0, but this class does not.
            buildCatSettingsMap(
                (cat, columns) => GetFirstColumnMatch(reader.GetSelectedOptionFieldPrecedence(cat), columns),
                columnSet.EnumColumns());

            return columnSet;
        }

        public override bool IsValid => _categories != null && _categories.Count > 0;

        /// <summary>
        /// Throws when _categories is null (a named set or a failed constructor); check IsValid
        /// first.
        /// </summary>
        public override bool AllowMultipleSelection => _categories.Count > 1 || _categories.Any(c => c.IsMultiSelect);

        /// <summary>
        /// Assigned only in the constructor. It is null for Option_Subset and stays unset if the
        /// constructor fails before reaching an assignment.
        /// </summary>
        public string LookupName { get; }

        public override int CategoryCount
        {
            // Throws NullReferenceException when _categories is null.
            get { return _categories.Count; }
        }

        public override IEnumerable<UserCategory> EnumCategories()
        {
            return _categories;
        }

        public override UserCategory CategoryByIndex(int index)
        {
            // Unlike the list picker, out-of-range indexes throw here instead of returning null.
            return _categories[index];
        }

        public bool HasSuperCategories
        {
            get
            {
                // On a null _categories, Any throws ArgumentNullException.
                return EnumCategories().Any(c => c.SuperCategory != SuperCategory.Unassigned);
            }
        }

        public bool HasSubCategories
        {
            get
            {
                return EnumCategories().Any(c => c.HasSubCategories);
            }
        }

        public UserCategory GetCategory(int index)
        {
            // Same lookup as CategoryByIndex: an out-of-range index throws.
            return _categories[index];
        }

        public int GetCategoryDisplayFieldIndex(UserCategory category)
        {
            // Throws KeyNotFoundException until InitFromConfig has built the map. The value may be
            // negative, because it is not clamped.
            return _catSettingsMap[category.ClientId].DisplayColumnIndex;
        }

        public int GetCategoryIndex(UserCategory category)
        {
            // Index is the category's position in _categories, so GetCategory(GetCategoryIndex(c))
            // returns c.
            return _catSettingsMap[category.ClientId].Index;
        }

        #endregion

        #region from config

        private void applyConstraints(PickerColumnSetConstraints constraints)
        {
            // A null constraint or the "ignore" mode keeps every column; unknown modes also leave
            // the columns unchanged.
            if (constraints == null || constraints.Mode == "ignore")
                return;

            // Only "intersect" is handled; every other mode keeps the current columns.
            switch (constraints.Mode)
            {
                case "intersect":
                    // Keeps the current columns whose Name appears in the constraint properties,
                    // in their existing order; properties with no matching column are ignored.
                    IEnumerable<PickerColumnInfo> filteredColumnInfo =
                        ColumnInformation.Where(columnInfo => constraints.Properties.Contains(columnInfo.Name));
                    SetColumnData(filteredColumnInfo);
                    break;
            }
        }

        #endregion

        #region category column settings

        private void buildCatSettingsMap(
            Func<UserCategory, IEnumerable<PickerColumn>, int> fnGetCategoryDisplayColumn,
            IEnumerable<PickerColumn> lookupColumns)
        {
            _catSettingsMap.Clear();
            // Throws NullReferenceException when _categories is null, so InitFromConfig needs a
            // valid instance.
            for (int i = 0; i < _categories.Count; i++)
            {
                UserCategory cat = _categories[i];
                var catSettings = new CatSettings()
                {
                    Index = i,
                    DisplayColumnIndex = fnGetCategoryDisplayColumn(cat, lookupColumns)
                };
                // Keys are compared case-insensitively, so client ids that differ only in case
                // also throw here.
                _catSettingsMap.Add(cat.ClientId, catSettings);

            }
        }

        #endregion

        #region internal helpers

        /// <summary>
        /// Runtime categories are excluded here because the list picker handles them.
        /// </summary>
        internal static bool IsCategoryShown(UserCategory c) =>
            !c.IsRuntimeCategory &&
            (!c.UIExcluded) &&
            (c.DisplayState != ClientDisplayState.Hidden) &&
            (c.DisplayState != ClientDisplayState.CategoryLocked) &&
            (c.DisplayState != ClientDisplayState.CategoryOptionLocked);

        #endregion

        #region private fields

        private sealed class CatSettings
        {
            public int Index { get; set; }
            public int DisplayColumnIndex { get; set; }
        }

        /// <summary>
        /// Empty until InitFromConfig fills it. It is cleared and rebuilt on each call, so a second
        /// InitFromConfig replaces the earlier settings.
        /// </summary>
        private readonly CaseInsensitiveDictionary<CatSettings> _catSettingsMap = new CaseInsensitiveDictionary<CatSettings>();

        #endregion

        #region OptionPickerParamHelper: FilterFormula helper class

        /// <summary>
        /// Wraps the parent and one FilterListInputs built from the current reader, so each
        /// InitFromConfig call creates its own helper.
        /// </summary>
        public class OptionPickerParamHelper
        {
            private readonly OptionPickerParameters _optionPickerParameters;
            private readonly FilterListInputs _filterListInputs;

            internal OptionPickerParamHelper(OptionPickerParameters optionPickerParameters, FilterListInputs filterListInputs)
            {
                _optionPickerParameters = optionPickerParameters;
                _filterListInputs = filterListInputs;
            }

            /// <summary>
            /// Passes on to the parent with the "option" kind and the stored filter inputs.
            /// </summary>
            public void DetermineFilterList(string catId, string propId, Func<int, string, string, (string[], string[])> getListValuesFunc, out ClientListDefn filterListDefn,
                out (string[], string[]) filterList, out string runtimeFilterListId)
            {
                _optionPickerParameters.DetermineFilterList("option",
                    _filterListInputs,
                    catId,
                    propId,
                    getListValuesFunc,
                    out filterListDefn,
                    out filterList,
                    out runtimeFilterListId);
            }

        }
        #endregion
    }
}
