/*
 * Extension methods that test ChildControlDisplayStates flags for containment or exact equality.
 */
namespace Renlerio.MPC.Common.Utility
{
    public static class ChildControlDisplayHelper
    {
        public static bool IsEnabled(this ChildControlDisplayStates currentState, ChildControlDisplayStates enabledFlags)
        {
            // True only when currentState sets no flag outside enabledFlags, e.g. A is enabled by
            // A|B but A|C is not.
            return (~currentState).HasState(~enabledFlags, false);
        }
        
        public static bool HasState(this ChildControlDisplayStates state, ChildControlDisplayStates checkValue, bool exactMatch = false)
        {
            if (exactMatch) return state == checkValue;
            else return state.HasFlag(checkValue);
        }

    }
}
