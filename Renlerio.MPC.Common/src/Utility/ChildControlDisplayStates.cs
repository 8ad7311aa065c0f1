/*
 * Packs the display state of six child controls into two bits each: Hidden sets the low bit of a
 * pair, Disabled the high bit, and Locked sets both.
 */
using System;

namespace Renlerio.MPC.Common.Utility
{
    [Flags]
    public enum ChildControlDisplayStates
    {
        AllEnabled = 0x0,
        ConfigHidden = 0x1,
        ConfigDisabled = 0x2,
        ConfigLocked = 0x3,
        /// <summary>
        /// Each OnlyEnabled value inverts one pair, so ~0x3 sets every other bit and locks all
        /// controls except Config.
        /// </summary>
        ConfigOnlyEnabled = ~0x3,
        DeleteHidden = 0x4,
        DeleteDisabled = 0x8,
        DeleteLocked = 0xC,
        DeleteOnlyEnabled = ~0xC,
        QuickViewHidden = 0x10,
        QuickViewDisabled = 0x20,
        QuickViewLocked = 0x30,
        QuickViewOnlyEnabled = ~0x30,
        BomViewHidden = 0x40,
        BomViewDisabled = 0x80,
        BomViewLocked = 0xC0,
        BomViewOnlyEnabled = ~0xC0,
        FixHidden = 0x100,
        FixDisabled = 0x200,
        FixLocked = 0x300,
        FixOnlyEnabled = ~0x300,
        ImportHidden = 0x400,
        ImportDisabled = 0x800,
        ImportLocked = 0xC00,
        ImportOnlyEnabled = ~0xC00,
        AllHidden = ConfigHidden | DeleteHidden | QuickViewHidden | BomViewHidden | FixHidden | ImportHidden,
        AllDisabled = ConfigDisabled | DeleteDisabled | QuickViewDisabled | BomViewDisabled | FixDisabled | ImportDisabled,
        /// <summary>
        /// ~0 is -1 with every bit set, so it also covers bits beyond the six pairs.
        /// </summary>
        AllLocked = ~AllEnabled,
    }
}
