namespace Renlerio.Common.Utility
{
    /// <summary>
    /// Writes one log entry to a destination: a file name for files, a connection string for the
    /// database.
    /// </summary>
    public abstract class LogWriterBase
    {
        internal abstract void Write(LogMessage message, string destination);
    }
}
