/*
 * Links one option to a combo price rule by rule id; the engine groups these both per rule and per
 * option.
 */
namespace Renlerio.MPC.Common
{
    public class ComboPriceItem
    {
        public ComboPriceItem(int comboPriceRuleId, string optionId)
        {
            ComboPriceRuleId = comboPriceRuleId;
            OptionId = optionId;
        }

        public int ComboPriceRuleId { get; }
        public string OptionId { get; }
    }
}
