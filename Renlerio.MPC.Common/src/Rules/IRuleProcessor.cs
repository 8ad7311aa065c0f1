using System.Collections.Generic;
using Renlerio.MPC.Common.BoolExprParser;
using Renlerio.MPC.Common.StateManagement;

namespace Renlerio.MPC.Common.Rules
{
    /// <summary>
    /// The result of evaluating the rule's premise
    /// </summary>
    public enum RuleTokenState
    {
        /// <summary>
        /// Values 0 and 1 carry the premise's plain boolean result. The values after them report
        /// option or category state instead.
        /// </summary>
        False = 0,
        True = 1,
        NotSelected = 2, // Option not selected
        Available = NotSelected, // Option or category in the configuration, not selected, not excluded
        Selected = 3,    // Option selected
        Excluded = 4,    // Option excluded,
        Error = 5,
        NotInConfig = 6,
        /// <summary>
        /// Normal, Hidden and ReadOnly describe a category's display state. The other members
        /// describe an option's selection state.
        /// </summary>
        Normal = 7,      // Category has Q state
        Hidden = 8,      // Category has H state
        ReadOnly = 9,    // Category has < state
        Evaluating = 10, // Operator or parenthesis, no state of its own
        Modified = 11    // Property changed since the last update
    }

    /// <summary>
    /// The operator used in the rule's expression
    /// </summary>
    public enum RuleOperator
    {
        /// <summary>
        /// Null is 0, so a default-initialised operator means no operator.
        /// </summary>
        Null = 0,
        And = 1,
        Or = 2,
        Not = 3
    }

    /// <summary>
    /// The different component types that can exist in a rule element
    /// </summary>
    internal enum RuleElementItemType
    {
        /// <summary>
        /// Tags what each entry in a rule element holds, so it can be walked without type checks.
        /// </summary>
        RuleElement = 0,
        RuleEvaluationElement = 1,
        RuleOperator = 2,
        String = 3
    }

    /// <summary>
    /// Rule components
    /// </summary>
    [System.Flags]
    internal enum RuleComponent 
    { 
        /// <summary>
        /// Flags: one expression can combine several components, e.g. And | Not is 0x05.
        /// </summary>
        None = 0,
        And = 1 << 0,  // 0x01
        Or = 1 << 1,   // 0x02
        Not = 1 << 2,  // 0x04
        /// <summary>
        /// SubExpr is 0x08 and marks a nested, bracketed expression.
        /// </summary>
        SubExpr = 1 << 3
    }

    /// <summary>
    /// Object that represents a rule's premise or cconclusion.
    /// </summary>
    public interface IUserRule
    {
        /// <summary>
        /// Rule's state
        /// </summary>
        bool State { get; }

        /// <summary>
        /// Whether the rule has run
        /// </summary>
        bool HasRun { get; set; }

        /// <summary>
        /// Copy 'newState' to State
        /// </summary>
        bool CopyState(bool newState);

        /// <summary>
        /// Rule is deferred
        /// </summary>
        bool IsDeferred { get;  }

        /// <summary>
        /// Deferred rules are running
        /// </summary>
        bool IsRunningDeferredRules { get; }

        /// <summary>
        /// Is this rule a with the behavior of suggest?
        /// </summary>
        bool IsSuggestRule { get;  }

        /// <summary>
        /// Is this rule  with the behavior of EditingExisting?
        /// </summary>
        bool IsEditingExisting { get; }

        /// <summary>
        /// Should a message be displayed when the rule ends up being in its applied state? 
        /// </summary>
        ShowMessageBehavior ShowMessageBehavior { get; }

        /// <summary>
        /// Whether to automatically fix existing configurations that are not compliant with the compiled rule in either live, create, edit, all or none
        /// </summary>
        AutoFixBehavior AutoFixBehavior { get; }
        /// <summary>
        /// Unlike AutoFixBehavior, this is a single yes/no answer for the edit case.
        /// </summary>
        bool ShouldAutoFixOnEdit { get; }

        /// <summary>
        /// For rules with behaor Suggest - whether to remove or disable incompatible options.
        /// </summary>
        RuleIncompatOptionBehavior IncompatOptionBehavior { get; }

        /// <summary>
        /// Rule priority
        /// </summary>
        short Priority { get; }

        /// <summary>
        /// Mirrors the IMasterRule member of the same name.
        /// </summary>
        bool IsRuleFlag { get; }

