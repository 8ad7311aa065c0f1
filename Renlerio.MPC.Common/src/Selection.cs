using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using Renlerio.Common;
using Renlerio.Common.DataAccess;
using Renlerio.Common.Utility;
using Renlerio.Common.Web;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common.CalcEngine;
using Renlerio.MPC.Common.Compiler;
using Renlerio.MPC.Common.ExtensionQueries;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.Utility;
using Renlerio.MPC.Common.Web;
using DataType = Renlerio.Core.Mpc.DataAccess.DataType;

namespace Renlerio.MPC.Common
{
    [DebuggerDisplay("{ClientId}, {Category.CompatEngine.SeriesId}:{Category.CompatEngine.ModelId}:{Category.Id}.{Id}, {Description}")]
    public class Selection : ISelection
    {
        public const int ClientIdLength = 3;
        public const int FullClientIdLength = 7;

        private const string SelIdSuffix = "000";

        private readonly IUserOption _opt;

        private int _col;
        private bool _isNew;
        private string _recordId;
        private bool _lastLocked;
        private ClientDisplayState _lastDisplayState = ClientDisplayState.Enabled;
        private int _lastChildControlDisplayState = 0;

        private string _id;
        private string _description;
        private string _longDescription;
        private SubCategory _subCategory;

        /// <summary> Default ExpSortIndex for a Selection initiated in UserOption.AddSelection()<br /></summary>
        public int ExplicitSortIndex { get; private set; }

        /// <summary> Backup ExpSortIndex for a Selection initiated in UserOption.AddSelection(), used for addRequires and autoroute options; otherwise action will not occur for these options due to added Response Actions</summary>
        public int DraftExplicitSortIndex { get; private set; }

        /// <summary>
        /// The selection starts out as new and enabled. Its client id is fixed at construction,
        /// while its column can later move through ShiftCol.
        /// </summary>
        internal Selection(UserOption opt, int instanceId, int col)
        {
            _isNew = true;
            _opt = opt;
            _col = col;
            ClientId = GetSelectionId(opt, instanceId);
            InstanceId = instanceId;

            // No refresh is done here because property values are not on the sheet yet.
            // InitProperties refreshes the sort data once the values are loaded.
            UpdateSortData(false);
            DisplayState = ClientDisplayState.Enabled;
        }

        public static string GetSelectionId(IUserOption opt)
        {
            // The instance part is always "000" here. An instance id of 0, encoded to three
            // base-36 digits, would presumably give the same id as the overloads below.
            return opt.ClientId + SelIdSuffix;
        }

        public static string GetSelectionId(IUserOption opt, int instanceId)
        {
            // The instance id is padded to ClientIdLength base-36 digits. With three digits the
            // highest value is 36^3 - 1 = 46655.
            return opt.ClientId + MathUtil.ToBase36(instanceId, ClientIdLength);
        }

        public static string GetSelectionId(string optionClientId, int instanceId)
        {
            return optionClientId + MathUtil.ToBase36(instanceId, ClientIdLength);
        }

        public static string ExtractOptionId(string selectionId)
        {
            // Selection ids are the four-character option client id followed by a three-character
            // base-36 instance id, seven characters in all. Any other length, or null, gives null
            // here.
            return selectionId?.Length == FullClientIdLength ? selectionId.Substring(0, 4) : null;
        }

        public static int ExtractInstanceId(string selectionId)
        {
            // This is the inverse of GetSelectionId(opt, instanceId): the last three characters
            // are read back as base 36. It returns -1 when the id is null or not seven characters
            // long.
            return selectionId?.Length == FullClientIdLength ? MathUtil.FromBase36(selectionId.Substring(4)) : -1;
        }

        #region ISelection Members

        public IUserCategory Category { get { return _opt.Category; } }

        public IUserOption Option { get { return _opt; } }

        /// <summary>
        /// Id, Description and LongDescription fall back to the option's values until a runtime
        /// value is set through UpdateProperty. The HasRuntime* flags report whether such an
        /// override exists.
        /// </summary>
        public string Id { get { return _id ?? _opt.Id; } private set { _id = value; } }

        public bool HasRuntimeId { get { return _id != null; } }

        public string Description { get { return _description ?? _opt.Description; } private set { _description = value; } }

        public bool HasRuntimeDesc { get { return _description != null; } }

        public string LongDescription { get { return _longDescription ?? _opt.LongDescription; } private set { _longDescription = value; } }

        public bool HasRuntimeLongDesc { get { return _longDescription != null; } }

        public SubCategory SubCategory { get { return _subCategory ?? _opt.SubCategory; } }

        public bool HasRuntimeSubCategory { get { return _subCategory != null; } }

        public void SetSubCategory(string subCatId)
        {
            if (!string.IsNullOrEmpty(subCatId))
            {
                _subCategory = _opt.Category.GetSubCategory(subCatId, true);

                // The pseudo-sub-category is only added for non-runtime categories, and not when
                // the lookup gave Unassigned. Distinct by Id keeps repeated calls from adding the
                // same sub-category twice.
                if (_subCategory != null && !ReferenceEquals(_subCategory, SubCategory.Unassigned) && !_opt.Category.IsRuntimeCategory)
                {
                    // if runtime subcat option, add a pseudo-sub-cat to trick the UI into displaying info about the new sub-cat the option has been placed in
                    List<SubCategory> subCatList = _opt.Category.EnumSubCategories().ToList();
                    subCatList.Add(new SubCategory(0, subCatId, subCatId));
                    _opt.Category.OverrideSubCategories(subCatList.Distinct(x => x.Id));
                }
            }
            else
            {
                // A null or empty id maps to Unassigned rather than null. If _subCategory were
                // left null, SubCategory would fall back to the option's sub-category.
                _subCategory = SubCategory.Unassigned;
            }
        }

        public bool RuntimeOptionExists { get; set; }

        #region Ids and Indexes

        public string ClientId { get; }

        public int InstanceId { get; }

        public string InternalRecordId => _recordId;

        internal int GetSelectionIndex()
        {
            // The lookup is by reference, not by equality. If this selection is no longer in the
            // option, the index is negative and only debug builds assert on it.
            int index = Option.EnumSelections().FirstIndexOf(x => ReferenceEquals(x, this));
            Debug.Assert(index >= 0, "Unexpected selection index (" + index + ").  Value must be 0 or greater.");
            return index;
        }

        internal int GetSortedSelectionIndex()
        {
            int index = Option.Category.EnumSelectionsForSort().FirstIndexOf(x => ReferenceEquals(x, this));
            Debug.Assert(index >= 0, "Unexpected selection index (" + index + ").  Value must be 0 or greater.");
            return index;
        }

        #endregion

        #region Record Id

        public string RecordId
        {
            get { return EnsureHasRecordId(); }
            set { _recordId = value; }
        }

        public string EnsureHasRecordId()
        {
            // A record id is requested lazily from the engine's history on first read. Reading
            // RecordId therefore allocates an id as a side effect.
            if (string.IsNullOrEmpty(_recordId)) _recordId = Category.CompatEngine.RecordIdHistory.RequestRid(this);
            return _recordId;
        }

