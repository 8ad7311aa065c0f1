namespace Renlerio.MPC.Common
{
    /// <summary>
    /// The config lock state
    /// </summary>
    public enum ConfigLockState
    {
        /// <summary>
        /// None is 0, so an unset value reads as unlocked.
        /// </summary>
        None = 0,
        Locked = 1,
        PendingLock = 2,
        /// <summary>
        /// The configurator window is held on the current configuration: no step back from it.
        /// </summary>
        WindowLocked = 3,
        LockOnSave = PendingLock,
        Unlocked = None,
    }
}
