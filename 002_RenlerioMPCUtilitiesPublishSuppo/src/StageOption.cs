namespace Renlerio.MPC.Utilities.Publish.Support {
    /// <summary>
    /// How far a run goes: staging only, a full publish, or a full publish plus an archive.
    /// </summary>
    public enum StageOption {
        StageOnly,
        FullPublish,
        FullPublishAndArchive
    }
}
