/*
 * Holds the UI messages gathered for display. Every Add overload except the one taking a UIMessage
 * goes through add, which merges by type and text. A later message with the same type and text
 * only adds its items to the earlier one, so the earlier one's autoFix, rule state and rule id are
 * kept. The removal methods prune messages by display state, by rule state, or by whether their
 * suggestions are still compatible.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common.Rules;

namespace Renlerio.MPC.Common
{
    public class UIMessageSet
    {
        private readonly List<UIMessage> _messages = new List<UIMessage>();
        public IList<UIMessage> Messages => _messages;

        public void Clear()
        {
            _messages.Clear();
        }
        public void RemoveWhere(Predicate<UIMessage> predicate)
        {
            _messages.RemoveAll(predicate);
        }
        public void RemoveAllDisplayed()
        {
            _messages.RemoveAll(m => m.Displayed);
        }

        /// <summary>
        /// Removes a message only when its rule is among those given, that rule's State is now
        /// false, and the message was recorded with no rule state or a true one. Messages whose
        /// rule is not in the list are kept.
        /// </summary>
        internal void RemoveInapplicableRuleMessages(IEnumerable<UserRule> rules)
        {
            var applicable = rules.ToList();

            // The index advances only when nothing is removed, so the element shifted into slot i
            // is checked next.
            for (int i = 0; i < _messages.Count;)
            {
                UIMessage message = _messages[i];
                if (!String.IsNullOrEmpty(message.RuleId))
                {
                    UserRule rule = applicable.FirstOrDefault(r => r.Id.AreEqual(message.RuleId));
                    if (rule != null && !rule.State && (!message.RuleState.HasValue || message.RuleState.Value))
                    {
                        _messages.RemoveAt(i);
                        continue;
                    }
                }
                ++i;
            }
        }

        /// <summary>
        /// Drops suggestion items whose target is excluded and does not allow an incompatible
        /// option. It then removes every message left with empty text and no items, including
        /// messages that had no items before.
        /// </summary>
        public void RemoveIncompatibleSuggestions()
        {
            foreach (UIMessage msg in _messages)
            {
                // ToList takes a copy so that items can be removed from the message during the
                // loop.
                foreach (UIMessageSuggestItem item in msg.Items.OfType<UIMessageSuggestItem>()
                    .Where(i => i.RuleTarget.Excluded && !i.RuleTarget.AllowIncompatOption).ToList())
                {
                    msg.Remove(item);
                }
            }
            _messages.RemoveAll(m => string.IsNullOrEmpty(m.Text) && m.Items.ToList().Count == 0);
        }
        /// <summary>
        /// affectedState is the state of the rule the message comes from, if any.
        /// </summary>
        public void Add(UIMessageType type, string text, UIMessageItem item = null, bool autoFix = false,
            bool? affectedState = null, string ruleId = null)
        {
            add(type, text, item.ToEnumerable(), autoFix, affectedState, ruleId);
        }

        public void Add(UIMessageType type, string text,
            IEnumerable<UIMessageItem> items, bool autoFix = false, bool? affectedState = null, string ruleId = null)
        {
            add(type, text, items, autoFix, affectedState, ruleId);
        }

        /// <summary>
        /// With a null rule the text is empty rather than null, so the message is still recorded;
        /// otherwise the text, state and id come from the rule.
        /// </summary>
        public void Add(UIMessageType type, IUserRule rule, UIMessageItem target, bool autoFix)
        {
            if (null == rule)
                add(type, string.Empty, target.ToEnumerable(), autoFix, null, null);
            else
                add(type, rule.GetRuleMessage(), target.ToEnumerable(), autoFix, rule.State, rule.Id);
        }

        public void Add(UIMessageType type, IUserRule rule, IUIElement target, bool autoFix)
        {
            var item = new UIMessageItem(target);
            if (null == rule)
                add(type, string.Empty, item.ToEnumerable(), autoFix, null, null);
            else
                add(type, rule.GetRuleMessage(), item.ToEnumerable(), autoFix, rule.State, rule.Id);
        }

        public void Add(UIMessageType type, IUserRule rule, ISelection sel, bool autoFix = false)
        {
            var item = new UIMessageItem(sel);
            if (null == rule)
                add(type, string.Empty, item.ToEnumerable(), autoFix, null, null);
            else
                add(type, rule.GetRuleMessage(), item.ToEnumerable(), autoFix, rule.State, rule.Id);
        }

        public void Add(UIMessageType type, string message, IUIElement target)
        {
            var item = new UIMessageItem(target);
            add(type, message, item.ToEnumerable(), false, null, null);
        }

        /// <summary>
        /// A null or RuleSet.Null set adds nothing. Otherwise there is one message per non-null
        /// rule, all aimed at the same target, though rules with identical text merge into one
        /// message.
        /// </summary>
        public void Add(UIMessageType type, RuleSet ruleSet, IUIElement target)
        {
            if (null == ruleSet || RuleSet.Null == ruleSet)
                return;

            var item = new UIMessageItem(target);
            var rules = ruleSet.EnumRules(false).Where(r => null != r);
            foreach (IUserRule rule in rules)
            {
                add(type, rule.GetRuleMessage(), item.ToEnumerable(), false, rule.State, rule.Id);
            }
        }

        /// <summary>
        /// Same as above but with no target items.
        /// </summary>
        public void AddRuleOnly(UIMessageType type, RuleSet ruleSet)
        {
            if (null == ruleSet || RuleSet.Null == ruleSet)
                return;

            var rules = ruleSet.EnumRules(false).Where(r => null != r);
            foreach (IUserRule rule in rules)
            {
                add(type, rule.GetRuleMessage(), null, false, rule.State, rule.Id);
            }
        }

        public void Add(UIMessageType type, RuleSet ruleSet, string targetDescription, string targetId,
            string clientId, string parentClientId, string tabId)
        {
            if (null == ruleSet || RuleSet.Null == ruleSet)
                return;

            var item = new UIMessageItem(ConfigObjectType.Unknown, targetDescription, targetId, clientId, parentClientId, tabId);
            var rules = ruleSet.EnumRules(false).Where(r => null != r);
            foreach (IUserRule rule in rules)
            {
                add(type, rule.GetRuleMessage(), item.ToEnumerable(), false, rule.State, rule.Id);
            }
        }

        /// <summary>
        /// Appended as it is, skipping the merge by type and text.
        /// </summary>
        public void Add(UIMessage message)
        {
            _messages.Add(message);
        }

        private void add(UIMessageType type, string text,
            IEnumerable<UIMessageItem> items, bool autoFix, bool? ruleState, string ruleId)
        {
            // A null text drops the message silently.
            if (null == text)
                return;

            // The text comparison is exact and case-sensitive; on a match, only the items are
            // added.
            UIMessage match = _messages.FirstOrDefault(m => m.Type == type && m.Text == text);
            if (null != match)
            {
                match.AddRange(items);
            }
            else
            {
                _messages.Add(new UIMessage(type, text, items, autoFix, ruleState, ruleId));
            }
        }
    }

}
