namespace Renlerio.MPC.Utilities.Publish.Support.Publishers {
    /// <summary>
    /// Two-valued flag used in place of a bool.
    /// </summary>
    internal enum IsAlsoPublishing {
        No,
        Yes
    }
}
