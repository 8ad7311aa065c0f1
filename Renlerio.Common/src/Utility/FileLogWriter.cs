using System;
using System.IO;
using System.Web;
using Renlerio.Common.Configuration;
using Renlerio.Common.IO;
using Renlerio.Common.Web;

namespace Renlerio.Common.Utility
{
    /// <summary>
    /// Handles the writing of log messages to disk; used by LogWriter when configured for File output.
    /// </summary>
    /// <remarks>
    /// This class has an "Internal" scope, meaning it can only be called within its defining assembly.
    /// </remarks>
    internal sealed class FileLogWriter : LogWriterBase
    {
        /// <summary>
        /// Every failure during directory creation or writing is caught here, so writing a log file
        /// never throws to the caller.
        /// </summary>
        internal override void Write(LogMessage message, string fileName)
        {
            string messageXml = LogMessage.Serialize(message);
            try
            {
                var target = message.Target;
                if (string.IsNullOrEmpty(Path.GetDirectoryName(fileName)))
                {
                    fileName = Path.Combine(Environment.ExpandEnvironmentVariables(SharedSettings.LogPath), fileName);
                }
                createLogDirectoryIfNeeded(target, fileName);
                writeToFileImpl(fileName, messageXml, message.CreateTime);
            }
            catch (Exception)
            {
            }
        }

        private static void createLogDirectoryIfNeeded(LogTarget target, string targetFilespec)
        {
            // A bare file name with no directory part is resolved against the configured LogPath,
            // after expanding environment variables, only to find the directory to check.
            string targetDir = Path.GetDirectoryName(targetFilespec);
            if (string.IsNullOrEmpty(targetDir))
            {
                targetFilespec = Path.Combine(Environment.ExpandEnvironmentVariables(SharedSettings.LogPath), targetFilespec);
                targetDir = Path.GetDirectoryName(targetFilespec);
                if (string.IsNullOrEmpty(targetDir))
                {
                    throw new ArgumentException("Invalid log path specification; NULL or EMPTY values are not allowed.");
                }
            }

            if (!Directory.Exists(targetDir))
            {
                try
                {
                    Directory.CreateDirectory(targetDir);
                }
                catch (Exception ex)
                {
                    throw new DirectoryNotFoundException("Log directory doesn't exist and unable to create it.", ex);
                }

                // On successful creation of a missing log directory, log a warning about the missing directory.
                // Note: it is assumed that this message is meaningful to the customer, otherwise their admin will be confused by the warning.
                var warningMsg = LogMessage.Create(target, LogEntryType.Warning, "Created missing log directory", "Missing log directory. Directory created: " + targetDir, null, Configuration.Settings.ExpSettings.Log.Verbosity);
                writeToFileImpl(targetFilespec, LogMessage.Serialize(warningMsg), warningMsg.CreateTime);
            }
        }

        private static void writeToFileImpl(string fileName, string message, DateTime createTime)
        {
            using (new RevertImpersonator())
            {
                // WriteAllText overwrites any existing file with that name.
                File.WriteAllText(fileName, message);
                FileExt.AddAccessRule(fileName, FileExt.EveryoneAllowModifyAccessRule);
                // The creation time is set to the message time, not the moment of writing.
                File.SetCreationTime(fileName, createTime);
            }
        }
    }
}