        #endregion

        #region Property Sheet Col

        /// <summary> Physical property sheet column number.<br /></summary>
        public int Col => _col;

        #endregion

        public void SetDraftExplicitSortIndex(int index) => DraftExplicitSortIndex = index;

        public void AcceptDraftExplicitSortIndex() => ExplicitSortIndex = DraftExplicitSortIndex;


        #region Lock and Display State

        /// <summary> Used to determine the <em>final</em> computed lock or freeze state, <b>not</b> to determine if the lock/freeze state has changed. <br />
        ///              Should not be used to determine if anything in the system has explicitly locked or unlocked an option. <br /></summary>
        public bool Locked
        {
            get
            {
                // Locked is derived from the current display state plus the option's lock, not
                // stored. LockedChanged compares it against the snapshot taken in SyncLast.
                bool locked = DisplayState == ClientDisplayState.OptionLocked || DisplayState == ClientDisplayState.OptionFullyLocked;

                if (Category.IsRuntimeCategory)
                {
                    switch (Category.RuntimeType)
                    {
                        case RuntimeCategoryType.USR:
                        case RuntimeCategoryType.URM:
                        case RuntimeCategoryType.SUG:
                        case RuntimeCategoryType.SLK:
                            return locked || _opt.Locked;
                        // REQ selections also count as locked once a runtime option exists for
                        // them, even if neither the display state nor the option locks them.
                        case RuntimeCategoryType.REQ:
                            return locked
                                ? true
                                : _opt.Locked ? true : RuntimeOptionExists;
                        // Any runtime category type not listed above is always reported as locked.
                        default:
                            return true;
                    }
                }

                return locked || _opt.Locked;
            }
        }

        public bool LockedChanged => Locked != _lastLocked;

        public ClientDisplayState DisplayState { get; private set; }
        public int ChildControlDisplayState { get; private set; }

        public bool UIChange => DisplayState != _lastDisplayState || ChildControlDisplayState != _lastChildControlDisplayState;

        /// <summary>
        /// Call this after the client has been updated. Until then LockedChanged and UIChange keep
        /// reporting the difference from the last sync.
        /// </summary>
        public void SyncLast()
        {
            _lastLocked = Locked;
            _lastDisplayState = DisplayState;
            _lastChildControlDisplayState = ChildControlDisplayState;
        }

        public void UpdateDisplayState()
        {
            if (Category.HasOptionDisplayState)
            {
                // The display state is only read when the category defines an option state row.
                // Otherwise the last value stays, which is Enabled after construction.
                ClientDisplayState displayState = (Category.CompatEngine.Fps).GetOptionDisplayStateDirect(Category.PropSheetInfo.OptionStateRow, Col);
                DisplayState = displayState;
            }
        }

        public void UpdateChildControlDisplayState()
        {
            if (Category.HasChildControlDisplayState)
            {
                int displayState = (Category.CompatEngine.Fps).GetChildControlDisplayStateDirect(Category.PropSheetInfo.ChildControlStateRow, Col);
                ChildControlDisplayState = displayState;
            }
        }

        #endregion

        #region Sort Data

        public SelectionSortData SortData { get; private set; }

        /// <summary>
        /// Sets the sort data for this selection, either by creating a new instance of the related sort data class, or setting the sort data to the
        /// "null" sort data type, depending on whether or not the current sort order requires sortable data.
        /// </summary>
        /// <param name="refreshData">if true, indicate that sort data values should be manually updated from the property sheet</param>
        public void UpdateSortData(bool refreshData)
        {
            // grab an associated sort data instance, or a static null instance if no special sort data is required.
            SortData = Category.ActiveSortOrder.GetSelectionSortData();

            // sort data will be refreshed automatically be ParseValues() when selection is added. Manually refresh it when switching sort orders.
            // only do it for real sortable selections, though.
            if (refreshData && SortData != null && !ReferenceEquals(SelectionSortData.Null, SortData))
            {
                SortData.RefreshValues(this, Category.CompatEngine.Fps);
            }
        }

        #endregion

        #region Property Handling

        public void InitProperties(IEnumerable<KeyValuePair<string, object>> runtimePropOverrides = null)
        {
            string propCode = null;
            IUserCategory cat = Category;
            CompatEngine engine = Category.CompatEngine;
            IPropSheetCalc fps = Category.CompatEngine.Fps;

            try
            {
                // Special rows such as id, description, price and category info are written first.
                // The database-driven properties added next may depend on them.
                initSpecialProperties(runtimePropOverrides, fps, engine, cat);

                // add the standard system, user, and schema-based computed properties
                addProperties(cat, engine, fps);

                // add the property-list-specific properties
                foreach (string priceListPropId in Category.Master.GetPriceListPropIds())
                {
                    // propCode is tracked so that the error log names the property that was being
                    // loaded when an exception was thrown.
                    propCode = priceListPropId;
                    UserProperty prop = cat.GetProperty(propCode);

                    // Static and calculated properties are never written from price-list values,
                    // because their values come from the sheet itself.
                    if (prop.IsStatic || prop.IsCalculated)
                    {
                        continue;
                    }

                    string value = Option.GetPriceListPropValue(priceListPropId);

                    Spew.WriteLine(() => String.Format("cc ## Adding price-list-specific property: {0}, row/col: {1}/{2}", prop.Id, prop.Row, _col));

                    addProperty(prop, false, fps, cat, engine, value);
                }

                // do this even if UpdateSortData() was called in a previous stage, because we don't know what the order of operations is,
                // and props might not be initialized the first time
                if (SortData != null && !ReferenceEquals(SortData, SelectionSortData.Null))
                {
                    SortData.RefreshValues(this, fps);
                }

                UpdateDisplayState();
                UpdateChildControlDisplayState();

                if (cat.ExtensionQuery != null)
                {
                    setExtensionQueryDefaults();
                }

                // This is only reached when nothing above threw. On failure the exception is
                // logged and swallowed, and PropsInitialized stays unchanged.
                cat.PropsInitialized = true;
            }
            catch (Exception ex)
            {
                Log.WriteException(ex, "Error initializing property [" + (propCode ?? "NULL (Option ID: " + _opt.Id + ")") + "] in category [" + cat.Id + "].");
            }
        }

