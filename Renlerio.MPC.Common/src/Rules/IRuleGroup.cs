/*
 * Ties rule sets to object properties and tracks rule use during evaluation. RuleSetRef names one
 * object property's rule set by id, type name and property name. It looks the set up through its
 * RuleSetMgr indexer each time Rules, Priority or the debug text is read. SyncRuleSetRef copies a
 * source reference's cached priority. When the source is allocated, it also rebuilds this
 * reference's set from the matching rules in a destination engine's rule set. The RuleElementItem
 * classes pair a value with a RuleElementItemType tag. RuleHistoryItem collects distinct UserRule
 * instances, and RecursiveRuleTracker counts how often each rule id is hit until Reset.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

using Renlerio.Common.Utility;
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Collections;

namespace Renlerio.MPC.Common.Rules
{
    /// <summary>
    /// The debugger shows each instance by its DebugId text.
    /// </summary>
    [DebuggerDisplay("{DebugId}")]
    public class RuleSetRef
    {
        internal RuleSetRef(RuleSetMgr ruleSetManager, string objectId, string objectTypeName, string objectPropertyName)
        {
            RuleSetManager = ruleSetManager;
            _objectId = objectId;
            _objectTypeName = objectTypeName;
            _objectPropertyName = objectPropertyName;
        }

        /// <summary>
        /// With id "7", type "Order" and property "Total" this yields "Order[7].Total"; with a null
        /// or empty id it yields "Order.Total".
        /// </summary>
        internal string DebugId
        {
            get {
                if (string.IsNullOrEmpty(_objectId)) {
                    return _objectTypeName + "." + _objectPropertyName;
                }
                return _objectTypeName + "[" + _objectId + "]." + _objectPropertyName;
            }
        }

        [SuppressMessage("Control Flow", "CA1031:Do not catch general exception types", Justification = "<Pending>")]
        private string debugOutput
        {
            get
            {
                // Builds one line per rule of the referenced set, in the form id --> premise
                // (priority), joined with CRLF.
                DelimitedString ds = new DelimitedString("\r\n");
                foreach (IUserRule userRule in RuleSetManager[this].EnumRules(false))
                    ds.Append(userRule.Id + " --> " + userRule.Premise + " (" + userRule.Priority + ")");
                return ds.ToString();
            }
        }

        internal RuleSetMgr RuleSetManager { get; }

        /// <summary>
        /// Fetched from the manager on every read, so it reflects whatever set the manager holds
        /// for this reference at that moment.
        /// </summary>
        internal RuleSet Rules => RuleSetManager[this];

        /// <summary>
        /// SyncRuleSetRef reads this on the source and copies no rules when it is false.
        /// </summary>
        internal bool IsAllocated { get; set; }

        private readonly string _objectId;
        private readonly string _objectTypeName;
        private readonly string _objectPropertyName;
        [SuppressMessage("Control Flow", "CA1031:Do not catch general exception types", Justification = "<Pending>")]
        public void SyncRuleSetRef(RuleSetRef source, RuleSet destinationCompatEngineRules, Action<IUserRule> onRuleSynced = null)
        {
            // The priority is copied even when the source has no allocated rules, so this
            // reference keeps the source's cached value either way.
            _priority = source._priority;
            if (!source.IsAllocated)
                return;
            // The manager's PrepForAdd supplies the set that receives the synced rules.
            RuleSet dstRuleSet = RuleSetManager.PrepForAdd(this);
            syncRules(source.Rules, destinationCompatEngineRules, dstRuleSet, onRuleSynced);
        }

        /// <summary>
        /// For each source rule, looks up the rule with the same Key in the destination engine's
        /// set, copies the source rule's state onto it, adds it to dstRuleSet and reports it
        /// through the callback. A key missing from the engine throws, and rules handled before it
        /// stay added.
        /// </summary>
        private void syncRules(RuleSet srcRuleSet, RuleSet destinationCompatEngineRules, RuleSet dstRuleSet, Action<IUserRule> onRuleSynced)
        {
            foreach (var kvp in srcRuleSet) {
                IUserRule srcRule = kvp.Value;
                if (destinationCompatEngineRules.TryGetValue(srcRule.Key, out var dstRule)) {
                    dstRule.CopyState(srcRule.State);
                    dstRuleSet.Add(dstRule);
                    onRuleSynced?.Invoke(dstRule);
                }
                else {
                    throw new Exception("The rule [" + srcRule.Key + "] was not found in CompatEngine.Rules");
                }
            }
        }

        [SuppressMessage("Control Flow", "CA1031:Do not catch general exception types", Justification = "<Pending>")]
        public short Priority
        {
            // Recomputes the minimum on every read and stores it in _priority, the value that
            // CopyPriorityFrom and SyncRuleSetRef pass between references.
            get {
                _priority = calcMinPriority();
                return _priority.Value;
            }
        }

        internal void CopyPriorityFrom(RuleSetRef src)
        {
            _priority = src._priority;
        }

        [SuppressMessage("Usage", "VSTHRD002:Avoid problematic synchronous waits", Justification = "<Pending>")]
        private short calcMinPriority()
        {
            // Int16.MaxValue is appended so Min always has an element: rules with priorities 5 and
            // 2 give 2, and a set with no rules gives 32767.
            return RuleSetManager[this].EnumRules(false).Select(rule => rule.Priority).Concat(new short[]{ Int16.MaxValue }).Min();
        }
        private short? _priority;
    }

    /// <summary>
    /// Pairs a value with a RuleElementItemType tag; the Is properties test only the tag, not the
    /// runtime type of Value.
    /// </summary>
    [Serializable]
    internal abstract class RuleElementItemBase
    {
        internal RuleElementItemType Type { get; }

        internal object Value { get; }

        protected RuleElementItemBase(RuleElementItemType type, object value)
        {
            Type = type;
            Value = value;
        }

        internal bool IsRuleElement => Type == RuleElementItemType.RuleElement;

        internal bool IsRuleEvaluationElement => Type == RuleElementItemType.RuleEvaluationElement;

        internal bool IsRuleOperator => Type == RuleElementItemType.RuleOperator;

        internal bool IsString => Type == RuleElementItemType.String;
    }

    [Serializable]
    internal abstract class RuleElementItemBase<T> : RuleElementItemBase
    {
        /// <summary>
        /// Hides the base Value with a typed cast; code that holds only the non-generic base type
        /// still gets object.
        /// </summary>
        internal new T Value =>  (T)base.Value;

        protected RuleElementItemBase(RuleElementItemType type, T value)
            : base(type, value)
        {
        }
    }
    
    [Serializable]
    internal class RuleElementItem : RuleElementItemBase<RuleElement>
    {
        internal RuleElementItem(RuleElement ruleElement)
            : base(RuleElementItemType.RuleElement, ruleElement)
        {
        }
    }

    [Serializable]
    internal class RuleEvaluationElementItem : RuleElementItemBase<IRuleEvaluationElement>
    {
        internal RuleEvaluationElementItem(IRuleEvaluationElement ruleEvaluationElement)
            : base(RuleElementItemType.RuleEvaluationElement, ruleEvaluationElement)
        {
        }
    }

    [Serializable]
    internal class RuleOperatorItem : RuleElementItemBase<RuleOperator>
    {
        internal RuleOperatorItem(RuleOperator ruleOperator)
            : base(RuleElementItemType.RuleOperator, ruleOperator)
        {
        }
    }

    [Serializable]
    internal class StringItem : RuleElementItemBase<string>
    {
        internal StringItem(string stringRuleElement)
            : base(RuleElementItemType.String, stringRuleElement)
        {
        }
    }

    public class RuleHistoryItem
    {
        /// <summary>
        /// Backed by a HashSet, so adding the same rule twice keeps one entry, as decided by
        /// UserRule's equality.
        /// </summary>
        public IEnumerable<UserRule> Rules => _rules;

        public void Clear()
        {
            _rules.Clear();
        }

        public void Add(UserRule rule)
        {
            _rules.Add(rule);
        }

        private readonly HashSet<UserRule> _rules = new HashSet<UserRule>();
    }

    public sealed class RecursiveRuleTracker
    {
        internal void Reset()
        {
            _rules.Clear();
        }

        /// <summary>
        /// Returns the count for the id after this call: 1 the first time, then 2, 3 and so on,
        /// until Reset clears every count.
        /// </summary>
        internal int Increment(string ruleId)
        {
            int times;
            if (!_rules.TryGetValue(ruleId, out times))
            {
                times = 1;
            }
            else
            {
                times ++;
            }

            _rules[ruleId] = times;
            return times;
        }

        internal string RetrieveTrackedRuleChain()
        {
            // Joins the tracked ids with ", " in the dictionary's enumeration order; the counts
            // are not included.
            return string.Join(", ", _rules.Keys);
        }

        private readonly CaseInsensitiveDictionary<int> _rules = new CaseInsensitiveDictionary<int>();
    }
}
