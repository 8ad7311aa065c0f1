/*
 * Records audit entries and purges them. Every LogX helper only fills in an action, object type
 * and optional details text and then calls Log. Log and PurgeLogs both check that a connection
 * source exists, get a connection from getConnection and use its connection string to pick Access
 * or SQL Server literal syntax through formatValue. They then build the SQL text and run it
 * through executeNonQuery, execCommand and getCommand. IsKeepConnectionAlive and
 * ConnectionOverride together decide whether the connection is closed after each statement.
 */
using System;
using System.Linq;
using System.Data.OleDb;
using Microsoft.Data.SqlClient;
using System.Data;
using System.Data.Common;
using System.Globalization;
using Renlerio.Common.Utility;
using Renlerio.Core.Mpc.DataAccess.Utility;
using Renlerio.Core.Mpc.DataAccess;

namespace Renlerio.MPC.Common.Utility
{
    /// <summary>
    /// Writes audit rows to CT_AuditHistory over either an OLE DB (Access) or a SQL Server
    /// connection. Logging failures are caught and written to the log, and are never passed back to
    /// the caller.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    public sealed class Audit
    {
        /// <summary>
        /// With neither ConnectionString nor ConnectionOverride set, every Log and PurgeLogs call
        /// returns early with a warning until one of them is assigned.
        /// </summary>
        public Audit() { }

        public Audit(string connectionString)
        {
            this.ConnectionString = connectionString;
        }

        /// <summary>
        /// The factory is called once per Log or PurgeLogs call; with IsKeepConnectionAlive set it
        /// may keep handing back the same open connection, which execCommand then leaves open.
        /// </summary>
        public Audit(Func<DbConnection> connectionOverride)
        {
            this.ConnectionOverride = connectionOverride;
        }

        #region public properties

        /// <summary>
        /// A string containing "MICROSOFT.ACE" in any casing gets an OleDbConnection and Access
        /// literal syntax; any other non-empty string gets a SqlConnection.
        /// </summary>
        public string ConnectionString { get; set; }

        /// <summary>
        /// Passed only to the SqlConnection constructor; it has no effect for Access strings or
        /// when ConnectionOverride is set.
        /// </summary>
        public SqlCredential ConnectionCredential { get; set; }

        public Func<DbConnection> ConnectionOverride { get; set; }

        /// <summary>
        /// Only has an effect together with ConnectionOverride; connections built from
        /// ConnectionString are closed after every statement whatever this is.
        /// </summary>
        public bool IsKeepConnectionAlive { get; set; }

        /// <summary>
        /// Defaults to false, so a new instance writes only forced entries until this is set;
        /// PurgeLogs does not consult it.
        /// </summary>
        public bool IsEnabled { get; set; }

        #endregion

        #region public methods

        public void LogCreate(AuditObjectType objectType, string objectId)
        {
            this.Log(AuditAction.Create, objectType, objectId);
        }
        /// <summary>
        /// The For variants change only the Details text; ObjectType and ObjectID still name the
        /// primary object, and the associated object appears only inside Details.
        /// </summary>
        public void LogCreateFor(AuditObjectType objectType, string objectId, AuditObjectType associatedObjectType, string associatedObjectId)
        {
            this.Log(AuditAction.Create, objectType, objectId, $"Created '{objectId}' for {associatedObjectType} '{associatedObjectId}'");
        }

        public void LogUpdate(AuditObjectType objectType, string objectId)
        {
            this.Log(AuditAction.Update, objectType, objectId);
        }
        public void LogUpdateFor(AuditObjectType objectType, string objectId, AuditObjectType associatedObjectType, string associatedObjectId)
        {
            this.Log(AuditAction.Update, objectType, objectId, $"Updated '{objectId}' for {associatedObjectType} '{associatedObjectId}'");
        }

        public void LogDelete(AuditObjectType objectType, string objectId)
        {
            this.Log(AuditAction.Delete, objectType, objectId);
        }
        public void LogDeleteFor(AuditObjectType objectType, string objectId, AuditObjectType associatedObjectType, string associatedObjectId)
        {
            this.Log(AuditAction.Delete, objectType, objectId, $"Deleted '{objectId}' for {associatedObjectType} '{associatedObjectId}'");
        }

        /// <summary>
        /// Example: LogRename(type, "B", "A") writes ObjectID "B" with Details "Renamed 'A' to
        /// 'B'", so the row is keyed by the new id.
        /// </summary>
        public void LogRename(AuditObjectType objectType, string objectId, string oldObjectId)
        {
            this.Log(AuditAction.Rename, objectType, objectId, "Renamed '" + oldObjectId + "' to '" + objectId + "'");
        }
        public void LogRenameFor(AuditObjectType objectType, string objectId, string oldObjectId, AuditObjectType associatedObjectType, string associatedObjectId)
        {
            this.Log(AuditAction.Rename, objectType, objectId, $"Renamed '{oldObjectId}' to '{objectId}' for {associatedObjectType} '{associatedObjectId}'");
        }

        public void LogCopy(AuditObjectType objectType, string objectId)
        {
            this.Log(AuditAction.Copy, objectType, objectId);
        }
        public void LogCopyFor(AuditObjectType objectType, string objectId, AuditObjectType associatedObjectType, string associatedObjectId)
        {
            this.Log(AuditAction.Copy, objectType, objectId, $"Copied '{objectId}' for {associatedObjectType} '{associatedObjectId}'");
        }

        /// <summary>
        /// The destination is recorded only in Details; ObjectType and ObjectID stay those of the
        /// moved object.
        /// </summary>
        public void LogMove(AuditObjectType objectType, string objectId, AuditObjectType moveToObjectType, string moveToObjectId)
        {
            this.Log(AuditAction.Move, objectType, objectId, $"Moved '{objectId}' to {moveToObjectType} '{moveToObjectId}'");
        }
        public void LogMoveFor(AuditObjectType objectType, string objectId, AuditObjectType moveToObjectType, string moveToObjectId, AuditObjectType associatedObjectType, string associatedObjectId)
        {
            this.Log(AuditAction.Move, objectType, objectId, $"Moved '{objectId}' for {associatedObjectType} '{associatedObjectId}' to {moveToObjectType} '{moveToObjectId}'");
        }

        public void LogDatabaseCreate(string databaseName)
        {
            this.Log(AuditAction.Create, AuditObjectType.Database, databaseName);
        }

        /// <summary>
        /// The parameters take the new version before the old one, while the message lists the old
        /// version first.
        /// </summary>
        public void LogDatabaseUpgrade(string databaseName, string newVersion, string oldVersion)
        {
            this.Log(AuditAction.Update, AuditObjectType.Database, databaseName, $"Upgraded {AuditObjectType.Database} from version {oldVersion} to {newVersion}");
        }

        public void LogDatabaseCompact(string databaseName)
        {
            this.Log(AuditAction.Update, AuditObjectType.Database, databaseName, $"Compacted {AuditObjectType.Database}");
        }

        public void LogDatabaseMerge(string databaseName, string mergeDatabaseName)
        {
            this.Log(AuditAction.Update, AuditObjectType.Database, databaseName, $"Merged {AuditObjectType.Database} with '{mergeDatabaseName}'");
        }

        public void LogDatabaseResetPublishSet(string databaseName)
        {
            this.Log(AuditAction.Update, AuditObjectType.Database, databaseName, "Reset Publish Set Identifier");
        }

        public void LogDatabaseAuditPurge(string databaseName)
        {
            this.Log(AuditAction.Update, AuditObjectType.Database, databaseName, "Purged All Audit History");
        }

        /// <summary>
        /// The cutoff is interpolated with the current culture's default date format in local time
        /// as given, unlike the invariant UTC text stored in the Date column.
        /// </summary>
        public void LogDatabaseAuditPurge(string databaseName, DateTime purgeOlderThan)
        {
            this.Log(AuditAction.Update, AuditObjectType.Database, databaseName, $"Purged Audit History before '{purgeOlderThan}'");
        }

        public void LogDatabaseAuditToggled(string databaseName, bool isEnabled)
        {
            // Forced so that switching auditing off is itself recorded, even when IsEnabled is
            // already false.
            this.Log(AuditAction.Update, AuditObjectType.Database, databaseName, (isEnabled ? "Enabled" : "Disabled") + " Auditing", forceAudit: true);
        }

        /// <summary>
        /// A null details value is written as SQL NULL, and a null user is replaced by the
        /// process's Windows identity; the Date column is always the current UTC time.
        /// </summary>
        public void Log(AuditAction action, AuditObjectType objectType, string objectId, string details = null, string user = null, bool forceAudit = false)
        {
            // With no connection string and no override, logging is skipped with only a warning.
            if (!this.validateContext()) return;
            
            // If the IsEnabled property is false, don't log any audits
            if (!IsEnabled && !forceAudit)
            {
                return;
            }

            try
            {
                if (user == null)
                {
                    // Produces the domain and account name joined by a backslash, in the form
                    // DOMAIN\name.
                    user = Environment.UserDomainName + "\\" + Environment.UserName;
                }
                // The connection is fetched before the statement is built because its connection
                // string decides the date literal syntax used below.
                DbConnection conn = this.getConnection();
                bool isAccess = this.isConnectionAccess(conn);
                // Values are built into the SQL text rather than bound as parameters, so every
                // string part must pass through the quote doubling shown. The action and object
                // type go in as their integer values.
                var insertStatement = $"INSERT INTO CT_AuditHistory " +
                    $"([Action], ObjectType, ObjectID, Details, [User], [Date]) VALUES " +
                    $"({(int)action}, {(int)objectType}, '{objectId?.Replace("'", "''")}', {this.formatValue(details, isAccess)}, '{user.Replace("'", "''")}', {this.formatValue(DateTime.UtcNow, isAccess)})";

                // Retries are handled by ExecuteNonQueryWithRetry, and the affected-row count is
                // discarded here.
                this.executeNonQuery(insertStatement, CommandType.Text, conn);
            }
            catch (Exception ex) { Renlerio.Common.Utility.Log.WriteException(ex, "Error auditing"); }
        }

        /// <summary>
        /// Runs whether or not IsEnabled is set, and writes no audit entry of its own; callers log
        /// the purge through LogDatabaseAuditPurge.
        /// </summary>
        public void PurgeLogs(DateTime? purgeOlderThan = null)
        {
            if (!this.validateContext()) return;

            try
            {
                DbConnection conn = this.getConnection();
                bool isAccess = this.isConnectionAccess(conn);
                string cmdText;
                // Example: a cutoff of local midnight in a zone ahead of UTC becomes the previous
                // evening in UTC, matching how rows were stamped.
                if (purgeOlderThan.HasValue)
                {
                    // The cutoff is turned into UTC because rows are stamped with DateTime.UtcNow.
                    cmdText = "DELETE FROM CT_AuditHistory WHERE [Date] < " + this.formatValue(purgeOlderThan.Value.ToUniversalTime(), isAccess);
                }
                else
                {
                    // With no cutoff, every audit row is removed.
                    cmdText = "DELETE FROM CT_AuditHistory";
                }

                this.executeNonQuery(cmdText, CommandType.Text, conn);
            }
            catch (Exception ex) { Renlerio.Common.Utility.Log.WriteException(ex, "Error purging audit logs"); }
        }

        #endregion

        #region private methods

        /// <summary>
        /// Returns an unopened connection when it builds one; opening happens in execCommand.
        /// </summary>
        private DbConnection getConnection()
        {
            // An override takes precedence over ConnectionString and ConnectionCredential.
            if (ConnectionOverride != null)
            {
                return this.ConnectionOverride();
            }
            else if (this.isConnectionAccess(this.ConnectionString))
            {
                return new OleDbConnection(this.ConnectionString);
            }
            else
            {
                return new SqlConnection(this.ConnectionString, ConnectionCredential);
            }
        }

        /// <summary>
        /// Both callers in this class pass a connection, so the fallback to getConnection is used
        /// only when none is given.
        /// </summary>
        private DbCommand getCommand(string cmdText, CommandType cmdType = CommandType.Text, DbConnection connection = null)
        {
            if (connection == null)
            {
                connection = this.getConnection();
            }

            OleDbConnection oledb = connection as OleDbConnection;
            if (oledb != null)
            {
                OleDbCommand cmd = new OleDbCommand(cmdText, oledb)
                {
                    CommandType = cmdType,
                };
                return cmd;
            }
            else
            {
                SqlConnection sqlConn = connection as SqlConnection;
                if (sqlConn != null)
                {
                    SqlCommand cmd = new SqlCommand(cmdText, sqlConn)
                    {
                        CommandType = cmdType,
                    };
                    return cmd;
                }
            }

            // Connection types other than OleDb and Sql give null, and execCommand would then fail
            // on cmd.Connection.
            return null;
        }

        /// <summary>
        /// A plain substring test anywhere in the string, with casing ignored; it is reached only
        /// after validateContext or with a connection already made, so the string is not null on
        /// the ConnectionString path.
        /// </summary>
        private bool isConnectionAccess(string connectionString)
        {
            return connectionString.IndexOf("MICROSOFT.ACE", StringComparison.OrdinalIgnoreCase) != -1;
        }
        private bool isConnectionAccess(DbConnection connection)
        {
            return this.isConnectionAccess(connection.ConnectionString);
        }

        /// <summary>
        /// Only checks that a source is configured; an unreachable database still surfaces later as
        /// an exception that Log or PurgeLogs catches and writes to the log.
        /// </summary>
        private bool validateContext()
        {
            if (string.IsNullOrEmpty(this.ConnectionString) && this.ConnectionOverride == null)
            {
                Renlerio.Common.Utility.Log.WriteWarning("Connection for Auditing not set.");
                return false;
            }
            return true;
        }

        /// <summary>
        /// The using block disposes the command, while the connection's lifetime is handled
        /// separately in the finally block below.
        /// </summary>
        private void execCommand(Action<DbCommand> execBody, string cmdText, CommandType cmdType = CommandType.Text, DbConnection connection = null)
        {
            using (DbCommand cmd = this.getCommand(cmdText, cmdType, connection))
            {
                try
                {
                    // A kept-alive connection from the override may already be open, so it is
                    // opened only when it is not.
                    if (cmd.Connection.State != ConnectionState.Open)
                    {
                        cmd.Connection.Open();
                    }
                    execBody(cmd);
                }
                finally
                {
                    // The connection is closed and disposed after each command, unless
                    // IsKeepConnectionAlive is set and it came from ConnectionOverride; one made
                    // from ConnectionString is never reused.
                    if (!this.IsKeepConnectionAlive || this.ConnectionOverride == null)
                    {
                        cmd.Connection.Close();
                        cmd.Connection.Dispose();
                    }
                }
            }
        }

        private int executeNonQuery(string cmdText, CommandType cmdType = CommandType.Text, DbConnection connection = null)
        {
            int retVal = 0;
            // The lambda assigns the captured retVal, which is how the count leaves execCommand.
            this.execCommand(cmd => retVal = cmd.ExecuteNonQueryWithRetry(), cmdText, cmdType, connection);
            return retVal;
        }

        /// <summary>
        /// Checks run in order: strings, then DateTime, then any other non-null value, then null.
        /// Example: the string it's becomes 'it''s', and null becomes the bare word NULL.
        /// </summary>
        private string formatValue(object value, bool isAccess)
        {
            if (value is string)
            {
                // escape quote
                return "'" + ((string)value).Replace("'", "''") + "'";
            }
            else if (value is DateTime)
            {
                if (isAccess)
                {
                    // Access expects date literals inside # marks, month first. SQL Server takes a
                    // quoted ISO 8601 string, which it reads the same under any language setting.
                    return $"#{((DateTime)value).ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture)}#";
                }
                else
                {
                    // Seconds are kept, fractions are dropped and no zone suffix is added, so the
                    // stored value carries no UTC marker.
                    return $"'{((DateTime)value).ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture)}'";
                }
            }
            else if (value != null)
            {
                // Other values such as numbers go in unquoted using their ToString text.
                return value.ToString();
            }
            // Reached only for null, which becomes an unquoted NULL.
            return "NULL";
        }


        #endregion
    }
}
