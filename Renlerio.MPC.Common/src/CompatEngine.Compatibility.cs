/*
 * Decides which compatibility rules to run after configuration changes, runs them and applies
 * their effects. UpdateCompatibility is the main entry: it recalculates, settles min/max ranges
 * and dynamic lists, and queues changed rule options into _fwChain. runRules then picks rules by
 * comparing each formula's new result with the last recorded one, and runRuleEffects fires rule
 * effects, repeating while the forward chain still has work. compatibilityCheck validates the
 * whole configuration, and fixCompatibilityErrorsImpl brings targets and required categories into
 * line with the rules while _isFixing is set. The methods share _fwChain, _currFormulaState,
 * _inRuleEffects, _isFixing and _suppressRecalc, so the order in which they set and clear these
 * flags matters.
 */
#define CALCDEBUG
#define Send_Spew_to_History

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using Renlerio.Core.Utility;
using Renlerio.Common;
using Renlerio.Common.Configuration.Settings;
using Renlerio.Common.Utility;
using Renlerio.MPC.Common.CalcEngine;
using Renlerio.MPC.Common.Rules;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.StateManagement.Undo;
using Renlerio.Common.Messaging;

namespace Renlerio.MPC.Common
{
    public sealed partial class CompatEngine : IDisposable, ICompatEngine
    {
        private void runRules()
        {
            Debug.WriteLine("runRules");

            Spew.WriteLine(() => $"cc runRules");
            // The Spew arguments are lambdas, so the interpolated strings are built only when Spew
            // invokes them.
            Spew.WriteLine(() => $"cc === [{SSeriesId}] runRules() - (IsRunningDeferredRules, _hasRunDeferredRules)={(IsRunningDeferredRules, _hasRunDeferredRules)}");

            RuleSet rulesToRun;
            // The flag is set before calcFirstTimeDeferredRuleRun is called, so the first-time
            // deferred set is built at most once. Every later call, including a nested one, takes
            // the normal formula-comparison path.
            if (IsRunningDeferredRules && !_hasRunDeferredRules)
            {
                _hasRunDeferredRules = true;
                Spew.WriteLine(() => $"cc === [{SSeriesId}] runRules() - calling calcFirstTimeDeferredRuleRun()");
                rulesToRun = calcFirstTimeDeferredRuleRun();
            }
            else
            {
                Spew.WriteLine(() => $"cc === [{SSeriesId}] runRules() - calling calcRulesToRun()");
                rulesToRun = calcRulesToRun();
            }
            // Materialised once so the logged list and the loop below see the same sequence of
            // rules.
            var rulesList = rulesToRun.EnumRules(false).ToList();
            Spew.WriteLine(() => $"cc === [{SSeriesId}] runRules() - rulesList(count:{rulesList.Count}): {string.Join(", ", rulesList.Select(r => r.Id))}");
            foreach (UserRule rule in rulesList)
                rule.Run(UserState);

            // rulesToRun is the shared set prepared from _rulesToRun through RuleMgr.PrepForAdd.
            // Clearing it here lets the next call start empty instead of re-running this batch.
            rulesToRun.Clear();
        }