        /// <summary>
        /// Mirror
        /// </summary>
        bool IsMirror { get; }

        /// <summary>
        /// Is the premise active?
        /// </summary>
        bool IsActivePremise { get;  }

        /// <summary>
        /// Master Rule
        /// </summary>
        IMasterRule MasterRule { get; }
        /// <summary>
        /// Id of the rule
        /// </summary>
        string Id { get; }
        /// <summary>
        /// Key of the rule
        /// </summary>
        string Key { get; }
        /// <summary>
        /// Premise of the rule as defined in the Admin Configurator
        /// </summary>
        string Premise { get; }
        /// <summary>
        /// Conclusion of the rule as defined in the Admin Configurator
        /// </summary>
        string Conclusion { get; }
        /// <summary>
        /// Raw value of the rule's type and behavior
        /// </summary>
        string RawType { get; }
        /// <summary>
        /// type of the rule
        /// </summary>
        RuleType Type { get; }
        /// <summary>
        /// behavior of the rule
        /// </summary>
        RuleBehavior RuleBehavior { get; }

        /// <summary>
        /// The parsed form of the rule that EnumRuleComponents and evaluation work from.
        /// </summary>
        RuleElement Element { get; }
        /// <summary>
        /// Indicates whether this is an sub rule.
        /// </summary>
        bool IsSubRule();
        /// <summary>
        /// Indicates whether this is an else rule.
        /// </summary>
        bool IsElse();
        /// <summary>
        /// Rule execution count 
        /// </summary>
        int ExecutionCount { get; }
        /// <summary>
        /// Rule last execution time
        /// </summary>
        double LastExecutionTime { get; }
        /// <summary>
        /// total rule execution time (milliseconds)
        /// </summary>
        double TotalExecutionTime { get; }
        /// <summary>
        /// Enum all rule components with postprocessing and natural value conversions applied
        /// </summary>
        IEnumerable<object> EnumRuleComponents();

        /// <summary>
        /// Whether the message configured for the rule should be displayed
        /// </summary>
        bool ShouldDisplayMessage();
        /// <summary>
        /// Returns the formatted message for this rule
        /// </summary>
        string GetRuleMessage();
        /// <summary>
        /// Generates the effects of a rule (oldstate, newstate, targets)
        /// </summary>
        void ProcessEffects(CompatEngine.DelayRecalcContext delayRecalcContext = null);
        /// <summary>
        /// Updates this rule's IncompatOptionBehavior to include the IncompatOptionBehaviors of all rules in the states EvalSessions that conclude on this rule.
        /// </summary>
        void UpdateIncompatOptionBehavior();

        /// <summary>
        /// Builds the rule's lookup data. Call it before anything that reads targets or effects.
        /// </summary>
        void Index();

        /// <summary>
        /// Targets this rule suggests. Used by rules whose behaviour is Suggest.
        /// </summary>
        IRuleTarget[] GetSuggestedRuleTargets();
        /// <summary>
        /// isAdding chooses the targets for adding a link or for removing one.
        /// </summary>
        IRuleTarget[] GetSuggestedLinkRuleTargets(bool isAdding);
        /// <summary>
        /// Resolves one token of the rule text to its target.
        /// </summary>
        IRuleTarget GetRuleTarget(string s);
        /// <summary>
        /// doRemove takes the effect off the target instead of adding it. inXref marks an effect
        /// recorded through a cross reference.
        /// </summary>
        void UpdateRuleEffectsList(IRuleTarget target, RuleEffectType ruleEffectType, int priority, bool doRemove = false, bool inXref = false);

        /// <summary>
        /// Display data for one token of the premise or conclusion.
        /// </summary>
        RuleTokenDisplayInfo GetTokenDisplayInfo(string token);
        /// <summary>
        /// parseTokens receives the tokens the tree was built from, so callers can map nodes back
        /// to text.
        /// </summary>
        BooleanExpression GetEvaluationTree(out IList<IParseToken> parseTokens);
        /// <summary>
        /// Evaluates state (of the premise of the rule)
        /// </summary>
        bool EvaluateState(int depthCount = 0);

        /// <summary>
        /// Runs the rule against the given user state.
        /// </summary>
        void Run(UserState state);

        /// <summary>
        /// Is this rule a subrule of another?
        /// </summary>
        bool IsSubRuleOf(string ruleId);
    }
}
