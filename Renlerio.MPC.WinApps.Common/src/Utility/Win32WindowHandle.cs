using System;
using System.Windows.Forms;

namespace Renlerio.MPC.WinApps.Common.Utility
{
    /// <summary>
    /// Wrapper to add external Win32 window with specified pointer as Parent
    /// </summary>
    public sealed class Win32WindowHandle : System.Windows.Forms.IWin32Window
    {
        /// <summary>
        /// The handle is stored as given. It is neither validated nor released by this class.
        /// </summary>
        private IntPtr _handle = IntPtr.Zero;

        public Win32WindowHandle(IntPtr pointer)
        {
            SetHandle(pointer);
        }

        private void SetHandle(IntPtr pointer)
        {
            _handle = pointer;
        }

        #region IWin32Window Members

        public IntPtr Handle
        {
            get { return _handle; }
        }

        #endregion IWin32Window Members
    }
}
