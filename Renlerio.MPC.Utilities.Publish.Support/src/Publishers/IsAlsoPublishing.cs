namespace Renlerio.MPC.Utilities.Publish.Support.Publishers {
    /// <summary>
    /// Flag used in place of a bool; Table asks for the tables alone to be unpublished.
    /// </summary>
    internal enum IsAlsoPublishing {
        No,
        Yes,
        Table
    }
}
