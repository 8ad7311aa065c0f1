/*
 * Owns the RuleSet behind each RuleSetRef of one CompatEngine. Refs start unallocated and read as
 * the empty RuleSet.Null. PrepForAdd allocates a real set on the first add, and ReAlloc swaps in a
 * fresh empty one. The UpdatePriority helpers keep a cached priority per effect, where a lower
 * number wins and int.MaxValue means no rule.
 */
using Renlerio.Common.Utility;
using Renlerio.MPC.Common.StateManagement;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Renlerio.MPC.Common.Rules
{
    public class RuleSetMgr
    {
        private readonly Dictionary<RuleSetRef, RuleSet> _rules = new Dictionary<RuleSetRef, RuleSet>();

        internal RuleSetMgr(CompatEngine engine) { Engine = engine; }

        /// <summary> The engine whose rules this manager holds. </summary>
        internal CompatEngine Engine { get; }

        internal IEnumerable<RuleSetRef> Keys => _rules.Keys;
        /// <summary>
        /// Unallocated refs read as RuleSet.Null. An allocated ref that is missing from this
        /// manager's dictionary is logged and rethrown as an IndexOutOfRangeException that wraps
        /// the lookup error.
        /// </summary>
        internal RuleSet this[RuleSetRef key]
        {
            get
            {
                if (!key.IsAllocated) return RuleSet.Null;
                try
                {
                    return _rules[key];
                }
                catch (Exception ex)
                {
                    const string customMsg = "The RuleSetRef instance passed as a key was not found in the dictionary. The instanced used may belong to a different instance of RuleSetMgr";
                    var newEx = new IndexOutOfRangeException(customMsg,ex);
                    Log.WriteException(newEx);
                    throw newEx;
                }
            }
        }

        /// <summary>
        /// The ref records this manager, the object id, the type name of T and the property name.
        /// </summary>
        internal RuleSetRef CreateRuleSetRef<T>(string objectId, string objectPropertyName)
        {
            return new RuleSetRef(this, objectId, typeof(T).Name, objectPropertyName);
        }

        /// <summary>
        /// Builds CSV text: a header line, then one row for each rule in each allocated set, sorted
        /// by the ref's DebugId and then by rule Id. A manager with no allocated sets yields only
        /// the header.
        /// </summary>
        public string GetRulesDiagnosticText()
        {
            var x1 = from rrPair in _rules
                     from rPair in rrPair.Value
                     select new
                     {
                         RefDebugId = rrPair.Key.DebugId,
                         RefPriority = rrPair.Key.Priority,
                         RuleId = rPair.Value.Id,
                         RuleState = rPair.Value.State,
                         RulePriority = rPair.Value.Priority,
                         RuleTotalExecutionTime = rPair.Value.TotalExecutionTime,
                         RuleIncompatOptionBehavior = rPair.Value.IncompatOptionBehavior
                     };
            var x2 = from x in x1.ToList()
                     orderby x.RefDebugId, x.RuleId
                     select x.RefDebugId + "," +
                            $"{x.RefPriority}," +
                            x.RuleId + "," +
                            $"{x.RuleState}," +
                            $"{x.RulePriority}," +
                            $"{x.RuleTotalExecutionTime}," +
                            $"{x.RuleIncompatOptionBehavior}";
            var csv = "RefDebugId,RefPriority,RuleId,RuleState,RulePriority,RuleTotalExecutionTime,RuleIncompatOptionBehavior" + Environment.NewLine;
            csv += string.Join(Environment.NewLine, x2);
            return csv;
        }

        /// <summary>
        /// Dictionary.Add throws if the ref is already a key, so this must only be reached for
        /// unallocated refs.
        /// </summary>
        private RuleSet allocImpl(RuleSetRef ruleSetRef)
        {
            var rules = RuleSet.Create();
            _rules.Add(ruleSetRef, rules);
            ruleSetRef.IsAllocated = true;
            return rules;
        }

        /// <summary>
        /// Creates or replaces the ref's set with a new empty one, discarding its earlier rules,
        /// and marks the ref as allocated.
        /// </summary>
        internal void ReAlloc(RuleSetRef ruleSetRef)
        {
            if (!ruleSetRef.IsAllocated) ruleSetRef.IsAllocated = true;
            _rules[ruleSetRef] = RuleSet.Create();
        }

        internal bool IsEmpty(RuleSetRef key) => this[key].Count == 0;

        /// <summary>
        /// Allocates on first use, so callers can add to a ref without checking its state. An
        /// allocated ref must map to a real set, not to RuleSet.Null.
        /// </summary>
        internal RuleSet PrepForAdd(RuleSetRef key)
        {
            RuleSet rules;
            if (!key.IsAllocated)
            {
                rules = allocImpl(key);
            }
            else
            {
                rules = this[key];
                System.Diagnostics.Debug.Assert(rules != null && !(rules == RuleSet.Null));
            }
            return rules;
        }

        /// <summary>
        /// With -1, the priority is recomputed: int.MaxValue for an empty set, otherwise the ref's
        /// Priority. Any other value can only lower it. For example, from 10, a value of 7 gives 7
        /// and returns true, while 12 leaves 10 and returns false.
        /// </summary>
        internal bool UpdatePriority(ref int priority, RuleSetRef ruleSetRef, int newPriority = -1)
        {
            int ogPriority = priority;
            if (-1 == newPriority) // Force a recalc of the priority value by using that lowest priority num of the set
            {
                priority = IsEmpty(ruleSetRef) ? Int32.MaxValue : ruleSetRef.Priority;
            }
            else if (newPriority < priority)
            {
                priority = newPriority;
            }
            return priority != ogPriority;
        }

        /// <summary>
        /// Applies the same rule across several refs, recomputing the priority as their minimum
        /// with empty sets counted as int.MaxValue. Min throws on an empty sequence, so at least
        /// one ref is needed.
        /// </summary>
        internal bool UpdatePriority(ref int priority, IEnumerable<RuleSetRef> ruleSetRef, int newPriority = -1)
        {
            int ogPriority = priority;
            if (-1 == newPriority) // Force a recalc of the priority value by using that lowest priority num of the set
            {
                priority = ruleSetRef.Min(r => IsEmpty(r) ? Int32.MaxValue : r.Priority);
            }
            else if (newPriority < priority)
            {
                priority = newPriority;
            }
            return priority != ogPriority;
        }
    }
}
