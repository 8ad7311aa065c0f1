/*
 * Reads log entries from diag.CT_LogEntry as a filtered page, a full filtered list, a count, or
 * one entry found relative to another, and deletes entries by session and type. Each public
 * override passes its LogReaderOptions to one private static helper. That helper picks a
 * connection string, opens a connection inside a RevertImpersonator scope, builds a parameterized
 * SqlCommand and maps each row to a DatabaseLogEntryInfo. The read queries repeat one WHERE clause
 * of session, entry-type, text and day filters, so the page, list, count and neighbour lookups see
 * the same rows. The row mappers and the SELECT lists are tied together by the shared column
 * ordinals.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Microsoft.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Xml.Serialization;
using Renlerio.Common.Configuration;
using Renlerio.Common.DataAccess;
using Renlerio.Common.Web;

namespace Renlerio.Common.Utility
{
    /// <summary>
    /// Reads log entries from the diag.CT_LogEntry table. Every public member delegates to a
    /// private static helper that opens its own connection, so no connection state is kept between
    /// calls.
    /// </summary>
    public sealed class DatabaseLogReader : LogReaderBase
    {
        /// <summary>
        /// These ordinals must match the column order of the SELECT lists below. The CTE queries
        /// add RowNum as an extra column at ordinal 11, which is never read.
        /// </summary>
        private const int COL_ID = 0;
        private const int COL_DATE = 1;
        /// <summary>
        /// The mappers read EntryTypeID before EntryName. Reads by ordinal may come in any order
        /// because ExecuteReader is called with the default behaviour, not SequentialAccess.
        /// </summary>
        private const int COL_ENTRYNAME = 2;
        private const int COL_ENTRYTYPE = 3;
        private const int COL_ENVIRONMENT = 4;
        private const int COL_SESSIONID = 5;
        private const int COL_DESCRIPTION = 6;
        private const int COL_SOURCE = 7;
        private const int COL_VERSION = 8;
        private const int COL_USER = 9;
        private const int COL_MESSSAGEXML = 10;

        /// <summary>
        /// The result is a fully built list, so the connection is already closed by the time the
        /// caller enumerates it.
        /// </summary>
        public override IEnumerable<DatabaseLogEntryInfo> ReadPage(LogReaderOptions options)
        {
            return getPagedLogEntries(options);
        }

        /// <summary>
        /// PageIndex and PageSize are ignored here. Every row that passes the filters is returned
        /// in one list.
        /// </summary>
        public override IEnumerable<DatabaseLogEntryInfo> ReadAll(LogReaderOptions options)
        {
            return getAllowedLogEntries(options);
        }

        /// <summary>
        /// This uses the same filters as ReadPage, so a caller can work out page counts from it.
        /// For example, 60 matching entries with PageSize 25 make 3 pages, with PageIndex 0 to 2.
        /// </summary>
        public override int NumberOfLogs(LogReaderOptions options)
        {
            return getNumberOfLogs(options);
        }

        /// <summary>
        /// Returns the entry that sits NavDirection steps from options.LogId among the filtered
        /// rows, or the default value when no such row exists.
        /// </summary>
        public override DatabaseLogEntryInfo LogEntry(LogReaderOptions options)
        {
            return getLogEntryById(options);
        }

        /// <summary>
        /// Returns true unless the delete reported zero affected rows.
        /// </summary>
        public override bool Clear(LogReaderOptions options)
        {
            return tryClearLogs(options);
        }

        #region Private methods

        /// <summary>
        /// Reads one page of entries. Paging, sorting and filtering come from the options and are
        /// applied in SQL, not in memory.
        /// </summary>
        private static IEnumerable<DatabaseLogEntryInfo> getPagedLogEntries(LogReaderOptions options)
        {
            var entries = new List<DatabaseLogEntryInfo>();
            // An empty connection string in the options falls back to the configured one. That
            // fallback can be null when neither setting applies.
            var dbcs = string.IsNullOrEmpty(options.ConnectionString) ? getConnectionString() : options.ConnectionString;
            // The connection is opened, used and disposed entirely inside the RevertImpersonator
            // scope.
            using (new RevertImpersonator())
            {
                // Disposal runs from the inside out: first the command, then the connection, then
                // the RevertImpersonator. The connection is therefore closed before the
                // impersonation scope ends.
                using (var cn = getConnection(dbcs))
                {
                    using (var cmd = getReadPageCommand(cn, options))
                    {
                        var reader = cmd.ExecuteReader();
                        while (reader.Read())
                        {
                            // GetString and GetInt32 throw on DBNull, so every column read here
                            // must be non-null in the table.
                            int id = reader.GetInt32(COL_ID);
                            var date = reader.GetDateTime(COL_DATE);
                            // The integer EntryTypeID is cast straight to LogEntryType. In the SQL
                            // filters, values 0 to 3 pair with the information, warning, error and
                            // diagnostic flags.
                            var type = (LogEntryType)reader.GetInt32(COL_ENTRYTYPE);
                            var entryName = reader.GetString(COL_ENTRYNAME);
                            var env = reader.GetString(COL_ENVIRONMENT);
                            var sid = reader.GetString(COL_SESSIONID);
                            var desc = reader.GetString(COL_DESCRIPTION);
                            var src = reader.GetString(COL_SOURCE);
                            var ver = reader.GetString(COL_VERSION);
                            var user = reader.GetString(COL_USER);
                            var xml = reader.GetString(COL_MESSSAGEXML);
                            // Each row's Xml is deserialized and HTML-encoded by getLogMessage. A
                            // row whose Xml cannot be deserialized throws there and ends the whole
                            // read.
                            var msg = getLogMessage(xml);
                            // Rows stored without an entry name get one generated from the
                            // deserialized message, so callers always see a name.
                            if (string.IsNullOrEmpty(entryName))
                            {
                                entryName = LogTargetHelper.GenerateFileName(msg, true);
                            }

                            // The raw stored xml is passed alongside the decoded message, so the
                            // entry carries both the stored text and the encoded object.
                            var info = new DatabaseLogEntryInfo(id, date, entryName, type, env, sid, desc, src, ver, user, xml, msg);
                            entries.Add(info);
                        }
                    }
                }
            }

            // The list is complete before it is returned, so no reader or connection outlives this
            // method.
            return entries;
        }

        /// <summary>
        /// Rows are numbered from 1 in date order, and the page index is zero-based. For example,
        /// pageIndex 2 and pageSize 25 select RowNum 51 to 75.
        /// </summary>
        private static SqlCommand getReadPageCommand(SqlConnection cn, LogReaderOptions options)
        {
            // Only one of two constant strings is concatenated into the SQL. All caller-supplied
            // values go through parameters.
            string orderDir = options.IsSortedAscending ? string.Empty : " DESC";
            // The filters run inside the CTE before ROW_NUMBER, so RowNum counts only matching
            // rows. In ascending order the oldest match is 1; with DESC the newest is 1. An empty
            // @sessionid compares SessionID with itself. An empty @like makes the pattern '%%',
            // which matches any non-null Xml. A nonzero @days is added to the current UTC time, so
            // a value of -7 keeps the last seven days. A value of 0 falls back to 1753-01-01, the
            // earliest datetime, which sets no lower bound.
            var query = "WITH LogEntries_CTE AS ( SELECT ID, [Date], EntryName, EntryTypeID, Environment, SessionID, [Description], [Source], [Version], [User], [Xml], ROW_NUMBER() OVER (ORDER BY [Date]" + orderDir + ") AS RowNum" + Environment.NewLine +
                        " FROM diag.CT_LogEntry" + Environment.NewLine +
                        " WHERE SessionID = CASE WHEN @sessionid = '' THEN SessionID ELSE @sessionID END" + Environment.NewLine +
                        " AND (" + Environment.NewLine +
                        "        (@info = 1 AND EntryTypeID = 0)" + Environment.NewLine +
                        "     OR (@warn = 1 AND EntryTypeID = 1)" + Environment.NewLine +
                        "     OR (@err  = 1 AND EntryTypeID = 2)" + Environment.NewLine +
                        "     OR (@diag = 1 AND EntryTypeID = 3)" + Environment.NewLine +
                        "     )" + Environment.NewLine +
                        " AND [Xml] LIKE '%' + @like + '%'" + Environment.NewLine +
                        " AND [Date] >= CASE WHEN @days != 0 THEN DATEADD(dd, @days, GETUTCDATE()) ELSE '1753-01-01' END" + Environment.NewLine +
                        " )" + Environment.NewLine +
                        " SELECT *" + Environment.NewLine +
                        " FROM LogEntries_CTE" + Environment.NewLine +
                        " WHERE RowNum BETWEEN (@pageIndex * @pageSize) + 1 AND (@pageIndex + 1) * @pageSize";

            var cmd = new SqlCommand(query, cn);
            // The 24-character size matches the truncation DatabaseLogWriter applies when storing
            // SessionID.
            cmd.Parameters.Add("@sessionID", SqlDbType.VarChar, 24).Value = options.SessionId;
            // Each Bit flag turns on one entry type. When all four are false, no branch of the OR
            // block can be true and no rows come back.
            cmd.Parameters.Add("@info", SqlDbType.Bit).Value = options.ViewInformation;
            cmd.Parameters.Add("@warn", SqlDbType.Bit).Value = options.ViewWarnings;
            cmd.Parameters.Add("@err", SqlDbType.Bit).Value = options.ViewErrors;
            cmd.Parameters.Add("@diag", SqlDbType.Bit).Value = options.ViewDiagnostics;
            // A PageSize of 0 turns the range into BETWEEN 1 AND 0, which selects nothing.
            cmd.Parameters.Add("@pageIndex", SqlDbType.Int).Value = options.PageIndex;
            cmd.Parameters.Add("@pageSize", SqlDbType.Int).Value = options.PageSize;
            // NVarChar with size int.MaxValue maps to nvarchar(max), so the filter text is not cut
            // short. The % and _ characters in TextFilter are not escaped and keep their LIKE
            // wildcard meaning.
            cmd.Parameters.Add("@like", SqlDbType.NVarChar, int.MaxValue).Value = options.TextFilter;
            // The integer value of QueryType is the signed day offset used by the DATEADD check.
            cmd.Parameters.Add("@days", SqlDbType.Int).Value = (int)options.QueryType;

            return cmd;
        }

        /// <summary>
        /// Reads every entry that matches the filters, in date order, with no paging. The same row
        /// mapping as the paged read is used, so keep the two in step.
        /// </summary>
        private static IEnumerable<DatabaseLogEntryInfo> getAllowedLogEntries(LogReaderOptions options)
        {
            var entries = new List<DatabaseLogEntryInfo>();
            var dbcs = string.IsNullOrEmpty(options.ConnectionString) ? getConnectionString() : options.ConnectionString;
            using (new RevertImpersonator())
            {
                using (var cn = getConnection(dbcs))
                {
                    using (var cmd = getReadAllCommand(cn, options))
                    {
                        // Unlike the paged query, the ORDER BY here is on the outer SELECT, so
                        // rows arrive sorted by date in the chosen direction.
                        var reader = cmd.ExecuteReader();
                        while (reader.Read())
                        {
                            int id = reader.GetInt32(COL_ID);
                            var date = reader.GetDateTime(COL_DATE);
                            var type = (LogEntryType)reader.GetInt32(COL_ENTRYTYPE);
                            var entryName = reader.GetString(COL_ENTRYNAME);
                            var env = reader.GetString(COL_ENVIRONMENT);
                            var sid = reader.GetString(COL_SESSIONID);
                            var desc = reader.GetString(COL_DESCRIPTION);
                            var src = reader.GetString(COL_SOURCE);
                            var ver = reader.GetString(COL_VERSION);
                            var user = reader.GetString(COL_USER);
                            var xml = reader.GetString(COL_MESSSAGEXML);
                            var msg = getLogMessage(xml);
                            if (string.IsNullOrEmpty(entryName))
                            {
                                entryName = LogTargetHelper.GenerateFileName(msg, true);
                            }

                            var info = new DatabaseLogEntryInfo(id, date, entryName, type, env, sid, desc, src, ver, user, xml, msg);
                            entries.Add(info);
                        }
                    }
                }
            }

            return entries;
        }

        /// <summary>
        /// This uses the same filters as the paged query but without the CTE, so the column list
        /// ends at [Xml] and the ordinals above still hold.
        /// </summary>
        private static SqlCommand getReadAllCommand(SqlConnection cn, LogReaderOptions options)
        {
            string orderDir = options.IsSortedAscending ? string.Empty : " DESC";
            // No ROW_NUMBER and no page bounds are used, so only the filters limit how many rows
            // are read into memory.
            var query = "SELECT ID, [Date], EntryName, EntryTypeID, Environment, SessionID, [Description], [Source], [Version], [User], [Xml]" + Environment.NewLine +
                        " FROM diag.CT_LogEntry" + Environment.NewLine +
                        " WHERE SessionID = CASE WHEN @sessionid = '' THEN SessionID ELSE @sessionID END" + Environment.NewLine +
                        " AND (" + Environment.NewLine +
                        "        (@info = 1 AND EntryTypeID = 0)" + Environment.NewLine +
                        "     OR (@warn = 1 AND EntryTypeID = 1)" + Environment.NewLine +
                        "     OR (@err  = 1 AND EntryTypeID = 2)" + Environment.NewLine +
                        "     OR (@diag = 1 AND EntryTypeID = 3)" + Environment.NewLine +
                        " )" + Environment.NewLine +
                        " AND [Xml] LIKE '%' + @like + '%'" + Environment.NewLine +
                        " AND [Date] >= CASE WHEN @days != 0 THEN DATEADD(dd, @days, GETUTCDATE()) ELSE '1753-01-01' END" + Environment.NewLine +
                        " ORDER BY [Date]" + orderDir;

            var cmd = new SqlCommand(query, cn);
            cmd.Parameters.Add("@sessionID", SqlDbType.VarChar, 24).Value = options.SessionId;
            cmd.Parameters.Add("@info", SqlDbType.Bit).Value = options.ViewInformation;
            cmd.Parameters.Add("@warn", SqlDbType.Bit).Value = options.ViewWarnings;
            cmd.Parameters.Add("@err", SqlDbType.Bit).Value = options.ViewErrors;
            cmd.Parameters.Add("@diag", SqlDbType.Bit).Value = options.ViewDiagnostics;
            cmd.Parameters.Add("@like", SqlDbType.NVarChar, int.MaxValue).Value = options.TextFilter;
            cmd.Parameters.Add("@days", SqlDbType.Int).Value = (int)options.QueryType;
            return cmd;
        }

        /// <summary>
        /// Deserializes a stored message. DTD processing is prohibited and the resolver is null, so
        /// no external entities are fetched while parsing.
        /// </summary>
        private static LogMessage getLogMessage(string messageXml)
        {
            // XmlSerializer instances built with this single-Type constructor reuse the generated
            // serialization assembly, so creating one per row does not regenerate code each time.
            var serializer = new XmlSerializer(typeof(LogMessage));
            // XmlNodeType.Document makes the reader parse messageXml as the full document text,
            // not as a path or URL.
            var reader = new System.Xml.XmlTextReader(messageXml, System.Xml.XmlNodeType.Document, null);
            reader.DtdProcessing = System.Xml.DtdProcessing.Prohibit;
            reader.XmlResolver = null;
            var message = serializer.Deserialize(reader) as LogMessage;

            // Body and every exception message are HTML-encoded before display; the title is
            // encoded where it is displayed.
            message.Body = HttpUtility.HtmlEncode(message.Body);
            // A stored message may have no ExceptionStack; it then stays null and the loop is
            // skipped.
            if (message.ExceptionStack != null)
            {
                foreach (var exItem in message.ExceptionStack)
                {
                    // Each message is encoded in place on the deserialized object; for example,
                    // a<b becomes a&lt;b. The unencoded text stays available in the raw xml
                    // string.
                    exItem.Message = HttpUtility.HtmlEncode(exItem.Message);
                }
            }

            return message;
        }

        /// <summary>
        /// A configured log database connection string wins. Otherwise, in a web context, the data
        /// configuration credentials are used unless that database is the configuration database.
        /// In every other case this returns null.
        /// </summary>
        private static string getConnectionString()
        {
            // When neither branch applies, the null is passed on to getConnection, and Open then
            // throws because no connection string is set.
            string dbcs = null;
            if (!string.IsNullOrEmpty(SharedSettings.LogDatabaseConnectionString))
            {
                dbcs = SharedSettings.LogDatabaseConnectionString;
            }
            else if (WebCommon.IsWebContext() && !Data.IsConfigDatabase(DataConfigSettings.DatabaseName))
            {
                // In a web context this points the log reads at the database described by
                // DataConfigSettings, built from its credentials.
                dbcs = DataConfigSettings.GetCredentials().GetConnectionString();
            }

            return dbcs;
        }

        private static SqlConnection getConnection(string dbConnectionString)
        {
            var cn = new SqlConnection(dbConnectionString);
            // The connection is returned already open. Each caller owns it and disposes it through
            // its using block.
            cn.Open();
            return cn;
        }

        /// <summary>
        /// Counts the entries that match the same filters as the read queries. It returns 0 when no
        /// row comes back.
        /// </summary>
        private static int getNumberOfLogs(LogReaderOptions options)
        {
            int numLogs = 0;
            var dbcs = string.IsNullOrEmpty(options.ConnectionString) ? getConnectionString() : options.ConnectionString;
            using (new RevertImpersonator())
            {
                using (var cn = getConnection(dbcs))
                {
                    using (var cmd = getCountCommand(cn, options))
                    {
                        var reader = cmd.ExecuteReader();
                        while (reader.Read())
                        {
                            // SELECT COUNT(*) returns exactly one row, so the loop runs once and
                            // reads the scalar at ordinal 0.
                            numLogs = reader.GetInt32(0);
                        }
                    }
                }
            }

            return numLogs;
        }

        private static SqlCommand getCountCommand(SqlConnection cn, LogReaderOptions options)
        {
            // The CTE selects only ID because only the number of rows is needed. Neither paging
            // nor ordering applies, so this counts every row the paged query could number.
            var query = "WITH LogEntries_CTE AS (" + Environment.NewLine +
                        " SELECT ID" + Environment.NewLine +
                        " FROM diag.CT_LogEntry" + Environment.NewLine +
                        " WHERE SessionID = CASE WHEN @sessionID = '' THEN SessionID ELSE @sessionID END" + Environment.NewLine +
                        " AND (" + Environment.NewLine +
                        "        (@info = 1 AND EntryTypeID = 0)" + Environment.NewLine +
                        "     OR (@warn = 1 AND EntryTypeID = 1)" + Environment.NewLine +
                        "     OR (@err  = 1 AND EntryTypeID = 2)" + Environment.NewLine +
                        "     OR (@diag = 1 AND EntryTypeID = 3)" + Environment.NewLine +
                        "     )" + Environment.NewLine +
                        " AND [Xml] LIKE '%' + @like + '%'" + Environment.NewLine +
                        " AND [Date] >= CASE WHEN @days != 0 THEN DATEADD(dd, @days, GETUTCDATE()) ELSE '1753-01-01' END" + Environment.NewLine +
                        " )" + Environment.NewLine +
                        " SELECT COUNT(*)" + Environment.NewLine +
                        " FROM LogEntries_CTE";

            var cmd = new SqlCommand(query, cn);
            cmd.Parameters.Add("@sessionID", SqlDbType.VarChar, 24).Value = options.SessionId;
            cmd.Parameters.Add("@info", SqlDbType.Bit).Value = options.ViewInformation;
            cmd.Parameters.Add("@warn", SqlDbType.Bit).Value = options.ViewWarnings;
            cmd.Parameters.Add("@err", SqlDbType.Bit).Value = options.ViewErrors;
            cmd.Parameters.Add("@diag", SqlDbType.Bit).Value = options.ViewDiagnostics;
            cmd.Parameters.Add("@like", SqlDbType.NVarChar, int.MaxValue).Value = options.TextFilter;
            cmd.Parameters.Add("@days", SqlDbType.Int).Value = (int)options.QueryType;

            return cmd;
        }

        private static DatabaseLogEntryInfo getLogEntryById(LogReaderOptions options)
        {
            // This stays at the default when no row matches. That happens when LogId is filtered
            // out, or when the step goes past the first or last filtered row.
            var log = default(DatabaseLogEntryInfo);
            var dbcs = string.IsNullOrEmpty(options.ConnectionString) ? getConnectionString() : options.ConnectionString;
            using (new RevertImpersonator())
            {
                using (var cn = getConnection(dbcs))
                {
                    using (var cmd = getReadSingleEntryCommand(cn, options))
                    {
                        var reader = cmd.ExecuteReader();
                        // Only the last row read is kept.
                        while (reader.Read())
                        {
                            int id = reader.GetInt32(COL_ID);
                            var date = reader.GetDateTime(COL_DATE);
                            var type = (LogEntryType)reader.GetInt32(COL_ENTRYTYPE);
                            // Unlike the list reads, an empty stored name is returned as it is,
                            // with no name generated.
                            var entryName = reader.GetString(COL_ENTRYNAME);
                            var env = reader.GetString(COL_ENVIRONMENT);
                            var sid = reader.GetString(COL_SESSIONID);
                            var desc = reader.GetString(COL_DESCRIPTION);
                            var src = reader.GetString(COL_SOURCE);
                            var ver = reader.GetString(COL_VERSION);
                            var user = reader.GetString(COL_USER);
                            var xml = reader.GetString(COL_MESSSAGEXML);
                            var msg = getLogMessage(xml);
                            log = new DatabaseLogEntryInfo(id, date, entryName, type, env, sid, desc, src, ver, user, xml, msg);
                        }
                    }
                }
            }

            return log;
        }

        private static SqlCommand getReadSingleEntryCommand(SqlConnection cn, LogReaderOptions options)
        {
            string orderDir = options.IsSortedAscending ? string.Empty : " DESC";
            // The inner query finds the RowNum of the row with ID @id and adds @navType to it. For
            // example, if that row is RowNum 10, a navType of 1 returns RowNum 11 in the chosen
            // sort order, -1 returns RowNum 9 and 0 returns the row itself. Because numbering
            // follows filtering, neighbours are picked only among filtered rows. If ID 10 is the
            // last row, RowNum 11 matches nothing.
            var query = "WITH LogEntries_CTE AS (" + Environment.NewLine +
                        " SELECT ID, [Date], EntryName, EntryTypeID, Environment, SessionID, [Description], [Source], [Version], [User], [Xml], ROW_NUMBER() OVER (ORDER BY [Date]" + orderDir + ") AS RowNum" + Environment.NewLine +
                        " FROM diag.CT_LogEntry" + Environment.NewLine +
                        " WHERE SessionID = CASE WHEN @sessionID = '' THEN SessionID ELSE @sessionID END" + Environment.NewLine +
                        " AND (" + Environment.NewLine +
                        "        (@info = 1 AND EntryTypeID = 0)" + Environment.NewLine +
                        "     OR (@warn = 1 AND EntryTypeID = 1)" + Environment.NewLine +
                        "     OR (@err  = 1 AND EntryTypeID = 2)" + Environment.NewLine +
                        "     OR (@diag = 1 AND EntryTypeID = 3)" + Environment.NewLine +
                        "     )" + Environment.NewLine +
                        " AND [Xml] LIKE '%' + @like + '%'" + Environment.NewLine +
                        " AND [Date] >= CASE WHEN @days != 0 THEN DATEADD(dd, @days, GETUTCDATE()) ELSE '1753-01-01' END" + Environment.NewLine +
                        " )" + Environment.NewLine +
                        " SELECT *" + Environment.NewLine +
                        " FROM LogEntries_CTE" + Environment.NewLine +
                        " WHERE RowNum IN (" + Environment.NewLine +
                        "    SELECT RowNum + i" + Environment.NewLine +
                        "    FROM LogEntries_CTE" + Environment.NewLine +
                        "    CROSS JOIN ( SELECT @navType AS i ) n" + Environment.NewLine +
                        " WHERE ID = @id" + Environment.NewLine +
                        " )";

            var cmd = new SqlCommand(query, cn);
            cmd.Parameters.Add("@sessionID", SqlDbType.VarChar, 24).Value = options.SessionId;
            cmd.Parameters.Add("@info", SqlDbType.Bit).Value = options.ViewInformation;
            cmd.Parameters.Add("@warn", SqlDbType.Bit).Value = options.ViewWarnings;
            cmd.Parameters.Add("@err", SqlDbType.Bit).Value = options.ViewErrors;
            cmd.Parameters.Add("@diag", SqlDbType.Bit).Value = options.ViewDiagnostics;
            // The @id and @navType parameters appear only in this query. The other parameters
            // match the paged query, so navigation follows the same order and filters as ReadPage.
            cmd.Parameters.Add("@id", SqlDbType.Int).Value = options.LogId;
            cmd.Parameters.Add("@navType", SqlDbType.Int).Value = (int)options.NavDirection;
            cmd.Parameters.Add("@like", SqlDbType.NVarChar, int.MaxValue).Value = options.TextFilter;
            cmd.Parameters.Add("@days", SqlDbType.Int).Value = (int)options.QueryType;

            return cmd;
        }

        /// <summary>
        /// Returns false only when zero rows were affected. A stored procedure that reports -1
        /// (with NOCOUNT on) still counts as cleared.
        /// </summary>
        private static bool tryClearLogs(LogReaderOptions options)
        {
            bool cleared = true;
            var dbcs = string.IsNullOrEmpty(options.ConnectionString) ? getConnectionString() : options.ConnectionString;
            using (new RevertImpersonator())
            {
                using (var cn = getConnection(dbcs))
                {
                    using (var cmd = getDeleteCommand(cn, options))
                    {
                        // For the DELETE, ExecuteNonQuery returns the number of rows removed.
                        // Removing 5 rows returns 5 and reports success, while a filter that
                        // matches nothing returns 0 and reports false.
                        int result = cmd.ExecuteNonQuery();
                        if (result == 0)
                        {
                            cleared = false;
                        }
                    }
                }
            }

            return cleared;
        }

        private static SqlCommand getDeleteCommand(SqlConnection cn, LogReaderOptions options)
        {
            // The stored procedure clears everything, but only when no session is given and all
            // four entry types are selected. Any narrower selection deletes by filter instead.
            bool fullLogClear = string.IsNullOrEmpty(options.SessionId) &&
                                options.ViewDiagnostics && options.ViewErrors && options.ViewInformation && options.ViewWarnings;

            if (fullLogClear)
            {
                // The stored procedure is called with no parameters, so no session or type values
                // are sent.
                return new SqlCommand("diag.CP_ClearLogs", cn) { CommandType = CommandType.StoredProcedure };
            }

            // The delete ignores the text filter and the day limit, so it can remove more rows
            // than the current filtered view shows.
            var query = "DELETE FROM diag.CT_LogEntry"+ Environment.NewLine +
                        " WHERE SessionID = CASE WHEN @sessionID = '' THEN SessionID ELSE @sessionID END" + Environment.NewLine +
                        " AND (" + Environment.NewLine +
                        "         (@info = 1 AND EntryTypeID = 0)" + Environment.NewLine +
                        "      OR (@warn = 1 AND EntryTypeID = 1)" + Environment.NewLine +
                        "      OR (@err  = 1 AND EntryTypeID = 2)" + Environment.NewLine +
                        "      OR (@diag = 1 AND EntryTypeID = 3)" + Environment.NewLine +
                        " )";

            // Only the session and type parameters are added, because the DELETE text refers to no
            // others.
            var cmd = new SqlCommand(query, cn);
            cmd.Parameters.Add("@sessionID", SqlDbType.VarChar, 24).Value = options.SessionId;
            cmd.Parameters.Add("@info", SqlDbType.Bit).Value = options.ViewInformation;
            cmd.Parameters.Add("@warn", SqlDbType.Bit).Value = options.ViewWarnings;
            cmd.Parameters.Add("@err", SqlDbType.Bit).Value = options.ViewErrors;
            cmd.Parameters.Add("@diag", SqlDbType.Bit).Value = options.ViewDiagnostics;
            return cmd;
        }

        #endregion Private methods
    }
}
