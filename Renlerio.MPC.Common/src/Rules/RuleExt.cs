/*
 * Tests whether a RuleBehavior value shares any flag bit with a mask.
 */
using Renlerio.MPC.Common.StateManagement;

namespace Renlerio.MPC.Common.Rules
{
    public static class RuleExt
    {
        public static bool MatchesMask(this RuleBehavior value, RuleBehavior mask)
        {
            var v = (int)value;
            var m = (int)mask;

            // Zero matches only a zero mask. For example, value 6 with mask 2 gives 6 & 2 = 2, so
            // it matches, while value 4 with mask 2 does not.
            var result = (v == 0 && m == 0) || ((v & m) != 0);
            return result;
        }
    }
}
