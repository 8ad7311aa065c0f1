using System;
using System.Collections.Generic;
using System.Linq;
using Renlerio.Core.Utility.Collections;

namespace Renlerio.MPC.Common
{
    /// <summary>
    /// Applies total combination price to a set of component values, considering the price of multiple
    /// options collectively instead of individually.
    /// </summary>
    public class ComboPriceEngine
    {
        /// <summary>
        /// Keyed by target option id; each list holds that target's rules in ascending priority,
        /// and only rules with at least one item are kept.
        /// </summary>
        private readonly CaseInsensitiveDictionary<List<PriceRuleInfo>> _topDown;
        /// <summary>
        /// Keyed by item option id; each list holds the target option ids of every rule that item
        /// belongs to.
        /// </summary>
        private readonly CaseInsensitiveDictionary<List<string>> _bottomUp;

        /// <summary>
        /// Initializes a new instance of the <see cref="ComboPriceEngine"/> class, using
        /// the specified combo price rules and combo price items.
        /// </summary>
        /// <param name="comboPriceRules">The combo price rules.</param>
        /// <param name="comboPriceItems">The combo price items.</param>
        public ComboPriceEngine(List<ComboPriceRule> comboPriceRules, List<ComboPriceItem> comboPriceItems)
        {
            _topDown = new CaseInsensitiveDictionary<List<PriceRuleInfo>>();
            _bottomUp = new CaseInsensitiveDictionary<List<string>>();

            initializeEngine(comboPriceRules, comboPriceItems);
        }

        private void initializeEngine(List<ComboPriceRule> rules, List<ComboPriceItem> items)
        {
            // Grouping by target means each target key is added once; keys differing only by case
            // fall into the same group, matching the case-insensitive dictionary.
            foreach (var target in rules.GroupBy(r => r.TargetOptionId, StringComparer.InvariantCultureIgnoreCase))
            {
                var targetId = target.Key;
                var targetPriceRules = new List<PriceRuleInfo>();
                // Ascending priority order is what callers receive from IsPriceRuleTarget, so they
                // can rely on lower priority values coming first.
                foreach (var priceRule in target.OrderBy(r => r.Priority))
                {
                    // Skip rules that have no items
                    var priceItems = items.Where(i => i.ComboPriceRuleId == priceRule.Id).Select(x => x.OptionId).ToList();
                    if (!priceItems.Any())
                    {
                        continue;
                    }

                    targetPriceRules.Add(new PriceRuleInfo(priceRule, priceItems));
                }
                // A target whose rules all lack items gets no entry, so HasComboPriceRules stays
                // false when no rule has items.
                if (targetPriceRules.Any())
                {
                    _topDown.Add(targetId, targetPriceRules);
                }
            }

            foreach (var item in items.GroupBy(i => i.OptionId, StringComparer.InvariantCultureIgnoreCase))
            {
                var priceItemId = item.Key;
                var targets = new List<string>();
                foreach (var priceItem in item)
                {
                    // An item whose rule id matches no rule adds nothing, leaving an empty target
                    // list rather than no entry.
                    var targetsForItem = rules.Where(r => r.Id == priceItem.ComboPriceRuleId).Select(r => r.TargetOptionId);
                    targets.AddRange(targetsForItem);
                }
                // Unlike the top-down index, every item option id gets an entry, even one with an
                // empty target list.
                _bottomUp.Add(priceItemId, targets);
            }
        }

        /// <summary>
        /// Gets a value indicating whether any combo price rules are indicated.
        /// </summary>
        public bool HasComboPriceRules => _topDown.Count > 0;

        /// <summary>
        /// Determines whether a target has combo price rules.
        /// </summary>
        /// <param name="optionId">The optionId.</param>
        /// <param name="priceRules">The price rules.</param>
        /// <returns><code>true</code> if <paramref name="optionId"/> is a target of a combo price rule.</returns>
        public bool IsPriceRuleTarget(string optionId, out List<PriceRuleInfo> priceRules)
        {
            return _topDown.TryGetValue(optionId, out priceRules);
        }

        /// <summary>
        /// Determines whether a component in the specified category can affect a combo price rule target.
        /// </summary>
        /// <param name="optionId">The optionId.</param>
        /// <param name="targets">The target category identifiers</param>
        /// <returns><code>true</code> if <paramref name="optionId"/> is an item of a combo price rule.</returns>
        public bool AffectsTarget(string optionId, out List<string> targets)
        {
            // With no usable rules, every option is reported as affecting nothing, even if it has
            // an entry in the bottom-up index.
            if (!HasComboPriceRules)
            {
                targets = null;
                return false;
            }
            return _bottomUp.TryGetValue(optionId, out targets);
        }
    }
}
