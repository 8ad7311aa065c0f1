/*
 * Bit flags for the content to publish; All (0x1F) is all five flags combined: 1+2+4+8+16.
 */
using System;

namespace Renlerio.MPC.Utilities.Publish.Support {
    [Flags]
    public enum PublishInclude {
        None=0x00,
        Data=0x01,
        Images=0x02,
        Templates=0x04,
        Auth=0x08,
        ImageCompositionFiles=0x10,
        All=0x1F
    }
}