        public void InitProperties_NoAutoRecalc(IEnumerable<KeyValuePair<string, object>> runtimePropOverrides, CompatEngine.DelayRecalcContext delayRecalcContext)
        {
            // This label stands in for a property code in the error log, since this path has no
            // per-property loop of its own.
            string propCode = "* initializing properties (w/o auto-recalc) for " + _opt.Id + " *";
            IUserCategory cat = Category;
            CompatEngine engine = Category.CompatEngine;
            IPropSheetCalc fps = Category.CompatEngine.Fps;

            try
            {
                initSpecialProperties(runtimePropOverrides, fps, engine, cat);

                // add the standard system, user, and schema-based computed properties
                addProperties(cat, engine, fps, withNoAutoRecalc: true, delayRecalcContext: delayRecalcContext);

                // do this even if UpdateSortData() was called in a previous stage, because we don't know what the order of operations is,
                // and props might not be initialized the first time
                if (SortData != null && !ReferenceEquals(SortData, SelectionSortData.Null))
                {
                    SortData.RefreshValues(this, fps);
                }

                // The category is registered so that the deferred recalculation later covers it.
                delayRecalcContext?.AddCategory(cat);

                if (cat.Master.ExtensionQuery != null)
                {
                    setExtensionQueryDefaults();
                }
            }
            catch (Exception ex)
            {
                Log.WriteException(ex, "Error initializing property [" + propCode + "] in category [" + cat.Id + "].");
            }
        }

        /// <summary>
        /// Used by rules. Should reset a calculated default to its DB definition.
        /// </summary>
        /// <param name="propId"></param>
        /// <param name="targetValue">If provided, this value is checked against for some sort of special action. (i.g. RUL_SET_RESET)</param>
        public void ReInitProperty(string propId, string targetValue = null)
        {
            IUserCategory cat = Category;
            CompatEngine engine = Category.CompatEngine;
            IPropSheetCalc fps = Category.CompatEngine.Fps;

            try
            {
                // Only the one property is re-queried. When targetValue matches the RUL_SET_RESET
                // string, calculated overrides on that property are also reset.
                addProperties(cat, engine, fps, filterOnPropId: true, propId: propId, targetValue: targetValue);

                // do this even if UpdateSortData() was called in a previous stage, because we don't know what the order of operations is,
                // and props might not be initialized the first time
                if (SortData != null && !ReferenceEquals(SortData, SelectionSortData.Null))
                {
                    SortData.RefreshValues(this, fps);
                }

                UpdateDisplayState();
                UpdateChildControlDisplayState();
            }
            catch (Exception ex)
            {
                Log.WriteException(ex, "Error initializing property [" + (propId ?? "NULL (Option ID: " + _opt.Id + ")") + "] in category [" + cat.Id + "].");
            }
        }

        private void initSpecialProperties(IEnumerable<KeyValuePair<string, object>> runtimePropOverrides, IPropSheetCalc fps, CompatEngine engine, IUserCategory cat)
        {
            CategoryPropSheetInfo cpsi = cat.PropSheetInfo;

            // The column's property rows are initialized before any values are written into them.
            fps.InitCol(_col, cpsi.FirstPropRow, cpsi.LastPropRow);

            fps.SetProperty(_opt.Id, cpsi.OptionRow, _col);
            fps.SetProperty(_opt.Description, cpsi.DescRow, _col);
            // A price row flagged Runtime is left alone so that a runtime price already on the
            // sheet is not overwritten by the option's catalog price. InvariantCulture keeps the
            // decimal separator as a dot.
            if (!fps.HasFlag(cpsi.PriceRow, RowDataFlags.Runtime)) fps.SetProperty(_opt.Price.ToString(System.Globalization.CultureInfo.InvariantCulture), cpsi.PriceRow, _col);
            if (cpsi.CatIdRow > 0) fps.SetProperty(_opt.Category.Id, cpsi.CatIdRow, _col);
            if (cpsi.SubCatIdRow > 0) fps.SetProperty(_opt.SubCategory.Id, cpsi.SubCatIdRow, _col);
            if (cpsi.SuperCatIdRow > 0) fps.SetProperty(_opt.Category.SuperCategory.Id, cpsi.SuperCatIdRow, _col);
            if (cpsi.CatDescRow > 0) fps.SetProperty(_opt.Category.Description, cpsi.CatDescRow, _col);
            if (cpsi.CatSeqNoRow > 0) fps.SetProperty(_opt.Category.SeqNo.ToString(System.Globalization.CultureInfo.InvariantCulture), cpsi.CatSeqNoRow, _col);
            if (cpsi.SubCatDescRow > 0) fps.SetProperty(_opt.SubCategory.Description, cpsi.SubCatDescRow, _col);
            if (cpsi.SuperCatDescRow > 0) fps.SetProperty(_opt.Category.SuperCategory.Description, cpsi.SuperCatDescRow, _col);
            // An empty string is written when no record id exists yet. No id is requested from the
            // history here.
            if (cpsi.RecordIdRow > 0) fps.SetProperty(string.IsNullOrEmpty(_recordId) ? string.Empty : _recordId, cpsi.RecordIdRow, _col);
            if (cpsi.SavedPriceRow > 0) fps.SetProperty(engine.CategoryOptionInfo.PublishSetInfo.SavedPriceDefault, cpsi.SavedPriceRow, _col);
            if (cpsi.HostOptionIdRow > 0) fps.SetProperty(_opt.HostOptionId, cpsi.HostOptionIdRow, _col);

            // Runtime overrides are applied after the defaults so that they take precedence.
            if (runtimePropOverrides != null) UpdateRuntimeProperties(runtimePropOverrides);

            // clear calculated overrides
            foreach (UserProperty p in cat.EnumProperties().Where(x => x.IsOverridable))
            {
                fps.ResetCalculatedProperty(p.Row, _col);
            }
        }

        private static string sqlEscape(string value)
        {
            // Single quotes are doubled because these values are placed inside N'...' literals in
            // the SQL text. Only the language id is passed as a parameter.
            return value?.Replace("'", "''");
        }

        private string getPropertiesQuery(bool isLanguageInvariant, CompatEngine engine, IUserCategory cat, bool filterOnPropId = false, string propId = null)
        {
            string selectPropValue;
            string langInnerJoin;
            if (isLanguageInvariant)
            {
                selectPropValue = "op.InitValue";
                langInnerJoin = string.Empty;
            }
            else
            {
                // The translated InitValue is used when a row exists for @LangID. Otherwise the
                // base value is used.
                selectPropValue = "ISNULL(opl.InitValue, op.InitValue) AS [InitValue]";
                langInnerJoin = " LEFT OUTER JOIN dbo.CT_OptionProp_Lang opl ON op.PublishSetID = opl.PublishSetID AND op.SeriesID = opl.SeriesID AND op.ModelID = opl.ModelID AND op.OptionID = opl.OptionID AND op.PropID = opl.PropID AND op.CatID = opl.CatID AND opl.LangID = @LangID";
            }

            string propIdClause = filterOnPropId ? " AND ( op.PropID = N'" + sqlEscape(propId) + "' )" : string.Empty;

            // Rows with IsCalcDefault = 0 sort first, then by PropSeqNo. Plain values are
            // therefore on the sheet before calculated defaults copy from other properties.
            return String.Format(@"SELECT op.PropID, {0}, op.IsCalcDefault
FROM dbo.CT_OptionProp op{1}
   INNER JOIN dbo.CT_Property p ON op.PublishSetID = p.PublishSetID AND op.PropID = p.PropID
WHERE ( op.PublishSetID = {2} ){3}
   AND (
      ( op.OptionID = N'{4}' OR ( op.OptionID = N'All' AND op.CatID = N'{5}' ) )
      AND ( ( {6} ) OR op.SeriesID = N'All' )
   )
ORDER BY op.IsCalcDefault, p.PropSeqNo",
                selectPropValue, langInnerJoin, engine.PublishSetId, propIdClause, sqlEscape(_opt.Id), sqlEscape(cat.Id), engine.SerModKey);
        }

