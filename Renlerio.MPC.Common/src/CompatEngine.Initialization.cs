using Renlerio.Common;
using Renlerio.Common.Configuration;
using Renlerio.Common.Configuration.Settings;
using Renlerio.Common.Messaging;
using Renlerio.Common.Security;
using Renlerio.Common.Utility;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Collections;
using Renlerio.Core.Utility.Xml;
using Renlerio.MPC.Common.CalcEngine;
using Renlerio.MPC.Common.CustomFunctions;
using Renlerio.MPC.Common.DataAccess;
using Renlerio.MPC.Common.Documents;
using Renlerio.MPC.Common.Features;
using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.Common.Rules;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.StateManagement.Undo;
using Renlerio.MPC.Common.UI;
using Renlerio.MPC.Common.UI.PostbackPayloads;
using Renlerio.MPC.Common.Web;
using FarPoint.CalcEngine;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using MoreLinq.Extensions;
using Serilog.Configuration;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SqlClient;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using static Renlerio.MPC.Common.Documents.Configuration;

namespace Renlerio.MPC.Common
{
    /// <summary>
    /// This class performs all the logic for calculating a unique configuration.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This class performs all the logic for calculating a configuration including loading, performing button clicks, modifying rows,
    /// adding and removing rows, and making random selections. It is responsible for calculating all business logic and storing all
    /// user state for each type of work it does.
    /// </para>
    /// <para>
    /// In addition to the the configuration logic, this class also consolidates and stores the unique set of rule formulas across all
    /// categories, definition targets for all categories, rule flags, visible categories, runtime category properties, and pricing rule
    /// information.
    /// </para>
    /// <para>
    /// <b>Note</b>: This class is called <b>Engine</b> for lack of a better name.  It does <b>NOT</b> perform floating-point
    /// calculations like a more commonly thought-of <b>Calculation Engine</b>.  It calculates configurations and resolves selections and
    /// properties.
    /// </para>
    /// </remarks>
    public sealed partial class CompatEngine : IDisposable, ICompatEngine
    {
        #region Logic for

        #region Initialization

