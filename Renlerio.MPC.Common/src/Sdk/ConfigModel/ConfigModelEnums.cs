/*
 * Add-operation flags and configuration format choices; AddOp.Validate is 1 << 2, value 4, so
 * value 2 is unused.
 */
using System;

namespace Renlerio.MPC.Common.Sdk.ConfigModel
{
    [Flags]
    public enum AddOp
    {
        None = 0,
        Reparent = 1 << 0,
        Validate = 1 << 2
    }

    public enum ConfigurationSpec
    {
        None = 0,
        Auto = 1,
        XmlV1 = 2
    }
}
