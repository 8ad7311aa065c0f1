using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using Renlerio.Common.Configuration.Settings;
using Renlerio.Common.Security;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.MPC.Common.Controls;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.Documents;
using Renlerio.MPC.Common.CustomFunctions;
using Renlerio.MPC.Common.CalcEngine;
using Renlerio.MPC.Common.Rules;
using Renlerio.MPC.Common.UI;
using Renlerio.MPC.Common.Integration;
using FarPoint.Excel;

namespace Renlerio.MPC.Common
{
    /// <summary>
    /// Provides an engine that runs configuration compatibility check rules against the series and model settings selected by a user.
    /// </summary>
    [DebuggerDisplay("Engine ID: {Id}, Series / Model: {SeriesId ?? \"NULL\"} / {ModelId ?? \"NULL\"}")]
    public sealed partial class CompatEngine : IDisposable, ICompatEngine
    {
        Renlerio.Core.Mpc.DataAccess.Identifiers.SeriesIdentifier _seriesId = 
            Renlerio.Core.Mpc.DataAccess.Identifiers.SeriesIdentifier.Unspecified;
        Renlerio.Common.PriceListModelIdentifier _modelId = 
            Renlerio.Common.PriceListModelIdentifier.Unspecified;

        string _serModKey;
        PublishSetInfo _pubSetInfo;
        ConfigEditMode _editMode;
        readonly Queue<CustomFunctionDeferredAction> _postRecalcActions = new Queue<CustomFunctionDeferredAction>();
        readonly HashSet<int> _affectedInputProperties = new HashSet<int>();
        readonly List<ISelection> _addedRuntimeSelections = new List<ISelection>();
        readonly List<ISelection> _addedSelections = new List<ISelection>();
        UserAccess _userAccess;

        /// <summary>
        /// Gets an integer identifier unique for the current user session.
        /// </summary>
        public int LineItemId { get; private set; } = -1;

        /// <summary>
        /// Gets an integer identifier unique for a single line, not neccessarily a whole configuration instance.  There may be more than one "line" in a configuration instance with different LineItemIds.
        /// </summary>
        public int ActualLineItemId { get; private set; } = -1;

        internal bool FinalInitComplete { get; private set; } = false;
        bool _inRuleEffects;
        bool _isFixing = false;
        public bool NeedsValidate { get; internal set; } = true;
        bool _hasErrors = false;
        bool _isValidPostBack = false;
        bool _disposed = false;
        bool _runRulesAgain = false;
        internal RecordIdHistory RecordIdHistory { get; } = new RecordIdHistory();
        bool _canFixErrors = false;
        UserOption _addingOption;
        List<UserOption> _fwChain = null;

        internal bool LoadConfiguration(string lineItemXml, bool includeHierarchyRecalc = true, bool runLoadRules = true, bool preserveIds = false, bool IsModelChange = false)
        {
            // preserveIds keeps this engine's line item ids through the load instead of taking
            // those the XML gives; IsModelChange loads the XML as the content of a model change.
            int lineItemId = LineItemId, actualLineItemId = ActualLineItemId;
            if (IsModelChange)
                IsModelChangeInProgress = true;
            try
            {
                SavedConfigurationXml = lineItemXml;

                // Non-null XML means an existing configuration is being edited, except during a
                // model change, where the loaded content is treated as a new configuration for the
                // new model.
                _editMode = ((lineItemXml != null) && !IsModelChangeInProgress) ? ConfigEditMode.Edit : ConfigEditMode.New;

                var ret = ConfigurationLoader.Load(this, lineItemXml, includeHierarchyRecalc, runLoadRules);

                if (preserveIds)
                {
                    LineItemId = lineItemId;
                    ActualLineItemId = actualLineItemId;
                }

                // A failed load forces the configuration selection screen so the user picks a
                // series and model again instead of working in a half-loaded engine.
                if (!ret)
                    Graph.ConfigurationSelectionScreen = ConfigurationSelectionScreenMode.Force;

                return ret;
            }
            catch (Exception ex)
            {
                Renlerio.Common.Utility.Log.WriteException(ex, "Error loading configuration: " + lineItemXml);
                return false;
            }
        }