        private string getInitToDefaultPropsQuery(bool isLanguageInvariant, bool onlyReInitOnLoadProps, CompatEngine engine, IUserCategory cat)
        {
            string selectPropValue;
            string langInnerJoin;
            if (isLanguageInvariant)
            {
                selectPropValue = "op.InitValue";
                langInnerJoin = string.Empty;
            }
            else
            {
                selectPropValue = "ISNULL(opl.InitValue, op.InitValue) AS [InitValue]";
                langInnerJoin = " LEFT OUTER JOIN CT_OptionProp_Lang opl ON op.PublishSetID = opl.PublishSetID AND op.SeriesID = opl.SeriesID AND op.ModelID = opl.ModelID AND op.OptionID = opl.OptionID AND op.PropID = opl.PropID AND op.CatID = opl.CatID AND opl.LangID = @LangID";
            }

            // When set, only calculated defaults whose category property is flagged ReInitOnLoad
            // are returned.
            string reInitClause = onlyReInitOnLoadProps ? " AND cp.ReInitOnLoad = 1" : string.Empty;

            return String.Format(@"SELECT op.PropID, {0}
FROM CT_OptionProp op{1}
   INNER JOIN CT_CatProp cp ON op.PublishSetID = cp.PublishSetID AND op.CatID = cp.CatID AND op.PropID = cp.PropID
WHERE ( op.PublishSetID = {2} AND cp.PublishSetID = {3} )
   AND ( op.IsCalcDefault = 1{4} ) 
   AND (
      ( op.OptionID = N'{5}' OR ( op.OptionID = N'All' AND op.CatID = N'{6}' ) )
      AND ( ( {7} ) OR op.SeriesID = N'All' )
   )",
                selectPropValue, langInnerJoin, engine.PublishSetId, engine.PublishSetId, reInitClause, sqlEscape(_opt.Id), sqlEscape(cat.Id), engine.SerModKey);
        }

        private void addProperties(IUserCategory category, CompatEngine engine, IPropSheetCalc fps, bool filterOnPropId = false, string propId = null, bool withNoAutoRecalc = false, CompatEngine.DelayRecalcContext delayRecalcContext = null, string targetValue = null)
        {
            // Only the calc engine sheet needs the set of properties already loaded, so that
            // AddRemainingProperties can skip them.
            bool isCompatEngine = fps is PropSheetCalcEngine;
            HashSet<string> propIdsSoFar = null;
            if (isCompatEngine) propIdsSoFar = new HashSet<string>();

            bool isLanguageInvariant = category.CategoryOptionInfo.IsLanguageInvariant;
            string query = getPropertiesQuery(isLanguageInvariant, engine, category, filterOnPropId, propId);

            using (DataCommand cmd = new DataCommand(query))
            {
                if (!isLanguageInvariant)
                {
                    cmd.AddParameter("@LangID", DataType.ShortString, 15).Value = category.CategoryOptionInfo.Language.Name;
                }

                string runtime = StringCache.GetStrings(engine.UserState)["RUL_SET_RESET"];

                // This compares the rule's target value against the localized RUL_SET_RESET string
                // from the user's string cache.
                bool isRuntime = runtime.AreEqual(targetValue);

                using (var reader = Data.GetDataReader(cmd))
                {
                    while (reader.Read())
                    {
                        // When filtering on one property, propId is fixed by the caller and the
                        // reader only supplies the value columns.
                        if (!filterOnPropId)
                        {
                            propId = reader.GetString(0);
                        }

                        var property = category.GetProperty(propId);

                        if (property.IsStatic || property.IsCalculated)
                        {
                            // Compat and Exp won't run into this as it seems the schemas are validated to make sure this doesn't happen
                            // Adding this logic to CE to prevent issues. Essentially, if a CA's master has a property with a InitValue, it will break
                            // all calculated defaults for ANY property used with a default. (i.e. SquarePrice can't be defaulted to 1 with the def's initValue ie HDGSquarePrice)
                            //   Note: SquarePrice is a calc default on all options with a given CO for each of its rules.
                            if (isRuntime && property.IsOverridable && category.CompatEngine.Fps.HasOverrideValue(property.Row, this.Col))
                            {
                                category.CompatEngine.Fps.ResetCalculatedProperty(property.Row, this.Col);
                            }

                            continue;
                        }

                        // In no-recalc mode, price-list-specific properties take the option's
                        // price-list value instead of the database InitValue.
                        string value = withNoAutoRecalc && property.IsPriceListSpecific ? Option.GetPriceListPropValue(propId) : MiscUtil.DrGetString(reader, 1);
                        bool isCalcDefault = reader.GetBoolean(2);

                        if (isCompatEngine) propIdsSoFar.Add(property.Id);
                        var sseriesId = engine?.SeriesId;

                        Spew.WriteLine(() => String.Format("cc ## [{0}] Adding property: {1}, row/col: {2}/{3}", sseriesId, property.Id, property.Row, _col));

                        addProperty(property, isCalcDefault, fps, category, engine, value, withNoAutoRecalc, delayRecalcContext);
                    }
                }
            }

            // Calc engine properties are added after all database rows, so that propIdsSoFar is
            // complete.
            if (isCompatEngine) addCalcEngineProperties((PropSheetCalcEngine)fps, category.Id, propIdsSoFar);
        }

        private void addCalcEngineProperties(PropSheetCalcEngine cePropSheet, string catId, HashSet<string> propIdsSoFar)
        {
            IEnumerable<string> calcPropIds = cePropSheet.AddCalculatedProperties(catId, _col);
            propIdsSoFar.AddRange(calcPropIds);

            // Auto-add all NumberFormat == None formatted props -- any non-runtime property that is not saved in CT_Property
            cePropSheet.AddRemainingProperties(catId, _col, propIdsSoFar);
            cePropSheet.AddSpecialProperties();
        }

        private void addProperty(UserProperty property, bool isCalcDefault, IPropSheetCalc fps, IUserCategory category, CompatEngine engine, string value, bool withNoAutoRecalc = false, CompatEngine.DelayRecalcContext delayRecalcContext = null)
        {
            int r = property.Row;
            // For a calculated default, value holds a property code to copy from, not a literal
            // value.
            if (isCalcDefault)
            {
                if (fps.HasFlag(r, RowDataFlags.Static))
                {
                    Log.WriteWarning("Invalid property default for [" + category.Id + "." + property.Id +
                            "].  A constant property cannot be initialized from another property.");
                }
                else if (!category.IsRuntimeCategory)
                {
                    // Bulk loads queue the reference for later instead of recalculating on every
                    // property.
                    if (withNoAutoRecalc)
                    {
                        delayRecalcContext?.AddCategory(category);
                        accumulatePropRefUpdates(category.Id, r, value, delayRecalcContext);
                    }
                    else
                    {
                        addPropertyWithRecalc(fps, category, engine, value, r);
                    }
                }
            }
            else if (value == null)
            {
                //If there is no initial value, then we set it to the appropriate type
                setDefaultValue(property, fps, r, engine);
            }
            else
            {
                fps.SetProperty(value, r, _col);
            }
        }

