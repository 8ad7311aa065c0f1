/*
 * Lists the stage and completion events of staging, publishing and unpublishing, plus a final
 * all-completed event.
 */
namespace Renlerio.MPC.Utilities.Publish.Support {
    public enum PublishTaskEvent {
        Staging,
        StagingCompleted,
        Publishing,
        PublishingCompleted,
        Unpublishing,
        UnpublishingCompleted,
        AllCompleted
    }
}
