/*
 * Builds time-ordered log entry names and holds where logs go. GenerateFileName joins a hex tick
 * timestamp, a hex counter for calls within one tick, and a type suffix; a lock guards the shared
 * counter and last prefix. LogTarget carries the source name and an environment-expanded log
 * directory.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Renlerio.Common.Configuration;

namespace Renlerio.Common.Utility
{
    public static class LogTargetHelper
    {
        public static string GenerateFileName(this LogMessage message, bool forDatabaseLogEntry = false)
        {
            string result;
            lock (_syncObj)
            {
                // Ticks become 16 zero-padded hex digits, so names sort chronologically as text.
                string currentPrefix = getEncodedTimeStamp(DateTime.UtcNow); // Looks like "0000018244D621F8-10_Info.xml"
                // Calls in the same tick share a prefix, so the counter separates them: the third
                // such call gets -02.
                if (currentPrefix == _mostRecentPrefix)
                    _conflictCounter++;
                else
                    _conflictCounter = 0;

                _mostRecentPrefix = currentPrefix;
                // Database entries get the same stem, without a directory or .xml extension.
                if (!forDatabaseLogEntry)
                {
                    string name = string.Concat(currentPrefix, '-', _conflictCounter.ToString("X2"), '_', LogEntryTypeSuffix.Suffixes[(int)message.Type], ".xml");
                    result = Path.Combine(message.Target.LogDirectory, name);
                }
                else
                {
                    result = string.Concat(currentPrefix, '-', _conflictCounter.ToString("X2"), '_', LogEntryTypeSuffix.Suffixes[(int)message.Type]);
                }
            }

            return result;
        }

        static readonly object _syncObj = new object();
        static int _conflictCounter = 0;
        static string _mostRecentPrefix;

        static string getEncodedTimeStamp(DateTime timeStamp)
        {
            return string.Format("{0,16:X16}", timeStamp.Ticks);
        }
    }

    [DebuggerStepThrough]
    public sealed class LogTarget
    {
        #region Constructors

        public LogTarget(string applicationName, string logDirectory)
        {
            this.AppSourceName = applicationName;
            // A null directory falls back to SharedSettings.LogPath; environment variable
            // references are expanded either way.
            this.LogDirectory = Environment.ExpandEnvironmentVariables(logDirectory ?? SharedSettings.LogPath);
        }

        public LogTarget(Assembly asm)
        {
            object[] attributes = asm.GetCustomAttributes(typeof(LogSourceNameAttribute), false);
            // The first LogSourceNameAttribute on the assembly supplies the name, else
            // "Application".
            this.AppSourceName = (attributes.Length == 0) ? "Application" : ((LogSourceNameAttribute)attributes[0]).SourceName;
            LogDirectory = Environment.ExpandEnvironmentVariables(SharedSettings.LogPath);
        }
        #endregion Constructors

        public string AppSourceName { get; private set; }
        public string LogDirectory { get; private set; }
    }
}