        /// <summary>
        /// Initializes the <c>CompatEngine</c> based upon specifics provided.
        /// </summary>
        /// <param name="seriesId">The series for which the engine being initialized is dependent on; specify <see cref="SeriesIdentifier.Unspecified" /> for none.</param>
        /// <param name="plModelId">The model for which the engine is being initialized; specify <see cref="PriceListModelIdentifier.Unspecified" /> for none.</param>
        private void initEngine(SeriesIdentifier seriesId, PriceListModelIdentifier plModelId, int lineItemId = NoLineItemId, bool isReadOnly = false)
        {
            var mw = PerfMeasure.MeasureWrap.StartNew($"{GetType().Name}.{nameof(initEngine)}", WebConfiguratorSettings.PerfMeasureForceGarbageCollection);

            try
            {
                // Null is rejected outright. The Unspecified sentinels are the only way to build
                // an engine that is not in configuration mode, and they send execution to the else
                // branch that clears InConfiguration.
                _seriesId = seriesId ?? throw new ArgumentException("Null reference not allowed: use SeriesId.Unspecified instead.", nameof(seriesId));
                _modelId = plModelId ?? throw new ArgumentException("Null reference not allowed: use PriceListModelId.Unspecified instead.", nameof(plModelId));
                _pubSetInfo = null;

                // Both a series and a model must be specified for anything to load. If either is
                // Unspecified, the engine is left with InConfiguration false and nothing else is
                // set up.
                if (!SeriesIdentifier.Unspecified.Equals(seriesId) && !PriceListModelIdentifier.Unspecified.Equals(plModelId))
                {
                    // An unresolved price list cannot be priced, so construction stops here before
                    // any queries run.
                    if (plModelId.PriceList.IsUnresolved)
                        throw new ArgumentException($"Unable to configure; unresolved price list specification: {plModelId.PriceList.Name}.");

                    // The inbound properties are loaded into the config context first.
                    // processContextVariables reads that context later, during rule setup.
                    var inboundPropQueries = new InboundPropQueries.QueryOrchestrator(plModelId, UserState);
                    var inboundProps = inboundPropQueries.Execute();
                    UserState.ConfigContext.SetModelContext(inboundProps);

                    if (IsRootConfig)
                    {
                        // Only the root configuration owns the effective date. Child engines share
                        // the root's UserState date, so they must not reinitialize it.
                        UserState.EffectiveConfigurationDate?.InitForEdit(plModelId);
                    }

                    var clientChannel = MessageHelper.GetClientChannel();
                    var diagnosticsChannel = MessageHelper.GetDiagOutputChannel();
                    var effectiveConfigurationDate = UserState.EffectiveConfigurationDate;

                    if (IsRootConfig && lineItemId == NoLineItemId)
                        effectiveConfigurationDate.InitForNew(plModelId);

                    var effectiveDate = (DateTime?)effectiveConfigurationDate.EffectiveConfigDate;

                    // This check only applies to users who can edit. If the model is not
                    // configurable on the requested date, the method may adjust effectiveDate
                    // through the ref argument, and the engine is downgraded to read-only for this
                    // instance only, not for the UserState.
                    if (UserState.UserAccess.CanEdit()
                            && !MasterCacheUtil.IsModelConfigurableByDate(plModelId, ref effectiveDate, UserState))
                    {
                        string userAccessMsg = string.Format(
                            StringCache.GetString("GEN_WRN_MODELUNAVAILBYDATE"),
                            effectiveDate?.WithCulture(UserState.UILanguageCulture));

                        UserAccess = UserAccess.ReadOnly(userAccessMsg);

                        // An existing line item is reopened as of the date stored in its XML.
                        // Without this, a saved configuration would be evaluated against a date
                        // the model does not support.
                        if (lineItemId != NoLineItemId)
                        {
                            // Align the effective date with the value stored in the line item.
                            var configDate = getEffectiveConfigDateFromItemXml(XmlCommon.GetNavigator(InitConfigurationXml));

                            if (ExpSettings.Diagnostics.IsLevelOne())
                            {
                                var logMessage =
                                    $"Opening configuration read-only since the model ({plModelId.SeriesId}:{plModelId.ModelId}) is not valid for the given date ({effectiveDate:yyyy-MM-dd})." +
                                    $"\r\nConfiguration opened as of {configDate:yyyy-MM-dd}.";

                                diagnosticsChannel.Send(() => logMessage);
                                Log.WriteDiag(() => logMessage);
                            }

                            // UserDate is written only when the dates actually differ. Writing the
                            // same value again would be a redundant change to shared user state.
                            if (effectiveDate != configDate)
                            {
                                effectiveDate = configDate;

                                UserState.EffectiveConfigurationDate.UserDate = effectiveDate;
                            }
                        }
                    }

                    InConfiguration = true;

                    clientChannel.Send(() => "Initializing ...");

                    // The value is captured before LineItemId is overwritten. A nonzero
                    // ActualLineItemId means an earlier init on this instance already assigned the
                    // real ID, for example a draft being reinitialized, and that ID must be kept.
                    bool wasDraftMode = ActualLineItemId != NoLineItemId;
                    LineItemId = lineItemId;

                    if (lineItemId != NoLineItemId)
                    {
                        diagnosticsChannel.Send(() => $"{nameof(LineItemId)} =[{lineItemId}]");

                        if (!wasDraftMode)
                            ActualLineItemId = LineItemId;
                    }
                    else if (!wasDraftMode)
                    {
                        // Generate a new Line Item ID for this configuration.
                        ActualLineItemId = Graph.NextConfigId;

                        // A caller-supplied next ID takes precedence over the graph's counter. It
                        // must not collide with a line item that already exists in the document,
                        // because two line items would then share an ID.
                        if (UserState.InitSettings.NextLineItemId != null)
                        {
                            int newLineItemId = UserState.InitSettings.NextLineItemId.Value;

                            var isValidLineItemId = Graph.ConfigurationDocument.IsValidLineItemId(newLineItemId);

                            if (isValidLineItemId)
                            {
                                throw new Exception($"NextLineItemId already exists: [{newLineItemId}]");
                            }

                            ActualLineItemId = newLineItemId;
                        }
                    }

                    // Single quotes are doubled to escape them for SQL string literals. This key
                    // is concatenated into T-SQL filters on op.SeriesID and op.ModelID.
                    _serModKey = $"op.SeriesID = N'{seriesId.SeriesId?.Replace("'", "''")}' AND op.ModelID = N'{plModelId.ModelId?.Replace("'", "''")}'";

                    // The model is fetched for the effective date, which may have been moved
                    // above. The date adjustment must therefore happen before this call.
                    var mcoi = MasterCache.GetModel(plModelId, effectiveConfigurationDate.EffectiveConfigDate, Graph.CurrentSeriesLanguageCulture, true);

                    clientChannel.Send(() => $"Model initialized [ {mcoi.ModelInfo.Name} ].");

                    CategoryOptionInfo = new UserCategoryOptionInfo(mcoi, this);
                    _fps = CategoryOptionInfo.PropSheet;
                    // Handlers are attached before any recalculation runs during setup, so that
                    // aggregate refs and deferred custom-function actions are processed from the
                    // first recalc onward.
                    _fps.BeforeRecalculate += this._fps_BeforeRecalculate;
                    _fps.AfterRecalculate += this._fps_AfterRecalculate;

                    var siteSettings = ExpSettings.Site;

                    int maxIterations = siteSettings.CPQ.RecalcMaxIterations;

                    // Set max iteration count greater than default.
                    if (_fps.RecalcMaximumIterations != maxIterations && maxIterations > 0)
                    {
                        _fps.RecalcMaximumIterations = maxIterations;
                    }

                    _fps.SetSystemProperty(SystemProperty.modelid, plModelId.ModelId);
                    _fps.SetSystemProperty(SystemProperty.modeldesc, mcoi.ModelInfo.Name);
                    _fps.SetSystemProperty(SystemProperty.modelvariantid, plModelId.ModelVariantId);
                    _fps.SetSystemProperty(SystemProperty.modelvariantdesc, mcoi.ModelInfo.ModelVariantName);
                    // configno is the incoming line item ID, which may be NoLineItemId for a new
                    // configuration. newconfigno is always the real ID this configuration will be
                    // saved under.
                    _fps.SetSystemProperty(SystemProperty.configno, LineItemId.ToString(CultureInfo.InvariantCulture));
                    _fps.SetSystemProperty(SystemProperty.newconfigno, ActualLineItemId.ToString(CultureInfo.InvariantCulture));
                    _fps.SetSystemProperty(SystemProperty.nestedconfigno, calcNestedConfigPath());
                    _fps.SetSystemProperty(SystemProperty.userlanguage, UserState.UILanguageCulture.Name);
                    _fps.SetSystemProperty(SystemProperty.userculture, UserState.FormattingCulture.Name);
                    // The revision is one ahead of the stored document, matching the revision the
                    // next save will produce.
                    _fps.SetSystemProperty(SystemProperty.documentrevision, (UserState.CompatEngineGraph.ConfigurationDocument.Revision + 1).ToString(CultureInfo.InvariantCulture));
                    _fps.SetSystemProperty(SystemProperty.renleriourl, WebPath.GetRenlerioUrl());
                    _fps.SetSystemProperty(SystemProperty.configpricelistid, plModelId.PriceList.Id.ToString(CultureInfo.InvariantCulture));
                    _fps.SetSystemProperty(SystemProperty.isuserinteractive, UserState.InitSettings.InteractionMode == WebConfiguratorInteractionMode.Standard);
                    _fps.SetSystemProperty(SystemProperty.environmentname, siteSettings.EnvironmentName);
                    _fps.SetSystemProperty(SystemProperty.currency, CategoryOptionInfo.RuntimeCurrency);
                    _fps.SetSystemProperty(SystemProperty.configeffectiveon, effectiveConfigurationDate.EffectiveConfigDate.ToIso8601());

                    if (IsChildConfig)
                    {
                        var parentSelection = Graph.GetParentSelection(this);

                        _fps.SetSystemProperty(SystemProperty.parentcategoryid, parentSelection.Category.Id);
                        _fps.SetSystemProperty(SystemProperty.parentoptionid, parentSelection.Id);
                        _fps.SetSystemProperty(SystemProperty.ischildconfig, true);
                        _fps.SetSystemProperty(SystemProperty.configdepth, Graph.CalcCompatEngineDepth(this).ToString(CultureInfo.InvariantCulture));
                        // Children mirror the root's draft and lock state, because these apply to
                        // the whole configuration tree.
                        _fps.SetSystemProperty(SystemProperty.isdraft, Graph.GetRootCompatEngine().IsDraft);
                        _fps.SetSystemProperty(SystemProperty.lockstate, Graph.GetRootCompatEngine().LockState.ToString());

                    }
                    else
                    {
                        _fps.SetSystemProperty(SystemProperty.parentcategoryid, string.Empty);
                        _fps.SetSystemProperty(SystemProperty.parentoptionid, string.Empty);
                        _fps.SetSystemProperty(SystemProperty.ischildconfig, false);
                        _fps.SetSystemProperty(SystemProperty.configdepth, 0.ToString());

                        //Determine if draft mode should be turned on by autodraft.
                        if (_editMode is ConfigEditMode.New)
                            _fps.SetSystemProperty(SystemProperty.isdraft, siteSettings.CPQ.AutoDraftMode);
                    }

                    _fps.AllowCustomFunctionRecalc = true;

                    // Collections must exist before the runtime category and rule initialisation
                    // below, which populates them.
                    initCollections();

                    // This sequence order matters. Rule flag properties and runtime category
                    // properties must exist before the rules are built, and context variables must
                    // be applied before the rule formulas are initialized and evaluated. Indexing
                    // comes last, over the fully loaded rules.
                    CalcEngine.Spew.WriteLine(() => $"begin initruntimecats for engine #{Id}: " + Name);
                    _fps.InitRuntimeCategoryProps();
                    CalcEngine.Spew.WriteLine(() => $"begin initruleflags for engine #{Id}: " + Name);
                    _fps.InitRuleFlagProps();
                    CalcEngine.Spew.WriteLine(() => $"begin initruletypes for engine #{Id}: " + Name);
                    _fps.InitRuleFlagInitPropVals();
                    CalcEngine.Spew.WriteLine(() => $"begin loadrulefvals for engine #{Id}: " + Name);
                    loadRuleFlagProps();
                    CalcEngine.Spew.WriteLine(() => $"begin initrules for engine #{Id}: " + Name);
                    CategoryOptionInfo.InitRules(this, isReadOnly);

                    processContextVariables(UserState.ConfigContext);

                    CalcEngine.Spew.WriteLine(() => $"begin initruleformulas for engine #{Id}: " + Name);
                    _fps.InitializeRuleFormulas();
                    CalcEngine.Spew.WriteLine(() => $"begin initflaggingrules for engine #{Id}: " + Name);
                    _fps.InitializeRuleFlags();
                    CalcEngine.Spew.WriteLine(() => $"begin initruleformulavals for engine #{Id}: " + Name);
                    _fps.InitializeRuleFormulaValues();
                    CalcEngine.Spew.WriteLine(() => $"begin loadformulas for engine #{Id}: " + Name);
                    loadFormulas();
                    CalcEngine.Spew.WriteLine(() => $"begin indexrules for engine #{Id}");
                    indexRules();
                    CalcEngine.Spew.WriteLine(() => $"end indexrules for engine #{Id}");

                    // Initialization of the sheet follows all rule and formula loading, so the
                    // first full evaluation sees the complete rule set.
                    _fps.Initialize();

                    CalcEngine.Spew.WriteLine(() => $"end prop sheet buildup for engine #{Id}: " + Name);

                    // If user is editing or creating a child config of a non-runtime parent category, then set the current config to 'Existing' setting.
                    // This is done so the parent will get recalculated and have it's price updated.
                    if (IsChildConfig && !Graph.GetParentCompatEngine(this).IsAtRuntime)
                    {
                        _editMode = ConfigEditMode.Existing;
                    }

                    if (_editMode == ConfigEditMode.New)
                    {
                        clientChannel.Send(() => "Building base model.");

                        // A single delayed-recalc context spans base model build, compatibility
                        // check and fixing. This defers recalculation until FinalRecalc instead of
                        // recalculating after each step.
                        var context = new DelayRecalcContext(this);

                        // During a model change, the selections come from the change process, so
                        // the base model is not rebuilt over them.
                        if (!IsModelChangeInProgress)
                            CategoryOptionInfo.BuildBaseModel(context);

                        // InitComplete and LoadComplete are set between steps on purpose. Rules
                        // and setters read these flags, for example setHasErrorsSystemProp and
                        // AutoFixDontAutoAddIfChoice, and must see load as incomplete during the
                        // first compatibility check and complete during fixing.
                        InitComplete = true;

                        _fps?.EmitInitComplete();

                        compatibilityCheck(true, context);

                        _fps?.EmitLoadComplete();

                        LoadComplete = true;

                        fixCompatibilityErrorsImpl(false, context, false);

                        setIsBaseModelSystemProp();

                        // The final recalculation must run before the system properties are read
                        // back, or they would reflect stale values.
                        context.FinalRecalc();

                        // While a model change is in progress, the engine stays in New mode so the
                        // change process can keep building.
                        if (!IsModelChangeInProgress)
                            _editMode = ConfigEditMode.Existing;

                        var hasErrorsSysPropChanged = setHasErrorsSystemProp();
                        var loadCompleteSysPropChanged = setLoadCompleteSystemProp();

                        var runtimeCatsChanged = checkRequiredRuntimeCats();

                        // A second compatibility check is needed when any load-time system
                        // property changed in a way rules could not yet see, or always for child
                        // configurations, because their compat-check variable is only meaningful
                        // once the whole configuration is settled.
                        if (hasErrorsSysPropChanged || loadCompleteSysPropChanged || runtimeCatsChanged || IsChildConfig)
                        {
                            // This is necessary for sub-configurations to redo their compatibility checks because
                            // the compat check var in visibility / option rules is 'meaningless' until after everything
                            // has been complete configured (base model built, fixed, defaults set, etc.).
                            compatibilityCheck(false);
                        }

                        // The engine is only treated as at runtime once the model change is
                        // finished. Undo recording in IsDraft depends on this flag.
                        IsAtRuntime = !IsModelChangeInProgress;

                        CategoryOptionInfo.SyncLastState();
                        CategoryOptionInfo.RefreshSort();
                    }

                    // Configuration forwarding is only considered for a brand-new root
                    // configuration.
                    if (IsRootConfig && IsNewConfiguration)
                    {
                        ConfigurationDocument document = Graph.ConfigurationDocument;
                        XmlNode configRootNode = document.GetRootNode();
                        if (ConfigurationForwardingFeature.IsApplicableTo(configRootNode))
                        {
                            string initialState = ConfigurationForwardingFeature.GetInitialState();
                            (string parentNodeId, UIAction action) = ConfigurationForwardingFeature.ApplyTo(ConfigForwardingActionContext.Item, configRootNode, -1, initialState);
                            UiActionQueue.Enqueue((parentNodeId, action));

                            // For the init action, the forward state is stored now. The queued UI
                            // action completes the initialization on the client side.
                            if (action.Type == "init")
                            {
                                // A client UI binding to the forwarding event must execute to complete the process of initializing
                                // the forwarding state, so here we merely enqueue the event handler...
                                ForwardState = initialState;
                            }
                        }
                    }

                    // Construction leaves behind per-update state: forward-chain checks, messages
                    // without a rule ID, and changeable properties. These are cleared so the first
                    // user update starts clean, while rule-generated messages are kept.
                    RuleMgr[this._fwChainChecks].Clear();

                    _messageSet.RemoveWhere(m => string.IsNullOrEmpty(m.RuleId));
                    _changeableProps.Reset();

                    // Reset all new selection tracking...
                    foreach (var sel in CategoryOptionInfo.EnumSelections())
                        sel.ClearNewSelection();

                    // Missing child engines must exist before the configurable selections are
                    // evaluated below.
                    BackfillMissingChildConfigurations();

                    // Evaluate configurable selections to pick up line item propagation following construction
                    // in case parent changed in build-out. However, do not modify the Revision number and do not layer
                    // changes into DOM since that occurs once save is finally confirmed!
                    // REMARK: Generally we do NOT do kind of stuff in the constructor!
                    EvaluateConfigurableSelections();

                    initializeInitLineItemXml();

                    // Modified-property tracking and the last-state snapshot are reset last. This
                    // way the whole build-out counts as the baseline rather than as user changes.
                    _fps.ResetModifiedProps();
                    CategoryOptionInfo.SyncLastState();
                    ParseComplete = true;
                    FinalInitComplete = true;

                    clientChannel.Send(() => "Model ready.");
                }
                else
                {
                    InConfiguration = false;
                }
            }
            catch (UserNotifyException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Log.WriteException(ex);
                throw;
            }

            // This is only reached on success or on the unspecified path. _fps is null when the
            // model was never loaded.
            _fps?.EmitEngineInitialized();

            mw?.End();
        }

