/*
 * Runs SQL Server commands and returns a row count, DataSet, DataTable, reader, scalar or mapped
 * rows. Each public entry point opens a pooled connection through DataConnection, from the
 * command's Credentials or, when those are null, the ambient settings. It passes that connection
 * to an Impl method, which binds it to the command and releases it afterwards. If the first
 * attempt throws a SqlException that isSqlCommunicationError accepts, the same work runs once more
 * on a non-pooled connection; any other exception, or a second failure, reaches the caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Microsoft.Data.SqlClient;
using System.Security.Permissions;
using Renlerio.Common;
using Renlerio.Common.Utility;
using Renlerio.Core.Utility;
using Renlerio.Core.Mpc.DataAccess;

namespace Renlerio.Common.DataAccess
{
    public static class Data
    {
        // required settings for default database

        public const string DbConnectionContextId = "dbConnectionString";

        public const string RequiredDbVersion = "08.00.0038";
        public const string RequiredConfigDbVersion = "06.00.0000";

        public const string DefaultDatabaseName = "Renlerio";
        public const string ConfigDatabaseName = "Renlerio_CONFIG";
        public const string OfflineDatabaseName = "Renlerio_Offline";

        public static bool IsConfigDatabase(string dbName)
        {
            return StringExt.AreEqual(dbName, ConfigDatabaseName);
        }

        // secret keywords

        public const string SSPI        = "SSPI";       // username that uses Windows integrated security
        public const string IMPERSONATE = "IMPERSONATE";// username that uses impersonation of the interactive user identity
        public const string REVERT      = "REVERT";     // username that uses default server ASP.NET account instead of impersonation

        /// <summary>
        /// Returns ExecuteNonQuery's affected-row count. Acquire runs inside the try, so a
        /// communication error while opening the first connection is retried too, not only one
        /// raised by the query.
        /// </summary>
        public static int Execute(DataCommand cm)
        {
            try
            {
                return executeImpl(cm, DataConnection.Acquire(cm.Credentials));
            }
            catch (SqlException er)
            {
                // The retry sits in the catch, so a failure of the second attempt goes straight to
                // the caller.
                if (isSqlCommunicationError(er))
                {
                    // try one more time with a non-pooled connection
                    return executeImpl(cm, DataConnection.AcquireNonPooled(cm.Credentials));
                }

                throw;
            }
        }

        /// <summary>
        /// Takes ownership of cn. The finally disposes it and unbinds cm whether the query succeeds
        /// or throws, which lets Execute rebind the same command to a new connection for its retry.
        /// </summary>
        private static int executeImpl(DataCommand cm, SqlConnection cn)
        {
            try
            {
                cm.Connection = cn;
                return cm.Command.ExecuteNonQuery();
            }
            finally
            {
                cn?.Dispose();
                cm.Connection = null;
            }
        }

        public static DataSet GetDataSet(DataCommand cm)
        {
            return getDataSet(null, cm);
        }

        /// <summary>
        /// A null or empty tableName lets Fill use its default table names.
        /// </summary>
        public static DataSet GetDataSet(string tableName, DataCommand cm)
        {
            return getDataSet(tableName, cm);
        }

        /// <summary>
        /// The same DataSet receives both attempts. A fill that failed partway can leave tables in
        /// it, so the retry resets it before filling again.
        /// </summary>
        private static DataSet getDataSet(string tableName, DataCommand command)
        {
            DataSet ds = new DataSet();
            try
            {
                getDataSetImpl(ds, tableName, command.Command, DataConnection.Acquire(command.Credentials));
            }
            catch (SqlException er)
            {
                if (isSqlCommunicationError(er))
                {
                    // try one more time with a non-pooled connection
                    ds.Reset();
                    getDataSetImpl(ds, tableName, command.Command, DataConnection.AcquireNonPooled(command.Credentials));
                }
                else
                {
                    throw;
                }
            }
            return ds;
        }

        /// <summary>
        /// Same cleanup as executeImpl, so getDataSet can rebind the command on its retry.
        /// </summary>
        private static void getDataSetImpl(DataSet ds, string tableName, SqlCommand cm, SqlConnection cn)
        {
            try
            {
                cm.Connection = cn;
                SqlDataAdapter da = new SqlDataAdapter(cm);

                fillDataSet(ds, da, tableName);
            }
            finally
            {
                cn?.Dispose();
                cm.Connection = null;
            }
        }

        private static void fillDataSet(DataSet ds, DbDataAdapter da, string tableName)
        {
            if (string.IsNullOrEmpty(tableName))
            {
                da.Fill(ds);
            }
            else
            {
                da.Fill(ds, tableName);
            }
        }

        /// <summary>
        /// The caller owns the returned reader and must dispose it; CommandBehavior.CloseConnection
        /// closes the connection acquired here along with it. Being an extension method, it can
        /// also be called as cm.GetDataReader().
        /// </summary>
        public static SqlDataReader GetDataReader(this DataCommand cm)
        {
            try
            {
                return getDataReaderImpl(cm, DataConnection.Acquire(cm.Credentials));
            }
            catch (SqlException er)
            {
                if (isSqlCommunicationError(er))
                {
                    // try one more time with a non-pooled connection
                    return getDataReaderImpl(cm, DataConnection.AcquireNonPooled(cm.Credentials));
                }

                throw;
            }
        }

        /// <summary>
        /// Leaves cn open and bound to the command on success, because the returned reader still
        /// reads through it.
        /// </summary>
        private static SqlDataReader getDataReaderImpl(DataCommand cm, SqlConnection cn)
        {
            cm.Connection = cn;
            try
            {
                return cm.Command.ExecuteReader(CommandBehavior.CloseConnection);
            }
            catch
            {
                // On failure no reader exists to close cn, so it is disposed here before
                // rethrowing.
                cn?.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Any exception, a failed retry included, is logged with the command text and swallowed,
        /// so an empty DataTable can mean either no rows or an error.
        /// </summary>
        public static DataTable GetDataTable(string sql)
        {
            using (DataCommand cm = new DataCommand(sql, CommandType.Text))
            {
                try
                {
                    return GetDataTable(cm);
                }
                catch (Exception ex)
                {
                    Log.WriteException(ex, "An error occurred in GetDataTable(sql).\r\n\r\n" + cm.CommandText);
                    return new DataTable();
                }
            }
        }

        /// <summary>
        /// fnPopulateSchema runs on the empty table before any rows load, so columns it adds
        /// already exist when Load reads the result.
        /// </summary>
        public static DataTable GetDataTable(DataCommand cm, Action<DataTable> fnPopulateSchema = null)
        {
            try
            {
                return getDataTableImpl(cm, DataConnection.Acquire(cm.Credentials), fnPopulateSchema);
            }
            catch (SqlException er)
            {
                // The retry makes a new DataTable and calls fnPopulateSchema again, so the
                // callback can run twice.
                if (isSqlCommunicationError(er))
                {
                    // try one more time with a non-pooled connection
                    return getDataTableImpl(cm, DataConnection.AcquireNonPooled(cm.Credentials), fnPopulateSchema);
                }

                throw;
            }
        }

        private static DataTable getDataTableImpl(DataCommand cm, SqlConnection cn, Action<DataTable> fnPopulateSchema = null)
        {
            DataTable dt = new DataTable();

            if (fnPopulateSchema != null)
            {
                fnPopulateSchema(dt);
            }

            dt.Load(getDataReaderImpl(cm, cn));
            return dt;
        }

        /// <summary>
        /// (T)value unboxes, so T must match the column's CLR type: an int column read as
        /// GetValue&lt;long&gt; throws InvalidCastException rather than converting. No row and a
        /// SQL NULL both give defaultValue, since getValueImpl turns a null scalar into
        /// DBNull.Value.
        /// </summary>
        public static T GetValue<T>(string sql, T defaultValue)
        {
            object value = getValue(sql);

            return (DBNull.Value != value && value != null) ? (T)value : defaultValue;
        }

        public static T GetValue<T>(string sql)
        {
            object value = getValue(sql);

            return (DBNull.Value != value && value != null) ? (T)value : default(T);
        }

        public static T GetValue<T>(DataCommand cm, T defaultValue)
        {
            object value = getValue(cm);

            return (DBNull.Value != value && value != null) ? (T)value : defaultValue;
        }

        public static T GetValue<T>(DataCommand cm)
        {
            object value = getValue(cm);

            return (DBNull.Value != value && value != null) ? (T)value : default(T);
        }

        /// <summary>
        /// Calls Acquire with no credentials, so the connection string comes from the call context
        /// or DataContext.Current.
        /// </summary>
        private static object getValue(string sql)
        {
            try
            {
                return getValueImpl(sql, DataConnection.Acquire());
            }
            catch (SqlException er)
            {
                if (isSqlCommunicationError(er))
                {
                    // try one more time with a non-pooled connection
                    return getValueImpl(sql, DataConnection.AcquireNonPooled());
                }

                throw;
            }
        }

        /// <summary>
        /// The using disposes cn whether ExecuteScalar succeeds or throws, and each attempt makes
        /// its own SqlCommand.
        /// </summary>
        private static object getValueImpl(string sql, SqlConnection cn)
        {
            using (cn)
            {
                using (SqlCommand sc = new SqlCommand(sql, cn))
                {
                    // ExecuteScalar returns null when the query yields no row; mapping that to
                    // DBNull.Value gives callers a single empty-value sentinel.
                    return sc.ExecuteScalar() ?? DBNull.Value;
                }
            }
        }

        private static object getValue(DataCommand cm)
        {
            try
            {
                return getValueImpl(cm, DataConnection.Acquire(cm.Credentials));
            }
            catch (SqlException er)
            {
                if (isSqlCommunicationError(er))
                {
                    // try one more time with a non-pooled connection
                    return getValueImpl(cm, DataConnection.AcquireNonPooled(cm.Credentials));
                }

                throw;
            }
        }

        private static object getValueImpl(DataCommand cm, SqlConnection cn)
        {
            try
            {
                cm.Connection = cn;
                return cm.Command.ExecuteScalar() ?? DBNull.Value;
            }
            finally
            {
                cn?.Dispose();
                cm.Connection = null;
            }
        }

        /// <summary>
        /// Runs the query and maps each row with fnRow. The rows are read as the result is
        /// enumerated, and the reader and its connection are closed when the enumeration ends. A
        /// null connectionInfo uses the current data context's credentials.
        /// </summary>
        public static IEnumerable<T> GetDataRows<T>(string sql, Func<SqlDataReader, T> fnRow) => GetDataRows(sql, null, null, fnRow);

        public static IEnumerable<T> GetDataRows<T>(string sql, ParameterList parameters, Func<SqlDataReader, T> fnRow) => GetDataRows(sql, parameters, null, fnRow);

        public static IEnumerable<T> GetDataRows<T>(string sql, DataConnectionInfo connectionInfo, Func<SqlDataReader, T> fnRow) => GetDataRows(sql, null, connectionInfo, fnRow);

        /// <summary>
        /// An iterator, so nothing runs until the first MoveNext: the command is built and the
        /// connection opened then, and exceptions appear during enumeration, not at the call.
        /// Leaving a foreach early disposes the reader and command. The retry covers only opening
        /// and executing; errors from Read or fnRow are not retried.
        /// </summary>
        public static IEnumerable<T> GetDataRows<T>(string sql, ParameterList parameters, DataConnectionInfo connectionInfo, Func<SqlDataReader, T> fnRow)
        {
            using (DataCommand cm = createCommand(sql, parameters, connectionInfo))
            using (SqlDataReader dr = GetDataReader(cm))
            {
                // fnRow must copy what it needs from dr, since the next Read moves the same reader
                // to another row.
                while (dr.Read())
                    yield return fnRow(dr);
            }
        }

        /// <summary>
        /// The first column of the first row, or the default when there is no row or the value is
        /// NULL; see <see cref="GetValue{T}(DataCommand, T)"/>.
        /// </summary>
        public static T GetValue<T>(string sql, ParameterList parameters, DataConnectionInfo connectionInfo, T defaultValue)
        {
            using (DataCommand cm = createCommand(sql, parameters, connectionInfo))
                return GetValue(cm, defaultValue);
        }

        /// <summary>
        /// A text command with the parameters (null values sent as DBNull) and, when given, the
        /// credentials and timeout of connectionInfo.
        /// </summary>
        private static DataCommand createCommand(string sql, ParameterList parameters, DataConnectionInfo connectionInfo)
        {
            var cm = new DataCommand(sql, CommandType.Text);
            // Without connectionInfo the command keeps the credentials and timeout that
            // DataCommand starts with.
            if (connectionInfo != null)
            {
                cm.Credentials = connectionInfo.DatabaseCredentials;
                cm.CommandTimeout = connectionInfo.CommandTimeout;
            }

            foreach (ParameterItem item in parameters ?? new ParameterList())
            {
                SqlParameter p = cm.AddParameter(item.Name, item.Value ?? DBNull.Value);
                // Type and Size are set only when given; otherwise the provider infers them from
                // the value.
                if (item.Type.HasValue) p.SqlDbType = item.Type.Value;
                if (item.Size.HasValue) p.Size = item.Size.Value;
            }

            return cm;
        }

        private static bool isSqlCommunicationError(SqlException er)
        {
            bool shouldRetry = false;

            // Only these numbers give true. The message test below logs but never changes the
            // result, so a logged error with another number is not retried.
            switch (er.Number)
            {
                case 109:
                case 232:
                case 1608:
                case 10053:
                case 10054:
                case 10058:
                case 17824:
                case 17825:
                case 17832:
                    shouldRetry = true;
                    break;
            }

            if (er.Message.StartsWith("General network error."))
            {
                Log.Write($"\r\nClass: {er.Class}\r\nMessage: {er.Message}\r\nNumber: {er.Number}\r\nState: {er.State}\r\nSource: {er.Source}");
            }

            return shouldRetry;
        }
    }
}