        /// <summary>
        /// Calculate which rules are to be run this time around, based on
        /// the status of the formulas attached to rules on which the rule
        /// to be run depends.  if a particular formula value is the same
        /// as it was when it was the last time it was run, there's no need
        /// to run the rules that Affect the same rule as it.
        /// </summary>
        /// <returns>The calculated rule list.</returns>
        private RuleSet calcRulesToRun()
        {
            // getRuleResults returns one nullable result per formula. It is indexed in step with
            // RuleFormulas and _currFormulaState, so all three must have the same length
            // (compatibilityCheck with init set fills _currFormulaState this way).
            var newFormulaStates = getRuleResults();

            Spew.WriteLine(() => $"cc === [{SSeriesId}] calcRulesToRun() - newFormulaStates[{newFormulaStates.Length}]: {string.Join(", ", newFormulaStates.Select(s => s.HasValue ? s.Value.ToString() : "(null)"))}");

            var defnRulesToRun = RuleMgr.PrepForAdd(_defRulesToRun);
            var rulesToRun = RuleMgr.PrepForAdd(_rulesToRun);

            Spew.WriteLine(() => $"cc === [{SSeriesId}] calcRulesToRun() - RuleFormulas[{RuleFormulas.Count}]:  {string.Join(", ", RuleFormulas.Select(r => r.Key))}");

            for (int i = 0; i < RuleFormulas.Count; i++)
            {
                Spew.WriteLine(() => $"cc === [{SSeriesId}] calcRulesToRun() - #{i}:{RuleFormulas[i].Id} - _currFormulaState[i].HasValue={_currFormulaState[i].HasValue}, _currFormulaState[i]={_currFormulaState[i]}, newFormulaStates[i]={newFormulaStates[i]} => add? {!_currFormulaState[i].HasValue || _currFormulaState[i] != newFormulaStates[i]}");

                // A formula counts as changed if it has no recorded state yet, or if its lifted
                // comparison differs. For example, recorded null means add; true then true means
                // skip; true then false, or true then null, means add.
                if (!_currFormulaState[i].HasValue || _currFormulaState[i] != newFormulaStates[i])
                {
                    // Definition rules affected by a changed formula are collected separately.
                    // They are forward-chained below rather than run.
                    var druleset = RuleMgr[RuleFormulas[i].AffectsDefn];
                    Spew.WriteLine(() => $"cc === [{SSeriesId}] calcRulesToRun() - adding defnRulesToRun[{druleset.Count}]:  {string.Join(", ", druleset.Select(r => r.Key))}");
                    defnRulesToRun.Add(druleset);

                    var prevFormulaState = _prevFormulaState?[i];
                    var newFormulaState = newFormulaStates[i];
                    Spew.WriteLine(() => $"cc === [{SSeriesId}] calcRulesToRun() - prevFormulaState={(prevFormulaState.HasValue ? prevFormulaState.Value.ToString() : "(null)")}, newFormulaState={(newFormulaState.HasValue ? newFormulaState.Value.ToString() : "(null)")}");
                    // In deferred mode, a rule that is an active premise is kept only if the
                    // formula result differs from _prevFormulaState. If _prevFormulaState is null,
                    // prevFormulaState is null, so any non-null new result keeps the rule. Outside
                    // deferred mode, every affected rule is kept.
                    var affectedRules = RuleMgr[RuleFormulas[i].Affects].Where(kvp => !IsRunningDeferredRules || !kvp.Value.IsActivePremise || newFormulaState != prevFormulaState)
                                                                        .ToList();
                    Spew.WriteLine(() => $"cc === [{SSeriesId}] calcRulesToRun() - adding affectedRules[{affectedRules.Count}]:  {string.Join(", ", affectedRules.Select(r => r.Key))}");
                    rulesToRun.AddRange(affectedRules.Select(r => r.Value));
                }
                // The new result is stored whether or not it changed, so the next call compares
                // against this pass.
                _currFormulaState[i] = newFormulaStates[i];
                Spew.WriteLine(() => $"cc === [{SSeriesId}] calcRulesToRun() - _currFormulaState[{_currFormulaState.Length}]:  {string.Join(", ", _currFormulaState.Select(f => f.HasValue ? f.Value.ToString() : "(null)"))}");
                Spew.WriteLine(() => $"cc === [{SSeriesId}] calcRulesToRun() - newFormulaStates[{newFormulaStates.Length}]:  {string.Join(", ", newFormulaStates.Select(f => f.HasValue ? f.Value.ToString() : "(null)"))}");
            }

            Spew.WriteLine(() => $"cc === [{SSeriesId}] calcRulesToRun() - _fwChain[{_fwChain.Count}]:  {string.Join(", ", _fwChain.Select(f => f.Id))}");

            // Options queued by UpdateCompatibility add their own affected rules. A rule category
            // adds its rules only when its selection changed, or while deferred rules are running.
            foreach (UserOption fwOption in _fwChain)
            {
                UserRuleOption userRuleOption = fwOption as UserRuleOption;
                UserRuleCategory userRuleCat = fwOption.Category as UserRuleCategory;
                if (userRuleOption != null)
                {
                    rulesToRun.Add(RuleMgr[userRuleOption.Affects]);
                }
                if (userRuleCat != null)
                {
                    if (userRuleCat.SelChange || IsRunningDeferredRules)
                        rulesToRun.Add(RuleMgr[userRuleCat.Affects]);
                }
            }
            // Cleared so options already handled are not processed again on the next pass.
            _fwChain.Clear();

            // Each collected definition rule forward-chains from depth 0. This can feed the chain
            // structures read on later passes.
            foreach (UserDefRule defRule in defnRulesToRun.EnumRules(false).Cast<UserDefRule>())
            {
                defRule.FWChain(0);
            }
            defnRulesToRun.Clear();
            // Rules gathered under _fwChainRules are added after the formula and forward-chain
            // rules.
            rulesToRun.Add(RuleMgr[_fwChainRules]);

            Spew.WriteLine(() => $"cc === [{SSeriesId}] calcRulesToRun() - returning:  rulesToRun[{rulesToRun.Count}]:  {string.Join(", ", rulesToRun.Select(r => r.Key + " -> " + r.Value.Id))}");
            return rulesToRun;
        }