        #endregion

        #region Custom functions

        private void _fps_BeforeRecalculate(object? sender, EventArgs e)
        {
            // Dirty aggregate references are refreshed before each recalc so that formulas see
            // current child aggregates.
            if (this.CategoryOptionInfo != null)
            {
                foreach (var category in this.CategoryOptionInfo.EnumCategories())
                {
                    if (category.AreAggregateRefsDirty)
                    {
                        category.UpdateAggregateRefs();
                    }
                }
            }
        }

        private void _fps_AfterRecalculate(object? sender, EventArgs e)
        {
            CalcEngine.Spew.WriteLine(() => $"cc ===>> [{SSeriesId}] _fps_AfterRecalculate");

            var performAdditionalRecalc = false;
            // The queue is copied and cleared before running the actions. Actions may enqueue new
            // actions during the recalc they trigger, and those new actions are processed by the
            // next AfterRecalculate rather than by this loop.
            var actions = new List<CustomFunctionDeferredAction>(_postRecalcActions);
            _postRecalcActions.Clear();

            var i = 0;
            foreach (var postRecalcAction in actions)
            {
                ++i;
                // A copy of the loop counter is captured, so each deferred log lambda sees its own
                // value.
                var i_ = i;
                CalcEngine.Spew.WriteLine(() => $"cc ==={i_}> [{SSeriesId}] _fps_AfterRecalculate:  {postRecalcAction.Function.Name} : {postRecalcAction.Function.CacheKey}");

                // Every action runs, even after one has requested a recalc. A single extra recalc
                // covers all the requests, which is why the results are OR-ed together.
                performAdditionalRecalc |= postRecalcAction.Action();
                var addtl = performAdditionalRecalc;
                CalcEngine.Spew.WriteLine(() => $"cc ==={i_}< [{SSeriesId}] _fps_AfterRecalculate:  addtl={addtl}");
            }

            if (performAdditionalRecalc)
            {
                // This recalc raises AfterRecalculate again. Recursion continues for as long as
                // actions keep requesting recalcs.
                Fps.Recalculate();
            }

            CalcEngine.Spew.WriteLine(() => $"cc ===<< [{SSeriesId}] _fps_AfterRecalculate");
        }