        internal bool LoadChildConfiguration(string lineItemXml)
        {
            try
            {
                SavedConfigurationXml = lineItemXml;

                // Same edit-mode rule as LoadConfiguration; unlike it, a failed child load leaves
                // the selection screen mode unchanged.
                _editMode = ((lineItemXml != null) && !IsModelChangeInProgress) ? ConfigEditMode.Edit : ConfigEditMode.New;

                var ret = ConfigurationLoader.LoadChildConfig(this, lineItemXml, true);

                return ret;
            }
            catch (Exception ex)
            {
                Renlerio.Common.Utility.Log.WriteException(ex, "Error loading child configuration: " + lineItemXml);
                return false;
            }
        }

        private void processContextVariables(WebConfiguratorContext configContext)
        {
            foreach (var item in configContext.EnumContextVariables())
            {
                var key = item.Item1;
                var val = item.Item2;

                // Each context variable becomes a system property; a repeated key leaves the last
                // value set.
                _fps.SetSystemProperty(key, val);
            }
        }

        internal void ReInitEngine(SeriesIdentifier seriesId, Renlerio.Common.PriceListModelIdentifier plModelId, IEnumerable<string> warningMessages = null)
        {
            reinitEngine(seriesId, plModelId, warningMessages);
        }

        private void reinitEngine(SeriesIdentifier seriesId, Renlerio.Common.PriceListModelIdentifier plModelId, IEnumerable<string> warningMessages = null)
        {
            // Reinitialization always starts a new configuration with no line item id; old
            // messages are cleared before the given warnings are added so only those warnings
            // remain.
            _editMode = ConfigEditMode.New;
            initEngine(seriesId, plModelId, -1);
            clearMessages();

            if (warningMessages != null)
            {
                addMessages(warningMessages);
            }
        }

        public void InitEngineForParse(SeriesIdentifier seriesId, Renlerio.Common.PriceListModelIdentifier plModelId, int lineItemId = -1, bool isReadOnly = false)
        {
            initEngine(seriesId, plModelId, lineItemId, isReadOnly);
            // Parsing resets both completion flags after init so a parse has to run its own final
            // initialization steps again.
            ParseComplete = false;
            FinalInitComplete = false;
        }

        bool _isAtRuntime;
        bool _hasPendingRecalc;
        bool _suppressRecalc;
        bool _forceModelSelection;
        string _initLineItemXml;

        string initializeInitLineItemXml()
        {
            // Keeps a snapshot of the initial line item XML with generated record ids and no
            // property mappings, and returns the same string.
            return (_initLineItemXml =
                new Documents.Configuration(this).GetLineItemXml(ConfigurationOptions.GenerateRids | ConfigurationOptions.ExcludePropertyMappings));
        }

        private bool _hasRunDeferredRules;

        /// <summary>
        /// Disposes of resources used by this engine.
        /// </summary>
        public void Dispose()
        {
            // A second Dispose call does nothing; the flag is set before the collections are
            // cleared.
            if (!_disposed)
            {
                _disposed = true;
                clearCollections();
            }
        }

        bool _isDelayingRecalcForMultiOptionAdd = false;

        private readonly CustomFunctions.NotifyEvalObj _notifyEvalObj;

        IEnumerable<CompatEngine> _newEngines;


        internal CompatEngine(UserState state, string id, CompatEngineGraph graph)
        {
            Debug.Assert(id != null);
            Debug.Assert(graph != null);

            Id = id;
            Graph = graph;
            UserState = graph.UserState;
            _notifyEvalObj = new CustomFunctions.NotifyEvalObj(this);
            _messageSet = new UIMessageSet();
            _changeableProps = new ChangeableProps();

            System.Diagnostics.Debug.WriteLine("Create CompatEngine: " + id);
            Spew.WriteLine(() => "cc Create CompatEngine: " + id);
        }

