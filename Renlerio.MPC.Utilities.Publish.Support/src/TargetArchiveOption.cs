namespace Renlerio.MPC.Utilities.Publish.Support {
    /// <summary>
    /// Whether target archiving is done or ignored. CreateArchive pushes a copy of the publish
    /// archive into each configurator's offlineSync folder and clears old ones on unpublish.
    /// </summary>
    public enum TargetArchiveOption {
        Default,
        Ignore,
        CreateArchive
    }
}
