/*
 * Flag set for rule timing; Default (0) sets no bits, and OnSave is bit 1.
 */
using System;

namespace Renlerio.MPC.Common.StateManagement
{
    [Flags]
    public enum RuleBehavior
    {
        Default = 0,
        OnSave = 1
    };
}