        /// <summary>
        /// Builds the first deferred batch: every rule in CategoryOptionInfo flagged deferred that
        /// has not run yet. Formula states are not consulted.
        /// </summary>
        private RuleSet calcFirstTimeDeferredRuleRun()
        {
            RuleSet rulesToRun = RuleMgr.PrepForAdd(_rulesToRun);
            rulesToRun.AddRange(CategoryOptionInfo.EnumRules(null).Where(r => r.IsDeferred && !r.HasRun));
            return rulesToRun;
        }

        /// <summary>
        /// Re-calculates user state relationships object
        /// </summary>

        private void recalc()
        {
            // While recalculation is suppressed, the request is only recorded in
            // _hasPendingRecalc, so the recalculation can happen once suppression ends.
            if (_suppressRecalc)
            {
                _hasPendingRecalc = true;
                return;
            }
            _fps.Recalculate();
        }

        /// <summary>
        /// Updates the compatibility state for all options for which compatibility
        /// rules exist.
        /// </summary>
        internal void UpdateCompatibility(IList<UserOption> options = null, bool postpone = false, int recursionLevel = 0)
        {
            // Does nothing before loading finishes or while recalculation is delayed for a
            // multi-option add.
            if (!LoadComplete || _isDelayingRecalcForMultiOptionAdd) return;

            Debug.WriteLine(string.Format("Update Compatibility {0} {1} {2}", options == null ? "" : string.Format("options[{0}]", options.Count), postpone, _inRuleEffects));

            Spew.WriteLine(() => "cc " + string.Format("Update Compatibility {0} {1} {2}", options == null ? "" : string.Format("options[{0}]", options.Count), postpone, _inRuleEffects));

            // A full recalculation, min/max settling and list check happen unless this is a call
            // for specific options made from inside rule effects. The null-options call made by
            // runRuleEffects still recalculates here.
            if (options == null || !_inRuleEffects)
            {
                recalc();
                updateMinMax();
                listCheck();
            }

            if (options != null)
            {
                foreach (UserOption option in options)
                {
                    Debug.WriteLine(string.Format("Update Compatibility for Option {0} {1} {2}", option.Id, postpone, _inRuleEffects));
                    Spew.WriteLine(() => "cc " + string.Format("Update Compatibility for Option {0} {1} {2}", option.Id, postpone, _inRuleEffects));

                    // Determine if the option or its category belongs to at least one option rule.
                    // If not, no need to call FWChain.

                    if (option is UserRuleOption || option.Category is UserRuleCategory)
                    {
                        var userRuleOption = option as UserRuleOption;
                        var userRuleCat = option.Category as UserRuleCategory;

                        // A rule option forward-chains the definition rules it affects. A rule
                        // category does this only when its selection changed.
                        if (userRuleOption != null)
                        {
                            foreach (UserDefRule defRule in RuleMgr[userRuleOption.AffectsDefn].EnumRules(false).Cast<UserDefRule>())
                                defRule.FWChain(0);
                        }

                        if (userRuleCat != null)
                        {
                            if (userRuleCat.SelChange)
                                foreach (UserDefRule defRule in RuleMgr[userRuleCat.AffectsDefn].EnumRules(false).Cast<UserDefRule>())
                                    defRule.FWChain(0);
                        }

                        // Options already waiting in _fwChain have their definition rules chained
                        // again, so they take account of the option just added. Each option is
                        // appended after that step.
                        foreach (UserOption fwOption in _fwChain)
                        {
                            userRuleOption = fwOption as UserRuleOption;
                            userRuleCat = fwOption.Category as UserRuleCategory;

                            if (userRuleOption != null)
                            {
                                foreach (UserDefRule defRule in RuleMgr[userRuleOption.AffectsDefn].EnumRules(false).Cast<UserDefRule>())
                                    defRule.FWChain(0);
                            }

                            if (userRuleCat != null)
                            {
                                if (userRuleCat.SelChange)
                                    foreach (UserDefRule defRule in RuleMgr[userRuleCat.AffectsDefn].EnumRules(false).Cast<UserDefRule>())
                                        defRule.FWChain(0);
                            }
                        }
                        _fwChain.Add(option);
                    }
                }
            }

            Spew.WriteLine(() => $"cc === [{SSeriesId}] UpdateCompatibility() - _inRuleEffects={_inRuleEffects}, postpone={postpone} => run more? {!_inRuleEffects && !postpone}");

            // Inside rule effects (where _inRuleEffects is set), or when postponed, options are
            // only queued; the rules run on a later call.
            if (!_inRuleEffects && !postpone)
            {
                runRules();

                Spew.WriteLine(() => $"cc === [{SSeriesId}] UpdateCompatibility() - _isFixing={_isFixing}");

                // Effects are not fired while the error-correction pass in
                // fixCompatibilityErrorsImpl is active. That pass calls runRuleEffects itself.
                if (!_isFixing)
                    runRuleEffects();

                var oldErr = _hasErrors;
                bool errorStatus = UpdateErrorStatus();
                Spew.WriteLine(() => $"cc === [{SSeriesId}] UpdateCompatibility() - UpdateErrorStatus()={errorStatus}");
                var shesp = setHasErrorsSystemProp(oldErr);

                Spew.WriteLine(() => $"cc === [{SSeriesId}] UpdateCompatibility() - shesp={shesp}, recursionLevel={recursionLevel} => recurse? {shesp && recursionLevel < 5}");

                // If setting the has-errors system property reports true, the whole update runs
                // again, up to recursion level 4. That allows six calls in all. For example,
                // levels 0 to 4 each recurse, and level 5 falls to the else branch.
                if (shesp && recursionLevel < 5)
                {
                    UpdateCompatibility(options, postpone, recursionLevel + 1);
                }
                else
                {
                    // A final recalculation, then rule messages that no longer apply are removed,
                    // checked against every rule in CategoryOptionInfo.
                    recalc();
                    _messageSet.RemoveInapplicableRuleMessages(CategoryOptionInfo.EnumRules(null).Cast<UserRule>());
                }
            }

            // Display states are refreshed under the same condition as the initial recalculation,
            // but only when the call is not postponed.
            if ((options == null || !_inRuleEffects) && !postpone)
            {
                updateDisplayStates();
            }

            Spew.WriteLine(() => $"cc === [{SSeriesId}] UpdateCompatibility() - returning");
        }

