using System.Diagnostics;
using Renlerio.MPC.Common.Rules;
using static Renlerio.MPC.Common.Rules.RuleDefn;

namespace Renlerio.MPC.Common.StateManagement
{
    /// <summary>
    /// A master rule in MPC defines a simple or complex rule containing
    /// allowed combinations and features for a product.
    /// </summary>
    [DebuggerDisplay("MasterRule: {Id}")]
    public sealed class MasterRule : MasterObjectBase, IMasterRule
    {
        /// <summary>
        /// Type of the rule or flag.
        /// </summary>
        public RuleType Type { get; set; }

        /// <summary>
        /// Gets the premise of the rule.
        /// </summary>
        public string Premise { get; set; }

        /// <summary>
        /// Gets the conclusion of the rule.
        /// </summary>
        public string Conclusion { get; }

        /// <summary>
        /// Gets the rule type as it was supplied.
        /// </summary>
        public string RawType { get; }

        /// <summary>
        /// Gets the behavior of the rule.
        /// </summary>
        public RuleBehavior RuleBehavior { get; }

        /// <summary>
        /// Gets the behavior of the rule when it is feasibly auto-fixed.
        /// </summary>
        public AutoFixBehavior AutoFixBehavior { get; }

        /// <summary>
        /// Indicates whether or not this master rule should auto-fixed on configuration edits.
        /// </summary>
        public bool ShouldAutoFixOnEdit => AutoFixBehavior.HasFlag(AutoFixBehavior.Edit);

        /// <summary>
        /// Gets the number representing the priority of the rule.
        /// </summary>
        public short Priority { get; }

        /// <summary>
        /// Gets the behavior of the rule when it fails and a
        /// configuration property or option needs to be pushed out.
        /// </summary>
        public RuleIncompatOptionBehavior IncompatOptionBehavior { get; }

        /// <summary>
        /// Set from the constructor's shouldDisplayMessage argument.
        /// </summary>
        public ShowMessageBehavior ShowMessageBehavior { get; }

        /// <summary>
        /// <see langword="true"/> if rule is used as a flag.
        /// </summary>
        public bool IsRuleFlag { get; }

        /// <summary>
        /// <see langword="true"/> if rule is a mirror rule.
        /// </summary>
        public bool IsMirror { get; }

        /// <summary>
        /// <see langword="true"/> if the premise of the rule is active.
        /// </summary>
        public bool IsActivePremise { get; }

        /// <summary>
        /// Source information where the rule is defined.
        /// </summary>
        public string SourceId
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the array containing property/option IDs used in conclusion if this is a set rule.
        /// </summary>
        public SetRuleTarget[] SetRuleTargets
        {
            get;
        }

        /// <summary>
        /// Definition rules are identified by what they define, so two definitions of the same
        /// conclusion share one key in the rule set.
        /// </summary>
        internal string Key => RuleType.Definition == Type ? Conclusion : Id;

        internal MasterRule(string id, string type, RuleBehavior behavior, bool isActivePremise, short priority, string premise,
            string conclusion, AutoFixBehavior autoFixBehavior,
            RuleIncompatOptionBehavior incompatOptionBehavior, ShowMessageBehavior shouldDisplayMessage, string sourceId,
            bool isRuleFlag = false, bool isMirror = false, SetRuleTarget[] setRuleTargets = null)
            : base(id)
        {
            // Writes only when the build defines DEBUG.
            Debug.WriteLine($"Loading master rule {id} {type} {conclusion}");
            RawType = type;
            // The raw string is kept in RawType, since the parsed Type is settable and may later
            // differ from it.
            Type = ConvToRuleType(type);
            RuleBehavior = behavior;
            Priority = priority;
            Premise = premise;
            IsActivePremise = isActivePremise;
            Conclusion = conclusion;
            AutoFixBehavior = autoFixBehavior;
            IncompatOptionBehavior = incompatOptionBehavior;
            ShowMessageBehavior = shouldDisplayMessage;
            SourceId = sourceId;
            IsRuleFlag = isRuleFlag;
            IsMirror = isMirror;
            SetRuleTargets = setRuleTargets;
        }

        /// <summary>
        /// Definition rules need the UserDefRule variant; all other rule types share UserRule.
        /// </summary>
        internal UserRule CreateUserRule(CompatEngine engine)
        {
            return RuleType.Definition == Type ? new UserDefRule(this, engine) : new UserRule(this, engine);
        }
    }
}
