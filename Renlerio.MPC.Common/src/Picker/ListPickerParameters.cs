/*
 * Builds the parameters for a list picker from a source string. The string is either a property
 * reference matched by a regex, or one or more comma-separated category client ids. A property
 * reference yields a list id, an initial value and an optional cached dynamic query result.
 * Category ids yield runtime categories and their cached list results. The constructor resolves
 * the source against the engine and records failure in IsValid instead of throwing. InitFromConfig
 * then reads the config, builds one column description per list header, sets the default sort,
 * returns a column set and maps each source category to the display column index that
 * GetCategoryDisplayFieldIndex later reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Renlerio.Common.Utility;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Collections;
using Renlerio.MPC.Common.StateManagement;
using static Renlerio.MPC.Common.StateManagement.UserState;
using Renlerio.MPC.Common.UI;
using Renlerio.RegexLib.WebConfig;

namespace Renlerio.MPC.Common.Picker
{
    public sealed class ListPickerParameters : PickerParametersBase
    {
        #region fields

        private string _listId;
        /// <summary>
        /// Set by GetScriptEncodedListId in property mode; it stays null for category sources,
        /// since lookupRuntimeCategory never assigns it.
        /// </summary>
        private string _listIdForHtml;
        /// <summary>
        /// Holds the full _listId only when the list is dependent; otherwise null.
        /// </summary>
        private string _listIdForHtmlWithDep;
        private bool _isDependentList;
        private string _initialValue;
        /// <summary>
        /// Visible, unlocked runtime categories only; hidden or locked ones are kept out, unlike in
        /// _categories.
        /// </summary>
        private readonly List<UserCategory> _runtimeCategories;
        /// <summary>
        /// Cached dynamic query results keyed by category client id, ignoring case.
        /// </summary>
        private readonly CaseInsensitiveDictionary<RuntimeListCacheItem> _runtimeCacheItems;
        private string _keyColumnName;

        /// <summary>
        /// Category id of the property's selection, set only in property mode and later passed as
        /// the runtime category id for filter lists.
        /// </summary>
        private string _sourceCatId;
        /// <summary>
        /// Every category named in the source, including hidden, locked and non-runtime ones; this
        /// list drives the category settings map.
        /// </summary>
        private readonly List<UserCategory> _categories;
        private bool _isValid = true;
        #endregion

        #region ctor

        public ListPickerParameters(string source, IDictionary<string, string> args)
            : base(args)
        {
            // Exceptions are caught below, so when source is null or empty the collections stay
            // null and IsValid reports false.
            try
            {
                if (String.IsNullOrEmpty(source))
                    throw new ArgumentException("Unexpected source designation for ListPicker: " + (source == null ? "[NULL]" : "[EMPTY]"));

                _categories = new List<UserCategory>();
                _runtimeCategories = new List<UserCategory>();
                _runtimeCacheItems = new CaseInsensitiveDictionary<RuntimeListCacheItem>();

                Source = source;
                RegClientCode_Property prop_regex = new RegClientCode_Property();
                Match match = prop_regex.Match(source);

                string[] cat_ids = source.Split(',');

                CompatEngine compatEngine = StateManagement.UserState.Util.GetEngineDirect(null);

                // The property pattern is tried first; a source that fails it is read as category
                // client ids.
                if (match.Success)
                {
                    PickerType = PickerType.List_Property;
                    lookupPropId(match, compatEngine);
                }
                else if (source.Length == 3)
                {
                    // Any three-character source is taken as one client id, because this test
                    // comes before the comma split, so a source such as "A,B" lands here too.
                    PickerType = PickerType.List_RuntimeCategory;
                    UserCategory cat = StateManagement.UserState.Util.GetEngineDirect(null).CategoryOptionInfo.GetCategoryByClientId(source);
                    lookupRuntimeCategory(cat, compatEngine);
                    // Added to _categories even when lookupRuntimeCategory left it out of the
                    // runtime list.
                    _categories.Add(cat);
                }
                else if (cat_ids.Length > 1)
                {
                    PickerType = PickerType.List_RuntimeCategory;
                    // Example: "AB1,CD2" splits into two ids; each runtime category is looked up,
                    // and every id, runtime or not, goes into _categories.
                    foreach (string catId in cat_ids)
                    {
                        UserCategory cat = StateManagement.UserState.Util.GetEngineDirect(null).CategoryOptionInfo.GetCategoryByClientId(catId);
                        // Each lookup rewrites _isValid from the runtime count so far, so it ends
                        // true if at least one visible runtime category was added; if none is a
                        // runtime category, _isValid keeps its initial true.
                        if (cat.IsRuntimeCategory)
                        {
                            lookupRuntimeCategory(cat, compatEngine);
                        }
                        _categories.Add(cat);
                    }
                }
                else
                {
                    // A single id of any length other than three, with no property match, ends
                    // here and so marks the parameters invalid.
                    throw new Exception("Unexpected source for List Picker: " + source);
                }
            }
            catch (Exception ex)
            {
                _isValid = false;
                Log.WriteException(ex, "Error initializing the ListPickerParameters.");
            }
        }

        #endregion

        #region from config/runtime

        public override PickerColumnSet InitFromConfig(PickerConfigSettings settings)
        {
            ListPickerConfigReader reader = new ListPickerConfigReader(this, settings);
            _keyColumnName = reader.GetKeyColumnName(); // do this as early as possible

            // Only the first cache item is passed, so with several runtime categories the headers
            // come from just one of them; _listIdForHtml is null in category mode.
            var listColumnInfo = getListPickerColumns(_listIdForHtml, _runtimeCacheItems.Values.FirstOrDefault(),  reader);

            SetColumnData(listColumnInfo);

            // Runs after SetColumnData; the sort spec receives GetColumnIndex as its column
            // lookup.
            SetDefaultSort(reader.GetSortSpec(GetColumnIndex));
            
            PickerColumnSet columnSet = new PickerColumnSet(this, reader);
            // Each category's display column is the first column matching its selected-option
            // field precedence from the config.
            buildCatSettingsMap(
                (cat, columns) => GetFirstColumnMatch(reader.GetSelectedOptionFieldPrecedence(cat), columns),
                columnSet.EnumColumns());

            return columnSet;
        }

        #region "Properties"

        /// <summary>
        /// Example: with runtime category X first, this shows X.RuntimeListId; in property mode the
        /// runtime list is empty, so ListId is shown.
        /// </summary>
        public string ListDisplayName => _runtimeCategories.Count > 0 ? _runtimeCategories[0].RuntimeListId : ListId;
        public string ListId => _listId;
        public string ListIdForHtml => _listIdForHtml;
        public string ListIdForHtmlWithDep => _listIdForHtmlWithDep;
        public string InitialValue => _initialValue;
        internal IList<UserCategory> RuntimeCategories => _runtimeCategories;
        internal ICollection<RuntimeListCacheItem> RuntimeCacheItems => _runtimeCacheItems.Values;

        public override bool IsValid { get { return _isValid; } }

        /// <summary>
        /// Example: one runtime category that is not multi-select gives false; two runtime
        /// categories give true regardless of their flags.
        /// </summary>
        public override bool AllowMultipleSelection => _runtimeCategories.Count > 1 || _runtimeCategories.Any(x=> x.IsMultiSelect);

        public string KeyColumnName => _keyColumnName;
        #endregion
        #endregion

        #region IPickerParameters overrides

        /// <summary>
        /// Counts only visible, unlocked runtime categories, not every category named in the
        /// source.
        /// </summary>
        public override int CategoryCount => _runtimeCategories.Count;

        public override IEnumerable<UserCategory> EnumCategories() => _runtimeCategories;

        public override UserCategory CategoryByIndex(int index)
        {
            // An out-of-range index yields null instead of throwing.
            if (index < 0 || index >= _runtimeCategories.Count) return null;
            return _runtimeCategories[index];
        }

        #endregion

        #region from config/runtime - helpers

        private void lookupPropId(Match match, CompatEngine compatEngine)
        {
            // Reads the named groups from the property pattern match; the instance id is the
            // option id with the INSTANCEID group appended.
            string propId = match.Groups["PROPID"].Value;
            string optionId = match.Groups["OPTIONID"].Value;
            string instanceId = optionId + match.Groups["INSTANCEID"].Value;

            IPropSheetCalc ps = compatEngine.Fps;
            int row = PropSheet.GetRowFromPropertyClientId(propId);
            // The row counts as a list property only when it is a property and carries flag 128 in
            // the property sheet.
            bool isListProp = ps.IsProperty(row) && ps.HasFlag(row, 128L);
            if (isListProp)
            {
                Selection selection = compatEngine.CategoryOptionInfo.GetOptionByClientId(optionId).GetSelectionById(instanceId);
                _sourceCatId = selection.Category.Id;
                // Returns the script-encoded list id and outputs the HTML list id; a blank script
                // id becomes null.
                _listId = selection.GetScriptEncodedListId(ps, row, out _listIdForHtml);
                if (String.IsNullOrWhiteSpace(_listId)) _listId = null;
                // Example: _listIdForHtml "Sizes" and _listId "Sizes_EU" make a dependent list, so
                // ListIdForHtmlWithDep becomes "Sizes_EU"; a _listId of "Sizes" alone does not.
                _isDependentList = _listId != null && _listIdForHtml != null && _listId.StartsWith(_listIdForHtml + "_");
                _listIdForHtmlWithDep = _isDependentList ? _listId : null;
                _initialValue = selection.GetPropTextUnformatted(ps, row);
                // Property mode uses no runtime categories, so both collections are emptied before
                // the single cache item is stored.
                _runtimeCategories.Clear();
                _runtimeCacheItems.Clear();

                // The cache item is found by the property's dynamic query key with no category and
                // is stored under the selection's category client id; a null key stores nothing.
                RuntimeListCacheItem runtimeCacheItem = getRuntimeCacheItem(selection.GetPropDynamicQueryKey(ps, row), null, ps);
                if (runtimeCacheItem != null)
                {
                    _runtimeCacheItems.Add(selection.Category.ClientId, runtimeCacheItem);
                }
            }
            else
            {
                // A non-list property marks the parameters invalid directly, without going through
                // the constructor's catch.
                _isValid = false;
                Log.WriteDiagIf(1, "Specified property '" + propId + "'  does not have a List source; invalid for Picker window.");
            }
        }

        private void lookupRuntimeCategory(UserCategory cat, CompatEngine compatEngine)
        {
            // Hidden and locked categories are dropped from the runtime list and cache map;
            // List.Remove does nothing when the category was never added.
            if (cat.DisplayState == ClientDisplayState.Hidden
                || cat.DisplayState == ClientDisplayState.CategoryLocked
                || cat.DisplayState == ClientDisplayState.CategoryOptionLocked)
            {
                _runtimeCategories.Remove(cat);
                _runtimeCacheItems.Remove(cat.ClientId);
            }
            else
            {
                _runtimeCategories.Add(cat);
                // As in property mode, a category whose cache key is null gets no cache item.
                RuntimeListCacheItem runtimeCacheItem = getRuntimeCacheItem(cat.RuntimeOptions.CacheKey, cat, compatEngine.Fps);
                if (runtimeCacheItem != null)
                {
                    _runtimeCacheItems.Add(cat.ClientId, runtimeCacheItem);
                }
            }
            // Validity follows the runtime category count after this call, and the property-mode
            // fields are reset because a category source has no single list or initial value.
            _isValid = _runtimeCategories.Count > 0;
            _listId = null;
            _isDependentList = false;
            _listIdForHtmlWithDep = null;
            _initialValue = null;
        }

        private RuntimeListCacheItem getRuntimeCacheItem(string runtimeCacheKey, IUserCategory runtimeCategory, IPropSheetCalc propSheet)
        {
            // A null key returns null without consulting the property sheet.
            return runtimeCacheKey == null ? null : propSheet.GetCachedDynamicQueryResult<RuntimeListCacheItem>(runtimeCacheKey, runtimeCategory);
        }

        private IEnumerable<PickerColumnInfo> getListPickerColumns(string listId, RuntimeListCacheItem runtimeCacheItem, ListPickerConfigReader reader)
        {
            // One PickerColumnInfo is built per header, in header order.
            string[] listFields = ListInfo.ReadListHeaders(listId, runtimeCacheItem);
            RuntimeListColumnDefn[] listMetadata = ListInfo.ReadListMetadata(listId, runtimeCacheItem);
            FilterListInputs filterListInputs = new FilterListInputs(reader);


            List<PickerColumnInfo> pickerColumnInfoList = new List<PickerColumnInfo>();
            for (var columnIndex = 0; columnIndex < listFields.Length; columnIndex++)
            {
                var listFieldName = listFields[columnIndex];
                string dataType = PickerColumnDataType.Resolve(reader.GetDataType(listFieldName));
                string userSpecifiedFormat = reader.GetFormat(listFieldName);
                var isVisual = false;
                var isHidden = false;
                float? columnWidth = null;

                // Metadata is used only when it has exactly one entry per header; when it is null
                // or its length differs, the column is neither visual nor hidden and has no width,
                // even if its format says visual.
                if (listMetadata?.Length == listFields.Length)
                {
                    RuntimeListColumnDefn colDef = listMetadata[columnIndex];
                    isVisual = "visual".AreEqual(userSpecifiedFormat) || colDef.IsVisual;
                    isHidden = colDef.IsHidden;
                   columnWidth = colDef.Width;
                }
                var preFilter = reader.GetPreFilter(listFieldName);
                var displayIndex = reader.GetColumnDisplayIndex(listFieldName);
                // An empty source category id is passed as null, so in category mode no runtime
                // category id reaches DetermineFilterList.
                var runtimeCatId = !String.IsNullOrEmpty(_sourceCatId) ? _sourceCatId : null;
                DetermineFilterList("list", 
                    filterListInputs, 
                    runtimeCatId, 
                    listFieldName, 
                    GetFilterList, 
                    out var filterListDefn,
                    out var filterList,
                    out string runtimeFilterListId);
                // Only the first item of the filter list tuple is kept; the field name is given as
                // both the first and the second constructor argument.
                pickerColumnInfoList.Add(new PickerColumnInfo(
                    listFieldName,
                    listFieldName, 
                    dataType,
                    userSpecifiedFormat, 
                    filterList.Item1,
                    filterListDefn, 
                    preFilter, 
                    isVisual, 
                    isHidden, 
                    columnWidth,
                    null,
                    true, 
                    displayIndex)
                {
                    RuntimeFilterListId = runtimeFilterListId
                });

            }
            return pickerColumnInfoList;
        }
        #endregion

        #region category column settings

        private void buildCatSettingsMap(
            Func<UserCategory, IEnumerable<PickerColumn>, int> fnGetCategoryDisplayColumn,
            IEnumerable<PickerColumn> lookupColumns)
        {
            // Cleared first, so calling InitFromConfig again rebuilds the map instead of adding
            // the same keys twice.
            _catSettingsMap.Clear();
            for (int i = 0; i < _categories.Count; i++)
            {
                UserCategory cat = _categories[i];
                // Index is the position in _categories, which can differ from CategoryByIndex
                // positions when some categories are hidden; a negative result, such as -1, falls
                // back to column 0.
                int displayColumnIndex = fnGetCategoryDisplayColumn(cat, lookupColumns);
                CatSettings catSettings = new CatSettings()
                {
                    Index = i,
                    DisplayColumnIndex = displayColumnIndex >= 0 ? displayColumnIndex : 0
                };
                _catSettingsMap.Add(cat.ClientId, catSettings);
            }
        }

        private sealed class CatSettings
        {
            public int Index { get; set; }
            public int DisplayColumnIndex { get; set; }
        }

        public int GetCategoryDisplayFieldIndex(UserCategory category)
        {
            // Reads the map built by InitFromConfig, keyed by client id ignoring case, so it has
            // entries only after InitFromConfig has run and only for categories named in the
            // source.
            return _catSettingsMap[category.ClientId].DisplayColumnIndex;
        }

        private readonly CaseInsensitiveDictionary<CatSettings> _catSettingsMap = new CaseInsensitiveDictionary<CatSettings>();

        #endregion
    }
}
