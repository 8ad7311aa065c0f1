/*
 * Represents a definition rule as a rule target, so other rules can require, exclude, allow or
 * suggest it the same way they do an option. For each effect it keeps a RuleSetRef of the rules
 * that apply it, registered in the engine's RuleSetMgr, and a cached best priority that
 * UpdatePriority refreshes. Required and Excluded are worked out by comparing those priorities.
 * Adding or deleting the target selects nothing directly: it asks the definition rule's
 * RuleElement to change the configuration until the expression becomes true or false.
 */
using Renlerio.MPC.Common.CalcEngine;
using Renlerio.MPC.Common.StateManagement;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;

namespace Renlerio.MPC.Common.Rules
{
    public class DefinitionTarget : IRuleTarget, IUIElement
    {
        /// <summary>
        /// Lower numbers win; int.MaxValue means no rule currently applies that effect.
        /// </summary>
        int _requiredPriority = int.MaxValue;
        int _excludedPriority = int.MaxValue;
        int _allowedPriority = int.MaxValue;
        /// <summary>
        /// The selection count captured by SyncLast, which Added compares against.
        /// </summary>
        int _lastSelCount;
        readonly RuleSetMgr _ruleMgr;
        readonly RuleSetRef _ruleChain;
        readonly RuleSetRef _defnChain;
        private List<AtMostOneGroup> _amoGroups;

        public UserRule Rule { get; }

        public string Id { get { return Rule.Key; } }
        public RuleSetRef ExcludedBy { get; }
        public RuleSetRef AllowedBy { get; }
        public RuleSetRef RequiredBy { get; }
        public RuleSetRef SuggestedToAddBy { get; }
        public RuleSetRef SuggestedToDelBy { get; }
        public RuleSetRef ErrorBy { get; }

        public IReadOnlyCollection<AtMostOneGroup> AtMostOneGroups { get { return _amoGroups; } }

        public RuleSet GetExcludedByRules()
        {
            return _ruleMgr[ExcludedBy];
        }
        public RuleSet GetRequiredByRules()
        {
            return _ruleMgr[RequiredBy];
        }

        /// <summary>
        /// Treats the definition's truth value as a selection: 1 when the rule's State is true,
        /// otherwise 0.
        /// </summary>
        public int SelCount { get { return Rule.State ? 1 : 0; } }

        /// <summary>
        /// Needs some requiring rule and wins ties against exclusion. For example, required 3 and
        /// excluded 5 gives true, while required 5 and excluded 3 gives false.
        /// </summary>
        public bool Required { get { return _requiredPriority != int.MaxValue && !(_requiredPriority > _excludedPriority); } }
        /// <summary>
        /// Needs some excluding rule whose priority is no worse than both the required and the
        /// allowed priority, so a lower-numbered allow cancels it: excluded 3 with allowed 2 gives
        /// false. When the required and excluded priorities are equal, both this and Required are
        /// true.
        /// </summary>
        public bool Excluded { get { return _excludedPriority != int.MaxValue && _excludedPriority <= _requiredPriority && !(_excludedPriority > _allowedPriority); } }
        public bool SuggestedToAdd { get { return !_ruleMgr.IsEmpty(SuggestedToAddBy); } }
        public bool SuggestedToDel { get { return !_ruleMgr.IsEmpty(SuggestedToDelBy); } }

        public bool Error { get { return (Required && !Rule.State) || (Excluded && Rule.State); } }
        public bool Added { get { return SelCount > _lastSelCount; } }

        public virtual void SyncLast()
        {
            _lastSelCount = SelCount;
        }

        /// <summary>
        /// A definition has no client element, so these UI members return empty or false, and the
        /// behaviour update is ignored.
        /// </summary>
        public string ClientId { get { return string.Empty; } }
        public string ParentClientId { get { return string.Empty; } }
        public string TabId { get { return string.Empty; } }
        public string Description { get { return Rule.Key; } }
        public bool UIChange { get { return false; } }
        public bool OverrideIncompatOptionBehavior { get { return false; } }
        public void UpdateIncompatOptionBehavior(RuleIncompatOptionBehavior behavior) { }
        public bool AllowIncompatOption { get { return false; } }
        /// <summary>
        /// Routes to the RuleSetMgr helper for the matching ref. A priority of -1 recomputes the
        /// value from the rule set, and any other value can only lower the cached one. Other effect
        /// types are ignored.
        /// </summary>
        public void UpdatePriority(RuleEffectType ruleEffectType, int priority = -1)
        {
            switch (ruleEffectType)
            {
                case RuleEffectType.Allowed:
                    _ruleMgr.UpdatePriority(ref _allowedPriority, AllowedBy, priority);
                    break;
                case RuleEffectType.Excluded:
                    _ruleMgr.UpdatePriority(ref _excludedPriority, ExcludedBy, priority);
                    break;
                case RuleEffectType.Required:
                    _ruleMgr.UpdatePriority(ref _requiredPriority, RequiredBy, priority);
                    break;
            }
        }

        /// <summary>
        /// The refs are only created here, keyed by the rule Key and a property name.
        /// RuleSetMgr.PrepForAdd allocates their rule sets on first use, and until then they read
        /// as empty.
        /// </summary>
        public DefinitionTarget(UserRule rule)
        {
            Rule = rule;
            _ruleMgr = rule.CompatEngine.RuleMgr;
            _ruleChain = _ruleMgr.CreateRuleSetRef<DefinitionTarget>(Id, "_ruleChain");
            _defnChain = _ruleMgr.CreateRuleSetRef<DefinitionTarget>(Id, "_defnChain");
            ExcludedBy = _ruleMgr.CreateRuleSetRef<DefinitionTarget>(Id, "ExcludedBy");
            AllowedBy = _ruleMgr.CreateRuleSetRef<DefinitionTarget>(Id, "AllowedBy");
            RequiredBy = _ruleMgr.CreateRuleSetRef<DefinitionTarget>(Id, "RequiredBy");
            SuggestedToAddBy = _ruleMgr.CreateRuleSetRef<DefinitionTarget>(Id, "SuggestedToAddBy");
            SuggestedToDelBy = _ruleMgr.CreateRuleSetRef<DefinitionTarget>(Id, "SuggestedToDelBy");
            ErrorBy = _ruleMgr.CreateRuleSetRef<DefinitionTarget>(Id, "ErrorBy");
        }

        /// <summary>
        /// Makes the definition true by running its expression in add mode. The returned selection
        /// is always null, because nothing is selected for the definition itself.
        /// </summary>
        public ISelection AddToConfig(IEnumerable<KeyValuePair<string, object>> runtimePropOverrides = null, 
            CompatEngine.DelayRecalcContext delayRecalcContext = null, UserRule triggeringRule = null)
        {
            Debug.WriteLine("Add " + Description + ": " + Rule.Premise);
            Rule.Element.UpdateConfig(false, triggeringRule);
            return null;
        }
        /// <summary>
        /// The selection id is not used; the expression is driven false in delete mode instead.
        /// </summary>
        public void DeleteFromConfig(string selectionId, UserRule triggeringRule = null)
        {
            Debug.WriteLine("Del " + Description + ": " + Rule.Premise);
            Rule.Element.UpdateConfig(true, triggeringRule);
        }
        public void AddToGroup(AtMostOneGroup group)
        {
            Debug.Assert(group != null);
            if (_amoGroups == null)
            {
                _amoGroups = new List<AtMostOneGroup>() { group };
            }
            else if (!_amoGroups.Contains(group))
            {
                _amoGroups.Add(group);
            }
        }
    }
}