        internal void EnqueuePostRecalcAction(CustomFunctionDeferredAction action)
        {
            _postRecalcActions.Enqueue(action);
        }

        #endregion

        public CompatEngine GetRootConfig()
        {
            return Graph.GetRootCompatEngine();
        }


        /// <summary>
        /// <c>True</c> if this instance represents the root configuration; otherwise, <c>False</c>.
        /// </summary>
        public bool IsRootConfig
        {
            get { return Graph.IsRootConfig(this); }
        }


        /// <summary>
        /// <c>True</c> if this instance represents a child configuration; otherwise, <c>False</c>.
        /// </summary>
        public bool IsChildConfig
        {
            get { return !IsRootConfig; }
        }


        /// <summary>
        /// <c>True</c> if the product category owning this configuration allows child configurations; otherwise, <c>False</c>.
        /// </summary>
        public bool ParentHasChildRef
        {
            get
            {
                var parentSelection = Graph.GetParentSelection(this);
                // Null when this engine has no parent selection, which is the root case.
                return ((parentSelection != null) && parentSelection.Category.HasChildRef);
            }
        }


        private string calcNestedConfigPath()
        {
            // The chain of ActualLineItemIds runs through the engine graph. Because these IDs are
            // used, a new configuration also gets a complete path.
            var configPath = Graph
                .EnumCompatEngineChain(this)
                .Select(ce => ce.ActualLineItemId);

            var path = ConfigNestingString.ToString(configPath);

            return path;
        }


