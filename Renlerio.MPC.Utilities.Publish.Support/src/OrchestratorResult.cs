/*
 * Reports whether an orchestrated run finished or was interrupted.
 */
namespace Renlerio.MPC.Utilities.Publish.Support {
    public enum OrchestratorResult {
        Completed,
        Interrupted
    }
}
