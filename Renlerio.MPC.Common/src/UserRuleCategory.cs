/*
 * Extends a user category with rule-driven state: eight named rule set references built from the
 * category Id, three priority fields that decide Required and Excluded, and an optional override
 * of how incompatible options are shown. Rule evaluation feeds UpdatePriority and
 * UpdateIncompatOptionBehavior, and the UI properties read the resulting fields. SyncLast
 * snapshots Required, Excluded and the override flag, so RequiredChanged, ExcludedChanged and
 * UIChange report differences since the last snapshot. CopyStateFrom and CopyRuleSetsFrom carry
 * priorities, flags and rule references over from another instance, and CopyRuleSetsFrom needs the
 * engine's Rules set to be resolvable first.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Renlerio.MPC.Common.Rules;
using Renlerio.MPC.Common.StateManagement;

namespace Renlerio.MPC.Common
{
    [DebuggerDisplay("UserRuleCategory: {ClientId} ({Id}) - {Description}")]
    public class UserRuleCategory : UserCategory, IRuleEvaluationElement, IRuleTarget, IUIElement
    {
        #region Instance Data

        private readonly RuleSetMgr _ruleMgr;
        /// <summary>
        /// Stays null until AddToGroup is first called, and AtMostOneGroups exposes it as is, so
        /// callers such as UserOption.addToConfigImpl check for null before looping over the
        /// groups.
        /// </summary>
        private List<AtMostOneGroup> _amoGroups;

        private bool _lastRequired;
        private bool _lastExcluded;
        /// <summary>
        /// Int32.MaxValue in any of these three priorities means no rule of that kind currently
        /// applies; lower values win when they are compared, so a required priority of 3 against an
        /// excluded priority of 5 makes the category Required but not Excluded.
        /// </summary>
        private int _requiredPriority = Int32.MaxValue;
        private int _excludedPriority = Int32.MaxValue;
        private int _allowedPriority = Int32.MaxValue;

        /// <summary>
        /// These three flags are only read while _overrideIncompatBehavior is true; otherwise the
        /// incompat properties fall back to the base category.
        /// </summary>
        private bool _hideOptions;
        private bool _showOptions;
        private bool _allowOptions;

        private bool _lastIncompatOverride;
        private bool _overrideIncompatBehavior;

        #endregion

        #region Constructors

        internal UserRuleCategory(IMasterCategory master, IUserCategoryOptionInfo categoryOptionInfo, RuleSetMgr ruleMgr)
            : base(master, categoryOptionInfo)
        {
            _ruleMgr = ruleMgr;
            // Each reference is keyed by this category's Id plus a fixed label, and
            // CopyRuleSetsFrom later syncs each one against the same-labelled reference on another
            // instance.
            Affects = _ruleMgr.CreateRuleSetRef<UserRuleCategory>(Id, "Affects");
            AffectsDefn = _ruleMgr.CreateRuleSetRef<UserRuleCategory>(Id, "AffectsDefn");
            ExcludedBy = _ruleMgr.CreateRuleSetRef<UserRuleCategory>(Id, "ExcludedBy");
            AllowedBy = _ruleMgr.CreateRuleSetRef<UserRuleCategory>(Id, "AllowedBy");
            RequiredBy = _ruleMgr.CreateRuleSetRef<UserRuleCategory>(Id, "RequiredBy");
            SuggestedToAddBy = _ruleMgr.CreateRuleSetRef<UserRuleCategory>(Id, "SuggestedToAddBy");
            SuggestedToDelBy = _ruleMgr.CreateRuleSetRef<UserRuleCategory>(Id, "SuggestedToDelBy");
            ErrorBy = _ruleMgr.CreateRuleSetRef<UserRuleCategory>(Id, "ErrorBy");
        }

        #endregion

        #region IRuleEvaluationElement Implementation

        /// <summary>
        /// Used for AMOG swaps to determine whether the category is selected or deselected.
        /// </summary>
        public bool EvaluateState(int depthCount = 0)
        { 
            // depthCount is not used; the category counts as selected as soon as it holds any
            // selection.
            return SelCount > 0; 
        }
        #endregion

        #region IRuleTarget Implementation

        public RuleSetRef Affects { get; }
        public RuleSetRef AffectsDefn { get; }
        public RuleSetRef ExcludedBy { get; }
        public RuleSetRef AllowedBy { get; }
        public RuleSetRef RequiredBy { get; }
        public RuleSetRef SuggestedToAddBy { get; }
        public RuleSetRef SuggestedToDelBy { get; }
        public RuleSetRef ErrorBy { get; }

        public IReadOnlyCollection<AtMostOneGroup> AtMostOneGroups => _amoGroups;
        #endregion

        #region IUIElement Implementation

        /// <summary>
        /// Ties count both ways: with required and excluded priorities both 2 and no allow rule,
        /// Required and Excluded are both true.
        /// </summary>
        public override bool Required => base.Required || _requiredPriority != Int32.MaxValue && _requiredPriority <= _excludedPriority;

        /// <summary>
        /// An allow rule blocks exclusion only when its priority is strictly lower: excluded 4 with
        /// allowed 3 gives false, while excluded 4 with allowed 4 gives true.
        /// </summary>
        public override bool Excluded => _excludedPriority != Int32.MaxValue && _excludedPriority <= _requiredPriority && _excludedPriority <= _allowedPriority;

        /// <summary>
        /// Priority 1 shows the exclusion outright; otherwise it shows only when every rule option
        /// is ExcludedByCategory, which All also treats as true when there are no rule options.
        /// </summary>
        public override bool UIExcluded => Excluded && (ExcludedPriority == 1 || EnumRuleOptions().All(opt => opt.ExcludedByCategory));

        public override int ExcludedPriority => _excludedPriority;

        public override bool SuggestedToAdd => !_ruleMgr.IsEmpty(SuggestedToAddBy);

        public override bool SuggestedToDel => !_ruleMgr.IsEmpty(SuggestedToDelBy);

        public override bool Error => !_ruleMgr.IsEmpty(ErrorBy) || selError || base.Error;

        /// <summary>
        /// Flags a category that is excluded yet still holds a selection of an option that itself
        /// reports ExcludedByCategory.
        /// </summary>
        private bool selError => Excluded && SelCount > 0 && EnumOptions().Where(o => o.SelCount > 0).Any(o => o.ExcludedByCategory);

        /// <summary>
        /// Compares against the snapshot taken in SyncLast, so calling SyncLast after the changes
        /// are reported resets these change flags to false.
        /// </summary>
        public override bool UIChange =>
            base.UIChange || ((RequiredChanged || ExcludedChanged) || overrideChanged);

        public override bool OverrideIncompatOptionBehavior => _overrideIncompatBehavior;

        private bool overrideChanged => OverrideIncompatOptionBehavior != _lastIncompatOverride;
        
        public override bool AllowIncompatOption => OverrideIncompatOptionBehavior ? _allowOptions : base.AllowIncompatOption;

        public override bool ShowIncompatOption => OverrideIncompatOptionBehavior ? _showOptions : base.ShowIncompatOption;

        public override bool HideIncompatOption => OverrideIncompatOptionBehavior ? _hideOptions : base.HideIncompatOption;

        public bool RequiredChanged => _lastRequired != Required;

        public bool ExcludedChanged => _lastExcluded != Excluded;

        public override void SyncLast()
        {
            _lastRequired = Required;
            _lastExcluded = Excluded;
            _lastIncompatOverride = OverrideIncompatOptionBehavior;
            base.SyncLast();
        }

        public override void PopulateMessageSet(UIMessageSet messageSet, bool includeCategoryName, bool showErrorsOnly = false)
        {
            // Exclude and Require messages are added even when they are not errors unless
            // showErrorsOnly is set; with it, they appear only when the state conflicts with the
            // selections, excluded with something selected or required with nothing selected.
            if (!_ruleMgr.IsEmpty(ErrorBy))
                messageSet.Add(UIMessageType.Error, _ruleMgr[ErrorBy], this);

            if (Excluded && (SelCount > 0 || !showErrorsOnly)) 
                messageSet.Add(UIMessageType.Exclude, _ruleMgr[ExcludedBy], this);

            if (Required && (SelCount == 0 || !showErrorsOnly)) 
                messageSet.Add(UIMessageType.Require, _ruleMgr[RequiredBy], this);

            base.PopulateMessageSet(messageSet, includeCategoryName, showErrorsOnly);
        }

        #endregion

        #region Public Methods

        public bool HasRuleBehavior(RuleBehavior behavior)
        {
            return _ruleMgr[Affects].EnumRulesWithBehavior(behavior).Any();
        }

        public void UpdateIncompatOptionBehavior(RuleIncompatOptionBehavior behavior)
        {
            // Any behavior other than CatDefault turns the override on, so the three incompat
            // properties read the flags set in updateIncompatBehavior instead of the base
            // category.
            _overrideIncompatBehavior = behavior != RuleIncompatOptionBehavior.CatDefault;
            updateIncompatBehavior(behavior);
        }

        private void updateIncompatBehavior(RuleIncompatOptionBehavior behavior)
        {
            switch (behavior)
            {
                case RuleIncompatOptionBehavior.Hide:
                    _hideOptions = true;
                    _showOptions = false;
                    _allowOptions = false;
                    break;
                case RuleIncompatOptionBehavior.Disable:
                    _hideOptions = false;
                    _showOptions = true;
                    _allowOptions = false;
                    break;
                case RuleIncompatOptionBehavior.Allow:
                    _hideOptions = false;
                    _showOptions = true;
                    _allowOptions = true;
                    break;
                // All flags are cleared here, and because CatDefault also turns the override off,
                // the incompat properties go back to the base category.
                case RuleIncompatOptionBehavior.CatDefault:
                    _hideOptions = false;
                    _showOptions = false;
                    _allowOptions = false;
                    break;
            }
        }

        /// <summary>
        /// Effect types other than Allowed, Excluded and Required leave every priority unchanged;
        /// the matching field is passed by ref so the rule manager writes the new value straight
        /// into it.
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

        public void AddToGroup(AtMostOneGroup group)
        {
            Debug.Assert(group != null);
            // The list is created lazily and kept free of duplicates, so adding the same group
            // twice leaves a single entry.
            if (_amoGroups == null)
            {
                _amoGroups = new List<AtMostOneGroup> {group};
            }
            else if (!_amoGroups.Contains(group))
            {
                _amoGroups.Add(group);
            }
        }

        /// <summary>
        /// The last-state snapshot fields are not copied, so UIChange on this instance still
        /// compares against its own previous SyncLast.
        /// </summary>
        public void CopyStateFrom(UserRuleCategory srcCat)
        {
            _requiredPriority = srcCat._requiredPriority;
            _excludedPriority = srcCat._excludedPriority;
            _allowedPriority = srcCat._allowedPriority;
            _overrideIncompatBehavior = srcCat._overrideIncompatBehavior;
            _allowOptions = srcCat._allowOptions;
            _showOptions = srcCat._showOptions;
            _hideOptions = srcCat._hideOptions;
        }

        public void CopyRuleSetsFrom(UserRuleCategory srcCat)
        {
            RuleSet ruleSet;

            try
            {
                // A failure here is rethrown with a message stating that CompatEngine.Rules must
                // be set up before the references are copied, keeping the original exception as
                // the inner one.
                ruleSet = _ruleMgr[CompatEngine.Rules];
            }
            catch (Exception e)
            {
                throw new Exception($"{nameof(CompatEngine)}.{nameof(CompatEngine.Rules)} should be initialized before {nameof(UserRuleCategory)} RuleSetRefs are copied.", e);
            }

            // Each sync is handed checkForExclusionChange, so a rule that lifts or introduces
            // exclusion can apply its IncompatOptionBehavior to this category while the references
            // are copied.
            Affects.SyncRuleSetRef(srcCat.Affects, ruleSet, checkForExclusionChange);
            AffectsDefn.SyncRuleSetRef(srcCat.AffectsDefn, ruleSet, checkForExclusionChange);
            ExcludedBy.SyncRuleSetRef(srcCat.ExcludedBy, ruleSet, checkForExclusionChange);
            AllowedBy.SyncRuleSetRef(srcCat.AllowedBy, ruleSet, checkForExclusionChange);
            RequiredBy.SyncRuleSetRef(srcCat.RequiredBy, ruleSet, checkForExclusionChange);
            SuggestedToAddBy.SyncRuleSetRef(srcCat.SuggestedToAddBy, ruleSet, checkForExclusionChange);
            SuggestedToDelBy.SyncRuleSetRef(srcCat.SuggestedToDelBy, ruleSet, checkForExclusionChange);
            ErrorBy.SyncRuleSetRef(srcCat.ErrorBy, ruleSet, checkForExclusionChange);
        }

        private void checkForExclusionChange(IUserRule userRule)
        {
            if (removingExclusion(userRule) || introducingExclusion(userRule))
            {
                UpdateIncompatOptionBehavior(userRule.IncompatOptionBehavior);
            }
        }

        /// <summary>
        /// An inactive Exclude rule, or an active Allow or Link rule, counts as lifting exclusion;
        /// introducingExclusion is the mirror case with the states reversed.
        /// </summary>
        private bool removingExclusion(IUserRule rule) =>
            !rule.State && rule.Type == RuleType.Exclude ||
            rule.State && (rule.Type == RuleType.Allow || rule.Type == RuleType.Link);

        private bool introducingExclusion(IUserRule rule) =>
            rule.State && rule.Type == RuleType.Exclude ||
            !rule.State && (rule.Type == RuleType.Allow || rule.Type == RuleType.Link);

        #endregion
    }
}