        private bool setLoadCompleteSystemProp()
        {
            int loadCompleteChangeId;
            _fps.SetSystemProperty(SystemProperty.loadcomplete, "true", out loadCompleteChangeId);
            // Returns true only if no rule at runtime was affected by the change. The caller uses
            // this to decide whether another compatibility check is needed.
            return !_fps.HasFlag(loadCompleteChangeId, (long)PropSheetChangeFlags.RuleAffectedRuntime);
        }


        private bool setHasErrorsSystemProp(bool? prevHasErrors = null)
        {
            // When no previous value is passed in, the current sheet value is the baseline. The
            // property is only written when the value actually changes.
            if (!prevHasErrors.HasValue)
            {
                prevHasErrors = _fps.GetSystemProperty<bool>(SystemProperty.haserrors);
            }

            if (prevHasErrors.Value != _hasErrors)
            {
                int hasErrorsChangeId;
                _fps.SetSystemProperty(SystemProperty.haserrors, _hasErrors, out hasErrorsChangeId);
                // After load is complete, any change counts as a change. Before that, a change
                // counts only if rules were not already re-run by it.
                return LoadComplete || !_fps.HasFlag(hasErrorsChangeId, (long)PropSheetChangeFlags.RuleAffectedRuntime);
            }

            return false;
        }


