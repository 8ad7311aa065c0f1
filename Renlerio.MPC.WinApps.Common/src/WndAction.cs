using Renlerio.MPC.Common;

namespace Renlerio.MPC.WinApps.Common
{
    /// <summary>
    ///    Reset window state.
    /// </summary>
    public enum WndAction
    {
        /// <summary>
        ///    Minimize and send to bottom
        /// </summary>
        Minimize,

        /// <summary>
        ///    Restore and bring to foreground
        /// </summary>
        Restore,

        /// <summary>
        ///    Close.
        /// </summary>
        Close,
    }
}
