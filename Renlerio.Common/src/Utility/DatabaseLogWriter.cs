/*
 * Stores one LogMessage as a database row by calling the stored procedure diag.CP_AddLogEntry.
 * Write enters a RevertImpersonator scope, gets an already opened connection, builds the
 * parameterised command, runs it and throws if no row was reported. The using blocks then dispose
 * the command, the connection and the scope in reverse order.
 */
using System;
using System.Data;
using Microsoft.Data.SqlClient;
using Renlerio.Common.Web;
using Renlerio.Core.Utility;

namespace Renlerio.Common.Utility
{
    /// <summary>
    /// Writes log entries to the database.
    /// </summary>
    internal sealed class DatabaseLogWriter : LogWriterBase
    {
        internal override void Write(LogMessage message, string dbConnectionString)
        {
            using (new RevertImpersonator())
            {
                using (var cn = getConnection(dbConnectionString))
                {
                    using (var cmd = getCommand(cn, message))
                    {
                        int result = cmd.ExecuteNonQuery();
                        // ExecuteNonQuery returns the affected row count, and 0 counts as a failed
                        // insert; -1, which is returned when the procedure sets NOCOUNT ON, passes
                        // this check.
                        if (result == 0)
                        {
                            throw new Exception("Unable to write log entry to database; 0 records affected");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the connection already open; the caller owns it and disposes it.
        /// </summary>
        private static SqlConnection getConnection(string dbConnectionString)
        {
            var cn = new SqlConnection(dbConnectionString);
            cn.Open();
            return cn;
        }

        private static SqlCommand getCommand(SqlConnection cn, LogMessage message)
        {
            var cmd = new SqlCommand("diag.CP_AddLogEntry", cn) { CommandType = CommandType.StoredProcedure };
            cmd.Parameters.Add("@date", SqlDbType.DateTime2).Value = message.CreateTime;
            cmd.Parameters.Add("@entryName", SqlDbType.VarChar, 24).Value = LogTargetHelper.GenerateFileName(message, true);
            cmd.Parameters.Add("@entryTypeID", SqlDbType.Int).Value = (int)message.Type;
            // A null session id or environment is sent as an empty string; other values go through
            // Left with the declared parameter size.
            cmd.Parameters.Add("@sessionID", SqlDbType.VarChar, 24).Value = message.SessionId?.Left(24) ?? string.Empty;
            cmd.Parameters.Add("@environment", SqlDbType.NVarChar, 255).Value = message.Environment?.Left(255) ?? string.Empty;
            cmd.Parameters.Add("@description", SqlDbType.NVarChar).Value = message.Body;
            cmd.Parameters.Add("@source", SqlDbType.NVarChar, 100).Value = message.AppSourceName.Left(255);
            cmd.Parameters.Add("@version", SqlDbType.VarChar, 10).Value = message.ProductVersion.Left(10);
            cmd.Parameters.Add("@user", SqlDbType.NVarChar, 255).Value = message.UserId.Left(255);
            // The whole message is also sent serialized as XML.
            cmd.Parameters.Add("@xml", SqlDbType.NVarChar).Value = LogMessage.Serialize(message);
            return cmd;
        }
    }
}
