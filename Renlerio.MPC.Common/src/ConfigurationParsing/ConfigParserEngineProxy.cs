using System;
using System.Collections.Generic;
using Renlerio.Common;

namespace Renlerio.MPC.Common.ConfigurationParsing
{
    /// <summary>
    /// Parsing portion of CompatEngine hidden behind an abstraction.
    /// 
    /// This is used to enable unit testing and simplify
    /// parsing/serialization by hiding details of legacy implementation from clients while
    /// allowing the parsing code to be developed in isolation.  It also allows us to separate
    /// responsability for parsing from the engine.
    /// </summary>
    public class ConfigParserEngineProxy : IConfigParserEngineProxy
    {
        private readonly ICompatEngine _engine;

        /// <summary>
        /// Determines if this configuration is the root configuration.
        /// </summary>
        public bool IsRootConfig
        {
            get { return _engine.IsRootConfig; }
        }

        /// <summary>
        /// Gets or sets the modified on time stamp associated with the configuration.
        /// </summary>
        public string ModifiedOnTimeStamp
        {
            get { return _engine.ModifiedOnTimeStamp; }
            set { _engine.ModifiedOnTimeStamp = value; }
        }

        /// <summary>
        /// Gets the configuration graph
        /// </summary>
        public StateManagement.CompatEngineGraph Graph
        {
            get { return _engine.Graph; }
        }

        /// <summary>
        /// Determines if parsing is in a cloning operation.
        /// </summary>
        public bool IsCloneInProgress
        {
            get { return _engine.IsCloneInProgress; }
        }

        /// <summary>
        /// Determines if parsing has either completed successfully or aborted.
        /// </summary>
        public bool ParseComplete
        {
            get { return _engine.ParseComplete; }
            set { _engine.ParseComplete = value; }
        }

        /// <summary>
        /// Gets or sets the last seen child configuration id.
        /// </summary>
        public int LastChildConfigLineItemId
        {
            get { return _engine.LastChildConfigLineItemId; }
            set { _engine.LastChildConfigLineItemId = value; }
        }

        /// <summary>
        /// Gets or sets if the initial selections are being created
        /// </summary>
        public bool CreatingInitialSelections
        {
            get { return _engine.CreatingInitialSelections; }
            set { _engine.CreatingInitialSelections = value; }
        }