        internal CompatEngine(UserState state, string id, CompatEngineGraph graph, SeriesIdentifier seriesId) : this(state, id, graph)
        {
            // Only a real series starts initialization; the model stays unspecified until one is
            // chosen.
            if((null != seriesId) && (SeriesIdentifier.Unspecified != seriesId))
                initEngine(seriesId, Renlerio.Common.PriceListModelIdentifier.Unspecified, -1);
        }



        bool _hierarchyChainUpdatedThisCycle;
        internal bool HierarchyChainUpdatedThisCycle
        {
            // The flag lives on the root engine; children read and write through their parent
            // chain, so one update anywhere in the hierarchy is seen by every engine in it.
            get { return ParentEngine?.HierarchyChainUpdatedThisCycle ?? _hierarchyChainUpdatedThisCycle; }
            set {
                CompatEngine pe = ParentEngine;
                if (pe != null)
                {
                    pe.HierarchyChainUpdatedThisCycle = value;
                }
                else
                {
                    _hierarchyChainUpdatedThisCycle = value;
                }
                    }
        }

        internal void UpdateLineItemId(int newLineItemId = -1)
        {
            // The line item id is assigned once: after it leaves -1 further calls are ignored
            // until ResetToNew puts it back to -1.
            if (this.LineItemId == -1)
            {
                // Passing -1 keeps the current ActualLineItemId, so a call with no argument copies
                // ActualLineItemId into LineItemId, e.g. Actual 7 and LineItemId -1 gives
                // LineItemId 7.
                ActualLineItemId = (-1 == newLineItemId) ? ActualLineItemId : newLineItemId;
                LineItemId = ActualLineItemId;
            }

        }

        /// <summary>
        /// Resets the configuration to a new, unsaved configuration state (LineItemId -1). This should be called after a configuration has been saved and it is safe to update the configuration database. Calling this method on a child configuration has no effect.
        /// </summary>
        public void ResetToNew()
        {
            // Child configurations keep their line item id, because their numbers come from the
            // parent's child counter rather than from saving.
            if (IsChildConfig)
                return;

            // Only LineItemId is reset; ActualLineItemId keeps its value, so a later
            // UpdateLineItemId() with no argument restores the old number.
            LineItemId = -1;
        }

        internal void UpdateConfigSystemProps()
        {
            // Nothing to update before a property sheet exists, e.g. before initEngine has run.
            if (_fps == null)
                return;

            UpdateTimestamp(SystemProperty.configupdatedon);

            // Every call raises the revision by one, e.g. revision 3 becomes "3" to "4"; the
            // invariant culture keeps the stored text free of locale formatting.
            var configRev = _fps.GetSystemProperty<int>(SystemProperty.configrevision);

            _fps.SetSystemProperty(SystemProperty.configrevision, (configRev + 1).ToString(CultureInfo.InvariantCulture));

            // A config number of -1 means none has been assigned yet, so the pre-assigned
            // newconfigno is copied in; once set it is never replaced here.
            var configNo = _fps.GetSystemProperty<int>(SystemProperty.configno);
            if (-1 == configNo)
                _fps.SetSystemProperty(SystemProperty.configno, _fps.GetSystemProperty<int>(SystemProperty.newconfigno).ToString());
        }

        /// <summary>
        /// Gets or sets the last line item identifier handed out to a child configuration.
        /// </summary>
        public int LastChildConfigLineItemId { get; set; } = -1;

        /// <summary>
        /// Numbers start at 0 because the counter starts at -1, and each call hands out the next
        /// one: -1 gives 0, then 1, then 2.
        /// </summary>
        internal int GetNextChildLineItemId()
        {
            var newId = LastChildConfigLineItemId + 1;
            LastChildConfigLineItemId = newId;
            return newId;
        }

        /// <summary>
        /// Only raises the counter, so loading children with ids 4 then 2 leaves it at 4 and the
        /// next id handed out is 5, avoiding duplicates with loaded children.
        /// </summary>
        internal void SetNextChildLineItemId(int value)
        {
            if (value > LastChildConfigLineItemId)
                LastChildConfigLineItemId = value;
        }

        internal INotifyEval NotifyEvalObj
        {
            get { return _notifyEvalObj; }
        }