        /// <summary>
        /// Examines price rules, and calculates prices as appropriate for those target
        /// options for which price rules apply.
        /// </summary>
        /// <returns>Returns <b>true</b> if at least one price was alteredp, <b>false</b> otherwise.</returns>
        private bool runComboPriceRules()
        {
            // _priceRulesTargets holds the ids of options queued for price evaluation. Ids no
            // longer found are skipped, and the queue is emptied once all have been processed.
            if (_priceRulesTargets.Count == 0) return false;

            bool ret = false;
            foreach (var optionId in _priceRulesTargets)
            {
                var option = CategoryOptionInfo.GetOptionById(optionId);
                // |= keeps the result true once any option's price changed. Every option is still
                // evaluated.
                if (option != null) ret |= evalPriceRuleForOption(option);
            }
            _priceRulesTargets.Clear();
            return ret;
        }

        private bool evalPriceRuleForOption(UserOption option)
        {
            bool valueHasChanged = false;
            UserProperty price = option.Category.GetProperty("Price");
            // Only read-only prices are driven by combo price rules. An editable price is left to
            // the user and reports no change.
            if (!price.IsEditable)
            {
                List<PriceRuleInfo> priceRules;
                if (ComboPriceEngine.IsPriceRuleTarget(option.Id, out priceRules))
                {
                    bool foundMatch = false;
                    foreach (PriceRuleInfo rule in priceRules)
                    {
                        Debug.Assert(rule.Options.Count >= 0);
                        // A rule matches when every option id it lists is currently selected,
                        // because Except leaves nothing. For example, rule {A,B} with selections
                        // {A,B,C} matches, while {A,D} does not. A rule listing no options matches
                        // whenever it is reached.
                        bool hasMatch = !(rule.Options.Except(CategoryOptionInfo.EnumSelections().Select(s => s.Id)).Any());
                        if (hasMatch)
                        {
                            valueHasChanged |= setPrice(option, rule.Price, price.Row);
                            foundMatch = true;
                            // The first matching rule in list order sets the price, and later
                            // rules are ignored.
                            break;
                        }
                    }
                    if (!foundMatch)
                    {
                        // If no rule matches, the price is set back to the option's list price.
                        valueHasChanged |= setPrice(option, option.ListPrice, price.Row);
                    }
                    // The option is marked touched whenever it is a price rule target, whether or
                    // not its price changed.
                    AddTouchedItem(option);
                }
            }
            return valueHasChanged;
        }
        private void listCheck()
        {
            bool recalcRequired = false;
            foreach (UserCategory category in CategoryOptionInfo.EnumCategories())
            {
                // In a category with a dynamic list, every selection is checked. Elsewhere, only
                // new selections are checked.
                bool checkAllOptionsInCat = category.HasDynamicList;
                foreach (Selection selection in category.EnumSelections())
                {
                    // If category has a dynamic list, then check all options.
                    // Otherwise, if the the option has set or reset (or this is 
                    // the first config check after load), check it.
                    if (checkAllOptionsInCat || selection.IsNewSelection)
                    {
                        if (selection.CheckDynamicListValues(_fps, PublishSetId))
                        {
                            recalcRequired = true;
                        }
                    }
                }
            }
            // At most one recalculation is done, after all categories have been checked.
            if (recalcRequired)
                recalc();
        }

