namespace Renlerio.MPC.Utilities.Publish.Support {
    /// <summary>
    /// How far a run goes: staging only, a full publish, or a full publish plus an archive;
    /// staging with the archive kept; or offline staging, which does not touch the target.
    /// </summary>
    public enum StageOption {
        StageOnly,
        FullPublish,
        FullPublishAndArchive,
        StageAndArchive,
        Offline
    }
}