        /// <summary>
        /// Determines if the user access is set to read only.
        /// </summary>
        public bool IsUserAccessReadOnly
        {
            get
            {
                // True only for exactly ReadOnly; any other access level counts as writable here.
                return _engine.UserState.UserAccess.Level == Renlerio.Common.Security.AccessLevel.ReadOnly;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigParserEngineProxy" /> class.
        /// </summary>
        /// <param name="engine">The compat engine object.</param>
        public ConfigParserEngineProxy(ICompatEngine engine)
        {
            _engine = engine;
        }

        /// <summary>
        /// Sets the property of a selection.
        /// </summary>
        /// <param name="selection">The selection to update.</param>
        /// <param name="row">The row to set the property at.</param>
        /// <param name="value">The serialized value of the property.</param>
        public void SetSelectionProperty(ISelection selection, int row, string value)
        {
            // Row 0 and rows carrying bit 34 or bit 49 are never written, so those rows keep their
            // current value. The cast assumes the selection is a Selection; any other ISelection
            // gives null and the SetProp call throws.
            if (row > 0 && !_engine.Fps.HasFlag(row, 1L << 34) && !_engine.Fps.HasFlag(row, 1L << 49))
            {
                Selection selectionObj = selection as Selection;
                selectionObj.SetProp(_engine.Fps, row, value);
            }
        }

        /// <summary>
        /// Sets the value of a property.
        /// </summary>
        /// <param name="value">The value to set.</param>
        /// <param name="row">The row of the property to set.</param>
        /// <param name="column">The column of the property to set.</param>
        public void SetProperty(string value, int row, int column = PropSheet.ColVal)
        {
            _engine.Fps.SetProperty(value, row, column);
        }

        /// <summary>
        /// Pulls an option from the category option info (retrieving it if necessary) by its database identifier.
        /// </summary>
        /// <param name="optionId">The option id.</param>
        /// <returns>IUserOption.</returns>
        public IUserOption LoadOptionById(string optionId)
        {
            return _engine.CategoryOptionInfo.LoadOptionById(optionId);
        }

        /// <summary>
        /// Updates a property of a selection.
        /// </summary>
        /// <param name="selection">The selection to update.</param>
        /// <param name="propertyId">The database identifier of the property.</param>
        /// <param name="runtimeId">The user-specifiable identifier of the property.</param>
        /// <param name="propSheetInfo">Current Category Prop Sheet Info</param>
        public void UpdateSelectionProperty(ISelection selection, string propertyId, string runtimeId, StateManagement.CategoryPropSheetInfo propSheetInfo)
        {
            selection.UpdateProperty(propertyId, runtimeId, _engine.Fps, propSheetInfo);
        }

        /// <summary>
        /// Updates the quantity or price properties of current selection
        /// </summary>
        /// <param name="sel"></param>
        /// <param name="r"></param>
        /// <param name="value"></param>
        /// <param name="allowConstantOverride"></param>
        /// <param name="isOverridden"></param>
        /// <param name="isDefaultReadOnlyBehavior"></param>
        public void UpdateQuantityOrPrice(ISelection sel, int r, string value, bool allowConstantOverride, bool isOverridden, bool isDefaultReadOnlyBehavior)
        {
            var sheet = _engine.Fps;
            // Bit 19 marks a price row and value 8 (bit 3) a quantity row; bit 35 only counts
            // together with the price bit.
            bool isPriceOverride = sheet.HasFlag(r, 1L << 19);
            bool isQuantityOverride = sheet.HasFlag(r, 8L);
            bool hasOverrideFlag = isPriceOverride && sheet.HasFlag(r, 1L << 35);

            // The value is written unless the row is a price row, or a quantity row without
            // constant override allowed, and that is not excused by an overridden price row
            // carrying bit 35. A nonzero lockstate with default read-only behaviour always allows
            // the write. Either way SetSelectionProperty still skips row 0 and rows with bit 34 or
            // 49.
            if (!((isPriceOverride || isQuantityOverride && !allowConstantOverride) && !(hasOverrideFlag && isOverridden)) ||
                (sheet.GetSystemProperty<int>(SystemProperty.lockstate) != 0 && isDefaultReadOnlyBehavior))
            {
                SetSelectionProperty(sel, r, value);
            }
        }


        /// <summary>
        /// Updates a special property of a selection.
        /// </summary>
        /// <param name="selection"></param>
        /// <param name="runtimeId"></param>
        /// <param name="propertyId"></param>
        /// <param name="value"></param>
        /// <param name="propSheetInfo"></param>
        public void UpdateSpecialProperty(ISelection selection, string runtimeId, string propertyId, string value, StateManagement.CategoryPropSheetInfo propSheetInfo)
        {
            // Null selections, runtime categories and blank runtime ids are skipped silently. The
            // value is passed where UpdateSelectionProperty passes the runtime id.
            if (selection != null && !selection.Category.IsRuntimeCategory && !string.IsNullOrWhiteSpace(runtimeId))
            {
                selection.UpdateProperty(propertyId, value, _engine.Fps, propSheetInfo);
            }
        }

        /// <summary>
        /// Recalculates all cells in the config.
        /// </summary>
        public void Recalculate()
        {
            _engine.Fps.Recalculate();
        }

        /// <summary>
        /// Sets the value of a system property cell.
        /// </summary>
        /// <param name="systemProperty">The system property to update.</param>
        /// <param name="value">The serialized value of the property.</param>
        public void SetSystemProperty(SystemProperty systemProperty, string value)
        {
            _engine.Fps.SetSystemProperty(systemProperty, value);
        }

        /// <summary>
        /// Sets the value of a system property cell.
        /// </summary>
        /// <param name="sysProp">The system property to update.</param>
        /// <param name="val">The serialized value of the property.</param>
        public void SetSystemProperty(SystemProperty sysProp, bool val)
        {
            _engine.Fps.SetSystemProperty(sysProp, val);
        }

        /// <summary>
        /// Determines if a flag is set for a row.
        /// </summary>
        /// <param name="row">The row to test.</param>
        /// <param name="flag">The flag to test</param>
        /// <returns>True if the specified row has the flag set, false otherwise </returns>
        public bool HasFlag(int row, long flag)
        {
            return _engine.Fps.HasFlag(row, flag);
        }

        /// <summary>
        /// Gets the value of a system property cell.
        /// </summary>
        /// <typeparam name="T">The type of the property.</typeparam>
        /// <param name="systemProperty">The property to retrieve.</param>
        /// <returns>Value of property.</returns>
        public T GetSystemProperty<T>(SystemProperty systemProperty)
        {
            return _engine.Fps.GetSystemProperty<T>(systemProperty);
        }

        /// <summary>
        /// Foward to compat engine.
        /// </summary>
        /// <param name="categoryId"></param>
        /// <param name="propertyId"></param>
        /// <returns></returns>
        public IUserProperty GetProperty(string categoryId, string propertyId)
        {
            return _engine.CategoryOptionInfo.GetProperty(categoryId, propertyId);
        }

        /// <summary>
        /// Forward to engine.
        /// </summary>
        /// <param name="modelVariant"></param>
        /// <returns></returns>
        public bool IsModelVariantAvailableForPriceList(Core.Mpc.DataAccess.Identifiers.ModelVariantIdentifier modelVariant)
        {
            return _engine.IsModelVariantAvailableForPriceList(modelVariant);
        }

        /// <summary>
        /// Forward to engine.
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public bool IsModelAvailableForPriceList(Core.Mpc.DataAccess.Identifiers.ModelIdentifier model)
        {
            return _engine.IsModelAvailableForPriceList(model);
        }

        /// <summary>
        /// Forward to engine.
        /// </summary>
        /// <param name="seriesId"></param>
        /// <param name="plModelId"></param>
        /// <param name="lineItemId"></param>
        /// <param name="isReadOnly"></param>
        public void InitEngineForParse(Core.Mpc.DataAccess.Identifiers.SeriesIdentifier seriesId, PriceListModelIdentifier plModelId, int lineItemId = -1,
            bool isReadOnly = false)
        {
            _engine.InitEngineForParse(seriesId, plModelId, lineItemId, isReadOnly);
        }

        /// <summary>
        /// Sets the effective configuration date.
        /// </summary>
        /// <param name="userConfigDate"></param>
        /// <param name="initData"></param>
        public void SetEffectiveConfigurationDate(string userConfigDate, LineItemInitData initData)
        {
            Configurator.EffectiveConfigurationDate ecd = _engine.UserState.EffectiveConfigurationDate;
            // DateTime.MinValue is the fallback passed to EvalDate, and is turned back into null
            // below, so an unparsable or absent date leaves the model without an explicit
            // effective date.
            DateTime? date = Configurator.EffectiveConfigurationDate.EvalDate(userConfigDate, DateTime.MinValue, _engine.UserState);
            ecd.InitForEdit(initData.Model, date == DateTime.MinValue ? default(DateTime?) : date);
        }

        /// <summary>
        /// Forward to engine
        /// </summary>
        /// <returns></returns>
        public CompatEngine GetRootConfig()
        {
            return _engine.GetRootConfig();
        }

        /// <summary>
        /// Forward to compat engine.
        /// </summary>
        /// <param name="sysProp"></param>
        public void UpdateTimestamp(SystemProperty sysProp)
        {
            _engine.UpdateTimestamp(sysProp);
        }

        /// <summary>
        /// Forward to engine.
        /// </summary>
        public void ProcessXrefsAllSelectedOptions()
        {
            _engine.ProcessXrefsAllSelectedOptions();
        }

        /// <summary>
        /// Indicates if any runtime categories exist.
        /// </summary>
        /// <returns>True if there is at least one runtime category, false otherwise.</returns>
        public bool HasRuntimeCategory()
        {
            return _engine.CategoryOptionInfo.HasRuntimeCategory();
        }

        /// <summary>
        /// Returns an enumerable of all runtime categories.
        /// </summary>
        /// <returns>Enumerable of all runtime categories.</returns>
        public IEnumerable<IUserCategory> EnumRuntimeCategories()
        {
            return _engine.CategoryOptionInfo.EnumRuntimeCategories();
        }

        /// <summary>
        /// Imports the runtime options of a category from a runtime list source.
        /// </summary>
        /// <param name="category"></param>
        /// <param name="runtimeListSource"></param>
        /// <param name="mode"></param>
        public void ImportOptions(IUserCategory category, Picker.RuntimeListCacheItemBase runtimeListSource, RuntimeCategoryOptionSet.ImportOptionMode mode)
        {
            category.RuntimeOptions.ImportOptions(_engine, runtimeListSource, mode);
        }
    }
}
