/*
 * Records, for each registered rule, the option and property changes made while that rule is
 * current. RegisterRule adds an entry holding the rule, its State at that moment and an empty
 * change list, and makes that entry current. SetCurrentRuleIndex returns to a rule's latest entry,
 * and ClearCurrentRule stops recording. RegisterChangeForUserOption and RegisterChangeForProperty
 * add to the current entry's list only while one is current, but always write their debug trace.
 * ClearRuleChangeCollection drops every entry and mapping.
 */
using Renlerio.MPC.Common.CalcEngine;
using Renlerio.MPC.Common.Rules;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Renlerio.MPC.Common;

public class RulesExecutionMgr
{
    /// <summary>
    /// -1 means no rule is current, so changes reported then are traced but not recorded.
    /// </summary>
    private int _currentRuleIndex = -1;
    private IRuleTarget _currentRuleTarget;
    /// <summary>
    /// Maps each rule to the index of its most recent entry, so a rule registered twice keeps two
    /// entries but only the later one can be made current again.
    /// </summary>
    private Dictionary<UserRule, int> _lastInstanceOfRuleReferenceMap = new Dictionary<UserRule, int>();
    /// <summary>
    /// Each tuple holds the rule, its State when registered, and the changes recorded while that
    /// entry was current.
    /// </summary>
    private List<ValueTuple<UserRule, bool, List<TrackedRuleChange>>> _trackedRuleChangesCollection;

    /// <summary>
    /// Created lazily, so after ClearRuleChangeCollection nulls the field, the next access starts a
    /// fresh empty list.
    /// </summary>
    public List<ValueTuple<UserRule, bool, List<TrackedRuleChange>>> TrackedRuleChangesCollection =>
        _trackedRuleChangesCollection ??= new List<ValueTuple<UserRule, bool, List<TrackedRuleChange>>>();

    public void RegisterRule(UserRule rule)
    {
        TrackedRuleChangesCollection.Add(new ValueTuple<UserRule, bool, List<TrackedRuleChange>>(rule, rule.State, new List<TrackedRuleChange>()));
        // The new entry becomes current. For example, the third registration gets index 2.
        _currentRuleIndex = TrackedRuleChangesCollection.Count - 1;

        if (!_lastInstanceOfRuleReferenceMap.ContainsKey(rule))
        {
            _lastInstanceOfRuleReferenceMap.Add(rule, _currentRuleIndex);
        }
        else
        {
            _lastInstanceOfRuleReferenceMap[rule] = _currentRuleIndex;
        }

        Debug.WriteLine($"Registered rule with ID: {rule.Id}, State: {rule.State}");
        Spew.WriteLine(() => $"cc {$"Registered rule with ID: {rule.Id}, State: {rule.State}"}");
    }

    public void SetCurrentRuleIndex(UserRule rule)
    {
        // A rule that was never registered yields -1, which turns recording off until the next
        // RegisterRule.
        _currentRuleIndex = _lastInstanceOfRuleReferenceMap.TryGetValue(rule, out int ruleIndex) ? ruleIndex : -1;
    }

    public void ClearCurrentRule()
    {
        _currentRuleIndex = -1;
    }

    public void RegisterRuleTarget(IRuleTarget ruleTarget)
    {
        _currentRuleTarget = ruleTarget;
    }

    public void RegisterChangeForUserOption(TrackedChangeType changeType, UserOption userOption)
    {
        // Changes to options in runtime categories are traced but never recorded against a rule.
        bool isRuntime = userOption.Category.IsRuntimeCategory;

        if (TrackedRuleChangesCollection != null && _currentRuleIndex >= 0 && _currentRuleIndex < TrackedRuleChangesCollection.Count && !isRuntime)
        {
            List<TrackedRuleChange> changeCollection = TrackedRuleChangesCollection[_currentRuleIndex].Item3;
            // The target kind comes from the last registered rule target: Category when it is a
            // UserCategory, Option for anything else, including null.
            TrackedChangeTarget targetType = _currentRuleTarget is UserCategory ? TrackedChangeTarget.Category : TrackedChangeTarget.Option;
            changeCollection.Add(new TrackedRuleChange(userOption, changeType, targetType));
        }

        Debug.WriteLine($"User Option Change: {userOption.Id} ChangeType: {changeType}");
        Spew.WriteLine(() => $"cc {$"User Option Change: {userOption.Id} ChangeType: {changeType}"}");
    }

    public void RegisterChangeForProperty(IUserOption userOption, UserProperty userProperty, string value)
    {
        // Unlike option changes, property changes are recorded even for runtime categories.
        if (TrackedRuleChangesCollection != null && _currentRuleIndex >= 0 && _currentRuleIndex < TrackedRuleChangesCollection.Count)
        {
            List<TrackedRuleChange> changeCollection = TrackedRuleChangesCollection[_currentRuleIndex].Item3;
            changeCollection.Add(new TrackedRuleChange(userOption, TrackedChangeType.Property, TrackedChangeTarget.Property, userProperty, value));
        }

        Debug.WriteLine("User Property Change. Option: " + userOption.Id + " Property: " + userProperty.Id + " Value: " + value);
        Spew.WriteLine(() => "cc " + "User Property Change. Option: " + userOption.Id + " Property: " + userProperty.Id + " Value: " + value);
    }

    public void ClearRuleChangeCollection()
    {
        ClearCurrentRule();
        _trackedRuleChangesCollection = null;
        _lastInstanceOfRuleReferenceMap = new Dictionary<UserRule, int>();
    }
}
