/*
 * Lifecycle states a publisher reports, from initialized through running to its outcome.
 */
namespace Renlerio.MPC.Utilities.Publish.Support.Publishers {
    internal enum PublisherStatus {
        Initialized,
        Failed,
        Successful,
        Running,
        Cancelled
    }
}
