namespace Renlerio.MPC.Common.Integration
{
    /// <summary>
    /// Identifies features of core integration.
    /// </summary>
    public enum CoreIntegratorFeatures
    {
        /// <summary>
        /// The only member has the value zero, so it is also the default.
        /// </summary>
        ConfigStorage = 0x0000,
    }
}
