namespace Renlerio.MPC.Common.StateManagement
{
    /// <summary>
    /// Diagnostic levels for the message channels' Send(level, message): a message is sent when the
    /// configured diagnostics level is at least its level.
    /// </summary>
    public static class TraceVerbosity
    {
        public const int Summary = 1;
        public const int Details = 2;
    }
}
