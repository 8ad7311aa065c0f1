/*
 * Holds one combo price rule as read-only values: its id, the option it prices, a priority and a
 * price.
 */
namespace Renlerio.MPC.Common
{
    public class ComboPriceRule
    {
        public ComboPriceRule(int id, string targetOptionId, int priority, decimal price)
        {
            Id = id;
            TargetOptionId = targetOptionId;
            Priority = priority;
            Price = price;
        }

        public int Id { get; }
        public string TargetOptionId { get; }
        /// <summary>
        /// The engine sorts each target's rules by this value, lowest first.
        /// </summary>
        public int Priority { get; }
        public decimal Price { get; }
    }
}
