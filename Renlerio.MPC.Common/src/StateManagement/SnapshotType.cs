namespace Renlerio.MPC.Common.StateManagement
{
    /// <summary>
    /// Values come from declaration order; Auto is the default (0).
    /// </summary>
    public enum SnapshotType
    {
        Auto,
        User,
        Save,
        /// <summary> The snapshot the web configurator writes after a state-changing postback: the automatic one. Stored by value only. </summary>
        Standard = Auto
    }
}
