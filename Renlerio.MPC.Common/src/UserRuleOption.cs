/*
 * Tracks an option's rule-driven state as three priorities: required, excluded and allowed. A
 * lower number wins, and Int32.MaxValue means no rule applies. The constructor gets nine named
 * rule-set references from RuleSetMgr, keyed by the option Id. UpdatePriority recomputes one
 * priority from those references and reports the option to the category's session compat engine
 * when the priority changes. Required, Excluded and Error are worked out on each read. SyncLast
 * saves snapshots of them so that UIChange can report what differs since then. CopyStateFrom and
 * CopyRuleSetsFrom copy another option's priorities and rule sets, and the latter can reset the
 * incompatible-option behaviour.
 */
using Renlerio.MPC.Common.CalcEngine;
using Renlerio.MPC.Common.Rules;
using Renlerio.MPC.Common.StateManagement;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Renlerio.MPC.Common
{
    [DebuggerDisplay("UserRuleOption: {ClientId} ({Id}) - {Description}")]
    public class UserRuleOption : UserOption, IRuleEvaluationElement, IRuleTarget, IUIElement
    {
        private readonly RuleSetMgr _ruleMgr;
        private List<AtMostOneGroup> _amoGroups;
        /// <summary>
        /// Int32.MaxValue marks "no rule sets this effect". Any real priority is smaller, so it
        /// takes part in the comparisons below.
        /// </summary>
        private int _requiredPriority = Int32.MaxValue;
        private int _excludedPriority = Int32.MaxValue;
        private int _allowedPriority = Int32.MaxValue;

        // UI state stuff.
        private bool _lastRequired;
        /// <summary>
        /// Together with _lastRequired, these hold the values captured by SyncLast. The *Changed
        /// properties compare against them.
        /// </summary>
        private bool _lastExcluded;
        private bool _lastError;

        /// <summary>
        /// These three flags are set by updateIncompatBehavior. They are read only while
        /// _overrideIncompatBehavior is true. Otherwise the base class answers.
        /// </summary>
        private bool _allowOption;
        private bool _showOption;
        private bool _hideOption;
        private bool _lastIncompatOverride;
        private bool _overrideIncompatBehavior;

        /// <summary>
        /// Id is already set by the base constructor here, so each reference is named by this
        /// option's Id plus its role.
        /// </summary>
        internal UserRuleOption(IMasterOption master, IUserCategory category, decimal price,
            RuleSetMgr ruleMgr)
            : base(master, category, price)
        {
            Affects = ruleMgr.CreateRuleSetRef<UserRuleOption>(Id, "Affects");
            AffectsDefn = ruleMgr.CreateRuleSetRef<UserRuleOption>(Id, "AffectsDefn");
            ExcludedBy = ruleMgr.CreateRuleSetRef<UserRuleOption>(Id, "ExcludedBy");
            AllowedBy = ruleMgr.CreateRuleSetRef<UserRuleOption>(Id, "AllowedBy");
            RequiredBy = ruleMgr.CreateRuleSetRef<UserRuleOption>(Id, "RequiredBy");
            ReqExcludedBy = ruleMgr.CreateRuleSetRef<UserRuleOption>(Id, "ReqExcludedBy");
            SuggestedToAddBy = ruleMgr.CreateRuleSetRef<UserRuleOption>(Id, "SuggestedToAddBy");
            SuggestedToDelBy = ruleMgr.CreateRuleSetRef<UserRuleOption>(Id, "SuggestedToDelBy");
            ErrorBy = ruleMgr.CreateRuleSetRef<UserRuleOption>(Id, "ErrorBy");

            _ruleMgr = ruleMgr;
        }

        public string DeletedById { get; set; } = string.Empty;

        public byte DeleteLoopCount { get; set; } = 0;

        /// <summary>
        /// The option counts as active whenever it has at least one selection. depthCount is not
        /// consulted.
        /// </summary>
        public bool EvaluateState(int depthCount = 0)
        {
            return SelCount > 0;
        }

        public RuleSetRef Affects { get; }
        public RuleSetRef AffectsDefn { get; }
        public RuleSetRef ExcludedBy { get; }
        public RuleSetRef AllowedBy { get; }
        public RuleSetRef RequiredBy { get; }
        public RuleSetRef SuggestedToAddBy { get; }
        public RuleSetRef SuggestedToDelBy { get; }
        public RuleSetRef ErrorBy { get; }

        /// <summary>
        /// Null until AddToGroup is first called.
        /// </summary>
        public IReadOnlyCollection<AtMostOneGroup> AtMostOneGroups => _amoGroups;

        // -----
        // Semantic state
        // -----

        public RuleSetRef ReqExcludedBy { get; }

        /// <summary>
        /// For example, required 3 and excluded 5 give Required true. Required 5 and excluded 3
        /// give false. With no required rule (MaxValue), it is always false.
        /// </summary>
        public override bool Required => _requiredPriority != Int32.MaxValue
                                         && _requiredPriority <= _excludedPriority;

        private bool requiredChanged => Required != _lastRequired;

        public override bool Excluded
        {
            // For example, excluded 3, required 5 and allowed 4 give true. Allowed 2 gives false.
            // An equal required and excluded priority makes both Required and Excluded true.
            get
            {
                // Exclusion is a bit of a special case, if something is required it will override the exclusion, as long as the
                // required priority is higher than the excluded priority.
                bool excluded = _excludedPriority != Int32.MaxValue
                                && _excludedPriority <= _requiredPriority
                                && (_excludedPriority <= _allowedPriority); //<-- equal here is lowest-precedence
                Spew.WriteLine(() => $"cc === [{SSeriesId}] UserRuleOption <{Id}> Excluded - _excludedPriority={_excludedPriority},_requiredPriority={_requiredPriority},_allowedPriority={_allowedPriority} => Excluded? {excluded}");
                return excluded;
            }
        }

        private bool excludedChanged => Excluded != _lastExcluded;

        public override bool ExcludedByCategory
        {
            // A required priority numerically below the category's excluded priority escapes
            // category exclusion. An option with no required rule (MaxValue) is always caught when
            // the category is excluded.
            get { return Category.Excluded && (_requiredPriority >= Category.ExcludedPriority); }
        }

        public bool SuggestedToAdd => !_ruleMgr.IsEmpty(SuggestedToAddBy);

        public bool SuggestedToDel => !_ruleMgr.IsEmpty(SuggestedToDelBy);

        /// <summary>
        /// True when the base reports an error or any ErrorBy rule is present.
        /// </summary>
        public override bool Error => base.Error || !_ruleMgr.IsEmpty(ErrorBy);

        private bool errorChanged => Error != _lastError;

        public RuleSet GetErrorByRules()
        {
            return _ruleMgr[ErrorBy];
        }

        public RuleSet GetExcludedByRules()
        {
            return _ruleMgr[ExcludedBy];
        }

        public RuleSet GetRequiredByRules()
        {
            return _ruleMgr[RequiredBy];
        }

        /// <summary>
        /// Always false when the master's category hides its options. Otherwise, any state,
        /// selection, override or price change since the last SyncLast counts.
        /// </summary>
        public override bool UIChange => !Master.Category.HideOptions &&
                                         ((requiredChanged || excludedChanged || errorChanged 
                                         || SelCountChange || overrideChanged) || PriceChanged);
        
        public override bool OverrideIncompatOptionBehavior => _overrideIncompatBehavior;

        private bool overrideChanged => OverrideIncompatOptionBehavior != _lastIncompatOverride;

        /// <summary>
        /// Without an override, the answer comes from the base class. The same holds for the two
        /// properties below.
        /// </summary>
        public override bool AllowIncompatOption => OverrideIncompatOptionBehavior ? _allowOption : base.AllowIncompatOption;

        public override bool ShowIncompatOption => OverrideIncompatOptionBehavior ? _showOption : base.ShowIncompatOption;

        public override bool HideIncompatOption => OverrideIncompatOptionBehavior ? _hideOption : base.HideIncompatOption;

        /// <summary>
        /// Until the next call, the requiredChanged, excludedChanged, errorChanged and
        /// overrideChanged flags compare current values against these snapshots.
        /// </summary>
        public override void SyncLast()
        {
            _lastRequired = Required;
            _lastExcluded = Excluded;
            _lastError = Error;
            _lastIncompatOverride = OverrideIncompatOptionBehavior;
            base.SyncLast();
        }

        /// <summary>
        /// A postback is needed when any rule is referenced through Affects or AffectsDefn.
        /// </summary>
        public override bool RequiresPostback => !_ruleMgr.IsEmpty(Affects) || !_ruleMgr.IsEmpty(AffectsDefn);

        /// <summary>
        /// Rule-only messages follow the base messages in the order error, exclude, require.
        /// </summary>
        public override void PopulateMessageSet(UIMessageSet messageSet, string selectionId = null)
        {
            base.PopulateMessageSet(messageSet, selectionId);
            messageSet.AddRuleOnly(UIMessageType.Error, GetErrorByRules());
            messageSet.AddRuleOnly(UIMessageType.Exclude, GetExcludedByRules());
            messageSet.AddRuleOnly(UIMessageType.Require, GetRequiredByRules());
        }

        public bool HasRuleBehavior(RuleBehavior behavior)
        {
            // Searches only the rules in the Affects set for the given behavior.
            return _ruleMgr[Affects].EnumRulesWithBehavior(behavior).Any();
        }

        /// <summary>
        /// The priority argument is passed unchanged to RuleSetMgr.UpdatePriority, which reports
        /// whether the stored field moved. Exclusion draws on both ExcludedBy and ReqExcludedBy.
        /// Other effect types change nothing.
        /// </summary>
        public void UpdatePriority(RuleEffectType ruleEffectType, int priority = -1)
        {
            bool priorityChanged = false;

            switch (ruleEffectType)
            {
                case RuleEffectType.Allowed:
                    priorityChanged = _ruleMgr.UpdatePriority(ref _allowedPriority, AllowedBy, priority);
                    break;
                case RuleEffectType.Excluded:
                    priorityChanged = _ruleMgr.UpdatePriority(ref _excludedPriority, new[]
                    {
                        ExcludedBy, ReqExcludedBy
                    }, priority);
                    break;
                case RuleEffectType.Required:
                    priorityChanged = _ruleMgr.UpdatePriority(ref _requiredPriority, RequiredBy, priority);
                    break;
            }
            Spew.WriteLine(() => $"cc === [{SSeriesId}] UserRuleOption <{Id}> UpdatePriority(ruleEffectType:{ruleEffectType}, priority:{priority}) - priorityChanged? {priorityChanged}");
            // Only a real change marks the option as touched, so repeated calls with the same
            // result add no work.
            if (priorityChanged) Category.SessionCompatEngine.AddTouchedItem(this);
        }

        // If override behavior is set, set the booleans appropriately.
        // Otherwise, use the logic associated with the UserCategory
        public void UpdateIncompatOptionBehavior(RuleIncompatOptionBehavior behavior)
        {
            // NoValue turns the override off. updateIncompatBehavior has no case for it, so the
            // flags keep their old values but are then ignored.
            _overrideIncompatBehavior = behavior != RuleIncompatOptionBehavior.NoValue;
            updateIncompatBehavior(behavior);
        }

        /// <summary>
        /// CatDefault still counts as an override, but it clears all three flags.
        /// </summary>
        private void updateIncompatBehavior(RuleIncompatOptionBehavior behavior)
        {
            switch (behavior)
            {
                case RuleIncompatOptionBehavior.Hide:
                    _hideOption = true;
                    _showOption = false;
                    _allowOption = false;
                    break;
                case RuleIncompatOptionBehavior.Disable:
                    _hideOption = false;
                    _showOption = true;
                    _allowOption = false;
                    break;
                case RuleIncompatOptionBehavior.Allow:
                    _hideOption = false;
                    _showOption = true;
                    _allowOption = true;
                    break;
                case RuleIncompatOptionBehavior.CatDefault:
                    _hideOption = false;
                    _showOption = false;
                    _allowOption = false;
                    break;
            }
        }

        public void AddToGroup(AtMostOneGroup group)
        {
            Debug.Assert(group != null);
            // Creates the list on first use and ignores a group that is already present.
            if (_amoGroups == null)
            {
                _amoGroups = new List<AtMostOneGroup> { group };
            }
            else if (!_amoGroups.Contains(group))
            {
                _amoGroups.Add(group);
            }
        }

        /// <summary>
        /// Copies priorities and incompatible-option settings, but not the SyncLast snapshots or
        /// rule sets, so UIChange then reflects differences from this option's own last snapshot.
        /// </summary>
        public void CopyStateFrom(UserRuleOption srcOpt)
        {
            _requiredPriority = srcOpt._requiredPriority;
            _excludedPriority = srcOpt._excludedPriority;
            _allowedPriority = srcOpt._allowedPriority;
            _overrideIncompatBehavior = srcOpt._overrideIncompatBehavior;
            _hideOption = srcOpt._hideOption;
            _showOption = srcOpt._showOption;
            _allowOption = srcOpt._allowOption;
        }

        /// <summary>
        /// Category.CompatEngine.Rules must already resolve in RuleSetMgr. Any failure there is
        /// rethrown with that requirement as the message.
        /// </summary>
        public void CopyRuleSetsFrom(UserRuleOption srcOpt)
        {
            RuleSet rules;
            try
            {
                // Need the CompatEngine.Rules RuleSetRef to be populated first.
                rules = _ruleMgr[Category.CompatEngine.Rules];
            }
            catch (Exception e)
            {
                throw new Exception("CompatEngine.Rules should be initialized before UserRuleCategory RuleSetRefs are copied.", e);
            }
            // checkForExclusionChange is passed as a callback with each sync and may reset the
            // incompatible-option behavior.
            Affects.SyncRuleSetRef(srcOpt.Affects, rules, checkForExclusionChange);
            AffectsDefn.SyncRuleSetRef(srcOpt.AffectsDefn, rules, checkForExclusionChange);
            ExcludedBy.SyncRuleSetRef(srcOpt.ExcludedBy, rules, checkForExclusionChange);
            AllowedBy.SyncRuleSetRef(srcOpt.AllowedBy, rules, checkForExclusionChange);
            RequiredBy.SyncRuleSetRef(srcOpt.RequiredBy, rules, checkForExclusionChange);
            ReqExcludedBy.SyncRuleSetRef(srcOpt.ReqExcludedBy, rules, checkForExclusionChange);
            SuggestedToAddBy.SyncRuleSetRef(srcOpt.SuggestedToAddBy, rules, checkForExclusionChange);
            SuggestedToDelBy.SyncRuleSetRef(srcOpt.SuggestedToDelBy, rules, checkForExclusionChange);
            ErrorBy.SyncRuleSetRef(srcOpt.ErrorBy, rules, checkForExclusionChange);
        }

        /// <summary>
        /// Checks to see if the rule will involve any changes to the override incomp behavior.
        /// This could be because of any of the following: removing an exclusion, adding an exclusion,
        /// a change in the exclusion priority, or a change in the exclusion effectiveness.
        /// </summary>
        private void checkForExclusionChange(IUserRule userRule)
        {
            // Only a rule that adds or removes an exclusion takes over the option's
            // incompatible-option behavior. Other rule changes leave it as it is.
            if (removingExclusion(userRule) || introducingExclusion(userRule))
            {
                UpdateIncompatOptionBehavior(userRule.IncompatOptionBehavior);
            }
        }

        private bool removingExclusion(IUserRule rule)
        {
            // An Exclude rule turning off, or an Allow or Link rule turning on, counts as removing
            // an exclusion.
            return !rule.State && rule.Type == RuleType.Exclude
                || rule.State && (rule.Type == RuleType.Allow || rule.Type == RuleType.Link);
        }

        private bool introducingExclusion(IUserRule rule)
        {
            // This is the mirror case: an Exclude rule turning on, or an Allow or Link rule
            // turning off.
            return rule.State && rule.Type == RuleType.Exclude
                || !rule.State && (rule.Type == RuleType.Allow || rule.Type == RuleType.Link);
        }
    }
}