        private void addPropertyWithRecalc(IPropSheetCalc fps, IUserCategory category, CompatEngine engine, string value, int r)
        {
            // The sheet is recalculated before copying so that the source cell is current, but
            // only in normal edit mode or after loading has finished.
            if (engine.EditMode == ConfigEditMode.Normal || engine.LoadComplete) fps.Recalculate();

            string valueCatId = PropSheet.GetCatFromPropCode(value);
            string valuePropId = PropSheet.GetPropFromPropCode(value);

            // A reference to another category reads from column 3 instead of this selection's
            // column. An empty category part means this category.
            int valCol = !valueCatId.AreEqual(category.Id) && !string.IsNullOrEmpty(valueCatId) ? 3 : Col;

            int referencedRow;
            if (string.IsNullOrEmpty(valueCatId))
            {
                referencedRow = fps.GetCellRow(Category.Id, valuePropId);
            }
            else
            {
                referencedRow = fps.GetCellRow(valueCatId, valuePropId);
            }

            // Some class A and user constants are not found as a category level property, i.e. SPH_MINSCALE.  Only do the following if we found the property.
            if (referencedRow != 0)
            {
                var sourceDataType = fps.RowDataType(referencedRow);

                if (sourceDataType == RowDataFlags.DateOnly || sourceDataType == RowDataFlags.DateTime || sourceDataType == RowDataFlags.Time)
                {
                    var val = fps.GetPropDateTime(referencedRow, valCol);
                    // Date and time sources are copied as ISO 8601 text, with the source data type
                    // passed along. A null source date becomes an empty string.
                    fps.SetProperty(val == null ? string.Empty : val.Value.ToIso8601(), r, Col, sourceDataType);
                }
                else
                    // When we are copying one property to another, even if the source is numeric, we don't want to do any number formatting on the target.
                    // The textual value from the source should be exactly what's put into the target.  GetPropText would apply the result of the number formatting
                    // expression, which is not wanted.
                    fps.SetProperty(fps.GetPropTextUnformatted(referencedRow, valCol), r, Col);
            }
        }

        private void setExtensionQueryDefaults()
        {
            var cat = Category;
            var extensionQuery = cat.ExtensionQuery;

            // There is nothing to do without a connection, or when the column info says no output
            // is mapped. Null column info does not cause an early return here.
            if (extensionQuery?.Connection == null || extensionQuery.ColumnInfo?.HasMappedOutput == false)
                return;

            var fps = Category.CompatEngine.Fps;
            var cpsi = cat.PropSheetInfo;

            // When the connection asks for it, the query runs under the reverted identity. The
            // using statement accepts a null, in which case nothing is reverted.
            using (extensionQuery.Connection.RevertIdentity ? new RevertImpersonator() : null)
            {
                var extensionQueryResults = MasterCache.GetExtensionQueryResults(cat.Model, extensionQuery, Option.Id);
                if (extensionQueryResults == null)
                    return;

                using (var source = extensionQueryResults.CreateDataReader())
                {
                    // Only the first result row is used for defaults.
                    if (source.Read())
                    {
                        foreach (var mapping in extensionQuery.ColumnInfo.ColumnMappings)
                        {
                            // A mapping's Id is the ordinal of the result column. int.Parse throws
                            // if it is not numeric.
                            var ordinal = int.Parse(mapping.Id);
                            var defaultProperty = mapping.DefaultFor?.GetFormulaText();
                            var autoMap = mapping.IsAutoMap;
                            // An empty string literal ("") as the default target counts as no
                            // default.
                            var useDefaults = defaultProperty != "\"\"" && !string.IsNullOrWhiteSpace(defaultProperty);
                            var value = source.IsDBNull(ordinal) ? null : source.GetValue(ordinal)?.ToString();
                            string column = null;

                            if (autoMap)
                            {
                                // Special case of returned resultset column name matching the internal ID of the option property
                                column = source.GetName(ordinal);
                                setValueOn(column, value, fps, cpsi, cat);
                            }

                            // When the default target is the same column as the auto-mapped one,
                            // it is skipped so the value is not written twice.
                            if (useDefaults && !defaultProperty.AreEqual(column))
                            {
                                setValueOn(defaultProperty, value, fps, cpsi, cat);
                            }
                        }
                    }
                }
            }
        }

        private void setValueOn(string propId, string value, IPropSheetCalc fps, CategoryPropSheetInfo cpsi, IUserCategory cat)
        {
            var specialCase = ExtensionQueryColumnMapping.IsValidSpecialMapping(propId);
            // Special mappings update selection fields such as Description. The code then goes on
            // to set a same-named property if one exists.
            if (specialCase)
                UpdateProperty(propId, value, fps, cpsi);

            var prop = cat.GetProperty(propId);
            if (prop != null)
            {
                // Only editable or Static-flagged rows are written, and never properties that are
                // static in the schema.
                if ((prop.IsEditable || fps.HasFlag(prop.Row, RowDataFlags.Static)) && !prop.IsStatic)
                {
                    // By going through ConvertPropertyValue all the values (strings, numbers, expressions) send through QA Settings will work.
                    // This ensures that strings containing said expressions get parsed.
                    object parsedValue = fps.ConvertPropertyValue(value, prop.Row);
                    SetProp(fps, prop.Row, parsedValue.ToString());
                }
                else
                {
                    if (!specialCase)
                        Log.WriteWarning("CategoryExtensionQuery - Unsupported property source: " + fps.GetPropSource(prop.Row) + " property: " + prop.Id + ". The supported sources are: Input, Range, List, Constant");
                }
            }
            else
            {
                if (!specialCase)
                    Log.WriteWarning($"CategoryExtensionQuery - Unable to resolve mapped property: " + propId + ".");
            }
        }

        private void setDefaultValue(UserProperty p, IPropSheetCalc fps, int r, CompatEngine engine)
        {
            // BlankIsNull properties always start as null, whatever their type.
            if (p.Nullability == PropertyNullability.BlankIsNull)
            {
                fps.SetProperty(null, r, this.Col);
            }
            else
            {
                var dataType = fps.RowDataType(r);

                //This is effectively explicitly choosing an initial state for the dates and time properties.
                if (dataType != RowDataFlags.DateOnly && dataType != RowDataFlags.DateTime && dataType != RowDataFlags.Time)
                    fps.SetProperty(null, r, this.Col);
                else
                {
                    bool isOffsetTimeZone = fps.HasFlag(r, RowDataFlags.OffsetTimeZone);
                    var userState = engine.UserState;
                    TimeZoneInfo tz = userState.TimeZone;

                    var defaultValue = DateTimeUtil.GetDefaultForType(dataType, isOffsetTimeZone, tz);
                    fps.SetProperty(defaultValue.ToIso8601(), r, this.Col);
                }
            }
        }

