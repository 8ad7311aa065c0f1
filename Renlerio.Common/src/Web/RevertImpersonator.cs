namespace Renlerio.Common.Web
{
    using System;
    using System.Diagnostics;
    using System.Runtime.InteropServices;
    using System.Security.Principal;

    /// <summary>
    /// Implements an <see cref="IDisposable"/> pattern for restoring a Windows user impersonation context.
    /// </summary>
    [DebuggerStepThrough]
    public sealed class RevertImpersonator : IDisposable
    {
        private readonly WindowsIdentity _userIdentity;

        /// <summary>
        /// Initializes a new instance of the <see cref="RevertImpersonator"/> class.
        /// </summary>
        public RevertImpersonator()
        {
            // The current identity is captured before reverting, so that Dispose can impersonate
            // it again afterwards.
            _userIdentity = WindowsIdentity.GetCurrent();
            // RevertToSelf returns nonzero on success. Restore only happens when the revert
            // actually took place. Off Windows (no advapi32) there is no impersonation to revert.
            RevertedIdentity = Environment.OSVersion.Platform == PlatformID.Win32NT && RevertToSelf() != 0;
        }

        /// <summary>
        /// Releases unmanaged resources and performs other cleanup operations before the <see cref="RevertImpersonator"/> is
        /// reclaimed by garbage collection.
        /// </summary>
        ~RevertImpersonator()
        {
            // The finalizer runs on the finalizer thread, so re-impersonating there does not
            // restore the original request thread. Dispose should be called through using.
            restore();
        }

        /// <summary>
        /// Gets a value indicating whether the current process identity was expanded with the call to RevertToSelf.
        /// </summary>
        public bool RevertedIdentity { get; internal set; }

        /// <summary>
        /// Disposes the managed resources.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
            restore();
        }

        [DllImport("advapi32.dll")]
        private static extern int RevertToSelf();
        
        private void restore()
        {
            if (RevertedIdentity)
            {
                _userIdentity.Impersonate();
            }
        }
    }
}
