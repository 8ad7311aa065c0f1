/*
 * Flattens a combo price rule and the option ids of its items into one read-only record that the
 * engine returns for each target.
 */
using System.Collections.Generic;

namespace Renlerio.MPC.Common
{
    public class PriceRuleInfo
    {
        public PriceRuleInfo(ComboPriceRule source, List<string> options)
        {
            Id = source.Id;
            Priority = source.Priority;
            Price = source.Price;
            Options = options;
        }

        public int Id { get; }
        public decimal Price { get; }
        public int Priority { get; }
        public List<string> Options { get; }
    }
}
