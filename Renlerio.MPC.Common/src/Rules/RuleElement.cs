/*
 * Stores a rule's expression as an ordered list of operands and the operators between them.
 * Operands can be strings, options, rules or nested RuleElements. EvaluateState reads this list
 * left to right. UpdateConfig adds or deletes operands through the engine until the expression
 * reaches the wanted truth value, and posts Add or Delete messages as it goes.
 * UpdateRuleEffectsList turns an exclusion of the whole expression into effects on each operand.
 * The AddItem overloads record in _flags which operators occur, and the other methods use those
 * flags for shortcuts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Renlerio.Common.Utility;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.RuntimeExtensibility;
using Renlerio.MPC.Common.CalcEngine;

namespace Renlerio.MPC.Common.Rules
{
    public sealed class RuleElement
    {
        private readonly IList<RuleElementItemBase> _items = new List<RuleElementItemBase>();
        private RuleComponent _flags = RuleComponent.None;
        private readonly UserRule _rule;
        private readonly CompatEngine _compatEngine;
        IUserCategory _singleCat;
        /// <summary>
        /// These two constants form the loop guard for definition rules. Evaluation stops once the
        /// nesting depth reaches MaxReentrantRuleDepth and the rule has been counted
        /// MaxDefRuleEvalCount times in the engine's RuleTracker.
        /// </summary>
        private const int MaxDefRuleEvalCount = 4;
        internal const int MaxReentrantRuleDepth = 30;

        public RuleElement(UserRule rule, CompatEngine compatEngine)
        {
            _rule = rule;
            _compatEngine = compatEngine;
        }

        public IUserCategory SingleCat { set { _singleCat = value; } }

        /// <summary>
        /// Returns the single category only when no And, Or or Not was added; any of these makes
        /// the result null.
        /// </summary>
        public IUserCategory CatForReqExc()
        {
            return ((_flags & (RuleComponent.And | RuleComponent.Or | RuleComponent.Not)) > 0) ? null : _singleCat;
        }

        public void AddItem(string token)
        {
            if (token == null) throw new ArgumentNullException(nameof(token));
            _items.Add(new StringItem(token));
        }

        /// <summary>
        /// Besides storing the operand, this registers the rule in the operand's Affects set, or in
        /// AffectsDefn for definition rules. The set is allocated on first use.
        /// </summary>
        public void AddItem(IRuleEvaluationElement ruleEvaluationElement, UserRule rule)
        {
            if(ruleEvaluationElement == null) throw new ArgumentNullException(nameof(ruleEvaluationElement));
            if(rule == null) throw new ArgumentNullException(nameof(rule));
            _items.Add(new RuleEvaluationElementItem(ruleEvaluationElement));
            var targetSet = (RuleType.Definition == rule.Type) ? ruleEvaluationElement.AffectsDefn : ruleEvaluationElement.Affects;
            _compatEngine.RuleMgr.PrepForAdd(targetSet).Add(rule);
        }

        public void AddItem(RuleOperator ruleOperator)
        {
            _items.Add(new RuleOperatorItem(ruleOperator));
            switch (ruleOperator)
            {
                case RuleOperator.And:
                    _flags |= RuleComponent.And;
                    break;
                case RuleOperator.Or:
                    _flags |= RuleComponent.Or;
                    break;
                case RuleOperator.Not:
                    _flags |= RuleComponent.Not;
                    break;
            }
        }

        public void AddItem(RuleElement ruleElement)
        {
            _items.Add(new RuleElementItem(ruleElement));
            _flags |= RuleComponent.SubExpr;
        }

        public bool OptionExists(UserRuleOption opt)
        {
            return _items.Any(
                item =>
                {
                    var optionItem = item as RuleEvaluationElementItem;
                    return optionItem != null && opt == optionItem.Value as UserRuleOption;
                });
        }

        /// <summary>
        /// Drives the expression true when doDelete is false (by adding operands) or false when
        /// doDelete is true (by deleting them). It returns the expression's state afterwards, so
        /// the call succeeded when the result equals !doDelete. Nested elements and referenced
        /// rules recurse through their own UpdateConfig, so one call can cascade through many
        /// rules.
        /// </summary>
        public bool UpdateConfig(bool doDelete, UserRule triggeringRule)
        {
            var isDeleting = doDelete;
            var itemChanged = doDelete;
            // This is the operator for which one change to an operand is enough. In add mode, one
            // satisfied Or operand is enough; in delete mode, one falsified And operand is enough.
            // Later operands under that operator are skipped.
            var doAction = doDelete ? RuleOperator.And : RuleOperator.Or;

            var activeOp = RuleOperator.Null;
            var configChanged = EvaluateState();
            // doDelete ^ state is true exactly when the state already matches the goal: a true
            // expression in add mode, or a false one in delete mode. In that case nothing is
            // touched.
            if (doDelete ^ configChanged) return configChanged;

            //prevent adding a default option to a required category with an existing one and multiple options with no selection
            if (_compatEngine.AutoFixDontAutoAddIfChoice && !doDelete && _singleCat != null && !_singleCat.IsMultiOption && ((_flags & (RuleComponent.And | RuleComponent.Or | RuleComponent.Not)) == RuleComponent.Or))
            {
                // This applies only when Or is the sole operator used. It counts the non-excluded
                // options on offer. If there is more than one and the category is required, the
                // code does not pick one: it deletes the category's existing selection, if any,
                // and reports the expression as still false.
                var addCount = _items.OfType<RuleEvaluationElementItem>()
                    .Count(item =>
                        {
                            var option = item.Value as UserOption;
                            return option != null && !option.Excluded;
                        });
                if ((addCount > 1) && _singleCat.Required)
                {
                    if (_singleCat.SelCount > 0)
                    {
                        var selectedOption = _singleCat.FirstSelection().Option;
                        // A message is posted only when there is no triggering rule or when that
                        // rule asks for display. The auto-fix flag comes from the rule's
                        // AutoFixBehavior, or from All when there is none.
                        if (triggeringRule == null || triggeringRule.ShouldDisplayMessage())
                        {
                            _compatEngine.MessageSet.Add(UIMessageType.Delete, triggeringRule, selectedOption, _compatEngine.ShouldAutoFix(triggeringRule?.AutoFixBehavior ?? AutoFixBehavior.All));
                        }
                        _singleCat.DeleteFromConfig(null, triggeringRule);
                    }
                    return false;
                }
            }

            // When the engine marks the option being added as incompatible, a second pass runs. In
            // the first pass, excluded operands are not added and required ones are not deleted;
            // in the last pass they are changed anyway.
            int loopCnt = _compatEngine.IsAddingOptionIncompatible ? 2 : 1;
            for (var i = 1; i <= loopCnt; ++i)
            {
                var isLastLoop = i == 2;
                // Each pass restarts from the same state. isDeleting tells whether the next
                // operand should be removed, activeOp holds the last non-Not operator, and
                // itemChanged carries the previous operand's result into the skip test.
                isDeleting = doDelete;
                itemChanged = doDelete;
                activeOp = RuleOperator.Null;

                foreach (var item in _items)
                {
                    if (item.IsRuleOperator)
                    {
                        var curOp = (RuleOperator) item.Value;
                        // In add mode, an operand under Not must be deleted to become true. Delete
                        // mode flips this, so plain operands are deleted and operands under Not
                        // are added.
                        isDeleting = curOp == RuleOperator.Not;
                        if (!isDeleting) activeOp = curOp;
                        if (doDelete) isDeleting = !isDeleting;
                        continue;
                    }

                    // Example in add mode, for A Or B with nothing selected: A is added and
                    // itemChanged becomes true. At B, activeOp is Or and itemChanged differs from
                    // doDelete, so B is skipped.
                    if (doAction == activeOp && doDelete != itemChanged) continue;

                    switch (item.Value)
                    {
                        case IRuleTarget target:
                            itemChanged = target.SelCount > 0;
                            break;
                        case RuleElement ruleElement:
                            itemChanged = ruleElement.EvaluateState();
                            break;
                        case UserRule rule:
                            itemChanged = rule.State;
                            break;
                    }

                    if (!itemChanged && !isDeleting) // add
                    {
                        switch (item.Value)
                        {
                            case RuleElement ruleElement:
                            {
                                configChanged = configChanged;
                                itemChanged = ruleElement.UpdateConfig(false, triggeringRule);
                                break;
                            }
                            case UserRule rule:
                                {
                                    // A referenced rule whose DefinitionTarget is excluded is
                                    // forced true only in the last pass.
                                    var definitionTarget = _compatEngine.DefinitionTargets.GetById(rule.Key);
                                    var isDefExcluded = definitionTarget?.Excluded ?? false;
                                    if ((!isDefExcluded) | isLastLoop) itemChanged = rule.Element.UpdateConfig(false, triggeringRule);
                                    break;
                                }
                            case IRuleTarget target:
                                {
                                    var option = target as UserOption;
                                    // An option is not added here if its category is not
                                    // multi-select and is the category the engine is currently
                                    // adding into.
                                    var isAddingExclusiveOption = option != null && !option.Category.IsMultiSelect && _rule.CompatEngine.AddingOptionCategory == option.Category;
                                    ISelection newSelection = null;
                                    if (!isAddingExclusiveOption && (!target.Excluded | isLastLoop))
                                    {
                                        newSelection = target.AddToConfig();
                                        itemChanged = newSelection != null;
                                    }
                                    if (itemChanged)
                                    {
                                        _rule.CompatEngine.RuleLastRunAffectingOptions.Add(_rule);
                                        if (triggeringRule == null || triggeringRule.ShouldDisplayMessage())
                                        {
                                            _rule.CompatEngine.MessageSet.Add(UIMessageType.Add, triggeringRule, newSelection, _compatEngine.ShouldAutoFix(triggeringRule?.AutoFixBehavior ?? AutoFixBehavior.All));
                                        }
                                    }
                                    break;
                                }
                            default:
                                itemChanged = false;
                                break;
                        }
                    }

                    if (itemChanged & isDeleting) // delete
                    {
                        switch (item.Value)
                        {
                            case RuleElement ruleElement:
                                {
                                    // In delete mode the result is inverted here and again at the
                                    // end of the item. A sub-expression made false therefore
                                    // leaves itemChanged false, which lets later And operands be
                                    // skipped.
                                    itemChanged = ruleElement.UpdateConfig(true, triggeringRule);
                                    if (doDelete) itemChanged = !itemChanged;
                                    break;
                                }
                            case UserRule rule:
                                {
                                    var definitionTarget = _compatEngine.DefinitionTargets.GetById(rule.Key);
                                    var isDefRequired = definitionTarget?.Required ?? false;
                                    if ((!isDefRequired) | isLastLoop)
                                         itemChanged = rule.Element.UpdateConfig(true, triggeringRule);
                                    if (doDelete) itemChanged = !itemChanged;
                                    break;
                                }
                            case IRuleTarget option:
                                {
                                    // An option is deleted only if it is selected, is not the
                                    // option the engine is currently adding, and is not required
                                    // (unless this is the last pass).
                                    if (option.SelCount > 0
                                        && (!(option is UserOption && _rule.CompatEngine.AddingOptionId == ((UserOption)option).Id))          
                                        && (!option.Required | isLastLoop))
                                    {
                                        option.DeleteFromConfig(null);
                                        itemChanged = doDelete;
                                        _rule.CompatEngine.RuleLastRunAffectingOptions.Add(_rule); 
                                        if (triggeringRule == null || triggeringRule.ShouldDisplayMessage())
                                        {
                                            _rule.CompatEngine.MessageSet.Add(UIMessageType.Delete, triggeringRule, (IUIElement)option, _compatEngine.ShouldAutoFix(triggeringRule?.AutoFixBehavior ?? AutoFixBehavior.All));
                                        }
                                    }
                                    break;
                                }
                            default:
                                itemChanged = false;
                                break;
                        }
                    }

                    // In delete mode itemChanged is kept inverted, so false means the operand now
                    // holds false. For example, deleting A in A And B leaves it false, and B is
                    // then skipped.
                    if (doDelete) itemChanged = !itemChanged;
                }

                // Re-evaluates after each pass and returns as soon as the goal is met; otherwise
                // the last evaluated state is returned.
                configChanged = EvaluateState();
                if(doDelete ^ configChanged) return configChanged;
            }

            return configChanged;
        }
        
        /// <summary>
        /// Acts only when an exclusion applies to an expression with no And. Making A Or B false
        /// means making every operand false, and an operand under Not must then be required
        /// instead. For example, excluding A Or Not B excludes A and requires B. Other calls do
        /// nothing.
        /// </summary>
        public void UpdateRuleEffectsList(
            UserRule triggeringRule,
            RuleEffectType ruleEffectType,
            int priority,
            bool doRemove)
        {
            if ((_flags & RuleComponent.And) == 0 && ruleEffectType == RuleEffectType.Excluded)
            {
                foreach (RuleElementItemBase item in _items)
                {
                    switch (item.Value)
                    {
                        case RuleOperator operation:
                            {
                                // The chosen effect applies to every following operand until the
                                // next operator; any operator other than Not resets it to
                                // Excluded.
                                ruleEffectType = operation == RuleOperator.Not ? RuleEffectType.Required : RuleEffectType.Excluded;
                                break;
                            }
                        case IRuleTarget option:
                            {
                                triggeringRule.UpdateRuleEffectsList(option, ruleEffectType, priority, doRemove);
                                if (triggeringRule.Type == RuleType.Require || triggeringRule.Type == RuleType.Link)
                                    triggeringRule.CheckReqExc(option, false);
                                break;
                            }
                        case UserRule rule:
                            {
                                var definitionTarget = _compatEngine.DefinitionTargets.GetById(rule.Key);
                                // A referenced rule is affected through its DefinitionTarget;
                                // rules without one are skipped.
                                if(definitionTarget != null) triggeringRule.UpdateRuleEffectsList(definitionTarget, ruleEffectType, priority, doRemove);
                                break;
                            }
                    }
                }
            }
        }

        /// <summary>
        /// Combines operands strictly left to right with no precedence, so A Or B And C reads as (A
        /// Or B) And C. With A false, B true and C false, the result becomes true after B and false
        /// after C. depthCount grows by one per nested level and is used only by the loop guard.
        /// </summary>
        public bool EvaluateState(int depthCount = 0)
        {
            bool configChanged = false;
            bool doEval = true;
            var activeOp = RuleOperator.Null;
            var operation = RuleOperator.Null;

            if (_rule.Type == RuleType.Definition)
            {
                // Counts evaluations per rule id. A definition rule past both limits is logged as
                // a loop and reported as false.
                var ruleSeenCount = _compatEngine.RuleTracker.Increment(_rule.Id);
                if (depthCount >= MaxReentrantRuleDepth && ruleSeenCount >= MaxDefRuleEvalCount)
                {
                    Log.WriteError($"Detected Rule Loop: {_compatEngine.RuleTracker.RetrieveTrackedRuleChain()}\r\n" +
                                   $"Attempted to evaluate {ruleSeenCount} times before evaluation stopped.");
                    return false;
                }
            }

            foreach (RuleElementItemBase item in _items)
            {
                if (item.IsRuleOperator)
                {
                    activeOp = (RuleOperator)item.Value;
                    if (activeOp != RuleOperator.Not) operation = activeOp;

                    // Once an operand has been read and the result is false, an expression with no
                    // Or anywhere returns false at the next And or Not operator. With only And
                    // left, nothing later can make it true.
                    if (!doEval && (activeOp == RuleOperator.And ||
                                    (activeOp == RuleOperator.Not && operation != RuleOperator.Or)) && !configChanged
                        && (_flags & RuleComponent.Or) == 0)
                    {
                        return false;
                    }
                    continue;
                }

                bool itemStateResult;

                switch (item.Value)
                {
                    case string _:
                        itemStateResult = false;
                        break;
                    case RuleElement ruleElement:
                        itemStateResult = ruleElement.EvaluateState(depthCount + 1);
                        break;
                    case IRuleEvaluationElement evaluationElement:
                        itemStateResult = evaluationElement.EvaluateState(depthCount + 1);
                        break;
                    default:
                        // Any other operand kind is rejected with InvalidEnumArgumentException.
                        throw new InvalidEnumArgumentException("Type", (int)item.Type, typeof(RuleElementItemType));
                }

                if (doEval)
                {
                    configChanged = activeOp == RuleOperator.Not ? !itemStateResult : itemStateResult;
                    doEval = false;
                }
                else
                {
                    if (activeOp == RuleOperator.Not) itemStateResult = !itemStateResult;
                    switch (operation)
                    {
                        case RuleOperator.Null:
                        case RuleOperator.And:
                            configChanged &= itemStateResult;
                            break;
                        case RuleOperator.Or:
                            configChanged |= itemStateResult;
                            break;
                    }
                }
                operation = RuleOperator.Null;
            }
            return configChanged;
        }

        /// <summary>
        /// Lazily yields the items in order; the list must not change while this sequence is being
        /// enumerated.
        /// </summary>
        internal IEnumerable<RuleElementItemBase> EnumItems()
        {
            foreach (RuleElementItemBase item in _items)
                yield return item;
        }
    }
}