        internal bool UpdateRangeConstraints(IUserCategory cat, NumericRange<double> range, Selection sel = null)
        {
            bool updated = false;
            Constraint<double> minConstraint = range.GetMinConstraint();
            Constraint<double> maxConstraint = range.GetMaxConstraint();

            // |= on bools evaluates both sides, so the max constraint is updated even when the min
            // constraint already changed.
            updated |= updateConstraint(cat, minConstraint, sel);
            updated |= updateConstraint(cat, maxConstraint, sel);
            return updated;
        }

        /// <summary>
        /// Resolves a constraint that refers to a property ([Cat.Prop], or [.Prop] in the given
        /// category) to that property's current value. A relative reference reads the selection's
        /// column, any other the category value column. Returns true if the value changed.
        /// </summary>
        private bool updateConstraint(IUserCategory cat, Constraint<double> constraint, Selection sel)
        {
            // Constant constraints, and a missing constraint, are left untouched and report no
            // change.
            if (constraint == null || !constraint.IsProperty) return false;

            IUserCategory refCat = constraint.IsRelativeProperty ? cat : CategoryOptionInfo.GetCategoryById(constraint.CategoryId);
            UserProperty prop = refCat?.GetProperty(constraint.PropertyId);
            if (prop == null) return false;

            // Given a selection, a relative reference reads that selection's column; otherwise the
            // category value column PropSheet.ColVal is read.
            int c = constraint.IsRelativeProperty && sel != null ? sel.Col : PropSheet.ColVal;
            object value = _fps.GetPropValue(prop.Row, c);
            // A null or empty-string cell clears the constraint to null. Any other value is read
            // as a decimal and converted to double.
            double? newValue = value == null || value is string s && s.Length == 0 ? (double?)null : (double)_fps.GetPropDecimal(prop.Row, c);

            double? oldValue = constraint.Value;
            constraint.Value = newValue;
            // Lifted comparison: null to null is no change, and null to 5 or 5 to 6 is a change.
            return oldValue != constraint.Value;
        }

