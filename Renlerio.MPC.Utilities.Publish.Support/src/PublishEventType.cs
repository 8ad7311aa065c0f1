/*
 * Publish event kinds; Undefined is -1, and Detail starts at 0.
 */
namespace Renlerio.MPC.Utilities.Publish.Support {
    public enum PublishEventType {
        Undefined = -1,
        Detail,
        Phase,
        ItemProgress,
        Warning,
        Error,
        TaskRelated
    }
}
