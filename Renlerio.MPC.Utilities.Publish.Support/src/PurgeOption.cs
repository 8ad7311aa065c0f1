/*
 * Chooses whether a purge covers one publish set or everything.
 */
namespace Renlerio.MPC.Utilities.Publish.Support {
    public enum PurgeOption {
        PublishSet,
        All
    }
}
