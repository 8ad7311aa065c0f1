/*
 * Modes the configurator runs in, numbered 0 to 9, with Unspecified at -1, distinct from Default
 * at 0.
 */
namespace Renlerio.MPC.Common
{
    /// <summary>
    /// The configurator mode.
    /// </summary>
    public enum ConfiguratorMode
    {
        Default= 0,
        AddOnly= 1,
        ReadOnly= 2,
        Trial= 3,
        Configure= 4,
        Edit= 5,
        Entry= 6,
        New= 7,
        Build= 8,
        FullAccess= 9,
        Unspecified= -1
    }
}
