namespace Renlerio.MPC.Common
{
    /// <summary>
    /// The configurator mode.
    /// </summary>
    public enum ConfiguratorMode
    {
        /// <summary>
        /// Default is 0, so an unset value reads as Default.
        /// </summary>
        Default= 0,
        AddOnly= 1,
        ReadOnly= 2,
        Trial= 3
    }
}