        /// <summary>
        /// Gets a value indicating whether this is a new configuration that hasn't been saved.
        /// </summary>
        public bool IsNewConfiguration
        {
            get { return LineItemId == -1; }
        }

        /// <summary>
        /// Gets the unique ID for this configuration engine instance. This is typically used for reporting and logging.
        /// </summary>
        public string Id { get; }


        /// <summary>
        /// Gets a value indicating whether the configuration has been initialized.
        /// </summary>
        internal bool InConfiguration { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether the configuration engine is creating initial selections. Initial selections have a logical option index value of 1 or less.
        /// </summary>
        public bool CreatingInitialSelections { get; set; } = false;

        /// <summary>
        /// Gets or sets a value indicating whether to add framework compatibility rules. Framework compatibility rules operate normalize selections and to enforce business constraints, but are also run as part of user compatibility rules and enabled via the Enforce Compatibility Constraints option.
        /// </summary>
        public bool FwChainSetRules { internal get; set; } = false;

        readonly Rules.ChangeableProps _changeableProps;
        readonly UIMessageSet _messageSet;

        /// <summary>
        /// Gets the set of changeable properties for the configuration.
        /// </summary>
        public Rules.ChangeableProps ChangeableProps
        {
            get { return _changeableProps; }
        }

        /// <summary>
        /// Gets an object that allows configuration engine state management.
        /// </summary>
        public CompatEngineGraph Graph { get; }

        /// <summary>
        /// Gets a reference to the parent configuration engine that contains this configuration engine instance as a child, or <c>null</c> if the configuration engine does not contain a parent.
        /// </summary>
        public CompatEngine ParentEngine => Graph.GetParentCompatEngine(this);

        HashSet<string> _priceRulesTargets;

        private List<UserDefRule> _defnRules
        {
            get
            {
                return this.CategoryOptionInfo.DefnRules;
            }
        }
        private List<UserRule> _nonDefnRules
        {
            get
            {
                return CategoryOptionInfo.NonDefnRules;
            }
        }

        /// <summary>
        /// Gets or sets an identifier corresponding to a visibility check rule message in the database. Typically, this message corresponds to a basic availability check message such as "This option or choice is not available in the selected Series or Model."
        /// </summary>
        public string MsgResponseId { get; set; }

        UIElementCollection _deadlocks;
        UIElementCollection _touchedItems;

        string _savedConfigurationXml;

        /// <summary>
        /// Gets a string with the last modified on date/time for a configuration receieved from a previous call to the GetConfiguration or other methods that return configuration data.
        /// </summary>
        public string ModifiedOnTimeStamp { get; set; }

        Renlerio.MPC.Common.Rules.RuleHistory _lastRunRulesAnyChange
        {
            get
            {
                return CategoryOptionInfo?.LastRunRulesAnyChange;
            }
        }
        Renlerio.MPC.Common.Rules.RuleHistory _lastRunRulesOptionChange
        {
            get
            {
                return CategoryOptionInfo?.LastRunRulesOptionChange;
            }
        }

        private Dictionary<string, Renlerio.MPC.Common.Controls.InputHelperValueDialog> _uiTemplateCache;
        private Dictionary<string, Renlerio.MPC.Common.Controls.OptionQueryDialogSettings> _optionQueryUITemplateCache;

        /// <summary>
        /// Gets the configuration workflow state.
        /// </summary>
        public UserConfigState ConfigState { get; private set; } = UserConfigState.NotSet;

        private Rules.RuleSetRef _fwChainRules
        {
            get { return CategoryOptionInfo.FwChainRules; }
        }

        private Rules.RuleSetRef _fwChainChecks
        {
            get { return CategoryOptionInfo.FwChainChecks; }
        }

        private Rules.RuleSetRef _defRulesToRun
        {
            get { return CategoryOptionInfo.DefRulesToRun; }
        }

        private Rules.RuleSetRef _rulesToRun
        {
            get { return CategoryOptionInfo.RulesToRun; }
        }

        private Nullable<bool>[] _initFormulaState;
        private Nullable<bool>[] _currFormulaState;
        private Nullable<bool>[] _prevFormulaState;
        private IPropSheetCalc _fps;

        private string SSeriesId
        {
            get { return SeriesId; }
        }

        /// <summary> The engine's series and model, as the diagnostics name it. </summary>
        private string Name => $"{SeriesId}.{ModelId}";

        /// <summary>
        /// Gets the queue of pending UI actions, each paired with its target.
        /// </summary>
        public Queue<(string uiControlId, UIAction action)> UiActionQueue { get; } = new Queue<(string, UIAction)>();

        public bool CanImportConfiguration {
            get
            {
                return (ExpSettings.Site.CPQ.EnableConfigImport &&
                       (UserState?.ConfigContext?.SupportsWebIntegratorFeature(WebIntegratorFeature.ConfigImport) ?? false));
            }
        }

        public bool CanImportConfigurationInitiallyIgnoreInvalidConfigs
        {
            get
            {
                return (ExpSettings.Site.CPQ.EnableConfigImport &&
                       ExpSettings.Site.CPQ.EnableConfigImportInitiallyIgnoreInvalidConfigs);

            }
        }

        /// <summary>
        /// Initializes an existing configuration engine with a new series and model. This method updates the engine's option tree and resets any applied rules. A successful call to this method is required for engine to function properly.
        /// </summary>
        /// <param name="model">Identifier of the series, model and optional model variant to configure.</param>
        /// <exception cref="System.ArgumentNullException"><paramref name="model"/> was specified as <c>null</c>.</exception>
        /// <exception cref="System.Exception"><paramref name="model"/> was unspecified, unresolved or not available for the price list.</exception>
        internal void InitEngine(Renlerio.Common.PriceListModelIdentifier model)
        {
            if (model == null)
                throw new System.ArgumentNullException("model");
            // Unspecified or unresolved identifiers are rejected before the price list check,
            // which needs a resolved series.
            if (ModelIdentifier.Unspecified == model || model.Unresolved)
            {
                var variantSegment = string.IsNullOrEmpty(model.ModelVariantId) ? string.Empty : ", Model Variant: "+model.ModelVariantId;
                throw new System.Exception("Invalid series or model specification; Series: " + (model.SeriesId ?? "NULL") + ", Model: " + (model.ModelId ?? "NULL")+ variantSegment +".");
            }

            // A series that restricts models by price list rejects models missing from it; series
            // without the restriction accept any model.
            if(!isModelAvailableForPriceList(model))
            {
                var variantSegment = string.IsNullOrEmpty(model.ModelVariantId) ? string.Empty : ", Model Variant: " + model.ModelVariantId;
                throw new System.Exception("Invalid series or model specification due to a price list constraint on series; Series: " + (model.SeriesId ?? "NULL") + ", Model: " + (model.ModelId ?? "NULL") + variantSegment + ".");
            }

            try
            {
                // The same identifier is passed as both series and model; the failure is logged
                // with series, model and variant, then rethrown unchanged.
                initEngine(model, model, -1);
            }
            catch(Exception ex)
            {
               var variantSegment = string.IsNullOrEmpty(model.ModelVariantId) ? string.Empty : " and model variant '" + model.ModelVariantId + "'";
                Renlerio.Common.Utility.Log.WriteException(ex, "Error initializing configuration for series '" + model.SeriesId + "' and model '"+model.ModelId + variantSegment + "'.");
                throw;
            }
        }

        internal void InitEngine(string seriesId, string modelId, string modelVariantId = null)
        {
            ModelIdentifier mi = IdentifiersUtil.GetModelFromCache(seriesId, modelId);

            if (modelVariantId != null)
            {
                mi = new ModelVariantIdentifier(mi, modelVariantId);
            }

            // A null price list is passed, and a variant, when given, wraps the cached model
            // identifier.
            InitEngine(new Renlerio.Common.PriceListModelIdentifier(mi, (string)null));
        }

        /// <summary>
        /// Determines whether the specified model is available for its series.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <returns><c>true</c> if the model is availab; otherwise <c>false</c>.</returns>
        /// <example>Returns whether a specific model is available by the price list/class of trade for its series. This method replicates the functionality of the server's isModelValidForPriceList rule function.
        /// <code source="DevExamples/MPC/Common/Examples/InitEngine.cs" region="IsModelAvailableForPriceList"/> 
        /// </example>
        public bool IsModelAvailableForPriceList(ModelIdentifier model)
        {
            SeriesIdentifier si = IdentifiersUtil.GetSeriesFromCache(model.PublishSetId, model.SeriesId);
            bool isDefaultLocale;
            var cultureInfo = LocalizationHelper.GetLanguageCulture(si, out isDefaultLocale);
            var seriesInfo = MasterCache.GetSeriesInfo(si, cultureInfo);
            // Checks only series and model, with no variant; IsModelVariantAvailableForPriceList
            // covers variants.
            return seriesInfo.RestrictModelsByPriceList ? Renlerio.Common.PriceListModelIdentifier.IsModelAvailableForPriceList(model.SeriesId, model.ModelId) : true;
        }

        private static bool isModelAvailableForPriceList(Renlerio.Common.PriceListModelIdentifier model)
        {
            SeriesIdentifier si = IdentifiersUtil.GetSeriesFromCache(model.PublishSetId, model.SeriesId);
            bool isDefaultLocale;
            var cultureInfo = LocalizationHelper.GetLanguageCulture(si, out isDefaultLocale);
            var seriesInfo = MasterCache.GetSeriesInfo(si, cultureInfo);
            return seriesInfo.RestrictModelsByPriceList ? Renlerio.Common.PriceListModelIdentifier.IsModelAvailableForPriceList(model.SeriesId, model.ModelId, model.ModelVariantId) : true;
        }

        /// <summary>
        /// Determines whether a model variant is available for its series.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <returns><c>true</c> if the model variant is availab; otherwise <c>false</c>.</returns>
        /// <example>Returns whether a specific model variant is available by the price list/class of trade for its series. This method replicates the functionality of the server's isModelVariantValidForPriceList rule function.
        /// <code source="DevExamples/MPC/Common/Examples/InitEngine.cs" region="IsModelVariantValidForPriceList"/> 
        /// </example>
        public bool IsModelVariantAvailableForPriceList(Renlerio.Core.Mpc.DataAccess.Identifiers.ModelVariantIdentifier modelVariant)
        {
            SeriesIdentifier si = IdentifiersUtil.GetSeriesFromCache(modelVariant.PublishSetId, modelVariant.SeriesId);
            bool isDefaultLocale;
            var cultureInfo = LocalizationHelper.GetLanguageCulture(si, out isDefaultLocale);
            var seriesInfo = MasterCache.GetSeriesInfo(si, cultureInfo);
            return seriesInfo.RestrictModelsByPriceList ? Renlerio.Common.PriceListModelIdentifier.IsModelAvailableForPriceList(modelVariant.SeriesId, modelVariant.ModelId, modelVariant.ModelVariantId) : true;
        }

        internal bool ReloadConfiguration(string lineItemXml, bool includeHierarchyRecalc = true, bool runLoadRules = true, bool resetConfigID = false)
        {
            // A reload needs saved XML; null, empty or whitespace input throws here instead of
            // falling through to LoadConfiguration, where null would start a new configuration.
            if (String.IsNullOrWhiteSpace(lineItemXml))
                throw new Exception("Cannot reload from a blank configuration.");

            // Child configurations and graph state are cleared before the load so the reloaded XML
            // rebuilds the hierarchy from scratch rather than merging into children left from the
            // previous load.
            Graph.Clear(GraphClearOption.ChildConfigurations);
            Graph.ResetGraphState();


            IsAtRuntime = false;
            // resetConfigID drops the id kept from earlier loads, so the reload takes the one the
            // XML gives.
            if (resetConfigID)
                ActualLineItemId = Documents.Configuration.NoLineItemId;
            // Always loads with hierarchy recalc on and load rules off, whatever
            // includeHierarchyRecalc and runLoadRules were passed; the two parameters are not read
            // here.
            return LoadConfiguration(lineItemXml, true, false);
        }
    }
}