        private bool setIsBaseModelSystemProp()
        {
            bool isBaseModel = CategoryOptionInfo.CalcIsBaseModel();
            bool sysPropIsBaseModel = _fps.GetSystemProperty<bool>(SystemProperty.isbasemodel);

            if (sysPropIsBaseModel != isBaseModel)
            {
                int isBaseModelChangeId;
                // This writes CategoryOptionInfo.IsBaseModel rather than the local isBaseModel,
                // and relies on CalcIsBaseModel having updated it.
                _fps.SetSystemProperty(SystemProperty.isbasemodel, CategoryOptionInfo.IsBaseModel, out isBaseModelChangeId);
                return LoadComplete || !_fps.HasFlag(isBaseModelChangeId, (long)PropSheetChangeFlags.RuleAffectedRuntime);
            }

            return false;
        }


        private void initCollections()
        {
            this.RuleFormulas = new RuleFormulaCollection();
            this.DefinitionTargets = new DefinitionTargetCollection();

            _fwChain = new List<UserOption>();
            _touchedItems = new UIElementCollection();
            _priceRulesTargets = new HashSet<string>();
            _deadlocks = new UIElementCollection();
            this.VisCalc = new VisCalc();

            // These cannot be cleared by clearCollections when this method is called because when editing
            // in particular, these may have already been established elsewhere by the parent engine, so
            // need to maintain the rule ID lists/collections for these.
            this.CategoryOptionInfo.InitRuleLists();
        }


        private void clearCollections()
        {
            if (this.CategoryOptionInfo != null)
            {
                var rulesMgr = this.RuleMgr;

                // RuleMgr comes from CategoryOptionInfo, so it must be cleared here before
                // CategoryOptionInfo is disposed.
                if (rulesMgr != null)
                {
                    if (this.Rules != null)
                        rulesMgr[this.Rules].Clear();
                    if (_fwChainRules != null)
                        rulesMgr[_fwChainRules].Clear();
                    if (_fwChainChecks != null)
                        rulesMgr[_fwChainChecks].Clear();
                    if (_defRulesToRun != null)
                        rulesMgr[_defRulesToRun].Clear();
                    if (_rulesToRun != null)
                        rulesMgr[_rulesToRun].Clear();
                }

                clearSelections();
                // Disposing here means the engine cannot calculate again until initEngine creates
                // a new CategoryOptionInfo.
                this.CategoryOptionInfo.Dispose();
            }

            this.VisCalc?.Clear();
            _messageSet?.Clear();
            _fwChain?.Clear();
            _touchedItems?.Clear();
            _priceRulesTargets?.Clear();
            _deadlocks?.Clear();
            _lastRunRulesAnyChange?.Clear();
            _lastRunRulesOptionChange?.Clear();
            _changeableProps?.Reset();
        }

        #endregion // Initialization


        #region Properties

        /// <summary>
        /// Indicates whether initialization is complete.
        /// </summary>
        public bool InitComplete { get; private set; }


        /// <summary>
        /// Indicates whether loading is complete.
        /// </summary>
        public bool LoadComplete { get; private set; }


        /// <summary>
        /// Indicates whether parsing is complete.
        /// </summary>
        public bool ParseComplete { get; set; }


        /// <summary>
        /// Indicates whether to attempt to save and continue.
        /// </summary>
        public bool SaveAndContinue { get; set; }


        /// <summary>
        /// Identifies the current edit mode of confguration.
        /// </summary>
        public ConfigEditMode EditMode { get { return _editMode; } }

        public string AddingOptionId => _addingOption?.Id;

        public IUserCategory AddingOptionCategory => _addingOption?.Category;

        public bool IsAddingOptionIncompatible { get; private set; }

        public bool AutoFixDontAutoAddIfChoice => this.LoadComplete && this.CategoryOptionInfo.PublishSetInfo.AutoFixDontAutoAddIfChoice;



        /// <summary>
        /// Represents the user's current language and culture context.
        /// </summary>
        public UserState UserState { get; }


        /// <summary>
        /// The access level for processing by calling code associated with the user having initialized the engine.
        /// </summary>
        public UserAccess UserAccess
        {
            get { return _userAccess ?? UserState.UserAccess; }
            private set { _userAccess = value; }
        }


        /// <summary>
        /// Manages the rule sets of the model.
        /// </summary>
        internal RuleSetMgr RuleMgr => CategoryOptionInfo?.RuleMgr;


        /// <summary>
        /// Tracks the execution of rules and the changes they make.
        /// </summary>
        internal RulesExecutionMgr RulesExecutionMgr => CategoryOptionInfo?.RulesExecutionMgr;


        /// <summary>
        /// Tracks recursive rule execution.
        /// </summary>
        internal RecursiveRuleTracker RuleTracker => CategoryOptionInfo?.RuleTracker;


        public IEnumerable<IUserRule> EnumRules(RuleSetRef rules = null, bool includeInvalid = false, bool includeFlags = false) => CategoryOptionInfo.EnumRules(rules, includeInvalid).Where(r => includeFlags || !r.IsRuleFlag);


