/*
 * A two-way choice between running and skipping the pre-compile step.
 */
namespace Renlerio.MPC.Utilities.Publish.Support {
    public enum PreCompileOption {
        PreCompile,
        SkipPreCompile
    }
}
