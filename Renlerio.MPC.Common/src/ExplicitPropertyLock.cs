namespace Renlerio.MPC.Common
{
    /// <summary>
    /// The explicit lock state of a property.
    /// </summary>
    public enum ExplicitPropertyLock
    {
        /// <summary>
        /// Inherited is 0, so an unset value defers to the inherited lock.
        /// </summary>
        Inherited = 0,
        NotLocked = 1,
        Locked = 2,
    }
}
