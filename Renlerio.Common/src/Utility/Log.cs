/*
 * Static logging front end. Public overloads pick a LogTarget (taken from the calling assembly or
 * given by the caller), an entry type and a verbosity. Some of them first check the configured
 * diagnostics level or verbosity flags. All of them build a LogMessage through writeText or
 * writeException and pass it to doLog. doLog drops everything when the configured verbosity is
 * None, chooses a database or file destination, and writes either inline or on a pool thread when
 * Async is set. File writes share a counter that periodically prunes the oldest files, and failed
 * writes fall back to the default log path. The class also converts verbosity values to and from
 * text and lists log files.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Renlerio.Common.Configuration;
using Renlerio.Common.Configuration.Settings;
using Renlerio.Common.DataAccess;
using Renlerio.Common.IO;
using Renlerio.Common.Web;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Core.Utility;

namespace Renlerio.Common.Utility
{
    /// <summary>
    /// The attribute makes the debugger step over this class's members instead of into them.
    /// </summary>
    [DebuggerStepThrough]
    public static class Log
    {
        /// <summary>
        /// Common shape of doLogToFileImpl and doLogToDatabaseImpl, where destination is either a
        /// file name or a connection string. Declaring it as a delegate type is what lets doLog
        /// call either one through BeginInvoke.
        /// </summary>
        private delegate void LogDelegate(LogMessage msg, string destination);

        /// <summary>
        /// Used both as the search pattern in GetLogs and inside the type suffixes that filter file
        /// names, so files written with another extension are neither listed nor pruned.
        /// </summary>
        public const string LogFileExtension = ".xml";
        /// <summary>
        /// Number of file writes between prunes. The check in doLogToFileImpl is strictly greater,
        /// so pruning runs on the 301st write since the last reset.
        /// </summary>
        private const int LogClearFrequency = 300;

        /// <summary>
        /// Static counter shared by every caller and by background writes. It is raised once per
        /// file write that has a target and set back to zero just before pruning.
        /// </summary>
        private static int _counterToRemoveLogs;

        /// <summary>
        /// Only selects the title of an exception entry in writeException; both states are logged
        /// as LogEntryType.Error.
        /// </summary>
        private enum ErrorState
        {
            Handled = 0,
            Unhandled = 1
        }

        /// <summary>
        /// Diagnostics levels from which optional kinds of diagnostics are written (the required level
        /// of WriteDiagIf).
        /// </summary>
        public static class DiagFlags
        {
            /// <summary>Sign-in and token exchange messages of the web client's authentication.</summary>
            public const int EnableTlsClientMessages = 2;
            /// <summary>Extended messages with the full content of what is exchanged (tokens and replies).</summary>
            public const int RenlerioExtendedMessages = 3;
        }

        #region Constructors

        /// <summary>
        /// Computed once in the static constructor. doLog uses it to allow the database
        /// destination, and in particular the DataContext fallback, only in a web context.
        /// </summary>
        private static readonly bool _isRunningInWebContext;
        /// <summary>
        /// Null when no database connection string could be resolved at start-up. In a web context
        /// doLog may still find one through DataContext.
        /// </summary>
        private static readonly string _dbConnectionString;

        static Log()
        {
            // The web context is determined first because the connection string choice below
            // depends on it.
            _isRunningInWebContext = WebCommon.IsWebContext();
            // A dedicated log connection string wins. Otherwise, a web process whose configured
            // database is not the configuration database uses that database's credentials, and
            // anything else gives null. Both fields are static readonly, so later changes to these
            // settings do not alter them.
            _dbConnectionString = !string.IsNullOrEmpty(SharedSettings.LogDatabaseConnectionString)
                ? SharedSettings.LogDatabaseConnectionString
                : _isRunningInWebContext && !Data.IsConfigDatabase(DataConfigSettings.DatabaseName)
                    ? DataConfigSettings.GetCredentials().GetConnectionString()
                    : null;
        }

        #endregion

        #region LogVerbosity Helper Functions

        // ReSharper disable ImpureMethodCallOnReadonlyValueField
        public static string GetLogVerbosityString(LogVerbosity verbosity)
        {
            // Composite values are matched first by exact equality and returned by name, so only
            // values outside this list are described group by group below.
            if (LogVerbosity.None == verbosity)
            {
                return LogVerbosity.None.ToString();
            }

            // Exactly SimpleHeader is reported as "HeaderOnly", whereas SimpleHeader combined with
            // other flags is reported as "SimpleHeader" in the list built below.
            if (LogVerbosity.SimpleHeader == verbosity)
            {
                return "HeaderOnly";
            }

            if (LogVerbosity.Minimal == verbosity)
            {
                return LogVerbosity.Minimal.ToString();
            }

            if (LogVerbosity.Short == verbosity)
            {
                return LogVerbosity.Short.ToString();
            }

            if (LogVerbosity.Medium == verbosity)
            {
                return LogVerbosity.Medium.ToString();
            }

            if (LogVerbosity.Standard == verbosity)
            {
                return LogVerbosity.Standard.ToString();
            }

            if (LogVerbosity.Complete == verbosity)
            {
                return LogVerbosity.Complete.ToString();
            }

            // One slot per flag group (header, exception trace, loaded assemblies, call stack, web
            // settings), each starting at its "No..." name and replaced by the first combination
            // whose bits are all present. For example, a value that is exactly FullHeader |
            // LoadedAssemblies, with the groups not sharing bits, yields "FullHeader,
            // NoExceptionTrace, LoadedAssemblies, NoCallStackTrace, NoWebSettings".
            var verbosities = new[] { "NoHeader", "NoExceptionTrace", "NoLoadedAssemblies", "NoCallStackTrace", "NoWebSettings" };

            // Within each group the fuller combination is tested before the smaller ones, so when
            // several are fully present the first tested one names the slot.
            if ((LogVerbosity.FullHeader & verbosity) == LogVerbosity.FullHeader)
            {
                verbosities[0] = "FullHeader";
            }
            else if ((LogVerbosity.SimpleHeader & verbosity) == LogVerbosity.SimpleHeader)
            {
                verbosities[0] = "SimpleHeader";
            }
            else if ((LogVerbosity.FullHeader & verbosity) > LogVerbosity.None)
            {
                return ((int)verbosity).ToString("0");
            }

            if ((LogVerbosity.FullExceptionTrace & verbosity) == LogVerbosity.FullExceptionTrace)
            {
                verbosities[1] = "FullExceptionTrace";
            }
            else if ((LogVerbosity.MediumExceptionTrace & verbosity) == LogVerbosity.MediumExceptionTrace)
            {
                verbosities[1] = "MediumExceptionTrace";
            }
            else if ((LogVerbosity.ShortExceptionTrace & verbosity) == LogVerbosity.ShortExceptionTrace)
            {
                verbosities[1] = "ShortExceptionTrace";
            }
            else if ((LogVerbosity.OneLevelExceptionTrace & verbosity) == LogVerbosity.OneLevelExceptionTrace)
            {
                verbosities[1] = "OneLevelExceptionTrace";
            }
            else if ((LogVerbosity.FullExceptionTrace & verbosity) > LogVerbosity.None)
            {
                return ((int)verbosity).ToString("0");
            }

            if ((LogVerbosity.LoadedAssemblies & verbosity) == LogVerbosity.LoadedAssemblies)
            {
                verbosities[2] = "LoadedAssemblies";
            }
            else if ((LogVerbosity.LoadedAssemblies & verbosity) > LogVerbosity.None)
            {
                return ((int)verbosity).ToString("0");
            }

            if ((LogVerbosity.FullCallStackTrace & verbosity) == LogVerbosity.FullCallStackTrace)
            {
                verbosities[3] = "FullCallStackTrace";
            }
            else if ((LogVerbosity.RenlerioOnlyCallStackTrace & verbosity) == LogVerbosity.RenlerioOnlyCallStackTrace)
            {
                verbosities[3] = "RenlerioOnlyCallStackTrace";
            }
            else if ((LogVerbosity.FullCallStackTrace & verbosity) > LogVerbosity.None)
            {
                return ((int)verbosity).ToString("0");
            }

            if ((LogVerbosity.FullWebSettings & verbosity) == LogVerbosity.FullWebSettings)
            {
                verbosities[4] = "FullWebSettings";
            }
            else if ((LogVerbosity.BasicWebSettings & verbosity) == LogVerbosity.BasicWebSettings)
            {
                verbosities[4] = "BasicWebSettings";
            }
            else if ((LogVerbosity.SimpleWebSettings & verbosity) == LogVerbosity.SimpleWebSettings)
            {
                verbosities[4] = "SimpleWebSettings";
            }
            else if ((LogVerbosity.FullWebSettings & verbosity) > LogVerbosity.None)
            {
                return ((int)verbosity).ToString("0");
            }

            // Joined with ", ". GetLogVerbosityFromString splits on commas, and Enum.Parse ignores
            // the leading space of each part.
            return string.Join(", ", verbosities);
        }

        public static LogVerbosity GetLogVerbosityFromString(string verbosity)
        {
            // Starts from NoHeader and ORs each parsed part in, so the result is the union of
            // NoHeader and every listed name.
            var result = LogVerbosity.NoHeader;

            try
            {
                // A null argument throws here and lands in the catch below. An empty string gives
                // one empty part, which Enum.Parse rejects in the same way.
                var splitVerbosity = verbosity.Split(',');

                foreach (var item in splitVerbosity)
                {
                    // Case-insensitive. Each part may be a member name or a number, so the decimal
                    // strings produced by GetLogVerbosityString are accepted too.
                    result |= (LogVerbosity)Enum.Parse(typeof(LogVerbosity), item, true);
                }

                return result;
            }
            catch (Exception)
            {
                // Any failure discards the parts already parsed and returns Standard, so one
                // unknown name anywhere in the list changes the whole result.
                return LogVerbosity.Standard;
            }
        }
        // ReSharper restore ImpureMethodCallOnReadonlyValueField

        #endregion

        #region Interface Methods

        public static IEnumerable<FileInfo> GetLogs(string logDirectory)
        {
            // Newest first, every entry type, no text search.
            return GetLogs(logDirectory, LogSourceSortOrder.NewestToOldest, LogSourceFilterType.All, null);
        }

        public static IEnumerable<FileInfo> GetLogs(string logDirectory, LogSourceFilterType filter)
        {
            // Same as above but limited to the entry types in the filter.
            return GetLogs(logDirectory, LogSourceSortOrder.NewestToOldest, filter, null);
        }

        public static IEnumerable<FileInfo> GetLogs(string logDirectory, LogSourceSortOrder sortOrder, LogSourceFilterType filter, string textFilter = null)
        {
            // As an iterator, none of this body runs until the result is enumerated. A missing or
            // unreadable directory therefore raises its exception at enumeration, not at the call,
            // and None yields nothing without touching the disk.
            if (LogSourceFilterType.None == filter)
            {
                yield break;
            }

            var dirInfo = new DirectoryInfo(logDirectory);
            // Only files directly in this directory are returned; subdirectories are not searched.
            var files = dirInfo.GetFiles("*" + LogFileExtension);
            IEnumerable<FileInfo> returnFiles;

            // ReSharper disable CanExtractXamlLocalizableStringTooltip
            if (filter == LogSourceFilterType.All)
            {
                // All skips name filtering and keeps every file with the log extension.
                returnFiles = files;
            }
            else
            {
                // Builds the accepted file-name endings, one "_" + suffix + extension for each
                // entry type flag present in the filter.
                var suffixList = new List<string>(LogEntryTypeSuffix.Suffixes.Length);

                if ((LogSourceFilterType.Information & filter) == LogSourceFilterType.Information)
                {
                    suffixList.Add("_" + LogEntryTypeSuffix.Information + LogFileExtension);
                }

                if ((LogSourceFilterType.Warning & filter) == LogSourceFilterType.Warning)
                {
                    suffixList.Add("_" + LogEntryTypeSuffix.Warning + LogFileExtension);
                }

                if ((LogSourceFilterType.Error & filter) == LogSourceFilterType.Error)
                {
                    suffixList.Add("_" + LogEntryTypeSuffix.Error + LogFileExtension);
                }

                if ((LogSourceFilterType.Diagnostic & filter) == LogSourceFilterType.Diagnostic)
                {
                    suffixList.Add("_" + LogEntryTypeSuffix.Diagnostic + LogFileExtension);
                }

                // Deferred query: the where clause builds the suffix array for each file, and
                // names are tested only when the result is enumerated.
                returnFiles = from f in files where f.Name.EndsWithAny(suffixList.ToArray()) select f;
            }
            // ReSharper restore CanExtractXamlLocalizableStringTooltip

            switch (sortOrder)
            {
                // Both orders compare file names with the default string comparer, not file times.
                case LogSourceSortOrder.OldestToNewest:
                {
                    returnFiles = returnFiles.OrderBy(f => f.Name);
                }
                break;

                case LogSourceSortOrder.NewestToOldest:
                {
                    returnFiles = returnFiles.OrderByDescending(f => f.Name);
                }
                break;

                // None keeps the order in which GetFiles returned the files.
                case LogSourceSortOrder.None:
                {
                }
                break;
            }

            // The text search reads file contents, so it runs last and only for a non-empty
            // filter. Because evaluation is lazy, a caller that stops early reads fewer files.
            if (!string.IsNullOrEmpty(textFilter))
            {
                returnFiles = filterFileByContents(returnFiles, textFilter);
            }

            foreach (var returnFile in returnFiles)
            {
                yield return returnFile;
            }
        }

        private static IEnumerable<FileInfo> filterFileByContents(IEnumerable<FileInfo> files, string textFilter)
        {
            // ContainsText is called for each file only as the sequence is consumed.
            var returnFiles = files.Where(f => f.ContainsText(textFilter));

            return returnFiles;
        }

        /// <summary>
        /// Each public overload calls GetCallingAssembly itself so the entry is attributed to the
        /// assembly that called Log. Calling it from a helper in this class would report this
        /// assembly instead.
        /// </summary>
        public static void WriteUnhandledException(Exception er)
        {
            // The exception's Message becomes the entry text, so a null exception throws here
            // before anything is logged.
            writeException(Assembly.GetCallingAssembly(), er, er.Message, ErrorState.Unhandled, ExpSettings.Log.Verbosity);
        }

        public static void WriteUnhandledException(Exception er, string message)
        {
            writeException(Assembly.GetCallingAssembly(), er, message, ErrorState.Unhandled, ExpSettings.Log.Verbosity);
        }

        public static void WriteException(Exception er)
        {
            writeException(Assembly.GetCallingAssembly(), er, er.Message, ErrorState.Handled, ExpSettings.Log.Verbosity);
        }

        public static void WriteException(Exception er, string message)
        {
            writeException(Assembly.GetCallingAssembly(), er, message, ErrorState.Handled, ExpSettings.Log.Verbosity);
        }

        /// <summary>
        /// The explicit verbosity applies to this entry only; doLog still drops the entry when the
        /// configured verbosity is None.
        /// </summary>
        public static void WriteException(Exception er, LogVerbosity verbosity)
        {
            writeException(Assembly.GetCallingAssembly(), er, er.Message, ErrorState.Handled, verbosity);
        }

        public static void WriteException(Exception er, string message, LogVerbosity verbosity)
        {
            writeException(Assembly.GetCallingAssembly(), er, message, ErrorState.Handled, verbosity);
        }

        /// <summary>
        /// Target overloads skip the assembly lookup and log to the LogTarget as given.
        /// </summary>
        public static void WriteExceptionToTarget(LogTarget target, Exception er)
        {
            writeException(target, er, er.Message, ErrorState.Handled, ExpSettings.Log.Verbosity);
        }

        public static void WriteExceptionToTarget(LogTarget target, Exception er, string message)
        {
            writeException(target, er, message, ErrorState.Handled, ExpSettings.Log.Verbosity);
        }

        public static void WriteExceptionToTarget(LogTarget target, Exception er, LogVerbosity verbosity)
        {
            writeException(target, er, er.Message, ErrorState.Handled, verbosity);
        }

        public static void WriteExceptionToTarget(LogTarget target, Exception er, string message, LogVerbosity verbosity)
        {
            writeException(target, er, message, ErrorState.Handled, verbosity);
        }

        /// <summary>
        /// Wraps the assembly in a new LogTarget on every call; the target decides where the entry
        /// goes.
        /// </summary>
        private static void writeException(Assembly asm, Exception er, string message, ErrorState state, LogVerbosity verbosity)
        {
            var target = new LogTarget(asm);

            writeException(target, er, message, state, verbosity);
        }

        /// <summary>
        /// The message factory is passed on to LogMessage.Create unevaluated; whether and when it
        /// runs is left to that method.
        /// </summary>
        private static void writeException(Assembly asm, Exception er, Func<string> message, ErrorState state, LogVerbosity verbosity)
        {
            var target = new LogTarget(asm);

            writeException(target, er, message, state, verbosity);
        }

        private static void writeException(LogTarget target, Exception er, string message, ErrorState state, LogVerbosity verbosity)
        {
            // The entry type is always Error. The state only switches between the unhandled and
            // handled title, and the caller's message becomes the entry text.
            var logMessage = LogMessage.Create(target, LogEntryType.Error,
                ErrorState.Unhandled == state ? "An unhandled exception was detected." : "An exception was detected.",
                message, er, verbosity);

            doLog(logMessage);
        }

        private static void writeException(LogTarget target, Exception er, Func<string> message, ErrorState state, LogVerbosity verbosity)
        {
            var logMessage = LogMessage.Create(target, LogEntryType.Error,
                ErrorState.Unhandled == state ? "An unhandled exception was detected." : "An exception was detected.",
                message, er, verbosity);

            doLog(logMessage);
        }

        /// <summary>
        /// Lets a caller attribute an entry to another assembly with an explicit entry type,
        /// instead of using the calling assembly.
        /// </summary>
        public static void WriteOnBehalfOf(Assembly asm, string message, string title, LogEntryType type)
        {
            writeText(asm, message, title, type, ExpSettings.Log.Verbosity);
        }

        /// <summary>
        /// Information entry without a title, at the configured verbosity.
        /// </summary>
        public static void Write(string message)
        {
            writeText(Assembly.GetCallingAssembly(), message, null, LogEntryType.Information, ExpSettings.Log.Verbosity);
        }

        public static void Write(string message, string title)
        {
            writeText(Assembly.GetCallingAssembly(), message, title, LogEntryType.Information, ExpSettings.Log.Verbosity);
        }

        public static void Write(string message, string title, LogVerbosity verbosity)
        {
            writeText(Assembly.GetCallingAssembly(), message, title, LogEntryType.Information, verbosity);
        }

        public static void Write(string message, LogVerbosity verbosity)
        {
            writeText(Assembly.GetCallingAssembly(), message, null, LogEntryType.Information, verbosity);
        }

        /// <summary>
        /// The message function runs only after the level check passes, so an expensive message is
        /// never built when the entry is skipped.
        /// </summary>
        public static void WriteIf(int requiredLevel, Func<string> fnMessage, string title)
        {
            if (logDiag(requiredLevel))
            {
                writeText(Assembly.GetCallingAssembly(), fnMessage(), title, LogEntryType.Information, ExpSettings.Log.Verbosity);
            }
        }

        public static void WriteToTarget(LogTarget target, string message)
        {
            writeText(target, message, null, LogEntryType.Information, ExpSettings.Log.Verbosity);
        }

        public static void WriteToTarget(LogTarget target, string message, string title)
        {
            writeText(target, message, title, LogEntryType.Information, ExpSettings.Log.Verbosity);
        }

        public static void WriteToTarget(LogTarget target, string message, string title, LogVerbosity verbosity)
        {
            writeText(target, message, title, LogEntryType.Information, verbosity);
        }

        public static void WriteToTarget(LogTarget target, string message, LogVerbosity verbosity)
        {
            writeText(target, message, null, LogEntryType.Information, verbosity);
        }

        public static void WriteWarning(string message)
        {
            writeText(Assembly.GetCallingAssembly(), message, null, LogEntryType.Warning, ExpSettings.Log.Verbosity);
        }

        public static void WriteWarning(string message, string title)
        {
            writeText(Assembly.GetCallingAssembly(), message, title, LogEntryType.Warning, ExpSettings.Log.Verbosity);
        }

        public static void WriteWarning(string message, LogVerbosity verbosity)
        {
            writeText(Assembly.GetCallingAssembly(), message, null, LogEntryType.Warning, verbosity);
        }

        /// <summary>
        /// Written only when the configured diagnostics level is at least requiredLevel. With level
        /// 2 configured, a call with 3 is skipped and a call with 2 is written.
        /// </summary>
        public static void WriteWarningIf(int requiredLevel, string message)
        {
            if (logDiag(requiredLevel))
            {
                writeText(Assembly.GetCallingAssembly(), message, null, LogEntryType.Warning, ExpSettings.Log.Verbosity);
            }
        }

        public static void WriteWarningIf(int requiredLevel, Func<string> fnMessage)
        {
            if (logDiag(requiredLevel))
            {
                writeText(Assembly.GetCallingAssembly(), fnMessage(), null, LogEntryType.Warning, ExpSettings.Log.Verbosity);
            }
        }

        /// <summary> The trace level stands for the diagnostics level: Error 1, Warning 2, Info 3, Verbose 4. </summary>
        public static void WriteWarningIf(TraceLevel level, Func<string> fnMessage)
        {
            // Off (0) passes whenever the configured level is not negative; Verbose (4) needs
            // level 4 or higher.
            if (logDiag((int)level))
            {
                writeText(Assembly.GetCallingAssembly(), fnMessage(), null, LogEntryType.Warning, ExpSettings.Log.Verbosity);
            }
        }

        public static void WriteWarningIf(int requiredLevel, string message, string title)
        {
            if (logDiag(requiredLevel))
            {
                writeText(Assembly.GetCallingAssembly(), message, title, LogEntryType.Warning, ExpSettings.Log.Verbosity);
            }
        }

        public static void WriteWarningIf(int requiredLevel, string message, LogVerbosity verbosity)
        {
            if (logDiag(requiredLevel))
            {
                writeText(Assembly.GetCallingAssembly(), message, null, LogEntryType.Warning, verbosity);
            }
        }

        public static void WriteWarningIf(LogToggle toggle, Func<string> fnMessage)
        {
            // The toggle's numeric value is used directly as the required level.
            if (logDiag((int)toggle))
            {
                writeText(Assembly.GetCallingAssembly(), fnMessage(), null, LogEntryType.Warning, ExpSettings.Log.Verbosity);
            }
        }

        public static void WriteWarningIf(int requiredLevel, Func<string> fnMessage, string title)
        {
            if (logDiag(requiredLevel))
            {
                writeText(Assembly.GetCallingAssembly(), fnMessage(), title, LogEntryType.Warning, ExpSettings.Log.Verbosity);
            }
        }

        public static void WriteWarningToTarget(LogTarget target, string message)
        {
            writeText(target, message, null, LogEntryType.Warning, ExpSettings.Log.Verbosity);
        }

        public static void WriteWarningToTarget(LogTarget target, string message, string title)
        {
            writeText(target, message, title, LogEntryType.Warning, ExpSettings.Log.Verbosity);
        }

        public static void WriteWarningToTarget(LogTarget target, string message, LogVerbosity verbosity)
        {
            writeText(target, message, null, LogEntryType.Warning, verbosity);
        }

        public static void WriteWarningToTarget(LogTarget target, string message, string title, LogVerbosity verbosity)
        {
            writeText(target, message, title, LogEntryType.Warning, verbosity);
        }

        public static void WriteError(string message)
        {
            writeText(Assembly.GetCallingAssembly(), message, null, LogEntryType.Error, ExpSettings.Log.Verbosity);
        }

        public static void WriteError(string message, string title)
        {
            writeText(Assembly.GetCallingAssembly(), message, title, LogEntryType.Error, ExpSettings.Log.Verbosity);
        }

        public static void WriteError(string message, LogVerbosity verbosity)
        {
            writeText(Assembly.GetCallingAssembly(), message, null, LogEntryType.Error, verbosity);
        }

        public static void WriteErrorIf(int requiredLevel, string message)
        {
            if (logDiag(requiredLevel))
            {
                writeText(Assembly.GetCallingAssembly(), message, null, LogEntryType.Error, ExpSettings.Log.Verbosity);
            }
        }

        public static void WriteErrorIf(int requiredLevel, string message, string title)
        {
            if (logDiag(requiredLevel))
            {
                writeText(Assembly.GetCallingAssembly(), message, title, LogEntryType.Error, ExpSettings.Log.Verbosity);
            }
        }

        public static void WriteErrorIf(int requiredLevel, string message, LogVerbosity verbosity)
        {
            if (logDiag(requiredLevel))
            {
                writeText(Assembly.GetCallingAssembly(), message, null, LogEntryType.Error, verbosity);
            }
        }

        public static void WriteErrorToTarget(LogTarget target, string message)
        {
            writeText(target, message, null, LogEntryType.Error, ExpSettings.Log.Verbosity);
        }

        public static void WriteErrorToTarget(LogTarget target, string message, string title)
        {
            writeText(target, message, title, LogEntryType.Error, ExpSettings.Log.Verbosity);
        }

        public static void WriteErrorToTarget(LogTarget target, string message, LogVerbosity verbosity)
        {
            writeText(target, message, null, LogEntryType.Error, verbosity);
        }

        public static void WriteErrorToTarget(LogTarget target, string message, string title, LogVerbosity verbosity)
        {
            writeText(target, message, title, LogEntryType.Error, verbosity);
        }

        /// <summary>
        /// Internal and ungated: writes a diagnostic entry at an explicit verbosity, whatever the
        /// diagnostics level.
        /// </summary>
        internal static void WriteDiagToTargetDirect(LogTarget target, string message, LogVerbosity verbosity)
        {
            writeText(target, message, null, LogEntryType.Diagnostic, verbosity);
        }

        /// <summary>
        /// WriteDiag entries are not gated by the diagnostics level; only a configured verbosity of
        /// None stops them.
        /// </summary>
        public static void WriteDiag(string message)
        {
            writeText(Assembly.GetCallingAssembly(), message, null, LogEntryType.Diagnostic, ExpSettings.Log.Verbosity);
        }

        public static void WriteDiag(string message, string title)
        {
            writeText(Assembly.GetCallingAssembly(), message, title, LogEntryType.Diagnostic, ExpSettings.Log.Verbosity);
        }

        public static void WriteDiag(string message, string title, LogVerbosity verbosity)
        {
            writeText(Assembly.GetCallingAssembly(), message, title, LogEntryType.Diagnostic, verbosity);
        }

        public static void WriteDiag(string message, LogVerbosity verbosity)
        {
            writeText(Assembly.GetCallingAssembly(), message, null, LogEntryType.Diagnostic, verbosity);
        }

        public static void WriteDiagIf(int requiredLevel, string message)
        {
            if (logDiag(requiredLevel))
            {
                writeText(Assembly.GetCallingAssembly(), message, null, LogEntryType.Diagnostic, ExpSettings.Log.Verbosity);
            }
        }

        public static void WriteDiagIf(int requiredLevel, string message, string title)
        {
            if (logDiag(requiredLevel))
            {
                writeText(Assembly.GetCallingAssembly(), message, title, LogEntryType.Diagnostic, ExpSettings.Log.Verbosity);
            }
        }

        public static void WriteDiagIf(int requiredLevel, string message, string title, LogVerbosity verbosity)
        {
            if (logDiag(requiredLevel))
            {
                writeText(Assembly.GetCallingAssembly(), message, title, LogEntryType.Diagnostic, verbosity);
            }
        }

        public static void WriteDiagIf(int requiredLevel, string message, LogVerbosity verbosity)
        {
            if (logDiag(requiredLevel))
            {
                writeText(Assembly.GetCallingAssembly(), message, null, LogEntryType.Diagnostic, verbosity);
            }
        }

        /// <summary>
        /// Unlike the gated variants, the message function is called at once and always, and
        /// anything it throws reaches the caller before logging.
        /// </summary>
        public static void WriteDiag(Func<string> fnMessage)
        {
            writeText(Assembly.GetCallingAssembly(), fnMessage(), null, LogEntryType.Diagnostic, ExpSettings.Log.Verbosity);
        }

        public static void WriteDiag(Func<string> fnMessage, string title)
        {
            writeText(Assembly.GetCallingAssembly(), fnMessage(), title, LogEntryType.Diagnostic, ExpSettings.Log.Verbosity);
        }

        public static void WriteDiag(Func<string> fnMessage, string title, LogVerbosity verbosity)
        {
            writeText(Assembly.GetCallingAssembly(), fnMessage(), title, LogEntryType.Diagnostic, verbosity);
        }

        public static void WriteDiag(Func<string> fnMessage, LogVerbosity verbosity)
        {
            writeText(Assembly.GetCallingAssembly(), fnMessage(), null, LogEntryType.Diagnostic, verbosity);
        }

        /// <summary>
        /// Writes the message when the configured log verbosity includes every flag of
        /// <paramref name="requiredVerbosity"/>.
        /// </summary>
        public static void WriteDiagIf(LogVerbosity requiredVerbosity, Func<string> fnMessage)
        {
            // Bitwise containment: every bit of requiredVerbosity must be set in the configured
            // verbosity. A required value of None therefore always passes, and with A|B required,
            // A alone is not enough.
            if ((ExpSettings.Log.Verbosity & requiredVerbosity) == requiredVerbosity)
            {
                writeText(Assembly.GetCallingAssembly(), fnMessage(), null, LogEntryType.Diagnostic, ExpSettings.Log.Verbosity);
            }
        }

        /// <summary>
        /// These variants write only when the configured log verbosity includes every feature of
        /// the required one (for example Verbose only when logging is at its most detailed).
        /// </summary>
        public static void WriteDiagIf(LogVerbosity requiredVerbosity, Func<string> fnMessage, string title)
        {
            if ((ExpSettings.Log.Verbosity & requiredVerbosity) == requiredVerbosity)
            {
                writeText(Assembly.GetCallingAssembly(), fnMessage(), title, LogEntryType.Diagnostic, ExpSettings.Log.Verbosity);
            }
        }

        /// <summary>
        /// The required flags only gate the entry; the verbosity argument is what the entry is
        /// written with.
        /// </summary>
        public static void WriteDiagIf(LogVerbosity requiredVerbosity, Func<string> fnMessage, LogVerbosity verbosity)
        {
            if ((ExpSettings.Log.Verbosity & requiredVerbosity) == requiredVerbosity)
            {
                writeText(Assembly.GetCallingAssembly(), fnMessage(), null, LogEntryType.Diagnostic, verbosity);
            }
        }

        /// <summary>
        /// Same flag test with a ready-made message and a title.
        /// </summary>
        public static void WriteDiagIf(LogVerbosity requiredVerbosity, string message, string title)
        {
            if ((ExpSettings.Log.Verbosity & requiredVerbosity) == requiredVerbosity)
            {
                writeText(Assembly.GetCallingAssembly(), message, title, LogEntryType.Diagnostic, ExpSettings.Log.Verbosity);
            }
        }

        /// <summary>
        /// Level-gated counterpart of the flag-gated overloads; the message is built only after the
        /// check.
        /// </summary>
        public static void WriteDiagIf(int requiredLevel, Func<string> fnMessage)
        {
            if (logDiag(requiredLevel))
            {
                writeText(Assembly.GetCallingAssembly(), fnMessage(), null, LogEntryType.Diagnostic, ExpSettings.Log.Verbosity);
            }
        }

        /// <summary> Writes the diagnostic entry only when the condition holds. </summary>
        public static void WriteDiagIf(bool condition, Func<string> fnMessage)
        {
            // The caller's condition replaces any configured check, and fnMessage runs only when
            // it is true.
            if (condition)
            {
                writeText(Assembly.GetCallingAssembly(), fnMessage(), null, LogEntryType.Diagnostic, ExpSettings.Log.Verbosity);
            }
        }

        /// <summary>
        /// Writes the entry only when the configured diagnostics level is exactly
        /// <paramref name="equals"/>; callers name the parameter to choose this variant over the
        /// at-least one.
        /// </summary>
        public static void WriteDiagIf(int equals, Func<string> fnMessage, LogVerbosity? verbosity = null)
        {
            // Exact match instead of at-least: with level 3 configured, equals: 2 writes nothing,
            // although logDiag(2) would pass. A null verbosity falls back to the configured one.
            if (ExpSettings.Diagnostics.Level == equals)
            {
                writeText(Assembly.GetCallingAssembly(), fnMessage(), null, LogEntryType.Diagnostic, verbosity ?? ExpSettings.Log.Verbosity);
            }
        }

        public static void WriteDiagIf(int requiredLevel, Func<string> fnMessage, string title)
        {
            if (logDiag(requiredLevel))
            {
                writeText(Assembly.GetCallingAssembly(), fnMessage(), title, LogEntryType.Diagnostic, ExpSettings.Log.Verbosity);
            }
        }

        public static void WriteDiagIf(int requiredLevel, Func<string> fnMessage, string title, LogVerbosity verbosity)
        {
            if (logDiag(requiredLevel))
            {
                writeText(Assembly.GetCallingAssembly(), fnMessage(), title, LogEntryType.Diagnostic, verbosity);
            }
        }

        public static void WriteDiagIf(int requiredLevel, Func<string> fnMessage, LogVerbosity verbosity)
        {
            if (logDiag(requiredLevel))
            {
                writeText(Assembly.GetCallingAssembly(), fnMessage(), null, LogEntryType.Diagnostic, verbosity);
            }
        }

        /// <summary>
        /// Same level gate as WriteDiagIf, but logging to the given target instead of the calling
        /// assembly.
        /// </summary>
        public static void WriteDiagToTargetIf(int requiredLevel, LogTarget target, string message)
        {
            if (logDiag(requiredLevel))
            {
                writeText(target, message, null, LogEntryType.Diagnostic, ExpSettings.Log.Verbosity);
            }
        }

        public static void WriteDiagToTargetIf(int requiredLevel, LogTarget target, string message, string title)
        {
            if (logDiag(requiredLevel))
            {
                writeText(target, message, title, LogEntryType.Diagnostic, ExpSettings.Log.Verbosity);
            }
        }

        public static void WriteDiagToTargetIf(int requiredLevel, LogTarget target, string message, string title, LogVerbosity verbosity)
        {
            if (logDiag(requiredLevel))
            {
                writeText(target, message, title, LogEntryType.Diagnostic, verbosity);
            }
        }

        public static void WriteDiagToTargetIf(int requiredLevel, LogTarget target, string message, LogVerbosity verbosity)
        {
            if (logDiag(requiredLevel))
            {
                writeText(target, message, null, LogEntryType.Diagnostic, verbosity);
            }
        }

        /// <summary>
        /// Target variants with a message function call it only after the level check.
        /// </summary>
        public static void WriteDiagToTargetIf(int requiredLevel, LogTarget target, Func<string> fnMessage)
        {
            if (logDiag(requiredLevel))
            {
                writeText(target, fnMessage(), null, LogEntryType.Diagnostic, ExpSettings.Log.Verbosity);
            }
        }

        public static void WriteDiagToTargetIf(int requiredLevel, LogTarget target, Func<string> fnMessage, string title)
        {
            if (logDiag(requiredLevel))
            {
                writeText(target, fnMessage(), title, LogEntryType.Diagnostic, ExpSettings.Log.Verbosity);
            }
        }

        public static void WriteDiagToTargetIf(int requiredLevel, LogTarget target, Func<string> fnMessage, string title, LogVerbosity verbosity)
        {
            if (logDiag(requiredLevel))
            {
                writeText(target, fnMessage(), title, LogEntryType.Diagnostic, verbosity);
            }
        }

        public static void WriteDiagToTargetIf(int requiredLevel, LogTarget target, Func<string> fnMessage, LogVerbosity verbosity)
        {
            if (logDiag(requiredLevel))
            {
                writeText(target, fnMessage(), null, LogEntryType.Diagnostic, verbosity);
            }
        }

        /// <summary>
        /// Gated by the diagnostics level but written through writeException, so the entry type is
        /// Error, not Diagnostic.
        /// </summary>
        public static void WriteDiagExceptionIf(int requiredLevel, Exception er)
        {
            if (logDiag(requiredLevel))
            {
                writeException(Assembly.GetCallingAssembly(), er, er.Message, ErrorState.Handled, ExpSettings.Log.Verbosity);
            }
        }

        /// <summary>
        /// Here the message function is passed on unevaluated, unlike the text overloads, which
        /// call it before writeText.
        /// </summary>
        public static void WriteDiagExceptionIf(int requiredLevel, Exception er, Func<string> message)
        {
            if (logDiag(requiredLevel))
            {
                writeException(Assembly.GetCallingAssembly(), er, message, ErrorState.Handled, ExpSettings.Log.Verbosity);
            }
        }

        public static void WriteDiagExceptionIf(int requiredLevel, Exception er, LogVerbosity verbosity)
        {
            if (logDiag(requiredLevel))
            {
                writeException(Assembly.GetCallingAssembly(), er, er.Message, ErrorState.Handled, verbosity);
            }
        }

        public static void WriteDiagExceptionIf(int requiredLevel, Exception er, Func<string> message, LogVerbosity verbosity)
        {
            if (logDiag(requiredLevel))
            {
                writeException(Assembly.GetCallingAssembly(), er, message, ErrorState.Handled, verbosity);
            }
        }

        /// <summary>
        /// Same Error entry as WriteDiagExceptionIf, sent to the given target.
        /// </summary>
        public static void WriteDiagExceptionToTarget(int requiredLevel, LogTarget target, Exception er)
        {
            if (logDiag(requiredLevel))
            {
                writeException(target, er, er.Message, ErrorState.Handled, ExpSettings.Log.Verbosity);
            }
        }

        public static void WriteDiagExceptionToTarget(int requiredLevel, LogTarget target, Exception er, Func<string> message)
        {
            if (logDiag(requiredLevel))
            {
                writeException(target, er, message, ErrorState.Handled, ExpSettings.Log.Verbosity);
            }
        }

        public static void WriteDiagExceptionToTarget(int requiredLevel, LogTarget target, Exception er, LogVerbosity verbosity)
        {
            if (logDiag(requiredLevel))
            {
                writeException(target, er, er.Message, ErrorState.Handled, verbosity);
            }
        }

        public static void WriteDiagExceptionToTarget(int requiredLevel, LogTarget target, Exception er, Func<string> message, LogVerbosity verbosity)
        {
            if (logDiag(requiredLevel))
            {
                writeException(target, er, message, ErrorState.Handled, verbosity);
            }
        }

        /// <summary>
        /// Named levels for WriteDiagIf; Applic is the application-wide level, logged at 1 and above.
        /// </summary>
        public static class DiagLevelType
        {
            public const int Applic = 1;
        }

        /// <summary>
        /// At-least test used by every int-gated overload. It is true when the configured level is
        /// at least requiredLevel, so a required level of 0 passes for any non-negative configured
        /// level.
        /// </summary>
        private static bool logDiag(int requiredLevel)
        {
            return ExpSettings.Diagnostics.Level >= requiredLevel;
        }

        /// <summary>
        /// Calls to these methods are removed from callers compiled without the DEBUG symbol,
        /// together with the evaluation of their arguments.
        /// </summary>
        [Conditional("DEBUG")]
        public static void DebugWrite(Exception er)
        {
            // WriteException is called from inside this class, so GetCallingAssembly there sees
            // this assembly. The entry is attributed to it, not to the DebugWrite caller.
            WriteException(er);
        }

        [Conditional("DEBUG")]
        public static void DebugWrite(Exception er, string message)
        {
            WriteException(er, message);
        }

        [Conditional("DEBUG")]
        public static void DebugWrite(string message)
        {
            Write(message);
        }

        #endregion

        #region Implementation

        /// <summary>
        /// Entry point of every assembly-based text overload; the assembly becomes a new LogTarget.
        /// </summary>
        private static void writeText(Assembly asm, string message, string title, LogEntryType type, LogVerbosity verbosity)
        {
            var target = new LogTarget(asm);

            writeText(target, message, title, type, verbosity);
        }

        private static void writeText(LogTarget target, string message, string title, LogEntryType type, LogVerbosity verbosity)
        {
            // Text entries carry no exception, and the title may be null, as the untitled
            // overloads pass.
            var log = LogMessage.Create(target, type, title, message, null, verbosity);

            doLog(log);
        }

        private static void doLog(LogMessage logMessage)
        {
            // Global switch checked before anything else. Even overloads that pass their own
            // verbosity stop here when the configured verbosity is None.
            if (LogVerbosity.None == ExpSettings.Log.Verbosity)
            {
                return;
            }

            string dbConnectionString = null;

            // The database is used only when the log target setting is Database and either this is
            // a web process or a connection string was resolved at start-up. The target setting is
            // checked on every call.
            if (LogTargetType.Database == SharedSettings.LogTarget && (_isRunningInWebContext || _dbConnectionString != null))
            {
                dbConnectionString = _dbConnectionString;

                // Reached with a null string only in a web context. The current DataContext then
                // supplies its default-pool connection string, and when no context is set the
                // entry goes to a file.
                if (dbConnectionString == null && DataContext.IsSet)
                {
                    dbConnectionString = DataContext.Current.GetConnectionString(ConnectionPoolOption.Default);
                }
            }

            string destination;
            LogDelegate dele;

            if (dbConnectionString != null)
            {
                // The destination is either a connection string or a file name, matching what the
                // chosen writer expects.
                destination = dbConnectionString;
                dele = doLogToDatabaseImpl;
            }
            else
            {
                // The file name is generated from the message here, on the calling thread, before
                // any asynchronous dispatch.
                destination = LogTargetHelper.GenerateFileName(logMessage, false);
                dele = doLogToFileImpl;
            }

            // The call returns before the write runs, so asynchronous entries may be written in a
            // different order from the one in which they were logged.
            if (ExpSettings.Log.Async)
            {
                // EndInvoke in the callback completes the asynchronous call and rethrows anything
                // the writer threw there, on the pool thread, where it is discarded. The caller
                // therefore never sees failures from background writes.
                dele.BeginInvoke(logMessage, destination, r => { var d = (LogDelegate)r.AsyncState; try { d.EndInvoke(r); } catch (Exception) { } }, dele);
            }
            else
            {
                // Synchronous writes run on the caller's thread, so an exception thrown while
                // falling back to the default path reaches the caller.
                dele(logMessage, destination);
            }
        }

        private static void doLogToFileImpl(LogMessage logMessage, string fileName)
        {
            // A missing message or target is dropped without any entry.
            if (logMessage?.Target == null)
            {
                return;
            }

            // Counted before the write, so failed writes also advance the prune counter.
            _counterToRemoveLogs++;

            try
            {
                new FileLogWriter().Write(logMessage, fileName);

                // Pruning follows only a successful write and looks only at this message's log
                // directory. For example, the 301st write since the last reset triggers it.
                if (_counterToRemoveLogs > LogClearFrequency)
                {
                    // Reset comes before pruning because clearExcessLogFiles can log through
                    // WriteError, which re-enters this method. With the counter already at zero,
                    // that nested write does not prune again.
                    _counterToRemoveLogs = 0;
                    clearExcessLogFiles(logMessage.Target.LogDirectory);
                }
            }
            catch (Exception e)
            {
                // The fallback keeps the application source name but writes under the default log
                // path.
                var target = new LogTarget(logMessage.Target.AppSourceName, NamedPath.DefaultLogPath);
                var errLogMessage = LogMessage.Create(target, LogEntryType.Error, 
                    "Unable to log to originally specified source.", e.Message, e, ExpSettings.Log.Verbosity);
                // These writes are not wrapped in a try, so if the default path fails too, the
                // exception leaves this method. It reaches the caller when synchronous and is
                // discarded by the callback when asynchronous.
                var writer = new FileLogWriter();

                writer.Write(errLogMessage, LogTargetHelper.GenerateFileName(errLogMessage, false));        // attempt to log the failure information to describe why the original write failed

                writer.Write(logMessage, LogTargetHelper.GenerateFileName(logMessage, false));              // attempt to restore to the logMessage to the default area
            }
        }

        /// <summary>
        /// No prune counter here; this class never prunes database entries.
        /// </summary>
        private static void doLogToDatabaseImpl(LogMessage logMessage, string dbConnectionString)
        {
            if (logMessage?.Target == null)
            {
                return;
            }

            try
            {
                // The connection string resolved in doLog is passed to the writer as the
                // destination.
                new DatabaseLogWriter().Write(logMessage, dbConnectionString);
            }
            catch (Exception e)
            {
                // Database failures fall back to files under the default log path: the failure
                // entry is written first, then the original message.
                var target = new LogTarget(logMessage.Target.AppSourceName, NamedPath.DefaultLogPath);
                var errLogMessage = LogMessage.Create(target, LogEntryType.Error, "Unable to log to originally specified source.",
                    e.Message, e, ExpSettings.Log.Verbosity);
                var writer = new FileLogWriter();

                writer.Write(errLogMessage, LogTargetHelper.GenerateFileName(errLogMessage, false));        // attempt to log the failure information to describe why the original write failed

                writer.Write(logMessage, LogTargetHelper.GenerateFileName(logMessage, false));              // attempt to restore to the logMessage to the default area
            }
        }

        private static void clearExcessLogFiles(string logDirectory)
        {
            var failCount = 0;
            // Lists every entry type, oldest name first, so Take below removes from the front of
            // that order.
            var files = GetLogs(logDirectory, LogSourceSortOrder.OldestToNewest, LogSourceFilterType.All).ToList();
            var found = files.Count;
            // MaxLogEntries is compared with a file count. For 1250 files and a limit of 1000,
            // remove is 250 and the first 250 names are deleted; a limit at or above the count
            // removes nothing.
            var remove = found - ExpSettings.Log.MaxLogEntries;

            if (remove > 0)
            {
                foreach (var file in files.Take(remove))
                {
                    // Failures are counted rather than ending the loop, so one file that cannot be
                    // deleted does not stop the others from being removed.
                    if (!clearSource(file.FullName))
                    {
                        failCount++;
                    }
                }

                // Reported through WriteError, which attributes the entry to this assembly and
                // writes through doLog like any other entry.
                if (failCount > 0)
                {
                    // ReSharper disable once LocalizableElement
                    WriteError(string.Format("Unable to clear {0} log files.  Please verify permissions.", failCount));
                }
            }
        }

        /// <summary>
        /// Returns true when File.Delete completes, which includes a file that no longer exists,
        /// because File.Delete does not throw for a missing file. Any exception gives false.
        /// </summary>
        private static bool clearSource(string removeSource)
        {
            var result = false;

            try
            {
                File.Delete(removeSource);

                result = true;
            }
            catch (Exception)
            {
                result = false;
            }

            return result;
        }
        #endregion
    }
}
