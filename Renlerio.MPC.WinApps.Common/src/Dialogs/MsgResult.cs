/*
 * A result code in the low values (1 to 7, which are not separate bits) plus two high bits for
 * checkbox state.
 */
using System;

namespace Renlerio.MPC.WinApps.Common.Dialogs
{
    [Flags]
    public enum MsgResult
    {
        None = 0x00000000,

        OK = 0x00000001,
        Cancel = 0x00000002,
        Abort = 0x00000003,
        Retry = 0x00000004,
        Ignore = 0x00000005,
        Yes = 0x00000006,
        No = 0x00000007,

        /// <summary>
        /// To read the code, clear both high bits first: 0x80000006 with them cleared is 6, which
        /// is Yes.
        /// </summary>
        CustomCheckboxIsChecked = 0x40000000,
        /// <summary>
        /// unchecked is needed because 0x80000000 is outside int's range; the value becomes
        /// int.MinValue, the sign bit.
        /// </summary>
        DoNotShowAgainIsChecked = unchecked((int)0x80000000),
    }
}
