namespace Renlerio.MPC.Utilities.Publish.Support {
    /// <summary>
    /// Whether target archiving is done or ignored.
    /// </summary>
    public enum TargetArchiveOption {
        Default,
        Ignore
    }
}
