namespace Renlerio.MPC.Common.Rules
{
    using Renlerio.MPC.Common.StateManagement;
    using System.Collections.Generic;

    public interface IRuleEvaluationElement
    {
        /// <summary>
        /// Runs EvaluateState up the chain
        /// </summary>
        bool EvaluateState(int depthCount = 0);
        RuleSetRef Affects { get; }
        RuleSetRef AffectsDefn { get; }

    }

    public interface IRuleTarget : IUIElement
    {
        #region Rule - Interface

        RuleSetRef ExcludedBy { get; }
        RuleSetRef RequiredBy { get; }
        RuleSetRef AllowedBy { get; }
        RuleSetRef SuggestedToAddBy { get; }
        RuleSetRef SuggestedToDelBy { get; }
        RuleSetRef ErrorBy { get; }

        /// <summary>
        /// Gets a collection of <see cref="AtMostOneGroup"/> if this <see cref="IRuleTarget"/> has any.
        /// </summary>
        IReadOnlyCollection<AtMostOneGroup> AtMostOneGroups { get; }

        /// <summary>
        /// Adds this <paramref name="group"/> to the collection of <see cref="AtMostOneGroup"/>.
        /// </summary>
        /// <param name="group"> The <see cref="AtMostOneGroup"/> to add to this <see cref="IRuleTarget"/>.</param>
        void AddToGroup(AtMostOneGroup group);
        /// <summary>
        /// Optional overrides are applied to the new selection; triggeringRule records the rule
        /// that caused the add, and null means the user did.
        /// </summary>
        ISelection AddToConfig(IEnumerable<KeyValuePair<string, object>> runtimePropOverrides = null, CompatEngine.DelayRecalcContext delayRecalcContext = null, UserRule triggeringRule = null);
        /// <summary>
        /// selectionId names which of this target's SelCount selections to remove.
        /// </summary>
        void DeleteFromConfig(string selectionId = null, UserRule triggeringRule = null);
        int SelCount { get; }
        bool Required { get; }
        bool Excluded { get; }
        bool SuggestedToAdd { get; }
        bool SuggestedToDel { get; }
        bool Error { get; }
        bool Added { get; }
        bool OverrideIncompatOptionBehavior { get; }
        void UpdateIncompatOptionBehavior(RuleIncompatOptionBehavior behavior);
        bool AllowIncompatOption { get; }
        /// <summary>
        /// priority defaults to -1.
        /// </summary>
        void UpdatePriority(RuleEffectType ruleEffectType, int priority = -1);
        #endregion
    }
}
