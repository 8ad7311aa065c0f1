/*
 * Checks ComboPriceEngine, which groups combo price rules under their target ids and links each
 * option id back to the targets whose rules name it. It also checks PriceListInfo, whose discount
 * and markup arrive as text and are parsed into decimals by Resolve. Lookups in the engine ignore
 * case, and a rule that no item refers to is dropped. When no rule is left, the engine reports
 * that it has no rules and returns no targets.
 */
using System.Collections.Generic;
using Renlerio.Common;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Xunit;

namespace Renlerio.MPC.Common.Tests
{
    /// <summary> Pricing (M8): combo price rules as the master model loads them, and the price list's factors as its data service reads them. </summary>
    public class PricingTests
    {
        [Fact]
        public void ComboRulesAreOrderedByPriorityAndFactorsResolveFromThePriceList()
        {
            // Each rule takes an id, a target, an ordering number and a price, and each item ties
            // an option to a rule id. Rule 2 (10) is expected ahead of rule 1 (20), and rule 3,
            // which no item names, is expected to be left out.
            var engine = new ComboPriceEngine(
                new List<ComboPriceRule>
                {
                    new ComboPriceRule(1, "FRAME-XL", 20, 950m),
                    new ComboPriceRule(2, "FRAME-XL", 10, 900m),
                    new ComboPriceRule(3, "FRAME-XL", 5, 850m),   // no items: skipped
                    new ComboPriceRule(4, "SEAT", 1, 120m),
                },
                new List<ComboPriceItem>
                {
                    new ComboPriceItem(1, "WHEEL-26"),
                    new ComboPriceItem(2, "WHEEL-26"),
                    new ComboPriceItem(2, "LIGHTS"),
                    new ComboPriceItem(4, "LIGHTS"),
                });

            Assert.True(engine.HasComboPriceRules);
            // The lowercase id finds the rules stored under FRAME-XL, so matching targets ignores
            // case.
            Assert.True(engine.IsPriceRuleTarget("frame-xl", out var rules));
            Assert.Equal(new[] { 2, 1 }, rules.ConvertAll(r => r.Id));
            // rules[0] is rule 2, and its options come back in the order its items were given.
            Assert.Equal(new[] { "WHEEL-26", "LIGHTS" }, rules[0].Options);
            Assert.Equal(900m, rules[0].Price);
            // LIGHTS is an option of rule 2 (FRAME-XL) and of rule 4 (SEAT), so both targets come
            // back, each listed once.
            Assert.True(engine.AffectsTarget("Lights", out var targets));
            Assert.Equal(new[] { "FRAME-XL", "SEAT" }, targets);
            Assert.False(engine.AffectsTarget("BELL", out _));

            // The last two arguments are the discount and the markup as text, and Resolve parses
            // them into 0.15 and 0.2.
            var priceList = new PriceListInfo(PublishSetIdentifier.Unspecified, 3, "Dealer", true, PriceListBehavior.Default, null, "EUR", "0.15", "0.2");
            var factors = priceList.PriceFactors.Resolve();
            Assert.Equal(0.15m, factors.DiscountPct);
            Assert.Equal(0.2m, factors.MarkupPct);
        }

        [Fact]
        public void OptionIdsThatDifferOnlyInCaseShareOneEntry()
        {
            // FRAME-XL and Frame-XL fall under one target key, and WHEEL-26 and Wheel-26 fall
            // under one option key, yet each target keeps its own spelling in the result.
            var engine = new ComboPriceEngine(
                new List<ComboPriceRule> { new ComboPriceRule(1, "FRAME-XL", 2, 950m), new ComboPriceRule(2, "Frame-XL", 1, 900m) },
                new List<ComboPriceItem> { new ComboPriceItem(1, "WHEEL-26"), new ComboPriceItem(2, "Wheel-26") });

            Assert.True(engine.IsPriceRuleTarget("frame-xl", out var rules));
            Assert.Equal(new[] { 2, 1 }, rules.ConvertAll(r => r.Id));
            Assert.True(engine.AffectsTarget("wheel-26", out var targets));
            Assert.Equal(new[] { "FRAME-XL", "Frame-XL" }, targets);
        }

        [Fact]
        public void NoRulesWithItemsMeansNoTargetsAndUnreadableFactorsTakeTheDefault()
        {
            // Item 7 names no rule, so the only rule has no items and the engine is left empty.
            var engine = new ComboPriceEngine(new List<ComboPriceRule> { new ComboPriceRule(1, "FRAME-XL", 1, 900m) },
                new List<ComboPriceItem> { new ComboPriceItem(7, "WHEEL-26") });

            Assert.False(engine.HasComboPriceRules);
            Assert.False(engine.IsPriceRuleTarget("FRAME-XL", out _));
            Assert.False(engine.AffectsTarget("WHEEL-26", out var targets));
            // When AffectsTarget answers false, its out list is null rather than empty.
            Assert.Null(targets);

            // Neither "15%" nor a blank string parses, so Resolve returns its default instead:
            // null when null is passed, and 0 for the discount when no default is given.
            var priceList = new PriceListInfo(PublishSetIdentifier.Unspecified, 3, "Dealer", true, PriceListBehavior.Default, null, "EUR", "15%", " ");
            var factors = priceList.PriceFactors.Resolve(null);
            Assert.Null(factors.DiscountPct);
            Assert.Null(factors.MarkupPct);
            Assert.Equal(0m, priceList.PriceFactors.Resolve().DiscountPct);
        }
    }
}
