/*
 * Holds logging settings: the verbosity, the maximum number of log entries, and whether logging
 * runs asynchronously; all setters are internal.
 */
using Renlerio.Common.Utility;

namespace Renlerio.Common.Configuration.Settings
{
    public class LogSettings : IConfigSettingsImpl
    {
        public LogSettings()
        {
        }

        public LogVerbosity Verbosity { get; internal set; }
        public int MaxLogEntries { get; internal set; }
        public bool Async { get; internal set; }
    }
}
