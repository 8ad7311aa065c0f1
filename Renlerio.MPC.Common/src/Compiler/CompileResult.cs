/*
 * Carries the outcome of a compile as a single success flag.
 */
namespace Renlerio.MPC.Common.Compiler
{
    public class CompileResult
    {
        public bool Success { get; set; }
    }
}
