/*
 * A two-way choice between compiling and skipping the compile step.
 */
namespace Renlerio.MPC.Utilities.Publish.Support {
    public enum CompileOption {
        Compile,
        SkipCompile
    }
}