        /// <summary>
        /// Writes the price into the option's selections. Returns true if any selection was written.
        /// </summary>
        private bool setPrice(UserOption option, decimal price, int row)
        {
            return UpdateOptionPrice(price, row, option);
        }

        /// <summary>
        /// Applies the category's dynamic min/max ranges to its selections, clamping values into the
        /// ranges. Returns true if any range constraint changed.
        /// </summary>
        private bool checkMinMax(UserCategory category)
        {
            return ApplyDynamicRanges(category);
        }

        /// <summary>
        /// Update only min and max property values for ALL options.
        /// </summary>
        /// <remarks>
        /// This routine should be run alot AT BEGINNING of CompatEngine updating routines - like run on Load,
        /// run on fix compatibility errors, and run at FIRST LOOP.
        /// This will ensure that the CPQ runtime has a chance to settle on correct min and max values
        /// before performing position-based operations (i.e., fix compatibility errors)
        /// </remarks>
        private void updateMinMax(UserCategory targetCat = null)
        {
            if (_suppressRecalc) return;

            bool isDone;

            int checkCount = 0;
            // A setting of zero or less falls back to short.MaxValue as the pass limit.
            int maxMinMaxRecalcCount = ExpSettings.Site.CPQ.RecalcMaxIterations > 0 ? ExpSettings.Site.CPQ.RecalcMaxIterations : short.MaxValue;
            do
            {
                // isDone is true when a pass changed some range, which means another pass is
                // needed rather than that the work is finished.
                isDone = false;
                if (targetCat == null)
                {
                    foreach (UserCategory category in CategoryOptionInfo.EnumCategories())
                    {
                        if (checkMinMax(category))
                        {
                            isDone = true;
                        }
                    }
                }
                else
                {
                    // update only for target category - which can be at any level beneath
                    // search for that category and update its min and max value with all its sub category and sub options
                    if (checkMinMax(targetCat))
                    {
                        isDone = true;
                    }
                }


                // A practical upper limit in case a loop rule is badly broken.
                if (isDone)
                {
                    // With a limit of 3, passes at checkCount 0, 1 and 2 change and recalculate. A
                    // fourth change at checkCount 3 breaks before recalculating. That gives at
                    // most limit+1 passes and limit recalculations.
                    if (checkCount + 1 > maxMinMaxRecalcCount)
                    {
                        break;
                    }
                    recalc();
                }
                ++checkCount;
            } while (isDone && checkCount <= maxMinMaxRecalcCount);
        }

        /// <summary>
        /// Fires rule effects associated with rules whose premises are satisfied.
        /// </summary>
        /// <returns><b>true</b> if some rule effect was run, <b>false</b> otherwise</returns>
        private bool runRuleEffects(int depth = 0, DelayRecalcContext delayRecalcContext = null)
        {
            // fwRuleSet is taken from _fwChainChecks before RuleMgr.ReAlloc is called on that key,
            // and the loops below iterate this retrieved set.
            RuleSet fwRuleSet = RuleMgr[_fwChainChecks];
            var isRuleEffectRun = false;
            if (fwRuleSet.Count > 0)
            {
                RuleMgr.ReAlloc(_fwChainChecks);
                try
                {
                    // While this flag is set, nested UpdateCompatibility calls only queue options
                    // and do not run rules. The finally block clears it even if a rule throws.
                    _inRuleEffects = true;
                    foreach (UserRule rule in fwRuleSet.EnumRules(false))
                    {
                        rule.Run(UserState);
                        // First pass: effects are processed only for Link and Require rules whose
                        // state is true. In the second pass, every rule runs and its effects are
                        // processed again.
                        if (rule.State && (rule.Type == RuleType.Link || rule.Type == RuleType.Require))
                        {
                            rule.ProcessEffects(delayRecalcContext);
                        }
                    }
                    foreach (UserRule rule in fwRuleSet.EnumRules(false))
                    {
                        rule.Run(UserState);
                        rule.ProcessEffects(delayRecalcContext);
                        rule.UpdateIncompatOptionBehavior();
                    }
                    // Postponed, with no options: recalculates and settles ranges and lists
                    // without running rules, because _inRuleEffects is still set.
                    UpdateCompatibility(null, true);
                    isRuleEffectRun = true;
                }
                finally
                {
                    _inRuleEffects = false;
                }
            }
            // Keeps going while rule effects have queued options or set FwChainSetRules. Each
            // round runs the selected rules, then recurses one level deeper.
            while (_fwChain.Count > 0 || FwChainSetRules)
            {
                // Past depth 30, the rule ids of this level's set are logged as a warning, and the
                // pending chain is dropped to stop the loop.
                if (depth > 30)
                {
                    string message = fwRuleSet.EnumRules(false).Aggregate(string.Empty, (current, rule) => current + (rule.Id + "\r\n\t"));
                    Log.WriteWarning("The maximum depth for rule recursion has been exceeded.\r\n\r\nRule ids:\r\n\t" + message, "Max UserRule Recursion Depth Exceeded");
                    _fwChain.Clear();
                    FwChainSetRules = false;
                    break;
                }

                FwChainSetRules = false;

                runRules();
                isRuleEffectRun |= runRuleEffects(depth + 1, delayRecalcContext);
            }

            // Targets recorded in _deadlocks are checked again once the chain has stopped, and the
            // record is cleared.
            foreach (IRuleTarget target in _deadlocks.EnumElements().OfType<IRuleTarget>())
                CheckTarget(target, null, true, false, null);
            _deadlocks.Clear();
            
            return isRuleEffectRun;
        }

