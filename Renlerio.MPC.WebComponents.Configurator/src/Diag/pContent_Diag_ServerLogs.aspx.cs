/*
 * Backs the server logs diagnostics panel with page methods that list, show, filter and clear log
 * entries. Entries come either from XML files in the configured log folder or from a database log
 * reader, depending on the shared log target. Every method first checks through DiagPanelHelper
 * that the panel is available. The level flags and the view-all flag live in the ServerLogs panel
 * settings: the setter methods change them, and both readers consult them on later calls.
 * ServerLogsHelper does the file work, filtering files by level suffix, ordering by name
 * descending and keeping only the current session's entries unless view-all is set; it also wraps
 * the database reads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Web.UI;
using System.Xml;
using System.Xml.Serialization;
using Renlerio.Common.Configuration;
using Renlerio.Common.Configuration.Settings;
using Renlerio.Common.Utility;
using Renlerio.Common.Web;
using Renlerio.Core.Utility;
using Renlerio.MPC.WebComponents.Configurator.Handlers;

namespace Renlerio.MPC.WebComponents.Configurator.Diag
{
    public partial class ServerLogs : ConfigPageBase
    {
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Page requests are checked here, while each static page method repeats the check
            // because page methods do not run the page life cycle.
            checkPanelAvailability();
        }

        private static void checkPanelAvailability()
        {
            DiagPanelHelper.ValidatePanelAvailability(
                HttpContext.Current.Response,
                ExpSettings.Diagnostics.Web.Panels.ServerLogs,
                false);
        }

        #region Page Methods
        /// <summary>
        /// Passing true enables session state, which the per-session filtering relies on.
        /// </summary>
        [WebMethod(true)]
        public static object GetLogList(int pageSize, int pageIndex)
        {
            checkPanelAvailability();

            try
            {
                bool showAll = ExpSettings.Diagnostics.Web.Panels.ServerLogs.ViewAll;
                // A non-positive page size falls back to the configured one. The skip is clamped
                // at zero, so a negative index starts at the first entry. For example, size 20 at
                // index 3 skips 60 entries.
                if (pageSize <= 0)
                    pageSize = ExpSettings.Diagnostics.Web.Panels.ServerLogs.PageSize;
                int skipsize = Math.Max(pageSize * pageIndex, 0);

                int numEntries;
                IEnumerable<object> results;

                if (Renlerio.Common.Configuration.SharedSettings.LogTarget == LogTargetType.FileSystem)
                {
                    // The file branch loads and counts every allowed entry, then pages in memory.
                    // The database branch asks the reader for one page and, separately, for the
                    // count.
                    var logEntries = ServerLogsHelper.GetAllAllowedEntriesFromFile().ToArray();
                    numEntries = logEntries.Length;
                    results = getLogsResults(logEntries.Skip(skipsize).Take(pageSize), showAll).ToArray();
                }
                else
                {
                    var logReaderOptions = getLogReaderOptions(size: pageSize, index: pageIndex);
                    var logEntries = ServerLogsHelper.GetPagedEntriesFromDatabase(logReaderOptions);
                    numEntries = ServerLogsHelper.GetNumberOfDatabaseLogEntries(logReaderOptions);
                    results = getLogsResults(logEntries, showAll);
                }

                return new
                {
                    pageNumber = pageIndex,
                    pageSize = pageSize,
                    numEntries = numEntries,
                    numPages = (int)Math.Ceiling((double)numEntries / (double)pageSize),
                    viewAll = showAll,
                    logs = results
                };
            }
            catch (Exception ex)
            {
                Log.WriteException(ex, "An unexpected error occurred in GetLogList().");
                // The full exception is logged, and the client receives a generic message that
                // wraps it.
                throw new Exception("Unable to retrieve list of logs.", ex);
            }
        }

        /// <summary>
        /// navType defaults to Exact, which fetches the given id itself.
        /// </summary>
        [WebMethod(true)]
        public static object GetLogDetail(string logId, LogNavigationType navType = LogNavigationType.Exact)
        {
            checkPanelAvailability();

            try
            {
                object result;

                if (Renlerio.Common.Configuration.SharedSettings.LogTarget == LogTargetType.FileSystem)
                {
                    // File entries are identified by file name, so Next/Prev is resolved to a
                    // neighbouring file name here. The database reader instead receives the
                    // direction in its options.
                    var actualId = getActualId(logId, navType);
                    result = getLogDetailFromFile(actualId);
                }
                else
                {
                    result = getLogDetailFromDatabase(logId, navType);
                }

                return result;
            }
            catch (Exception ex)
            {
                Log.WriteException(ex, "An unexpected error occurred in GetLogDetail() for log entry: " + logId);
                throw new Exception("Unable to retrieve log entry: " + logId, ex);
            }
        }

        private static object getLogDetailFromDatabase(string logId, LogNavigationType navType)
        {
            // Database ids must be integers; a non-numeric id throws and ends up as the generic
            // retrieval error.
            int dbLogId = int.Parse(logId);
            var logReaderOptions = getLogReaderOptions(logId: dbLogId, navType: navType);
            DatabaseLogEntryInfo log = ServerLogsHelper.GetLogEntryFromDatabase(logReaderOptions);
            if (log != null)
            {
                return logEntryObject(
                            log.Id.ToString(),
                            log.EntryName,
                            log.Title,
                            log.Description,
                            log.ExceptionStack,
                            log.CallStack,
                            log.WebSummaryDetails);
            }
            else
            {
                return logNotFound(logId);
            }
        }

        private static object getLogDetailFromFile(string actualId)
        {
            // Lookup is by file name within the allowed set, so a file excluded by the level
            // filters or session is reported as not found.
            var match = ServerLogsHelper.GetAllAllowedEntriesFromFile().Where(e => e.FileName == actualId).FirstOrDefault();
            if (match != null)
            {
                return logEntryObject(
                            actualId,
                            Path.GetFileNameWithoutExtension(actualId),
                            match.Msg.Title,
                            match.Msg.Body,
                            match.Msg.ExceptionStack,
                            match.Msg.CallStack,
                            match.Msg.WebSummaryDetails);
            }
            else
            {
                return logNotFound(actualId);
            }
        }

        /// <summary>
        /// Text fields are HTML-encoded here, while the exception and call stack arrays pass
        /// through as objects.
        /// </summary>
        private static object logEntryObject(string id, string name, string title, string description, LogExceptionItem[] exceptions, LogCallStackItem[] callStack, WebSummaryDetails web)
        {
            HttpServerUtility server = HttpContext.Current.Server;
            return new
            {
                id = server.HtmlEncode(id),
                name = server.HtmlEncode(name),
                title = server.HtmlEncode(title),
                description = server.HtmlEncode(description),
                exceptions = exceptions,
                callStack = callStack,
                web = web
            };
        }

        /// <summary>
        /// Returns a nodata marker carrying the requested id, so the client can show a not-found
        /// message instead of an error.
        /// </summary>
        private static object logNotFound(string entryName)
        {
            return new
            {
                id = entryName,
                nodata = true,
                message = "Unable to retrieve specified log entry."
            };
        }

        private static LogReaderOptions getLogReaderOptions(int logId = 0, int size = 0, int index = 0, LogNavigationType navType = LogNavigationType.Exact)
        {
            var opt = ExpSettings.Diagnostics.Web.Panels.ServerLogs;
            // Without view-all, the reader is limited to the current session id. Outside a web
            // context, or with view-all on, the session id is left empty.
            string sessId = (WebCommon.IsWebContext() && !opt.ViewAll) ? HttpContext.Current.Session.SessionID : String.Empty;
            return new LogReaderOptions
            {
                LogId = logId,
                PageIndex = index,
                PageSize = size,
                SessionId = sessId,
                ViewWarnings = opt.ViewWarnings,
                ViewInformation = opt.ViewInformation,
                ViewDiagnostics = opt.ViewDiagnostics,
                ViewErrors = opt.ViewErrors,
                NavDirection = navType
            };
        }

        [WebMethod(true)]
        public static void SetViewAllLogs(bool value)
        {
            checkPanelAvailability();

            var config = ExpSettings.Diagnostics.Web.Panels.ServerLogs;
            // Writes straight into the panel settings object that the listing, detail and clear
            // paths all read.
            config.ViewAll = value;
        }

        [WebMethod(true)]
        public static void SetViewDiagnosticsLogs(bool value)
        {
            checkPanelAvailability();

            var config = ExpSettings.Diagnostics.Web.Panels.ServerLogs;
            config.ViewDiagnostics = value;
        }

        [WebMethod(true)]
        public static void SetViewErrorLogs(bool value)
        {
            checkPanelAvailability();

            var config = ExpSettings.Diagnostics.Web.Panels.ServerLogs;
            config.ViewErrors = value;
        }

        [WebMethod(true)]
        public static void SetViewWarningLogs(bool value)
        {
            checkPanelAvailability();

            var config = ExpSettings.Diagnostics.Web.Panels.ServerLogs;
            config.ViewWarnings = value;
        }

        [WebMethod(true)]
        public static void SetViewInformationLogs(bool value)
        {
            checkPanelAvailability();

            var config = ExpSettings.Diagnostics.Web.Panels.ServerLogs;
            config.ViewInformation = value;
        }

        [WebMethod(true)]
        public static object ClearLogs()
        {
            checkPanelAvailability();

            var config = ExpSettings.Diagnostics.Web.Panels.ServerLogs;
            // A refusal or failure comes back as an object with serverError set, not as an
            // exception.
            if (!config.AllowClear)
            {
                return errorMessage("Permission to clear logs has been denied.");
            }

            // The same filters and session scope that govern listing decide which entries are
            // cleared.
            bool clearSucceeded = (Renlerio.Common.Configuration.SharedSettings.LogTarget == LogTargetType.FileSystem) ? tryClearLogsFromFile() : tryClearLogsFromDatabase();
            if (clearSucceeded)
            {
                return new { newStateRequired = false };
            }
            else
            {
                return errorMessage("Unable to clear logs.");
            }
        }

        private static bool tryClearLogsFromDatabase()
        {
            // No id or paging is given, but the current level flags and session id still apply.
            var logReaderOptions = getLogReaderOptions();
            return ServerLogsHelper.ClearDatabseLogs(logReaderOptions);
        }

        private static bool tryClearLogsFromFile()
        {
            bool noError = true;
            // Only files the current user may see under the active filters are deleted.
            IEnumerable<ServerLogsHelper.LogEntry> logEntries = ServerLogsHelper.GetAllAllowedEntriesFromFile();
            foreach (var entry in logEntries)
            {
                try
                {
                    File.Delete(entry.FullPath);
                }
                catch (Exception)
                {
                    // Ignore individual errors and keep trying other logs.
                    noError = false;
                }
            }
            // Returns false if any single delete failed, even when others succeeded.
            return noError;
        }

        private static string getActualId(string currentId, LogNavigationType navType)
        {
            IEnumerable<ServerLogsHelper.LogEntry> logEntries;

            // Files are ordered by name descending. Next returns the entry after the current one
            // and Prev the one before; with order C, B, A and current B, Next gives A and Prev
            // gives C.
            if (navType == LogNavigationType.Next)
            {
                logEntries = ServerLogsHelper.GetAllAllowedEntriesFromFile();
                var encounteredCurrent = false;
                foreach (var entry in logEntries)
                {
                    if (encounteredCurrent)
                        return entry.FileName;

                    encounteredCurrent = (entry.FileName == currentId);
                }
            }
            else if (navType == LogNavigationType.Prev)
            {
                logEntries = ServerLogsHelper.GetAllAllowedEntriesFromFile();
                ServerLogsHelper.LogEntry lastLog = null;
                foreach (var entry in logEntries)
                {
                    if (entry.FileName == currentId)
                        return (lastLog ?? entry).FileName;

                    lastLog = entry;
                }
            }

            return currentId;
        }

        private static string getTimeFromLogDate(string logDateTime)
        {
            // Keeps only the text after the first 'T', so "yyyy-MM-ddTHH:mm:ss" becomes
            // "HH:mm:ss". A value with no 'T' is returned whole.
            int pos = logDateTime.IndexOf('T');
            if (pos < 0) return logDateTime;
            return logDateTime.Substring(pos + 1);
        }

        private static IEnumerable<object> getLogsResults(IEnumerable<ServerLogsHelper.LogEntry> entries, bool showAll)
        {
            HttpServerUtility server = HttpContext.Current.Server;             

            foreach (var entry in entries)
            {
                var msg = entry.Msg;
                // The body is shortened by TruncateTo with a 500 limit and a "..." marker before
                // encoding.
                string truncmessage = msg.Body.TruncateTo(500, "...");
                string logTime = getTimeFromLogDate(msg.DateTime);
                // User and session are blanked unless view-all is on.
                string username = showAll ? msg.UserId : String.Empty;
                string sessionid = showAll ? msg.SessionId : String.Empty;

                yield return
                    new
                    {
                        id = server.HtmlEncode(entry.FileName),
                        date = logTime,
                        type = (int)msg.Type,
                        session = sessionid,
                        message = server.HtmlEncode(truncmessage),
                        application = server.HtmlEncode(msg.AppSourceName),
                        username = server.HtmlEncode(username),
                    };
            }
        }

        private static IEnumerable<object> getLogsResults(IEnumerable<DatabaseLogEntryInfo> entries, bool showAll)
        {
            HttpServerUtility server = HttpContext.Current.Server;

            foreach (var entry in entries)
            {
                // The database date is formatted as a long time string, then passes through the
                // same 'T' trimming.
                var logTime = getTimeFromLogDate(entry.Date.ToLongTimeString());
                // Database descriptions are sent whole, without the 500-character truncation used
                // for files.
                var truncmessage = entry.Description;
                var username = showAll ? entry.User : String.Empty;
                string sessionid = showAll ? entry.SessionId : String.Empty;

                yield return
                    new
                    {
                        id = server.HtmlEncode(entry.Id.ToString()),
                        date = logTime,
                        type = (int)entry.Type,
                        session = server.HtmlEncode(sessionid),
                        message = server.HtmlEncode(truncmessage),
                        application = server.HtmlEncode(entry.Source),
                        username = server.HtmlEncode(username),
                    };
            }
        }

        private static object errorMessage(string message)
        {
            return new
            {
                serverError = true,
                errorMessage = message
            };
        }

        #endregion
    }

    /// <summary>
    /// Reads and filters the XML log files and wraps DatabaseLogReader calls.
    /// </summary>
    public static class ServerLogsHelper
    {
        #region Public methods

        /// <summary>
        /// Returns the log entries from the log files that the current user may view.
        /// </summary>
        public static IEnumerable<LogEntry> GetAllAllowedEntriesFromFile()
        {
            var viewAll = ExpSettings.Diagnostics.Web.Panels.ServerLogs.ViewAll;

            var entries = allLogEntriesFromFile();

            // If viewAll is false only return logs which match the current session ID in the log.
            if (!viewAll)
            {
                // The filter is deferred, so the session comparison runs when the sequence is
                // enumerated and needs HttpContext and session at that time.
                entries = entries.Where(e => e.Msg.SessionId == HttpContext.Current.Session.SessionID);
            }
            return entries;
        }
        #endregion

        #region Private methods
        /// <summary>
        /// All log entries from all the files at the log path
        /// </summary>
        private static IEnumerable<LogEntry> allLogEntriesFromFile()
        {
            //read directory info
            var logFileList = readLogFileList();

            //filter out uninteresting entries
            var opt = ExpSettings.Diagnostics.Web.Panels.ServerLogs;
            // Level filtering uses file name suffixes, so with diagnostics off a file ending in
            // "_Diag.xml" is skipped without being opened.
            if (!opt.ViewDiagnostics)
            {
                string diagSuffix = string.Format("_{0}.xml", "Diag");
                logFileList = logFileList.Where(f => !f.Name.EndsWith(diagSuffix));
            }
            if (!opt.ViewInformation)
            {
                string infoSuffix = string.Format("_{0}.xml", "Info");
                logFileList = logFileList.Where(f => !f.Name.EndsWith(infoSuffix));
            }
            if (!opt.ViewWarnings)
            {
                string warnSuffix = string.Format("_{0}.xml", "Warn");
                logFileList = logFileList.Where(f => !f.Name.EndsWith(warnSuffix));
            }
            if (!opt.ViewErrors)
            {
                string errorSuffix = string.Format("_{0}.xml", "Err");
                logFileList = logFileList.Where(f => !f.Name.EndsWith(errorSuffix));
            }

            // Empty files are skipped and names sort descending. Only the first msg element of
            // each file is taken, so each file yields one entry.
            var logEntryList = from f in logFileList.OrderByDescending(f => f.Name)
                               where f.Length > 0
                               select readLogMessages(f.Name, f.FullName).First();
            return logEntryList;
        }

        private static IEnumerable<FileInfo> readLogFileList()
        {
            // Environment variables in the configured path are expanded, and only *.xml files
            // directly in that folder are listed.
            var expandedLogPath = Environment.ExpandEnvironmentVariables(Renlerio.Common.Configuration.SharedSettings.LogPath);                
            var dirInfo = new DirectoryInfo(expandedLogPath);
            var logFileList = dirInfo.GetFiles("*.xml");
            return logFileList;
        }

        private static IEnumerable<LogEntry> readLogMessages(string logFileName, string logFullPath)
        {
            string logfile = File.ReadAllText(logFullPath);
            // The file's text is parsed from a string with external resolution turned off. As an
            // iterator, this reads the file only when first enumerated.
            using (XmlTextReader rdr = new XmlTextReader(logfile, XmlNodeType.Document, null))
            {
                rdr.XmlResolver = null;
                while (rdr.Read())
                {
                    if (rdr.Name == "msg")
                    {
                        // Each msg element is cut out as its own XML string and deserialized
                        // separately.
                        string msgxml = rdr.ReadOuterXml();
                        var msg = getLogMessageFromXml(msgxml);
                        yield return new LogEntry { FileName = logFileName, FullPath = logFullPath, Msg = msg };
                    }
                }
            }
        }

        private static LogMessage getLogMessageFromXml(string msgXml)
        {
            var serializer = new XmlSerializer(typeof(LogMessage));
            var msg = serializer.Deserialize(new XmlTextReader(msgXml, XmlNodeType.Document, null) { XmlResolver = null }) as LogMessage;
            // The title and body stay as read: logEntryObject and getLogsResults encode them.
            if (msg.ExceptionStack != null)
            {
                foreach (var ex in msg.ExceptionStack)
                {
                    // Every exception message is encoded, as the database reader does.
                    ex.Message = HttpUtility.HtmlEncode(ex.Message);
                }
            }
            return msg;
        }

        #endregion

        /// <summary>
        /// Each database wrapper creates a new DatabaseLogReader per call and passes the options
        /// through.
        /// </summary>
        public static IEnumerable<DatabaseLogEntryInfo> GetPagedEntriesFromDatabase(LogReaderOptions options)
        {
            var logReader = new DatabaseLogReader();
            var results = logReader.ReadPage(options);
            return results;
        }
        public static IEnumerable<DatabaseLogEntryInfo> GetAllowedLogEntriesFromDatabase(LogReaderOptions options)
        {
            var logReader = new DatabaseLogReader();
            var results = logReader.ReadAll(options);
            return results;
        }

        public static int GetNumberOfDatabaseLogEntries(LogReaderOptions options)
        {
            var logReader = new DatabaseLogReader();
            int results = logReader.NumberOfLogs(options);
            return results;
        }

        public static DatabaseLogEntryInfo GetLogEntryFromDatabase(LogReaderOptions options)
        {
            var logReader = new DatabaseLogReader();
            var results = logReader.LogEntry(options);
            return results;
        }
        public static bool ClearDatabseLogs(LogReaderOptions options)
        {
            var logReader = new DatabaseLogReader();
            var results = logReader.Clear(options);
            return results;
        }
        /// <summary>
        /// Stores deserialized log messages
        /// </summary>
        public sealed class LogEntry
        {
            /// <summary>
            /// Msg holds the deserialized message, FileName is the bare name used as the entry id,
            /// and FullPath is what ClearLogs deletes.
            /// </summary>
            public LogMessage Msg { get; set; }
            public string FileName { get; set; }
            public string FullPath { get; set; }
        }
    }
}
