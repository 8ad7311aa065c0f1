/*
 * Holds one log entry as returned by the log readers. The constructor takes the stored column
 * values and a LogMessage, and every property is read-only after that. Scalar values come from
 * private fields. Title, Assemblies, WebSummaryDetails, ExceptionStack and CallStack are read
 * through the held LogMessage each time, so they reflect that object rather than the MessageXml
 * string.
 */
using System;

namespace Renlerio.Common.Utility
{
    public class DatabaseLogEntryInfo
    {
        private readonly int _id;
        private readonly DateTime _date;
        private readonly string _entryName;
        private readonly LogEntryType _type;
        private readonly string _environment;
        private readonly string _sessionId;
        private readonly string _description;
        private readonly string _source;
        private readonly string _version;
        private readonly string _user;
        private readonly string _messageXml;
        /// <summary>
        /// Backs Title and the four detail properties below; each of those getters dereferences it,
        /// so it must be non-null whenever they are read.
        /// </summary>
        private readonly LogMessage _logMessage;

        public DatabaseLogEntryInfo(int id, DateTime date, string entryName, LogEntryType type, string environment, string sessionId, string description, string source, string version, string user, string messageXml, LogMessage logMessage)
        {
            _id = id;
            // Stored as local time: a Utc value is converted, an Unspecified one is treated as UTC
            // and a Local one is kept, so Utc 12:00 on a UTC+2 host becomes 14:00.
            _date = date.ToLocalTime();
            _entryName = entryName;
            _type = type;
            _environment = environment;
            _sessionId = sessionId;
            _description = description;
            _source = source;
            _version = version;
            _user = user;
            _messageXml = messageXml;
            _logMessage = logMessage;
        }

        public int Id
        {
            get { return _id; }
        }

        public DateTime Date
        {
            get { return _date; }
        }

        public string EntryName
        {
            get { return _entryName; }
        }

        public LogEntryType Type
        {
            get { return _type; }
        }

        public string Environment
        {
            get { return _environment; }
        }

        public string SessionId
        {
            get { return _sessionId; }
        }

        public string Description
        {
            get { return _description; }
        }

        public string Source
        {
            get { return _source; }
        }

        public string Version
        {
            get { return _version; }
        }

        public string User
        {
            get { return _user; }
        }

        /// <summary>
        /// Returned exactly as passed in; it is not parsed or checked against the LogMessage.
        /// </summary>
        public string MessageXml
        {
            get { return _messageXml; }
        }

        public string Title
        {
            get { return _logMessage.Title; }
        }

        public LogAssemblyItem[] Assemblies
        {
            get { return _logMessage.Assemblies; }
        }

        public WebSummaryDetails WebSummaryDetails
        {
            get { return _logMessage.WebSummaryDetails; }
        }

        public LogExceptionItem[] ExceptionStack
        {
            get { return _logMessage.ExceptionStack; }
        }

        public LogCallStackItem[] CallStack
        {
            get { return _logMessage.CallStack; }
        }
    }
}
