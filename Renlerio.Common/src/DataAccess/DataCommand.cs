/*
 * Wraps a SqlCommand that the static Data helpers run: they attach an open connection through the
 * internal Connection setter, execute the inner Command and then detach it, except for
 * GetDataReader, which leaves its connection attached. Parameters are added either by value, with
 * the SQL type inferred, or by a DataType that convToSqlType maps to a SqlDbType, fixing the size
 * for fixed-width types. Dispose closes any connection still open on the command before disposing
 * it, and the _disposed flag makes repeat calls do nothing.
 */
using System;
using System.Data;
using Microsoft.Data.SqlClient;
using System.Security.Permissions;
using static Renlerio.Common.Configuration.DataConfigSettings;
using Renlerio.Core.Mpc.DataAccess;

namespace Renlerio.Common.DataAccess
{
    /// <summary>
    /// Wraps a SqlCommand whose timeout comes from configuration at construction. Credentials
    /// select the connection; null means the ambient DataContext.
    /// </summary>
    public sealed class DataCommand : IDisposable
    {
        /// <summary>
        /// Created in the four-argument constructor that every other constructor chains to; all the
        /// wrapper properties read and write it directly.
        /// </summary>
        private readonly SqlCommand _cm;

        /// <summary>
        /// The parameterless form leaves the text unset, so CommandText has to be assigned before
        /// the command runs.
        /// </summary>
        public DataCommand() : this(null, CommandType.Text) { }
        public DataCommand(string cmdText) : this(cmdText, CommandType.Text) { }
        public DataCommand(string cmdText, CommandType cmdType)
            : this(cmdText, cmdType, null)
        {
        }

        public DataCommand(string cmdText, CommandType cmdType, SqlConnection connection)
        {
            // The timeout is read from configuration once, here; later changes to the setting do
            // not affect this command, though the CommandTimeout setter can override it.
            _cm = new SqlCommand(cmdText)
                    {
                        CommandType = cmdType,
                        CommandTimeout = DataConfigSettingsImpl.Instance.CommandTimeout
                    };

            // The Data helpers overwrite Connection with the connection they open and then set it
            // to null, so a connection passed here is replaced when the command runs through them.
            if (connection != null)
            {
                _cm.Connection = connection;
            }
        }

        public SqlParameterCollection Parameters => _cm.Parameters;

        /// <summary>
        /// AddWithValue infers the SQL type from the CLR value, so a null value needs DBNull.Value.
        /// </summary>
        public SqlParameter AddParameter(string parameterName, object value)
        {
            return _cm.Parameters.AddWithValue(parameterName, value);
        }

        /// <summary> Runs the command through <see cref="Data.GetDataReader(DataCommand)"/>. </summary>
        public SqlDataReader GetDataReader() => Data.GetDataReader(this);

        public SqlParameter AddParameter(string parameterName, DataType type)
        {
            // Size 0 goes through convToSqlType, so Int ends up as 4 while NVarChar keeps 0.
            return AddParameter(parameterName, type, 0);
        }

        /// <summary>
        /// For fixed-width types the size argument is replaced, for example Int always becomes 4
        /// and SysName 128. Variable types keep the caller's size, where 0 lets the provider infer
        /// it.
        /// </summary>
        public SqlParameter AddParameter(string parameterName, DataType type, int size)
        {
            // For example, Bit with a size of 50 becomes 1, while NVarChar with 50 keeps 50.
            SqlDbType stype = convToSqlType(type, ref size);

            return _cm.Parameters.Add(parameterName, stype, size);
        }

        public SqlParameter AddParameter(string parameterName, DataType type, int size, string sourceColumn)
        {
            SqlDbType stype = convToSqlType(type, ref size);

            // The source column ties the parameter to a DataTable column when it is used by a data
            // adapter.
            return _cm.Parameters.Add(parameterName, stype, size, sourceColumn);
        }

        internal SqlCommand Command => _cm;

        /// <summary>
        /// Setter only; the Data helpers assign an open connection before executing and null
        /// afterwards.
        /// </summary>
        internal SqlConnection Connection
        {
            set => _cm.Connection = value;
        }

        public CommandType CommandType
        {
            get => _cm.CommandType;
            set => _cm.CommandType = value;
        }

        public string CommandText
        {
            get => _cm.CommandText;
            set => _cm.CommandText = value;
        }

        public int CommandTimeout
        {
            get => _cm.CommandTimeout;
            set => _cm.CommandTimeout = value;
        }

        public void CloseConnection()
        {
            // Closing an absent or already closed connection does nothing, so repeated calls are
            // harmless.
            var cn = _cm?.Connection;

            // Only the Open state is closed; a connection in any other state is left as it is.
            if (cn != null && cn.State == ConnectionState.Open)
            {
                cn.Close();
            }
        }

        /// <summary>
        /// Read on every run, including the non-pooled retry, so changing it between runs switches
        /// the target database.
        /// </summary>
        public IDataCredentials Credentials { get; set; }

        private bool _disposed;

        /// <summary>
        /// Idempotent. The connection is closed before the command is disposed so it returns to the
        /// pool.
        /// </summary>
        public void Dispose()
        {
            if (!_disposed)
            {
                // This matters after GetDataReader, which leaves the connection attached; after
                // the other Data calls the connection is already null.
                CloseConnection();
                _cm?.Dispose();
                _disposed = true;
            }
        }

        /// <summary>
        /// The size is passed by reference and only the fixed-width cases overwrite it.
        /// </summary>
        private static SqlDbType convToSqlType(DataType dataType, ref int defaultSize)
        {
            switch (dataType)
            {
                case DataType.NVarChar:
                    return SqlDbType.NVarChar;
                case DataType.SysName:
                    defaultSize = 128;
                    return SqlDbType.NVarChar;
                case DataType.Int:
                    defaultSize = 4;
                    return SqlDbType.Int;
                case DataType.SmallInt:
                    defaultSize = 2;
                    return SqlDbType.SmallInt;
                case DataType.NText:
                    return SqlDbType.NText;
                case DataType.NChar:
                    return SqlDbType.NChar;
                case DataType.VarChar:
                    return SqlDbType.VarChar;
                case DataType.UniqueIdentifier:
                    return SqlDbType.UniqueIdentifier;
                case DataType.Bit:
                    defaultSize = 1;
                    return SqlDbType.Bit;
                case DataType.DateTime:
                    defaultSize = 8;
                    return SqlDbType.DateTime;
                case DataType.Real:
                    defaultSize = 4;
                    return SqlDbType.Real;
                case DataType.Float:
                    defaultSize = 8;
                    return SqlDbType.Float;
                case DataType.Money:
                    defaultSize = 8;
                    return SqlDbType.Money;
                case DataType.Char:
                    return SqlDbType.Char;
                // TinyInt keeps whatever size the caller passed, unlike Int and SmallInt.
                case DataType.TinyInt:
                    return SqlDbType.TinyInt;
                case DataType.Decimal:
                    return SqlDbType.Decimal;
                // Binary is sent as VarBinary, the same as VarBinary, so the value goes out as
                // variable-length.
                case DataType.Binary:
                    return SqlDbType.VarBinary;
                case DataType.VarBinary:
                    return SqlDbType.VarBinary;
                case DataType.Image:
                    return SqlDbType.Image;
                default:
                    // Unmapped DataType values silently become Int rather than throwing.
                    return SqlDbType.Int; // Bad DataType
            }
        }
    }
}