        /// <summary>
        /// In the a bulk recalc scenario, back up the references that need to be updated for a category property with a value default
        /// </summary>
        /// <param name="catId"></param>
        /// <param name="r"></param>
        /// <param name="propCode"></param>
        /// <param name="delayRecalcContext"></param>
        private void accumulatePropRefUpdates(string catId, int r, string propCode, CompatEngine.DelayRecalcContext delayRecalcContext)
        {
            // Without a context there is nowhere to queue the reference, so nothing is recorded.
            if (delayRecalcContext == null) return;

            IPropSheetCalc propSheet = Category.CompatEngine.Fps;

            string valueCatId = PropSheet.GetCatFromPropCode(propCode);
            string valuePropId = PropSheet.GetPropFromPropCode(propCode);

            // The same column rule as in addPropertyWithRecalc applies: references to another
            // category read column 3.
            int opCol = !valueCatId.AreEqual(catId) && !string.IsNullOrEmpty(valueCatId) ? 3 : Col;

            int referencedRow;
            if (string.IsNullOrEmpty(valueCatId))
            {
                referencedRow = propSheet.GetCellRow(Category.Id, valuePropId);
            }
            else
            {
                referencedRow = propSheet.GetCellRow(valueCatId, valuePropId);
            }

            // Each entry queues a copy from the source row and column to this selection's row r.
            if (referencedRow != 0) delayRecalcContext.AddPropRef(referencedRow, opCol, r, Col);
        }

