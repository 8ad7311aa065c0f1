/*
 * A keyed collection of rules, each added under its Key, with queries that filter by rule type or
 * by behaviour mask. RuleSet.Null is a shared instance whose add, delete and clear overrides do
 * nothing. RuleSetMgr returns it for refs that were never allocated.
 */
using Renlerio.Common;
using Renlerio.Common.Utility;
using Renlerio.Core.Utility.Diagnostics;
using Renlerio.MPC.Common.CalcEngine;
using Renlerio.MPC.Common.StateManagement;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Renlerio.MPC.Common.Rules
{
    public class RuleSet : IndexedDictionaryBase<IUserRule>
    {
        public static RuleSet Null { get; } = new NullRuleSet();

        protected RuleSet() : base(false) { }
        public static RuleSet Create() => new RuleSet();

        /// <summary>
        /// Adds through AddItemIfUnique, keyed by the rule's Key.
        /// </summary>
        public virtual void Add(IUserRule value)
        {
            AddItemIfUnique(value.Key, value);
        }

        public virtual void AddRange(IEnumerable<IUserRule> values)
        {
            foreach(var value in values) Add(value);
        }

        /// <summary>
        /// Copies only the rules that EnumRules returns, so Invalid rules are left out. Each copied
        /// rule is cast to UserRule by the loop.
        /// </summary>
        public virtual void Add(RuleSet value)
        {
            foreach(UserRule element in value.EnumRules())
            {
                Add(element);
            }
        }

        public IEnumerable<IUserRule> EnumRules(bool includeInvalid = false)
        {
            // Writes a diagnostic listing of the rules unless the call stack shows the
            // DiagFormulaCache constructor. Both the check and the text are passed to Spew as
            // delegates.
            Spew.WriteLine(
                () => !Environment.StackTrace.Contains("StateManagement.DiagFormulaCache..ctor"),
                () => $"cc === RuleSet.EnumRules(includeInvalid:{includeInvalid}) - rules:\r\n" +
                      $"cc === {Diag.ObjectListInfo(GetValues().ToList(), "cc ===    ", o => $"{o.Type,-13} {o.Id}")}");

            return includeInvalid ? GetValues() : from r in GetValues() where r.Type != RuleType.Invalid select r;
        }

        /// <summary>
        /// Unlike EnumRules, these behaviour queries do not filter out Invalid rules.
        /// </summary>
        public IEnumerable<IUserRule> EnumRulesWithBehavior(RuleBehavior behaviorMask)
        {
            return from r in GetValues() where r.RuleBehavior.MatchesMask(behaviorMask) select r;
        }

        public bool HasRulesWithBehavior(RuleBehavior behaviorMask)
        {
            return GetValues().Any(r => r.RuleBehavior.MatchesMask(behaviorMask));
        }
    }

    internal sealed class NullRuleSet : RuleSet
    {
        public override void Add(IUserRule value) { }
        public override void Add(RuleSet value) { }
        public override void Clear() { }
        protected override void AddItem(string key, IUserRule value) { }
        protected override bool AddItemIfUnique(string key, IUserRule value) { return true; }
        public override void DeleteItem(int index) { }
        public override void DeleteItem(string key) { }
    }
}
