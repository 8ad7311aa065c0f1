
namespace Renlerio.MPC.Common.Compiler
{
    /// <summary>
    /// Categorizes the type of message coming out of the CompilerErrorLogger.
    /// </summary>
    public enum CompilerMessageType
    {
        /// <summary>
        /// Indicates that this compiler message is an informational message.
        /// </summary>
        Info,
        /// <summary>
        /// Indicates that this compiler message is a detailed message. It is conceptually similar to verbose messages that programmers expect.
        /// </summary>
        Verbose = 1,
        /// <summary>
        /// Indicates that this compiler message is a detailed message. It is conceptually similar to verbose messages that programmers expect.
        /// </summary>
        Detail = 1,
        /// <summary>
        /// Indicates that this compiler messages is a warning message.
        /// </summary>
        Warning = 2,
        /// <summary>
        /// Indicates that this compiler messages is an error message.
        /// </summary>
        Error = 3,
    }
}
