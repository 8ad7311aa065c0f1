/*
 * Bit flags for data maintenance; Compile|RegenIds gives 0x005.
 */
using System;

namespace Renlerio.MPC.Utilities.Publish.Support {
    [Flags]
    public enum DataMaintOption : int {
        None = 0x000,
        Compile = 0x001,
        Optimize = 0x002,
        RegenIds = 0x004
    }
}
