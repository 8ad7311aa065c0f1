namespace Renlerio.MPC.Common.StateManagement
{
    /// <summary>
    /// Values come from declaration order; Auto is the default (0).
    /// </summary>
    public enum SnapshotType
    {
        Auto,
        User,
        Save
    }
}