        /// <summary>
        /// Pass in the set of properties that are ok to be set to null.
        /// </summary>
        /// <param name="onlyReInitOnLoadProps"></param>
        /// <param name="propertiesToIgnore"></param>
        public void InitCalculatedPropertiesToDefaults(bool onlyReInitOnLoadProps = false, HashSet<(string catId, string propId)> propertiesToIgnore = null)
        {
            CompatEngine engine = Category.CompatEngine;
            IPropSheetCalc fps = engine.Fps;
            string propCode = null;
            IUserCategory cat = Category;

            try
            {
                bool isLanguageInvariant = Category.CategoryOptionInfo.IsLanguageInvariant;
                string query = getInitToDefaultPropsQuery(isLanguageInvariant, onlyReInitOnLoadProps, engine, cat);

                using (DataCommand cmd = new DataCommand(query))
                {
                    if (!isLanguageInvariant) cmd.AddParameter("@LangID", DataType.ShortString, 15).Value = Category.CategoryOptionInfo.Language.Name;

                    using (var reader = Data.GetDataReader(cmd))
                    {
                        while (reader.Read())
                        {
                            propCode = reader.GetString(0);
                            // Ignored pairs are keyed by the pair of category id and property id.
                            if (propertiesToIgnore != null && propertiesToIgnore.Contains((cat.Id, propCode)))
                            {
                                continue;
                            }

                            string value = MiscUtil.DrGetString(reader, 1);

                            var property = cat.GetProperty(propCode);
                            int r = property.Row;

                            string valueCatId = PropSheet.GetCatFromPropCode(value);
                            string valuePropId = PropSheet.GetPropFromPropCode(value);

                            // An empty category part (a same-category reference) reads this
                            // selection's column, as in addPropertyWithRecalc.
                            int opCol = valueCatId == cat.Id || string.IsNullOrEmpty(valueCatId) ? Col : 3;

                            int referencedRow;
                            if (string.IsNullOrEmpty(valueCatId))
                            {
                                referencedRow = fps.GetCellRow(cat.Id, valuePropId);
                            }
                            else
                            {
                                referencedRow = fps.GetCellRow(valueCatId, valuePropId);
                            }

                            // Some class A and user constants are not found as a category level property, i.e. SPH_MINSCALE.  Only do the following if we found the property.
                            if (referencedRow != 0)
                            {
                                var sourceDataType = fps.RowDataType(referencedRow);

                                if (sourceDataType == RowDataFlags.DateOnly || sourceDataType == RowDataFlags.DateTime || sourceDataType == RowDataFlags.Time)
                                {
                                    var val = fps.GetPropDateTime(referencedRow, opCol);

                                    // A null source date becomes null only for BlankIsNull
                                    // targets. All other targets get an empty string.
                                    if (val == null && property.Nullability == PropertyNullability.BlankIsNull)
                                    {
                                        fps.SetProperty(null, r, this.Col, sourceDataType);
                                    }
                                    else
                                    {
                                        fps.SetProperty(val == null ? string.Empty : val.Value.ToIso8601(), r, this.Col, sourceDataType);
                                    }
                                }
                                else
                                    // When we are copying one property to another, even if the source is numeric, we don't want to do any number formatting on the target.
                                    // The textual value from the source should be exactly what's put into the target.  GetPropText would apply the result of the number formatting
                                    // expression, which is not wanted.
                                    fps.SetProperty(fps.GetPropTextUnformatted(referencedRow, opCol), r, Col);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.WriteException(ex, "Error initializing property [" + (propCode ?? "NULL (Option ID: " + _opt.Id + ")") + "] in category [" + cat.Id + "].");
            }
        }

        public void InitInputSyncProperties(List<ISelection> justAdded)
        {
            if (Category.HasInputSync)
            {
                IPropSheetCalc fps = Category.CompatEngine.Fps;
                int prevDepRow = 0;
                string prevDepVal = string.Empty;

                // for input sync properties, find same named property in same category for different option, then assign the input sync property from that option
                foreach (var p in Category.EnumProperties().Where(x => x.InputSync))
                {
                    if (ignoreSync(p))
                    {
                        continue;
                    }

                    // Properties that share a dependency row reuse the cached value instead of
                    // reading it again.
                    if (p.InputSyncDependencyRow != prevDepRow) // only calculate the dependency value if changed, for efficiency
                    {
                        prevDepRow = p.InputSyncDependencyRow;
                        // A dependency row of 0 means no dependency. It compares as an empty
                        // string.
                        prevDepVal = prevDepRow > 0 ? GetPropText(fps, prevDepRow) : string.Empty;
                    }

                    setMatchingInputValue(p, prevDepVal, justAdded);
                }
            }
        }

        private void setMatchingInputValue(UserProperty p, string depVal, List<ISelection> justAdded)
        {
            // The first matching selection in the loop wins, and later matches are not looked at.
            foreach (UserCategory cat in Category.CompatEngine.CategoryOptionInfo.EnumCategories(cat => cat.SelCount > 0 && cat.HasInputSync)) // find category with same named property
            {
                UserProperty pFrom = cat.GetProperty(p.Id);

                if (pFrom != null && pFrom.InputSync) // it does have it
                {
                    foreach (Selection selFrom in cat.EnumSelections()) // go through selections with same named property, checking if there's a match
                        if (!ReferenceEquals(this, selFrom))
                            if (justAdded == null || !justAdded.Contains(selFrom))
                                if (findMatchingInput(selFrom, pFrom, p, depVal))
                                {
                                    return;
                                }
                }
            }

            if (justAdded == null)
            {
                return;
            }

            // above loop didn't find a match anywhere in the current selections, but it could be in justAdded selections
            foreach (Selection selFrom in justAdded)
            {
                if (ReferenceEquals(this, selFrom)) // skip selections that are this one. this selection is in always in just added, but we can't exclude them from just added because we don't know if they were there from the beginning or not.
                {
                    continue;
                }

                UserProperty pFrom = selFrom.Category.GetProperty(p.Id);

                if (pFrom != null && pFrom.InputSync)
                {
                    if (findMatchingInput(selFrom, pFrom, p, depVal))
                    {
                        return;
                    }
                }
            }
        }

        private bool findMatchingInput(Selection selFrom, UserProperty pFrom, UserProperty p, string depVal)
        {
            IPropSheetCalc fps = Category.CompatEngine.Fps;
            string pFromDepVal = pFrom.InputSyncDependencyRow > 0 ? selFrom.GetPropText(fps, pFrom.InputSyncDependencyRow) : string.Empty;

            // A value is copied only when the dependency values match and the source selection is
            // not ignoring sync for that property.
            if (depVal == pFromDepVal && !selFrom.ignoreSync(pFrom)) // dependency values match and pFrom isn't ignoring input sync, so take its value
            {
                string val = selFrom.GetPropText(fps, pFrom.Row);
                SetProp(fps, p, val);
                return true;
            }

            return false;
        }

        public void UserInputSync(UserProperty prop, string propValue) // need to sync selections other than this one when user changes prop this
        {
            IPropSheetCalc fps = Category.CompatEngine.Fps;

            // A user edit is pushed to every other selection whose same-named InputSync property
            // has an equal dependency value and does not ignore sync.
            if (prop.InputSync && !ignoreSync(prop))
            {
                string propVal = prop.InputSyncDependencyRow > 0 ? GetPropText(Category.CompatEngine.Fps, prop.InputSyncDependencyRow) : string.Empty;
                foreach (UserCategory cat in Category.CompatEngine.CategoryOptionInfo.EnumCategories(cat => cat.SelCount > 0))
                {
                    UserProperty p = cat.GetProperty(prop.Id);
                    if (p != null && p.InputSync)
                    {
                        foreach (Selection sel in cat.EnumSelections())
                        {
                            if (!ReferenceEquals(this, sel))
                            {
                                string depVal = p.InputSyncDependencyRow > 0 ? sel.GetPropText(fps, p.InputSyncDependencyRow) : string.Empty;

                                if (propVal == depVal && !sel.ignoreSync(p))
                                    sel.SetProp(fps, p, propValue);
                            }
                        }
                    }
                }
            }
            else if (prop.InputSyncCondition && propValue == "false") // if ignore sync turns false, need to go through input sync properties and sync values, in case this selection had ignore sync through existing choices
            {
                InitInputSyncProperties(null);
            }
        }

        /// <summary>
        /// returns whether to ignore input sync for current selection for property
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        private bool ignoreSync(UserProperty p)
        {
            // A condition row of 0 means sync is never ignored.
            return p.InputSyncConditionRow != 0 && GetPropBoolean(Category.CompatEngine.Fps, p.InputSyncConditionRow);
        }

        /// <summary>
        /// If a selection was added from a user's configured sug/saved list, the list selection's description and long description
        /// should override what's in the option's master description and long description (which could easily be different),
        /// but only for this selection, not for the entire option. So we override property values with the user selection's values.
        /// </summary>
        /// <param name="props"></param>
        public void UpdateRuntimeProperties(IEnumerable<KeyValuePair<string, object>> props)
        {
            IPropSheetCalc fps = Category.CategoryOptionInfo.PropSheet;
            CategoryPropSheetInfo cpsi = Category.PropSheetInfo;

            // Using style "props" instead of "Dictionary" because it could be KeyValuePair instead of Dictionary
            foreach (var p in props)
            {
                // A null value would throw on ToString in the next line; only debug builds catch
                // this with an assertion.
                Debug.Assert(p.Value != null);

                string propValue = p.Value.ToString();
                UserProperty prop = Category.GetProperty(p.Key);

                if (prop != null)
                {
                    // Properties are only written when the text differs, which avoids setting the
                    // same value again.
                    if (GetPropText(fps, prop.Row) != propValue)
                    {
                        UpdateProperty(prop.Id, propValue, fps, cpsi, prop.Row);
                    }
                }
                else
                {
                    // Keys with no matching property are handled by UpdateProperty, which deals
                    // with SalesCode, Description and the other special ids. An unknown key
                    // reaches the default branch with row 0.
                    UpdateProperty(p.Key, propValue, fps, cpsi);
                }
            }
        }

        public void UpdateProperty(UserProperty prop, string value, IPropSheetCalc fps, CategoryPropSheetInfo cpsi)
        {
            UpdateProperty(prop.Id, value, fps, cpsi, prop.Row);
        }

        public void UpdateProperty(string propId, string value, IPropSheetCalc fps, CategoryPropSheetInfo cpsi, int r = 0)
        {
            switch (propId)
            {
                case "SalesCode":
                    // The cached Id is always updated, and the sheet only when its text differs.
                    Id = value;
                    if (GetPropText(fps, cpsi.OptionRow) != value) //user input should be discarded but there may be cases where we need to update fps even if we don't update this cached selection.Id value
                    {
                        SetProp(fps, cpsi.OptionRow, value);
                    }
                    break;
                case "Description":
                    Description = value;
                    if (GetPropText(fps, cpsi.DescRow) != value) //user input should be discarded but there may be cases where we need to update fps even if we don't update this cached selection.Description value
                    {
                        SetProp(fps, cpsi.DescRow, value);
                    }
                    break;
                case "LongDescription":
                    LongDescription = value;
                    break;
                case "SubCatID": // list/request options can be dynamically moved to any sub-category of requested sub-category
                    SetSubCategory(value);
                    if (cpsi.SubCatIdRow > 0)
                    {
                        SetProp(fps, cpsi.SubCatIdRow, value);
                    }
                    if (cpsi.SubCatDescRow > 0)
                    {
                        // The description comes from the series sub-category. If that is not
                        // found, null is written.
                        SetProp(fps, cpsi.SubCatDescRow, Category.CategoryOptionInfo.SeriesInfo.GetSubCategory(value)?.Description);
                    }
                    break;
                default:
                    if (GetPropText(fps, r) != value)
                    {
                        SetProp(fps, r, value);
                    }
                    break;
            }
        }

        public string GetListDependencyValue(UserList list, IPropSheetCalc fps)
        {
            string depListVal;
            if (list != null && list.Type == ListType.Dependent)
            {
                // A dependency row outside this category's rows is read from column 3.
                int col = Category.PropSheetInfo.ContainsRow(list.DepRow) ? _col : 3;
                depListVal = fps.GetPropText(list.DepRow, col);
            }
            else
            {
                depListVal = string.Empty;
            }

            return depListVal;
        }

        public string GetScriptEncodedListId(IPropSheetCalc fps, int r)
        {
            return GetScriptEncodedListId(fps, r, out _);
        }

        public string GetScriptEncodedListId(IPropSheetCalc fps, int r, out string listId)
        {
            string dependentListId = string.Empty;
            UserList list = Category.GetListByRow(r);

            if (list == null)
            {
                listId = null;
            }
            else if (list.DepRow != 0)
            {
                var depListVal = GetListDependencyValue(list, fps);
                listId = ListCompilerInfo.GetListNameForHtml(list.Id, null);
                // An empty dependency value gives a null dependent list id.
                dependentListId = string.IsNullOrEmpty(depListVal) ? null : ListCompilerInfo.GetListNameForHtml(list.Id, depListVal);
            }
            else
            {
                listId = ListCompilerInfo.GetListNameForHtml(list.Id, null);
                // Lists without a dependency return their plain id, not the HTML-encoded name.
                dependentListId = list.Id;
            }

            return dependentListId;
        }

        /// <summary>
        /// In all lists, is this selection’s dependency or value not a valid value?
        /// If there is an invalid dependency or value, set to ""
        /// Only considering lists with dependencies or runtime lists since other lists
        /// are coded to "" whenever they get a dependency
        /// </summary>
        /// <param name="fps"></param>
        /// <param name="publishSetId"></param>
        public bool CheckDynamicListValues(IPropSheetCalc fps, int publishSetId)
        {
            bool changed = false;
            foreach (var list in Category.EnumLists().Where(list => list.Type == ListType.Dependent || list.Type == ListType.Runtime))
            {
                int r = list.Row;
                string value = fps.GetPropTextUnformatted(r, Col);
                string cachedValue = null;
                // An empty value is skipped when the row is flagged AppRulesIgnore.
                if (string.IsNullOrEmpty(value) && fps.HasFlag(list.Row, RowDataFlags.AppRulesIgnore))
                {
                    continue;
                }

                // Calculated rows without an override are skipped. Despite its name,
                // hasOverrideValue is true when there is no override.
                var hasOverrideValue = fps.HasFlag(r, RowDataFlags.Calculated) && !fps.HasOverrideValue(r, _col);

                // For a fixed list, we want to recalculate the fixed list if someone does a recalc right after setting a value override
                // because it will recalculate to the same value anyways.
                if (hasOverrideValue)
                {
                    continue;
                }

                switch (list.Type)
                {
                    case ListType.Dependent:
                        cachedValue = CompatEngineCache.CheckListValue(publishSetId, list, GetListDependencyValue(list, fps), value);
                        break;
                    // Runtime lists will be validated by specific kinds of selections. USR, URM, SLK, SUG
                    case ListType.Runtime:
                        var key = (string)fps.GetPropData(PropData.DynamicQueryCacheKey, list.Row, _col);
                        // A runtime list is only checked when a dynamic query cache key exists.
                        // Otherwise cachedValue stays null, and any non-null value is cleared.
                        if (!string.IsNullOrEmpty(key))
                        {
                            cachedValue = CompatEngineCache.CheckListValue(fps.GetCachedDynamicQueryResult<RuntimeListCacheItem>(key), value, list);
                        }

                        break;
                }

                // When the value is not valid for the list, it is replaced with the value
                // CheckListValue returned. The return value reports whether anything changed.
                if (cachedValue != value)
                {
                    fps.SetProperty(cachedValue, r, _col);
                    changed = true;
                }
            }

            return changed;
        }

        /// <summary>
        /// The column is shifted when columns are inserted or removed. The sheet data itself is not
        /// moved here.
        /// </summary>
        public void ShiftCol(int offset)
        {
            _col += offset;
        }

        public string GetClientPropertyControlId(IPropSheetCalc fps, int r)
        {
            // Rows outside this category's range are rejected before building a control id.
            if (!Category.PropSheetInfo.ContainsRow(r)) throw new ArgumentException("Bad property reference for selection.");
            return fps.GetClientPropertyControlId(this, r);
        }

        public object GetPropData(IPropSheetCalc fps, PropData propData, int r)
        {
            return fps.GetPropData(propData, r, _col);
        }

        public string GetPropTextUnformatted(IPropSheetCalc fps, int r)
        {
            return fps.GetPropTextUnformatted(r, _col);
        }

        public string GetPropText(IPropSheetCalc fps, int r)
        {
            return fps.GetPropText(r, _col);
        }

        public bool GetPropBoolean(IPropSheetCalc fps, int r)
        {
            return fps.GetPropBoolean(r, _col);
        }

        public decimal GetPropDecimal(IPropSheetCalc fps, int r)
        {
            return fps.GetPropDecimal(r, _col);
        }
        public DateTime? GetPropDateTime(IPropSheetCalc fps, int r)
        {
            return fps.GetPropDateTime(r, _col);
        }

        public object GetPropValue(IPropSheetCalc fps, int r)
        {
            return fps.GetPropValue(r, _col);
        }

        public string GetPropValueFormatted(IPropSheetCalc fps, int r)
        {
            return fps.GetPropValueFormatted(r, _col);
        }

        public string GetPropDynamicQueryKey(IPropSheetCalc fps, int r)
        {
            return fps.GetPropDynamicQueryKey(r, _col);
        }

        public ClientDisplayState GetPropertyDisplayState(IPropSheetCalc fps, int r)
        {
            return fps.GetPropertyDisplayStateDirect(r, _col);
        }

        public void SetProp(IPropSheetCalc fps, int r, string value)
        {
            fps.SetProperty(value, r, _col);
        }

        public void SetProp(IPropSheetCalc fps, string propId, string value)
        {
            // The row is looked up by category and property code. Whether the property exists is
            // not checked here.
            int r = fps.GetCellRow(PropSheet.PropCode(Category.Id, propId));
            SetProp(fps, r, value);
        }

        public void SetProp(IPropSheetCalc fps, UserProperty prop, string value)
        {
            SetProp(fps, prop.Row, value);
        }

        /// <summary>
        /// For modifier and add-on options, Quantity is used by the propsheet in place of what the option user listview thinks it is based on its
        /// model-specific limits. Model-specific limits don't apply to modified or add-on options.
        /// </summary>
        /// <param name="fps"></param>
        /// <returns></returns>
        public decimal GetQuantity(IPropSheetCalc fps)
        {
            decimal qty = fps.GetPropDecimal(Category.PropSheetInfo.QtyRow, _col);
            return qty;
        }

        public decimal GetPrice(IPropSheetCalc fps = null)
        {
            decimal price = (fps ?? Category.CompatEngine.Fps).GetPropDecimal(Category.PropSheetInfo.PriceRow, _col);
            return price;
        }

        #endregion

        public bool IsNewSelection
        {
            get
            {
                return _isNew;
            }
        }

        public void ClearNewSelection()
        {
            _isNew = false;
        }

        public void ForceNewSelection()
        {
            _isNew = true;
        }
        #endregion
    }
}
