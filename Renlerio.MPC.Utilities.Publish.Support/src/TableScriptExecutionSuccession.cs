/*
 * Chooses whether a table script runs before or after publishing.
 */
namespace Renlerio.MPC.Utilities.Publish.Support {
    public enum TableScriptExecutionSuccession {
        BeforePublish,
        AfterPublish
    }
}
