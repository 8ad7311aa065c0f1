/*
 * Keeps a stack of rule history items, where new rules always go into the most recently pushed
 * item.
 */
using System;
using System.Collections.Generic;

namespace Renlerio.MPC.Common.Rules
{
  public class RuleHistory
  {
    private RuleHistoryItem _currentRuleHistoryItem;
    private readonly Stack<RuleHistoryItem> _ruleQueue;

    private const int MaxHistoryCount = 3;

    /// <summary>
    /// Pushing one item here means _currentRuleHistoryItem is set before Add can be called.
    /// </summary>
    internal RuleHistory()
    {
      _ruleQueue = new Stack<RuleHistoryItem>(MaxHistoryCount);
      AddHistoryItem();
    }

    public void Add(UserRule rule)
    {
      _currentRuleHistoryItem.Add(rule);
    }

    /// <summary>
    /// Clear starts a new empty item on top and keeps the older ones on the stack.
    /// </summary>
    public void Clear() => AddHistoryItem();

    public RuleHistoryItem AddHistoryItem()
    {
      _currentRuleHistoryItem = new RuleHistoryItem();
      _ruleQueue.Push(_currentRuleHistoryItem);

      return _currentRuleHistoryItem;
    }

    public RuleHistoryItem GetLast()
    {
      return _currentRuleHistoryItem;
    }

    public RuleHistoryItem Get(int index)
    {
      // Stack.ToArray lists items from newest to oldest, so index 0 is the current item. An index
      // outside the range returns null.
      return index < 0 || !(index < _ruleQueue.Count)
                   ? null
                   : _ruleQueue.ToArray()[index];
    }
  }
}
