using System;

namespace Renlerio.MPC.Common.StateManagement
{
    /// <summary>
    /// Row flags the engine tests on the row a change was written to.
    /// </summary>
    [Flags]
    public enum PropSheetChangeFlags : long
    {
        None = 0,
        /// <summary> The changed property feeds a rule that runs at runtime. </summary>
        RuleAffectedRuntime = PropSheetFlag.AffectsRuleFlag
    }
}