        public IEnumerable<UserRule> EnumLastRunRules(int historyIndex) => CategoryOptionInfo.EnumLastRunRules(historyIndex);


        public IEnumerable<UserRule> EnumLastOptionChangeRules(int historyIndex) => CategoryOptionInfo.EnumLastOptionChangeRules(historyIndex);


        public List<(UserRule, bool, List<TrackedRuleChange>)> GetTrackedRuleChanges() => this.RulesExecutionMgr.TrackedRuleChangesCollection;


        public void ResetRulesExecutionMgrCollections()
        {
            this.RulesExecutionMgr?.ClearRuleChangeCollection();
        }


        /// <summary>
        /// The engine calculating combination prices for the model.
        /// </summary>
        public ComboPriceEngine ComboPriceEngine => CategoryOptionInfo.ComboPriceEngine;


        /// <summary>
        /// The set of all rules defined for the model.
        /// </summary>
        public RuleSetRef Rules => CategoryOptionInfo.Rules;


        /// <summary>
        /// Represents the number of rules defined for the model.
        /// </summary>
        /// <remarks>Exposed as a testing aid for testing assemblies only.</remarks>
        public int RuleCount => RuleMgr[Rules].Count;


        /// <summary>
        /// Provides the category and option information data collections for the model.
        /// </summary>
        public IUserCategoryOptionInfo CategoryOptionInfo { get; private set; }


        /// <summary>
        /// Represents the unique collections of rule formulas for all categories.
        /// </summary>
        public RuleFormulaCollection RuleFormulas { get; private set; }


        /// <summary>
        /// Represents the definition targets for rules across all categories.
        /// </summary>
        public DefinitionTargetCollection DefinitionTargets { get; private set; }


        /// <summary>
        /// The set of rules executed in response to a user's proposed intention.
        /// </summary>
        public RuleSetRef FwChainRules => _fwChainRules;


        /// <summary>
        /// The set of rules executed in response to a user's proposed intention.
        /// </summary>
        public RuleSetRef FwChainChecks => _fwChainChecks;


        /// <summary>
        /// Messages displayed to the user on a messages form as a result of executing <em>Message</em> rules.
        /// </summary>
        public UIMessageSet MessageSet => _messageSet;


        /// <summary>
        /// Last rules run for any change
        /// </summary>
        internal RuleHistory RulesLastRun => _lastRunRulesAnyChange;

        /// <summary>
        /// Last rules run that affects options (including pricing)
        /// </summary>
        internal RuleHistory RuleLastRunAffectingOptions => _lastRunRulesOptionChange;

        /// <summary>
        /// Gets the flag indicating whether the model has deferred rules.
        /// </summary>
        public bool HasDeferredRules
        {
            get { return RuleMgr != null && RuleMgr[Rules].HasRulesWithBehavior(RuleBehavior.OnSave); }
        }


        internal bool IsSwappingOption { get; set; }
        internal bool IsProcessingOptionXRef { get; set; }
        public bool IsModelChangeInProgress { get; set; }
        internal VisCalc VisCalc { get; private set; }
        public bool IsCloneInProgress { get; set; }

        #endregion // Properties


        #region Methods

        public bool HasDeferredRulesInSelfOrChildren()
        {
            var engines = Graph.EnumCompatEngineAndDescendants(this, includeCurrent: true);
            return engines.Any(e => e.HasDeferredRules);
        }


        public string SavedConfigurationXml
        {
            get
            {
                return _savedConfigurationXml;
            }

            set
            {
                _savedConfigurationXml = value;
                propagateConfigXml(value);
            }
        }


        // Each child configuration has a piece of XML stored in its parent's configuration XML DOM. Here we extract 
        // the XML from the selected configurable selections and assign it to the corresponding child configuration.
        // This is done to support the legacy support for manipulation of configuration data in the DOM outside of the main
        // configurator engine. To move this concept forward, we should reduce levels of abstraction and fully capture and store
        // the related XML snippets within the child config classes.
        private void propagateConfigXml(string xml)
        {
            // Before load completes, child engines may not be attached yet, so only the value is
            // stored.
            if (!LoadComplete)
                return;

            foreach (var configurableSelection in CategoryOptionInfo.EnumConfigurableSelections().Where(s => s.HasChildConfig))
            {
                // The child XML is looked up by the child's ActualLineItemId, which is the same ID
                // used for nesting paths. If no XML is found, the child keeps its previous value
                // and the problem is only logged.
                int childLineItemId = configurableSelection.ChildEngine.ActualLineItemId;
                string childXml = Documents.Configuration.ExtractChildLineItemXml(xml, childLineItemId);
                if (!string.IsNullOrEmpty(childXml))
                {
                    // Assigning to the child propagates down again, so each level passes the XML
                    // on to its own children.
                    configurableSelection.ChildEngine.SavedConfigurationXml = childXml;
                }
                else
                {
                    Log.Write(
                        $"An error occurred propagating the XML for the child configuration attached to {configurableSelection.Description} ({configurableSelection.Id}).");
                }
            }
        }


