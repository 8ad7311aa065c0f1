/*
 * Turns the engine's state after a change into one EngineResponse for the client, and loads a
 * line-item configuration into a root engine. Build fills the shared _response in a fixed order:
 * category-bar sections, effect targets for touched UI elements, option display states, then
 * per-selection property values read row by row from the calc property sheet, then config-tab
 * state, pruning of affected categories, and status flags. The helper methods all append
 * EffectTargets to that same response, keyed by category. Last-seen state is synced and
 * modified-property tracking is reset only at the end, so each build reports just the changes
 * since the previous one. ConfigurationLoader.Load parses the XML and, only if parsing succeeds,
 * processes the resulting engines.
 */
using Renlerio.Common;
using Renlerio.Common.Configuration;
using Renlerio.Common.Configuration.Settings;
using Renlerio.Common.Utility;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Core.Utility;
using Renlerio.Imaging.Lib.Model;
using Renlerio.MPC.Common.Compiler;
using Renlerio.MPC.Common.ConfigurationParsing;
using Renlerio.MPC.Common.ConfigurationParsing.Parsers;
using Renlerio.MPC.Common.Controls;
using Renlerio.MPC.Common.DataAccess;
using Renlerio.MPC.Common.Imaging;
using Renlerio.MPC.Common.RuntimeExtensibility;
using Renlerio.MPC.Common.Rules;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.UI;
using FarPoint.Excel;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Polly;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO.Compression;
using System.Linq;
using System.Web;
using Renlerio.Imaging.Lib;
using Polly.CircuitBreaker;
using Renlerio.CalcEngine;
using System.Configuration.Provider;
using Renlerio.MPC.Common.Exceptions;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace Renlerio.MPC.Common
{
    public sealed partial class CompatEngine : IDisposable, ICompatEngine
    {
        private partial class EngineResponseBuilder
        {
            /// <summary>
            /// Row-flag masks passed to fps.HasFlag or HasAnyFlag to test a property-sheet row for
            /// a feature. Several of them mean that companion rows follow the property row, and
            /// appendPropertyValuesForSelection steps past those rows in a fixed order.
            /// </summary>
            private const long SkipRowFlag = 262144L;
            private const long OverrideFlag = 1048576L;
            private const long ValueOverrideFlag = 34359738368L;
            /// <summary>
            /// This is the only mask tested with HasAnyFlag rather than HasFlag.
            /// </summary>
            private const long TemplateListFlags = 68719476864L;
            private const long EditableListFlag = 4096L;
            private const long UnbindFlag = 64L;
            private const long ErrorValueFlag = 33554432L;
            private const long DisplayStateFlag = 67108864L;
            private const long EntityQueryFlag = 2147483648L;
            private const long EntityQueryBeginFlag = 8796093022208L;
            /// <summary>
            /// Read only in getPropStringValue, against the row of the property being formatted.
            /// </summary>
            private const long TimePropSerialFlag = 281474976710656L;

            /// <summary>
            /// Each step adds to the shared _response, and later steps depend on earlier ones.
            /// updateUserConfigTabs and the affected-category pruning only see effect groups that
            /// already exist, and the final sync and ResetModifiedProps must come after
            /// appendPropertyValues has read the modified rows.
            /// </summary>
            internal EngineResponse Build()
            {
                IUserCategoryOptionInfo cat_info = _engine.CategoryOptionInfo;

                // addCompositionEffectTargetsForSelChange is passed in as a callback, so
                // composition targets raised while the categories are processed land in this same
                // response.
                var affectedCatsBuilder = new BuildAffectedCategories(_response, _engine.UserAccess, addCompositionEffectTargetsForSelChange);
                
                //STEP 1: Get visually changed categories; update cat click-through states.
                foreach (var cat in cat_info.EnumCategories())
                {
                    affectedCatsBuilder.ProcessCategory(cat);
                }

                // Categories are grouped into sections. A category with JoinBehavior.None starts a
                // section, and following joined categories fold their HasSelections into it.
                // Example: A (None, SelChange, no selections), then B (joined, has selections),
                // then C (None). At C the pending section is flushed as (A, true). A section is
                // emitted only if one of its categories had SelChange.
                if (ExpSettings.Site.UserInterface.CategoryBar.IndicateSelections)
                {
                    //Use the advanced logic if IndicateSelections Settings is enabled.
                    {
                        //Mark/"bullet" SelChanged sections that are still configurable
                        //  (i.e. they are not disabled or conditionally displayed).
                        bool hasContiguous = false;
                        string sectionId = string.Empty;
                        bool sectionChanged = false;
                        foreach (var cat in cat_info.EnumCategories())
                        {
                            // Joined categories that come before any None category still
                            // accumulate into sectionChanged. They cannot set hasContiguous,
                            // though, while sectionId is still empty.
                            if (cat.JoinBehavior != JoinBehavior.None)
                            {
                                sectionChanged |= cat.HasSelections;
                            }
                            else
                            {
                                // Reaching a new section head flushes the previous section first.
                                // This happens only if that section was marked by a SelChange.
                                if (hasContiguous)
                                {
                                    _response.CatBarItems.Add(new CategoryBarItem(sectionId, sectionChanged));
                                    hasContiguous = false;
                                }

                                sectionId = cat.ClientId;
                                sectionChanged = cat.HasSelections;
                            }

                            if (cat.SelChange && !String.IsNullOrEmpty(sectionId))
                            {
                                hasContiguous = true;
                            }
                        }
                        if (hasContiguous)
                        {
                            // catch any trailing sections that did not "join"
                            _response.CatBarItems.Add(new CategoryBarItem(sectionId, sectionChanged));
                        }
                    }
                }

                // Runs before touched items are enumerated, so that configurable-selection changes
                // are reflected in the touched set and the UIChange flags.
                _engine.EvaluateConfigurableSelections();

                //STEP 2: Get behavior change regardless of setDefault.
                // Event on those that aren't changed, behavior can always change.
                var changed = _engine._touchedItems;
                foreach (IUIElement item in changed.EnumElements() )
                {
                    // Elements without a UIChange still get a none-option target if they are
                    // single-select, non-popup categories, because their behaviour can change even
                    // when their value does not.
                    if (item.UIChange)
                    {
                        if (item is UserCategory cat)
                        {
                            // Runtime categories emit targets for every option. Other categories
                            // emit targets only for their rule options.
                            if (cat.IsRuntimeCategory)
                            {
                                foreach (UserOption opt in cat.EnumOptions())
                                    addRuleOptionEffectTarget2(opt, _response);
                            }
                            else
                            {
                                foreach (var opt in cat.EnumRuleOptions())
                                    addRuleOptionEffectTarget2(opt, _response);
                            }

                            // Single-select, non-popup rule categories also get a target for their
                            // "none" choice, so the client can refresh that entry too.
                            if (cat is UserRuleCategory &&
                                !cat.IsMultiSelect &&
                                cat.SelectMode != CategorySelectMode.Popup)
                                _response.Add(cat, EffectTarget.ForNoneOption(cat));
                        }
                        else if (item is UserOption opt)
                        {
                            addRuleOptionEffectTarget(opt, _response);

                            if (opt.PriceChanged)
                            {
                                // The category's "Price" property supplies the format and the
                                // control id. When the option has selections, one price target is
                                // sent per selection control.
                                UserProperty p = opt.Category.GetProperty("Price");

                                if (opt.SelCount > 0)
                                {
                                    foreach (var sel in opt.EnumSelections())
                                    {
                                        addPriceChangeEffectTarget(opt.Category, opt, p, p.GetControlClientId(sel), _response);
                                    }
                                }
                                else
                                {
                                    // The string is concatenated left to right, so the three '0'
                                    // chars are appended as text. For example, control id "P" and
                                    // option client id "O5" give "PO5000".
                                    string clientId = p.GetControlClientId() + opt.ClientId + '0' + '0' + '0';
                                    addPriceChangeEffectTarget(opt.Category, opt, p, clientId, _response);
                                }

                                // Stores the current price as the last price. The next build then
                                // reports a change only if the price moves again, and
                                // addPriceChangeEffectTarget has already used LastPrice for the
                                // preview.
                                opt.SyncLastPrice();
                            }
                        }
                    }
                    else if (item is UserCategory cat
                             && !cat.IsMultiSelect
                             && cat.SelectMode != CategorySelectMode.Popup)
                    {
                        _response.Add(cat, EffectTarget.ForNoneOption(cat));
                    }
                    // Added rule options are not synced here. appendPropertyValues calls SyncLast
                    // on added options once their selection has been processed with lists or
                    // candidates.
                    if (!(item is IRuleTarget ruleTarget && ruleTarget is UserRuleOption && ruleTarget.Added))
                        item.SyncLast();
                }
                // Clearing here means the next Build only sees elements touched after this one.
                changed.Clear();

                foreach (var cat in
                    from cat in cat_info.EnumCategories()
                    where cat.HasOptionDisplayState
                    select cat)
                {
                    // Required single-select categories that have a selection, and are neither
                    // runtime nor popup, get a target for every option measured against the first
                    // selection. All other categories get one target per existing selection.
                    bool eval_disp_states = cat.Required && cat.HasSelections && !cat.IsMultiSelect && !cat.IsRuntimeCategory && !cat.IsPopupCategory;

                    if (eval_disp_states)
                    {
                        Selection catFirstSel = cat.FirstSelection();

                        foreach (UserOption opt in cat.EnumOptions())
                        {
                            var eff = EffectTarget.ForOption(opt, catFirstSel);
                            _response.Add(cat, eff);
                        }
                    }
                    else
                    {
                        foreach (var sel in cat.EnumSelections())
                        {
                            var eff = EffectTarget.ForOption(sel.Option, sel);
                            _response.Add(cat, eff);
                        }
                    }
                }

                // Property values must be appended before tab state is computed, because
                // updateUserConfigTabs walks the effect groups this step creates.
                appendPropertyValues();

                //STEP 4: Get Tab header info
                updateUserConfigTabs();

                // For categories reported as affected, a target is kept only if its C is null, or
                // if it is an Option or Category target with the Apply action. Every other typed
                // target in that group is dropped.
                foreach (var affectedCat in affectedCatsBuilder.AffectedCategories)
                {
                    var fxIndex = _response.EffectTargetGroups.FirstIndexOf(fxg => string.Equals(fxg.CatId, affectedCat.ClientId, StringComparison.InvariantCulture));
                    if (fxIndex > -1)
                        _response.EffectTargetGroups[fxIndex].EffectTargets.RemoveAll(x => x.C != null && (x.C != EffectTargetType.Option && x.C != EffectTargetType.Category || x.Action != EffectTargetAction.Apply));
                }

                // Build the final list of affected categories to be set as response property.
                _response.AffectedCategoryClientIds = affectedCatsBuilder.AffectedCategories.Select(c => c.ClientId).ToList();

                // adding this property to hide the fix button, since it no longer serves any purpose
                _response.HideFixErrorsButton = !ExpSettings.Site.UserInterface.ToolBar.ShowFixErrorsButton;

                // The flags are only ever set to true here and are never cleared, so a response
                // that was already true stays true.
                if (_engine.HasErrors)
                {
                    _response.ErrorsExist = true;
                }

                if (_engine.IsChildConfig)
                    _response.IsChildConfig = true;

                _response.StatusBar = _engine.buildStatusBarText(false);
                _response.QuickActionBar = _engine.BuildQuickActionBarHTML();

                if (_engine.HasMessagesToDisplay)
                {
                    _response.HasDisplayMessages = true;
                    _response.CorrelationId = _engine.ChangeableProps.MsgResponseId;
                }

                if (_engine.IsRunningDeferredRules)
                    _response.IsRunningDeferredRules = true;

                _response.enableValidate = _engine.HasDeferredRulesInSelfOrChildren();

                // this was a surprising omission that resulted in our UI state being considered out-of-sync occasionally.
                _engine.CategoryOptionInfo.SyncLastState();
                _engine.Fps.ResetModifiedProps();

                return _response;
            }


            /// <summary>
            /// Looks up each group's category by client id and refreshes its config tab against the
            /// current category info. It then copies the tab's error and hidden state onto the
            /// group.
            /// </summary>
            private void updateUserConfigTabs()
            {
                foreach (var effGroup in _response.EffectTargetGroups)
                {
                    UserCategory cat = _engine.CategoryOptionInfo.GetCategoryByClientId(effGroup.CatId);
                    var configTab = cat.ConfigTab;
                    configTab.UpdateState(_engine.CategoryOptionInfo);

                    effGroup.TabIsError = configTab.IsError;
                    effGroup.TabIsHidden = configTab.IsHidden;
                }
            }

            /// <summary>
            /// Returns without adding anything for non-configurable categories. Otherwise every
            /// selection is cast to ConfigurableSelection, and Cast throws InvalidCastException if
            /// any selection is of another type.
            /// </summary>
            private static void populateConfigurableSelectionEffectTargets(EngineResponse response, UserCategory category)
            {
                if (!category.IsConfigurable)
                    return;

                foreach (var confSel in category.EnumSelections().Cast<ConfigurableSelection>())
                {
                    var eff = EffectTarget.ForOption(confSel.Option, confSel);
                    response.Add(category, eff);
                }
            }

            private static void addPriceChangeEffectTarget(IUserCategory cat, UserOption option, UserProperty priceProp, string clientId, EngineResponse response)
            {
                // V holds the formatted current price. OV holds the formatted previous price, and
                // is only filled when the property is previewable and not always hidden.
                var eff = new EffectTarget(EffectTargetType.Price, clientId, null) { V = priceProp.ApplyFormat(option.Price) };

                if (priceProp.IsPreviewable && !priceProp.IsAlwaysHidden)
                {
                    eff.OV = priceProp.ApplyFormat(option.LastPrice);
                }

                response.Add(cat, eff);
            }

            /// <summary>
            /// Popup categories emit one target per selection, built from sel.Option. Other
            /// categories emit a single target built from the option itself and its first
            /// selection, or a null selection when it has none.
            /// </summary>
            private static void addRuleOptionEffectTarget(UserOption option, EngineResponse response)
            {
                IUserCategory cat = option.Category;
                if (cat.IsPopupCategory)
                {
                    foreach (ISelection sel in option.EnumSelections())
                    {
                        // In self._response we add option to put in the AOV's set of changed options so aov populates properly
                        response.Add(cat, EffectTarget.ForOption(sel.Option, sel));
                    }
                }
                else
                {
                    ISelection sel = option.EnumSelections().FirstOrDefault();

                    // In self._response we add option to put in the AOV's set of changed options so aov populates properly
                    response.Add(cat, EffectTarget.ForOption(option, sel));
                }
            }

            /// <summary>
            /// Same shape as addRuleOptionEffectTarget, except that popup selections pass the
            /// option argument rather than sel.Option.
            /// </summary>
            private static void addRuleOptionEffectTarget2(UserOption option, EngineResponse response)
            {
                IUserCategory cat = option.Category;

                if (cat.IsPopupCategory)
                {
                    foreach (ISelection sel in option.EnumSelections())
                    {
                        // In self._response we add option to put in the AOV's set of changed options so aov populates properly
                        response.Add(cat, EffectTarget.ForOption(option, sel));
                    }
                }
                else
                {
                    ISelection sel = option.EnumSelections().FirstOrDefault();

                    // In self._response we add option to put in the AOV's set of changed options so aov populates properly
                    response.Add(cat, EffectTarget.ForOption(option, sel));
                }
            }

            /// <summary>
            /// Adds a Composition target for each composition that depends on this property,
            /// skipping any composition already in the response for the category. Nothing is added
            /// when there is no imaging manager or the list is null or empty.
            /// </summary>
            private void addCompositionEffectTargetsForPropChange(IUserCategory cat, string propId)
            {
                IList<Renlerio.Imaging.Lib.Model.Composition> allImageComposites = _imagingManager?.GetCompositionsAffectedByPropValue(cat.Id, propId);
                if (allImageComposites != null && allImageComposites.Count > 0)
                {
                    foreach (var composite in allImageComposites.Where(c => !_response.Contains(cat, EffectTargetType.Composition, c.Name) ))
                    {
                        var eff = new EffectTarget(EffectTargetType.Composition, composite.Name, null);
                        _response.Add(cat, eff);
                    }
                }
            }

            /// <summary>
            /// Unlike the property-change variant, this does not check for existing Composition
            /// targets before adding.
            /// </summary>
            private void addCompositionEffectTargetsForSelChange(IUserCategory cat, string optId, int selIndex)
            {
                IList<Renlerio.Imaging.Lib.Model.Composition> allImageComposites = _imagingManager?.GetCompositionsAffectedByOptionSelection(cat.Id, optId, selIndex);
                if (allImageComposites?.Count > 0)
                {
                    foreach (var composite in allImageComposites)
                    {
                        var eff = new EffectTarget(EffectTargetType.Composition, composite.Name, null);
                        _response.Add(cat, eff);
                    }
                }
            }

            /// <summary>
            /// The elapsed time is logged in the finally block, so it is written even when
            /// processing throws.
            /// </summary>
            private void appendPropertyValues()
            {
                Stopwatch sw = new Stopwatch();
                sw.Start();

                try
                {
                    IPropSheetCalc fps = _engine.Fps;
                    IUserCategoryOptionInfo catInfo = _engine.CategoryOptionInfo;
                    TimeZoneInfo tzi = UserState.Get(true).TimeZone;

                    // getLists forces display output even if no property row changed, for example
                    // for a new selection or a category with display state or a modified dynamic
                    // range. Selections are skipped only when getLists is false, ReplayChanges is
                    // off, and the selection has no modified rows.
                    foreach (Selection sel in catInfo.EnumSelections())
                    {
                        IUserCategory cat = sel.Category;

                        // determine if there's property activity to process
                        bool getLists = cat.HasVisCalc || sel.IsNewSelection || cat.HasOptionDisplayState || cat.HasChildControlDisplayState || (cat.HasActiveDynamicMinMaxRange && cat.IsAnyDynamicRangeModified);
                        var selectionModifiedProps = fps.GetModifiedRowsForSelection(sel);
                        if (!(getLists || _response.ReplayChanges) && !selectionModifiedProps.Any())
                            continue;

                        // add composition values for new selections
                        IUserOption opt = sel.Option;
                        if (sel.IsNewSelection)
                        {
                            addCompositionEffectTargetsForSelChange(cat, opt.Id, sel.GetSelectionIndex());
                        }

                        // loop over the range of rows in the cat prop sheet
                        var (candidate, isOptionGridVisible, recalcSelection) = appendPropertyValuesForSelection(cat, sel, selectionModifiedProps, tzi);

                        // HasVisCalc is overwritten with this pass's candidate result. A category
                        // with no override rows therefore stops forcing getLists on later builds.
                        if (getLists || candidate)
                        {
                            // things changed, output display values
                            cat.HasVisCalc = candidate;
                            // The option-grid target is added only when the selection is new, or
                            // when its category-state, option-state or any property display-state
                            // row changed. The grid is hidden unless at least one processed
                            // property was not hidden.
                            if (recalcSelection)
                            {
                                var dispEff = new EffectTarget(EffectTargetType.OptionGrid, sel.ClientId, null) { State = isOptionGridVisible ? ClientDisplayState.Enabled : ClientDisplayState.Hidden };

                                if (cat.HasOptionDisplayState)
                                {
                                    // A fully or property-locked option makes the props
                                    // FullyLocked. Failing that, a locked or property-locked
                                    // category makes them PartiallyLocked. Otherwise they are
                                    // Unlocked.
                                    dispEff.LockProps = sel.DisplayState == ClientDisplayState.OptionFullyLocked || sel.DisplayState == ClientDisplayState.OptionPropertyLocked ? LockingState.FullyLocked :
                                        cat.DisplayState == ClientDisplayState.CategoryPropertyLocked || cat.DisplayState == ClientDisplayState.CategoryLocked ? LockingState.PartiallyLocked : LockingState.Unlocked;
                                }

                                if (cat.HasChildControlDisplayState)
                                {
                                    dispEff.ChildControlState = sel.ChildControlDisplayState;
                                }

                                _response.Add(cat, dispEff);
                            }

                            if (opt.Added)
                            {
                                opt.SyncLast();
                            }
                        }
                    }

                }
                finally
                {
                    sw?.Stop();

                    Log.WriteDiagIf(DiagMask.Warning, $"appendPropertyValues took {sw.ElapsedMilliseconds} ms");
                }
            }

            // PropSheetInfo only needs to know about row and column count, changed values
            // PropSheetCalc only needs to know about the current values, computed values, etc.
            private (bool candidates, bool isOptionGridVisible, bool recalcSelection) appendPropertyValuesForSelection(
                IUserCategory cat, 
                Selection sel, 
                ICollection<(int row, int col)> selectionModifiedProps,
                TimeZoneInfo tzi)
            {
                // Only the row indices of the modified cells matter here. A change on the
                // category-state formula row or the option-state row forces the option grid to be
                // recalculated.
                bool catStateChanged = selectionModifiedProps.Any(x => x.row == sel.Category.PropSheetInfo.CatStateFormulaRow);
                bool optionStateChanged = selectionModifiedProps.Any(x => x.row == sel.Category.PropSheetInfo.OptionStateRow);
                VisCalc visCalc = _engine.VisCalc;
                string encodedListId = string.Empty;
                var propSheetInfo = cat.PropSheetInfo; // Actual PropSheet() object
                var fps = _engine.Fps;
                var catInfo = _engine.CategoryOptionInfo;
                var retVal = (candidates: false, isOptionGridVisible: false);
                bool recalcSelection = sel.IsNewSelection || catStateChanged || optionStateChanged;
                
                // r is also moved forward inside the body past each flagged companion row.
                // Example: at row 10 with value-override, error and lock flags, r becomes 11, the
                // error is read from 12, and the display state from 13. The loop then resumes at
                // 14.
                for (int r = propSheetInfo.FirstPropRow; r <= propSheetInfo.LastPropRow; ++r)
                {
                    string propId = fps.GetPropId(r);

                    // Composition updates are raised for any modified row before the skip-flag and
                    // hidden-property checks. They therefore happen even for rows that produce no
                    // property target.
                    bool isCompositionAffected = selectionModifiedProps.Any(x => x.row == r);
                    if (isCompositionAffected)
                    {
                        addCompositionEffectTargetsForPropChange(cat, propId);
                    }
                    
                    // The clientId and all flags below are read while r still points at the
                    // property row, before any companion rows are consumed.
                    if (fps.HasFlag(r, SkipRowFlag))
                        continue;

                    string clientId = fps.GetClientPropertyControlId(sel, r);
                    bool hasOverride = fps.HasFlag(r, OverrideFlag);
                    bool hasValueOverride = fps.HasFlag(r, ValueOverrideFlag);
                    bool hasOverrideValue = hasValueOverride && fps.HasOverrideValue(r, sel.Col);
                    // A range is looked up only when the category has an active dynamic min/max.
                    // It counts as modified only if it has a property lookup and reports
                    // IsModified.
                    NumericRange<double> range = cat.HasActiveDynamicMinMaxRange ? cat.GetRange(propId, sel) : null;
                    bool isDynamicRangeModified = range != null && range.HasPropertyLookup && range.IsModified;

                    UserProperty prop = catInfo.GetProperty(cat.Id, propId);
                    if (prop?.IsAlwaysHidden == true)
                        continue;

                    object newValue = _engine.GetPropValue(sel, r);
                    bool hasListChanged = false;
                    bool hasDynamicQueryChanged = false;

                    bool hasTempListId = fps.HasAnyFlag(r, TemplateListFlags);
                    bool hasIsEditableFlag = fps.HasFlag(r, EditableListFlag);

                    // Template lists, the unbind flag or a value override mean the value is
                    // formatted by data type later on, instead of going through
                    // CleanupStaticValueForDisplay.
                    bool hasUnbindRunTimeList = (hasTempListId || fps.HasFlag(r, UnbindFlag)) || hasValueOverride;

                    // Check for list ID first.
                    if (hasIsEditableFlag)
                    {
                        // pull any template-list-based flags out of the calc propsheet, if they exist
                        string origListId = visCalc.GetList(clientId);
                        // The list is treated as changed when the selection is new, when no list
                        // was recorded for this control, or when the encoded id differs from the
                        // one stored by visCalc.SetList on an earlier build.
                        encodedListId = sel.GetScriptEncodedListId(fps, r);

                        hasListChanged = sel.IsNewSelection || origListId == null || encodedListId != origListId;
                    }

                    bool hasErrorFlag = fps.HasFlag(r, ErrorValueFlag);
                    bool hasLock = fps.HasFlag(r, DisplayStateFlag);
                    bool hasEntityQuery = fps.HasFlag(r, EntityQueryFlag);
                    bool hasEQuery = fps.HasFlag(r, EntityQueryBeginFlag);

                    // The value-override data sits in the row after the property, so it is stepped
                    // over before the error, lock and entity-query rows are read.
                    if (hasValueOverride)
                        ++r;

                    // The && and ?: operators make each ++r run only when its flag is set. The
                    // order error, display state, entity query, then entity-query begin must match
                    // the layout of the sheet rows.
                    bool isError = hasErrorFlag && sel.GetPropBoolean(fps, ++r);
                    bool hasErrorChange = hasErrorFlag && selectionModifiedProps.Any(x => x.row == r);
                    ClientDisplayState displayState = hasLock ? sel.GetPropertyDisplayState(fps, ++r) : ClientDisplayState.Enabled;
                    bool hasDisplayStateChange = hasLock && selectionModifiedProps.Any(x => x.row == r);
                    bool propHidden = displayState == ClientDisplayState.Hidden;
                    string entityQueryId = hasEntityQuery ? sel.GetPropText(fps, ++r) : null;
                    
                    if (hasEQuery)
                        ++r;

                    // The grid counts as visible once any property that reaches this point is not
                    // hidden.
                    retVal.isOptionGridVisible = retVal.isOptionGridVisible || !propHidden;
                    if (hasDisplayStateChange)
                    {
                        recalcSelection = true;
                    }

                    if (hasTempListId & hasEntityQuery)
                    {
                        // A new entity-query id, or a new selection, replaces encodedListId with
                        // the query id and marks the dynamic query as changed.
                        string origDynamicQuery = visCalc.GetDynamicQuery(clientId);
                        if (entityQueryId != origDynamicQuery || sel.IsNewSelection)
                        {
                            encodedListId = entityQueryId;
                            hasDynamicQueryChanged = true;
                        }
                    }

                    bool sendPropValue = false;
                    // Only non-empty values bound to an editable list or a runtime query list are
                    // checked. A value missing from its list is sent and is also flagged as an
                    // error through isError.
                    if ((hasIsEditableFlag || entityQueryId != null && hasTempListId) && !string.IsNullOrEmpty(newValue?.ToString()))
                    {
                        var newValueString = getPropStringValue(newValue, prop, fps, tzi);

                        if (hasIsEditableFlag)
                            sendPropValue = !CompatEngineCache.IsInDependentList(_engine.PublishSetId, encodedListId, newValueString) && (!prop.IsOverridable || hasOverrideValue);
                        else if (entityQueryId != null && hasTempListId)
                            sendPropValue = !isInRuntimeList(fps, entityQueryId, newValueString);

                        isError |= sendPropValue;
                    }

                    if (hasOverride)
                    {
                        retVal.candidates = true;
                    }

                    // Rows with nothing new are skipped, but they are still counted toward grid
                    // visibility and candidates. During undo every remaining row is emitted.
                    if (!_engine.Graph.IsUndoInProgress && !sel.IsNewSelection && !hasDisplayStateChange && !hasErrorChange && !isError && !isCompositionAffected
                            && !isDynamicRangeModified && !hasListChanged && !hasDynamicQueryChanged && !(hasOverride & hasOverrideValue))
                    {
                        continue;
                    }

                    // After the target is built, the modified range is reset, so the same range
                    // change is not reported again on the next build.
                    EffectTarget ppsEff = cat.HasActiveDynamicMinMaxRange ? EffectTarget.ForRange(prop, clientId, range) : EffectTarget.ForProperty(prop, clientId, sel);
                    if (isDynamicRangeModified)
                        range.Reset();

                    bool processStateData = hasDisplayStateChange || sel.IsNewSelection;
                    // The value is only sent for new selections, display-state changes,
                    // composition-affected rows or list and query changes. Otherwise
                    // ShouldSkipValue tells the client to keep what it shows. Hidden properties
                    // get an empty value.
                    if ((isCompositionAffected || processStateData || sel.IsNewSelection) || hasDynamicQueryChanged || hasListChanged)
                    {
                        if (!propHidden)
                        {
                            var ctx = new PropertyRenderContext(cat.Id, sel.Option.Id, sel.InstanceId);
                            if (hasUnbindRunTimeList)
                            {
                                // For a null value, BlankIsNull properties send null. Other
                                // properties send "False" for Boolean and an empty string for
                                // everything else.
                                if (newValue == null)
                                {
                                    if (prop.Nullability == PropertyNullability.BlankIsNull)
                                    {
                                        ppsEff.V = null;
                                    }
                                    else
                                    {
                                        ppsEff.V = PropertyDataType.Boolean == prop.DataType ? false.ToString() : string.Empty;
                                    }
                                }
                                else
                                {
                                    // Boolean values are sent as their ToString text. String
                                    // values with an HTML-element format are re-rendered with the
                                    // general text format, while other strings are formatted and
                                    // then HTML-encoded. All remaining types are just formatted.
                                    ppsEff.V =
                                        PropertyDataType.Boolean == prop.DataType ? newValue.ToString() :
                                            PropertyDataType.String == prop.DataType ? 
                                                (prop.InternalFormat is TextHtmlElementPropertyFormat ? prop.ApplyFormat(newValue, new TextGeneralPropertyFormat(), ctx) : HttpUtility.HtmlEncode(prop.ApplyFormat(newValue, (PropertyFormatBase)null, ctx))) : 
                                                prop.ApplyFormat(newValue, (PropertyFormatBase)null, ctx);
                                }
                            }
                            else if (newValue != null)
                            {
                                ppsEff.V = UIControlFormatterHelper.CleanupStaticValueForDisplay(newValue, prop, ctx, _engine);
                            }
                        }
                        else
                        {
                            ppsEff.V = string.Empty;
                        }
                    }
                    else
                    {
                        ppsEff.ShouldSkipValue = true;
                    }

                    if (processStateData)
                    {
                        ppsEff.State = displayState;
                    }

                    ppsEff.Err = isError;

                    if (hasDynamicQueryChanged && hasEntityQuery)
                    {
                        //needed to refresh the options from the query when the query changes, got removed when the query was made dynamic,
                        //this is a quick calculation and not alone should not affect the performance
                        if (hasTempListId)
                        {
                            // Picker display mode gets no inline list. For other modes, the cached
                            // query result supplies the list, defaulting to "[]", along with its
                            // headers and column metadata.
                            if (prop.DisplaySettings?.ListSettings?.DisplayMode != PropertyListDisplayMode.Picker)
                            {
                                var cachedList = fps.GetCachedDynamicQueryResult<RuntimeListCacheItem>(entityQueryId);
                                if (cachedList != null)
                                {
                                    ppsEff.List = cachedList.JSList ?? "[]";
                                    ppsEff.ListHeaders = cachedList.JSHeaders;
                                    ppsEff.ListMetadata = JavascriptWriter.GetArrayRaw(cachedList.GetColumnMetadata().ToArray());
                                }
                            }
                        }
                    }

                    // we need update new list instead of last list when changed
                    else if (hasListChanged)
                    {
                        // Sends the name of the compiled list variable for the new list id, so the
                        // client binds to the updated list rather than the last one.
                        ppsEff.List = ListCompilerInfo.GetListVariableName(_engine.PublishSetId, encodedListId);
                    }

                    if (hasOverride && hasOverrideValue)
                    {
                        ppsEff.Overridden = true;
                    }

                    // Recording the list and query ids here is what lets the next build detect
                    // changes at the GetList and GetDynamicQuery comparisons.
                    if (hasIsEditableFlag)
                        visCalc.SetList(clientId, encodedListId);

                    if (hasEntityQuery)
                        visCalc.SetDynamicQuery(clientId, entityQueryId);

                    _response.Add(cat, ppsEff);
                }
                return (retVal.candidates, retVal.isOptionGridVisible, recalcSelection);
            }

            /// <summary>
            /// Returns false when no cached result exists for the list id, so such values are
            /// treated as outside the list.
            /// </summary>
            private static bool isInRuntimeList(IPropSheetCalc fps, string listId, string value)
            {
                var cachedList = fps.GetCachedDynamicQueryResult<RuntimeListCacheItem>(listId);
                if (cachedList != null)
                {
                    if (cachedList.IsValueInList(value))
                        return true;
                }
                return false;
            }

            /// <summary>
            /// Null becomes an empty string. Strings with a date/time format are parsed as UTC and
            /// kept in UTC if the property's row has the serial flag; otherwise they are converted
            /// to the user's time zone. The result is written in the sortable "s" pattern, for
            /// example 10:30 UTC becomes 05:30 in a zone five hours behind. DateTime.Parse throws
            /// on text it cannot parse.
            /// </summary>
            private static string getPropStringValue(object newValue, UserProperty p, IPropSheetCalc fps, TimeZoneInfo tzi)
            {
                string value;
                if (newValue == null)
                {
                    value = string.Empty;
                }
                else if (p.HasFormat && p.InternalFormat is NumberDateTimePropertyFormat && newValue is string localTimeDateString)
                {
                    // AssumeUniversal together with AdjustToUniversal gives a DateTime of kind
                    // Utc, which ConvertTimeFromUtc accepts.
                    var utcTime = DateTime.Parse(localTimeDateString, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);

                    newValue = fps.HasFlag(p.Row, TimePropSerialFlag) ? utcTime : TimeZoneInfo.ConvertTimeFromUtc(utcTime, tzi);
                    value = ((DateTime)newValue).ToString("s");
                }
                else
                {
                    value = newValue.ToString();
                }

                return value;
            }
        }

        private static partial class ConfigurationLoader
        {
            /// <summary>
            /// Property sheets for the XML are queued before parsing. Engine processing runs only
            /// after a successful parse, and gets the deferred-rule syntax ids and messages that
            /// the parser collected. Any exception is logged and reported as false.
            /// </summary>
            internal static bool Load(
                CompatEngine rootEngine, string lineItemXml, bool includeHierarchyRecalc, bool runOnEditRules = true)
            {
                List<string> deferredRulesSyntaxIds = new List<string>();
                ConfigurationParserMessageSet messages = new ConfigurationParserMessageSet();
                enqueueConfigPropSheets(rootEngine.Graph.PropSheetPoolProxy, lineItemXml);

                try
                {
                    IConfigParserEngineProxy engineProxy = new ConfigParserEngineProxy(rootEngine);
                    ConfigurationParser configParser = new ConfigurationParser(engineProxy, deferredRulesSyntaxIds, messages, true);

                    bool configLoadSucceeded = configParser.Parse(lineItemXml);
                    if (configLoadSucceeded) 
                    {
                        processEngines(rootEngine, includeHierarchyRecalc, deferredRulesSyntaxIds, messages, runOnEditRules);
                    }
                    return configLoadSucceeded;
                }
                catch (Exception e)
                {
                    Log.WriteException(e, "Error loading Configuration.");
                    return false;
                }
                finally
                {
                    // Runs on success, on failure and after exceptions, so pooled sheets queued
                    // for this load but left unused are always released.
                    rootEngine.Graph.PropSheetPoolProxy.ReleaseUnused();
                }
            }
        }
    }
}