        /// <summary>
        /// Validates the configuration.
        /// </summary>
        internal void CompatibilityCheck()
        {
            compatibilityCheck(false);
        }

        private void compatibilityCheck(bool init, DelayRecalcContext delayRecalcContext = null)
        {
            MessageHelper.GetDiagOutputChannel().Send(1, "Compatibility check [" + this.Id + "].", MessageType.Information);

            // Queued combo price rules, or any category with dirty aggregate references, force one
            // recalculation before the rules are examined.
            bool recalcRequired = runComboPriceRules();

            Spew.WriteLine(() => $"cc === [{SSeriesId}] compatibilityCheck() - recalcRequired={recalcRequired}");

            recalcRequired |= CategoryOptionInfo.EnumCategories().Any(c => c.AreAggregateRefsDirty);

            Spew.WriteLine(() => $"cc === [{SSeriesId}] compatibilityCheck() - recalcRequired={recalcRequired}");

            if (recalcRequired)
                recalc();


            IEnumerable<UserDefRule> enumeratedDefnRules;
            IEnumerable<UserRule> enumeratedNonDefnRules;
            // The first check creates the formula state arrays that calcRulesToRun compares
            // against, and it limits the rules to those flagged EvalOnValidation. Later checks use
            // every rule.
            if (init)
            {
                _initFormulaState = new bool?[RuleFormulas.Count];
                _currFormulaState = getRuleResults();
                CategoryOptionInfo.InitCompatibilityRuleLists();

                enumeratedDefnRules = _defnRules.Where(r => r.EvalOnValidation);
                enumeratedNonDefnRules = _nonDefnRules.Where(r => r.EvalOnValidation);

            }
            else
            {
                enumeratedDefnRules = _defnRules;
                enumeratedNonDefnRules = _nonDefnRules;
            }
            // Ranges and dynamic lists are settled before the rules run, so premises see final
            // values.
            updateMinMax();
            listCheck();

            // Definition rules are forward-chained, while the remaining rules are run directly.
            foreach (UserDefRule rule in enumeratedDefnRules)
            {
                rule.FWChain(0);
            }
            foreach (UserRule rule in enumeratedNonDefnRules)
            {
                rule.Run(UserState);
                // Suggest rules whose state is true apply their effects only when editing an
                // existing configuration. _inRuleEffects guards that call in the same way as in
                // runRuleEffects.
                if (rule.State && rule.IsSuggestRule && _editMode == ConfigEditMode.Existing)
                {
                    try
                    {
                        _inRuleEffects = true;
                        rule.ProcessEffects(delayRecalcContext);
                    }
                    finally
                    {
                        _inRuleEffects = false;
                    }
                }
                rule.UpdateIncompatOptionBehavior();
            }

            UpdateErrorStatus();

            if (init) updateDisplayStates();

            // The null-conditional call tolerates an engine without a rules execution manager.
            RulesExecutionMgr?.ClearCurrentRule();
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Built like this for speed")]
        private bool includeAutoFixRule(UserRule rule)
        {
            // Suggest rules are never included. After load, non-suggest rules without
            // auto-fix-on-edit are included in Existing edit mode; during load, only rules with
            // auto-fix-on-edit are. In any other edit mode, a rule is excluded.
            bool include = !rule.IsSuggestRule && (this.LoadComplete ? (!rule.ShouldAutoFixOnEdit && _editMode == ConfigEditMode.Existing) : (rule.ShouldAutoFixOnEdit && _editMode == ConfigEditMode.Existing));
            // _runRulesAgain only accumulates here, so one included rule leaves it true until
            // something else resets it.
            _runRulesAgain |= include;
            return include;
        }

        /// <summary>
        /// Attempts to bring the configuration into compliance with
        /// compatibility rules.
        /// </summary>
        /// <returns><b>true</b> if configuration has been brought into
        /// compliance, <b>false</b> if not.</returns>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Built this way for speed.")]
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", MessageId = "System.Exception", Justification = "recovery from failures during fix goK.")]
        private void fixCompatibilityErrorsImpl(bool force, DelayRecalcContext delayRecalcContext, bool checkIsBaseModel, 
            List<string> catIdsToFix = null, bool excludeCats = true, bool autofixOnly = false)
        {
            System.Diagnostics.Debug.Assert(LoadComplete, @"FixCompatibilityErrors called before configuration fully loaded.");

            // Without force, the method runs only when errors are recorded.
            if (!(force || _hasErrors)) return;

            if (IsAtRuntime)
            {
                // At runtime, an undo record is added to the current undo context before any
                // change is made.
                UndoContext.Current?.Add(() => new FixErrorsChange());
            }

            Debug.WriteLine("FIX COMPAT ERRORS: Engine: " + Id);

            Spew.WriteLine(() => $"cc FIX COMPAT ERRORS: Engine: {Id}");

            try
            {
                // Prevents error recalc and callbacks from refreshing
                _isFixing = true;
                UpdateTimestamp(SystemProperty.configupdatedon);

                // Adjust options or categories due to rule target states.
                foreach (UserRuleOption option in enumRuleOptions(catIdsToFix, excludeCats))
                {
                    CheckTarget(option, null, false, force, null);
                }
                foreach (UserRuleCategory cat in enumRuleCats(catIdsToFix, excludeCats))
                {
                    CheckTarget(cat, null, false, force, null);
                }
                foreach (var target in DefinitionTargets.Values)
                {
                    CheckTarget(target, null, false, force, null);
                }

                // Outside runtime, and when the configuration is not new, a required empty
                // category is judged by rule alone.
                bool evalReqByRuleOnly = !IsAtRuntime && !IsNewConfiguration;
                // Meta categories, runtime categories, and categories that already have a
                // selection are skipped. Each remaining category that should be auto-filled gets a
                // default selection added, and a UI message records each addition.
                foreach (UserCategory cat in enumCategories(catIdsToFix, excludeCats).Where(cat => !cat.IsMetaCategory && cat.SelCount == 0 && !cat.IsRuntimeCategory && shouldAutoFixRequiredCategory(cat, evalReqByRuleOnly, autofixOnly)))
                {
                    var sel = cat.AddToConfig(null, delayRecalcContext);
                    if (sel != null)
                    {
                        UIMessageItem uiItem = new UIMessageItem(sel.Option);
                        _messageSet.Add(UIMessageType.Add, string.Empty, uiItem);
                    }
                }

                // Rule effects are fired once the targets have been adjusted, because
                // UpdateCompatibility skips them while _isFixing is set.
                runRuleEffects(0, delayRecalcContext);
            }
            finally
            {
                _isFixing = false;
            }

            // When requested, the base-model system property is set, and a full compatibility
            // update runs after _isFixing has been cleared.
            if (checkIsBaseModel)
            {
                setIsBaseModelSystemProp();
                UpdateCompatibility(null, false);
            }

            UpdateErrorStatus();
            updateDisplayStates();
        }
    }
}
