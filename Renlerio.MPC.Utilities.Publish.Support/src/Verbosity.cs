/*
 * Selects default or verbose output detail.
 */
namespace Renlerio.MPC.Utilities.Publish.Support {
    public enum Verbosity {
        Default,
        Verbose
    }
}