        /// <summary>
        /// This falls back from the init XML to the saved XML and finally builds the init XML on
        /// demand.
        /// </summary>
        public string InitConfigurationXml => _initLineItemXml ?? SavedConfigurationXml ?? initializeInitLineItemXml();


        internal void ResetStateForUpdate()
        {
            // Null-conditional access is used because this can run on an engine that never loaded
            // a model, where RuleMgr and _fps are null.
            RuleMgr?[_fwChainChecks].Clear();

            _touchedItems?.Clear();
            _priceRulesTargets?.Clear();

            clearMessages();
            clearChangeableProps();

            _affectedInputProperties.Clear();
            _addedRuntimeSelections.Clear();
            _addedSelections.Clear();
            _lastRunRulesAnyChange?.Clear();
            _lastRunRulesOptionChange?.Clear();
            _notifyEvalObj.Reset();

            ResetRulesExecutionMgrCollections();

            if (this.CategoryOptionInfo != null)
            {
                foreach (var category in this.CategoryOptionInfo.EnumCategories())
                {
                    category.ResetActiveObject();
                }

                foreach (var sel in this.CategoryOptionInfo.EnumConfigurableSelections())
                {
                    sel.ResetErrorState();
                }

                if (this.CategoryOptionInfo.SetRules != null)
                {
                    foreach (var rule in this.CategoryOptionInfo.SetRules)
                    {
                        rule.ResetSetRuleCounter();
                    }
                }

                // The error status is recomputed after the per-selection error states have been
                // cleared.
                UpdateErrorStatus();
            }

            _fps?.ResetState();
        }


        private void clearChangeableProps()
        {
            // Changeable properties are kept while the user is still answering the same message
            // response. They are only reset once the response ID moves on.
            if (MsgResponseId != _changeableProps.MsgResponseId)
            {
                _changeableProps.Reset();
            }
        }


        private void clearMessages()
        {
            var actionPanels = ExpSettings.Site.UserInterface.ActionPanels;

            // When a messages panel is shown, all messages are dropped. Otherwise only messages
            // already displayed are removed, so undisplayed ones still reach the user.
            if (actionPanels.HasPanelsToDisplay() && actionPanels.Messages.Enabled)
            {
                _messageSet.Clear();
            }
            else
            {
                _messageSet.RemoveAllDisplayed();
            }
        }


        private void clearSelections()
        {
            foreach (var category in this.CategoryOptionInfo.EnumCategories())
                category.Selections.Clear();
        }


        private void addMessages(IEnumerable<string> messages)
        {
            foreach (var message in messages)
            {
                _messageSet.Add(UIMessageType.General, message, null);
            }
        }


        public void AddTouchedItem(IUIElement touchedItem)
        {
            // A repeated add of the same element goes through the collection's keyed Add with
            // true; how duplicates are handled is up to that collection.
            _touchedItems.Add(touchedItem, true);
        }


        public void AddPriceRuleToRun(List<string> targets)
        {
            _priceRulesTargets.AddRange(targets);
        }


        internal void ClearRulesHavingExecuted()
        {
            _lastRunRulesAnyChange.Clear();
            _lastRunRulesOptionChange.Clear();
        }

        #endregion // Methods


        #region State

        /// <summary>
        /// The series / model filter of this configuration.
        /// </summary>
        public string SerModKey => _serModKey;


        /// <summary>
        /// The property sheet calculating this configuration.
        /// </summary>
        public IPropSheetCalc Fps => _fps;


        /// <summary>
        /// Indicates whether compatibility errors are currently being fixed.
        /// </summary>
        public bool IsFixing => _isFixing;


        /// <summary>
        /// Indicates whether the configuration has errors.
        /// </summary>
        public bool HasErrors => _hasErrors;


        /// <summary>
        /// Indicates whether the configuration is in draft mode.
        /// </summary>
        public bool IsDraft
        {
            // This reads false when no model is loaded. The value lives in the sheet's system
            // property, not in a field.
            get { return _fps?.GetSystemProperty<bool>(SystemProperty.isdraft) ?? false; }

            internal set
            {
                // Draft changes are only recorded for undo once the engine is at runtime, so
                // changes made during setup are not undoable.
                if (IsAtRuntime)
                {
                    UndoContext.Current?.Add(() => new DraftModeChange(IsDraft, value));
                }

                if (_fps != null)
                {
                    // The recalc makes rules that depend on isdraft see the new value immediately.
                    _fps.SetSystemProperty(SystemProperty.isdraft, value);
                    _fps.Recalculate();
                }
            }
        }

        #endregion // State

        /// <summary>
        /// The effective configuration date stored on the top line item: the user's date when
        /// one was set, otherwise the calculated date; null when the XML holds neither.
        /// </summary>
        private static DateTime? getEffectiveConfigDateFromItemXml(XPathNavigator nav)
        {
            string dateText = XmlCommon.GetNodeValue(nav, "//lineitem[not(ancestor::childconfigs)]/@" + AttrUserConfigDate, null);
            if (string.IsNullOrEmpty(dateText))
                dateText = XmlCommon.GetNodeValue(nav, "//lineitem[not(ancestor::childconfigs)]/@" + AttrCalcConfigDate, null);

            return string.IsNullOrEmpty(dateText) ? (DateTime?)null : DateTime.Parse(dateText, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
        }
    }
}
