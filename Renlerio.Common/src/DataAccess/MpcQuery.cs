using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Linq;
using System.Threading.Tasks;
using System.Reflection;
using Renlerio.Common.Utility;

namespace Renlerio.Common.DataAccess
{
    /// <summary>
    /// Utility class for executing queries using ACE (MS Jet or MS Access 2010) with fewer steps.
    /// </summary>
    public class MpcQuery : IDisposable
    {
        private readonly OleDbConnection _cn;

        /// <summary>
        /// The connection is made here but opened only when a method first needs it.
        /// </summary>
        private MpcQuery(string connectionString)
        {
            ConnectionString = connectionString;
            _cn = new OleDbConnection(connectionString);
        }

        /// <summary>
        /// Creates a new <see cref="MpcQuery"/> object with the given connection string.
        /// </summary>
        /// <param name="connectionString">The connection string to be used for executed queries.</param>
        /// <returns>A new <see cref="MpcQuery"/> instance using the supplied connection string.</returns>
        public static MpcQuery Create(string connectionString)
        {
            return new MpcQuery(connectionString);
        }

        /// <summary>
        /// Creates a new <see cref="MpcQuery"/> object with a connection string produced using the given path.
        /// </summary>
        /// <param name="mdbPath">The path to an MDB that is to be queried using the new instance of <see cref="MpcQuery"/> returned by this method.</param>
        /// <returns>A new <see cref="MpcQuery"/> instance with a connection string constructed from the given full or relative path.</returns>
        public static MpcQuery CreateForMdb(string mdbPath)
        {
            return new MpcQuery(DataUtil.GetAccessDbConnectionString(mdbPath));
        }

        /// <summary>
        /// An ADO.NET standard connection string for this resource.
        /// </summary>
        public string ConnectionString { get; private set; }

        /// <summary>
        /// True if <see cref="ConnectionString"/> is a connection string for an MS Jet 4.0 (usually what we mean when we say "Access database"), otherwise false.
        /// </summary>
        public bool IsAccessDb
        {
            get { return DataUtil.IsAccessDbConnectionString(ConnectionString); }
        }

        #region IDisposable Members

        /// <summary>
        /// Frees resources always held by this instance.
        /// </summary>
        public void Dispose()
        {
            // A closed connection is left as is, not disposed.
            if (_cn.State != ConnectionState.Closed)
                _cn.Dispose();
        }

        #endregion IDisposable Members

        /// <summary>
        /// Open and close the connection, throwing an exception if problems occur.
        /// </summary>
        public void TestConnectivity()
        {
            // Closed first so each call does a real open, which throws if the database cannot be
            // reached.
            if (_cn.State != ConnectionState.Closed)
                _cn.Close();
            _cn.Open();
        }

        /// <summary>
        /// Returns a new command associated with this connection.
        /// If no transaction has been set, you have to do that.
        /// </summary>
        public OleDbCommand CreateCommand()
        {
            // The connection opens lazily and stays open for later calls on this instance.
            if (_cn.State == ConnectionState.Closed) _cn.Open();
            var cm = _cn.CreateCommand();
            return cm;
        }

        /// <summary>
        /// Returns a new command associated with this connection and the given SQL text.
        /// If no transaction has been set, you have to do that.
        /// </summary>
        public OleDbCommand CreateCommand(string sql)
        {
            if (_cn.State == ConnectionState.Closed) _cn.Open();
            var cm = _cn.CreateCommand();
            cm.CommandText = sql;
            return cm;
        }

        /// <summary>
        /// Dynamically generated SQL without "state" as a callback parameter (but stateful closures/lambdas might still give you armies of state to use, depending).
        /// </summary>
        public void GetData(string sql, VoidDataReaderCallback callback)
        {
            if (callback == null)
                throw new ArgumentNullException("callback", "Callback must not be null.");
            using (var cm = this.CreateCommand(sql))
            {
                using (var dr = cm.ExecuteReader())
                {
                    callback.Invoke(dr);
                }
            }
        }

        /// <summary>
        /// Executes the given command and hands the reader to the <see cref="VoidDataReaderCallback"/>.
        /// </summary>
        public void GetData(OleDbCommand cm, VoidDataReaderCallback callback)
        {
            if (callback == null)
                throw new ArgumentNullException("callback", "Callback must not be null.");
            if (_cn.State == ConnectionState.Closed) _cn.Open();
            // The command is bound to this connection whatever connection it came with.
            cm.Connection = _cn;
            using (var dr = cm.ExecuteReader())
            {
                callback.Invoke(dr);
            }
        }

        /// <summary>
        /// Generating state as you go along this route (and executing a command if you need to) will allow you to create a stateful closure to do more sophisticated work.
        /// </summary>
        public void GetData<T>(OleDbCommand cm, T state, VoidDataReaderCallback<T> callback)
        {
            if (callback == null)
                throw new ArgumentNullException("callback", "Callback must not be null.");
            if (_cn.State == ConnectionState.Closed) _cn.Open();
            cm.Connection = _cn;
            using (var dr = cm.ExecuteReader())
            {
                callback.Invoke(dr, state);
            }
        }

        /// <summary>
        /// Uses its own connection, so it does not share state or a transaction with the shared
        /// connection.
        /// </summary>
        public async Task<IEnumerable<T>> GetDataAsync<T>(string sql) where T : new()
        {
            var items = new List<T>();
            using (var conn = new OleDbConnection(this._cn.ConnectionString))
            {
                conn.Open();

                using (var cmd = new OleDbCommand(sql, conn))
                {
                    using (var dr = await cmd.ExecuteReaderAsync())
                    {
                        var columns = new Dictionary<int, string>();
                        for (int i = 0; i < dr.FieldCount; i++)
                        {
                            columns.Add(i, dr.GetName(i));
                        }

                        // Columns are matched to properties once per result, not for each row.
                        var propertiesToFill = this.getPropertiesToFill<T>(columns);

                        while (await dr.ReadAsync())
                        {
                            items.Add(this.getItem<T>(dr, propertiesToFill));
                        }
                    }
                }
            }

            return items;
        }

        private Dictionary<int, PropertyInfo> getPropertiesToFill<T>(Dictionary<int, string> availableColumns)
        {
            var propertiesToFill = new Dictionary<int, PropertyInfo>();
            var type = typeof(T);
            foreach (var column in availableColumns)
            {
                // The match ignores case; columns without a public instance property of that name
                // are skipped.
                var propertyInfo = type.GetProperty(column.Value, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                if (propertyInfo != null)
                {
                    propertiesToFill.Add(column.Key, propertyInfo);
                }
            }

            return propertiesToFill;
        }

        private T getItem<T>(DbDataReader dr, Dictionary<int, PropertyInfo> propertiesToFill) where T : new()
        {
            var item = new T();

            foreach (var propertyToFill in propertiesToFill)
            {
                var propertyInfo = propertyToFill.Value;
                var value = dr[propertyToFill.Key];

                // DBNull becomes null, so a non-nullable value type property cannot take it.
                if (value == DBNull.Value)
                {
                    value = null;
                }
                else if (propertyInfo.PropertyType != value.GetType())
                {
                    // Only values whose runtime type differs are converted.
                    value = Convert.ChangeType(value, Nullable.GetUnderlyingType(propertyInfo.PropertyType) ?? propertyInfo.PropertyType);
                }

                propertyInfo.SetValue(item, value);
            }

            return item;
        }

        /// <summary>
        /// Generating state as you go along this route (and executing a command if you need to) will allow you to create a stateful closure to do more sophisticated work.
        /// </summary>
        public T GetData<T>(OleDbCommand cm, DataReaderCallback<T> callback, bool sequentialAccess = false)
        {
            if (callback == null)
                throw new ArgumentNullException("callback", "Callback must not be null.");
            if (_cn.State == ConnectionState.Closed) _cn.Open();
            cm.Connection = _cn;
            // SequentialAccess requires the callback to read columns in order.
            using (var dr = cm.ExecuteReader(sequentialAccess ? CommandBehavior.SequentialAccess : CommandBehavior.Default))
            {
                return callback.Invoke(dr);
            }
        }

        /// <summary>
        /// Generating state as you go along this route (and executing a command if you need to) will allow you to create a stateful closure to do more sophisticated work.
        /// </summary>
        public T GetData<T,K>(OleDbCommand cm, K state, DataReaderCallback<T,K> callback, bool sequentialAccess = false)
        {
            if (callback == null)
                throw new ArgumentNullException("callback", "Callback must not be null.");
            if (_cn.State == ConnectionState.Closed) _cn.Open();
            cm.Connection = _cn;
            using (var dr = cm.ExecuteReader(sequentialAccess? CommandBehavior.SequentialAccess : CommandBehavior.Default))
            {
                return callback.Invoke(dr, state);
            }
        }

        public DataSet GetDataSet(OleDbCommand cm)
        {
            if (_cn.State == ConnectionState.Closed) _cn.Open();
            using (var da = new OleDbDataAdapter(cm))
            {
                // The adapter's command gets the connection after the adapter is made but before
                // Fill.
                cm.Connection = _cn;
                var ds = new DataSet();
                da.Fill(ds);
                return ds;
            }
        }

        public DataSet GetDataSet(OleDbCommand cm, string tableName)
        {
            if (_cn.State == ConnectionState.Closed) _cn.Open();
            using (var da = new OleDbDataAdapter(cm))
            {
                cm.Connection = _cn;
                var ds = new DataSet();
                da.Fill(ds, tableName);
                return ds;
            }
        }

        public T GetScalar<T>(OleDbCommand cm)
        {
            return GetScalar(cm, default(T));
        }

        public T GetScalar<T>(OleDbCommand cm, T defaultValue)
        {
            if (_cn.State == ConnectionState.Closed) _cn.Open();
            cm.Connection = _cn;
            var retval = cm.ExecuteScalar();
            // Both null, when there are no rows, and DBNull give the default; other values must
            // cast straight to T.
            return (DBNull.Value != retval && retval != null)
                ? (T)retval
                : defaultValue;
        }

        public T GetScalar<T>(string sql)
        {
            using (var cm = CreateCommand(sql))
            {
                var retval = cm.ExecuteScalar();
                // Both null, when there are no rows, and DBNull give the default.
                return (DBNull.Value != retval && retval != null) ? (T)retval : default(T);
            }
        }

        /// <summary>
        /// Create simple readers quickly, as long as they return one thing for each row.
        /// </summary>
        /// <typeparam name="T">The type of data you'll be extracting from each row using this method, so you can work with them directly.</typeparam>
        /// <param name="cm">A command ready to execute.</param>
        /// <param name="getDataRowFunc">A function that extracts one "tuple" of data from the current row of the reader.</param>
        /// <returns>An enumerable list of values, each of which represents the tuple of one full row from the reader.</returns>
        public IEnumerable<T> GetDataRows<T>(OleDbCommand cm, Func<OleDbDataReader, T> getDataRowFunc)
        {
            if (getDataRowFunc == null)
                throw new ArgumentNullException("getDataRowFunc", "getDataRowFunc must not be null.");
            // The connection opens at the first enumeration, not when this method is called, since
            // the body is an iterator.
            if (_cn.State == ConnectionState.Closed) _cn.Open();
            cm.Connection = _cn;

            using (var dr = cm.ExecuteReader())
            {
                while (dr.Read())
                {
                    yield return getDataRowFunc(dr);
                }
            }
        }

        public int Execute(OleDbCommand cm)
        {
            if (_cn.State == ConnectionState.Closed) _cn.Open();
            cm.Connection = _cn;
            return cm.ExecuteNonQuery();
        }

        public int ExecuteWithTransaction(string sql)
        {
            using (var cm = CreateCommand(sql))
            {
                {
                    if (_cn.State == ConnectionState.Closed) _cn.Open();
                    cm.Connection = _cn;
                    using (var trx = _cn.BeginTransaction())
                    {
                        try
                        {
                            cm.Transaction = trx;
                            var retval = cm.ExecuteNonQuery();
                            // The commit is made only while the transaction is still tied to a
                            // connection.
                            if (trx != null && trx.Connection != null)
                            {
                                trx.Commit();
                            }
                            return retval;
                        }
                        catch
                        {
                            if (trx != null && trx.Connection != null)
                            {
                                trx.Rollback();
                            }
                            throw;
                        }
                    }
                }
            }
        }

        public int ExecuteWithTransaction(OleDbCommand cm)
        {
            if (_cn.State == ConnectionState.Closed) _cn.Open();
            cm.Connection = _cn;
            using (var trx = _cn.BeginTransaction())
            {
                try
                {
                    cm.Transaction = trx;
                    var retval = cm.ExecuteNonQuery();
                    if (trx != null && trx.Connection != null)
                    {
                        trx.Commit();
                    }
                    return retval;
                }
                catch
                {
                    if (trx != null && trx.Connection != null)
                    {
                        trx.Rollback();
                    }
                    throw;
                }
            }
        }

        public int Execute(string sql)
        {
            using (var cm = CreateCommand(sql))
            {
                return cm.ExecuteNonQuery();
            }
        }

        public string GetSettingValue(string settingName)
        {
            // OleDb uses position for "?" markers; the parameter name has no effect on the match.
            using (var cm = new OleDbCommand("SELECT Setting FROM CT_Settings WHERE [Name] = ?"))
            {
                cm.Parameters.AddWithValue("@settingName", settingName);
                return GetScalar<string>(cm);
            }
        }

        public bool TableExists(string tableName)
        {
            var restrictions = new object[]
            {
                null, // table catalog
                null, // table schema
                tableName,  // table name
            };
            // A null entry in the restrictions places no limit on that schema field.
            if (_cn.State == ConnectionState.Closed) _cn.Open();
            var schema = _cn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, restrictions);
            return schema != null && schema.Rows.Count > 0;
        }

        public int GetTableIndexCount(string tableName)
        {
            var restrictions = new object[]
            {
                null, // table catalog
                null, // table schema
                tableName  // table name
            };
            // This counts primary key rows, one per key column, not the number of indexes.
            if (_cn.State == ConnectionState.Closed) _cn.Open();
            var schema = _cn.GetOleDbSchemaTable(OleDbSchemaGuid.Primary_Keys, restrictions);
            return schema.Rows.Count;
        }

        public IEnumerable<string> GetTableColumnNames(string tableName)
        {
            var restrictions = new object[]
            {
                null, // table catalog
                null, // table schema
                tableName  // table name
            };
            if (_cn.State == ConnectionState.Closed) _cn.Open();
            var schema = _cn.GetOleDbSchemaTable(OleDbSchemaGuid.Columns, restrictions);
            foreach (DataRow dataRow in schema.Rows)
            {
                // The value at position 3 of each schema row is read as the column name.
                yield return dataRow.ItemArray[3].ToString(); // 3rd item is the column name
            }
        }

        public IEnumerable<string> GetTableIndexColumnNamesByType(string tableName, OleDbType columnType)
        {
            // Doesn't seem to be possible to do "WHERE DATATYPE = X" with an OLEDB schema query.
            var restrictions = new object[]
            {
                null, // table catalog
                null, // table schema
                tableName,  // table name
            };
            if (_cn.State == ConnectionState.Closed) _cn.Open();
            var schema = _cn.GetOleDbSchemaTable(OleDbSchemaGuid.Columns, restrictions);
            // The type filter runs here in memory after all columns of the table are loaded.
            return schema.EnumDataRows().Where(row => (int)row["DATA_TYPE"] == (int)columnType).Select(row => row.ItemArray[3].ToString());
        }

        public string GetTargetDbVersion()
        {
            // first, look in the new style settings table
            string rval = null;
            try
            {
                // Any failure, such as a missing settings table, is ignored so the older table can
                // be tried.
                rval = GetSettingValue("TargetSQLVersion");
            }
            catch
            {
                // do nothing - will handle old Db's a bit further down.
            }

            // if rval is null, then we haven't found the new entry.
            // look in T_Setup.TargetSQLVersion; this is the old way, but to account for in-between builds let's sequence searching this way.
            if (rval == null)
            {
                // A null value from the settings table also leads to this older query.
                using (var cm = new OleDbCommand("SELECT TargetSQLVersion FROM Setup"))
                {
                    rval = GetScalar<string>(cm);
                }
            }
            return rval;
        }
        
        public bool IsDesignCenterDb()
        {
            bool result;
            try
            {
                using (var cm = new OleDbCommand("SELECT PublishSetID FROM CT_PublishSet"))
                {
                    var publishSetIds = GetData<List<int>>(cm, readPublishSetIds);
                    // Only a single row with publish set ID 0 counts; any error is logged and
                    // gives false.
                    result = publishSetIds.Count == 1 && publishSetIds[0] == 0;
                }
            }
            catch (Exception ex)
            {
                Log.WriteException(ex, "Error checking for Design Center database.");
                result = false;
            }

            return result;
        }

        public Guid GetDesignCenterPublishSetGuid()
        {
            using (var cm = new OleDbCommand("SELECT PublishSetGUID FROM CT_PublishSet WHERE PublishSetID = 0"))
            {
                // No row gives Guid.Empty.
                return GetScalar<Guid>(cm);
            }
        }

        public List<PublishSetIdentifier> GetPublishSets()
        {
            var psids = new List<PublishSetIdentifier>();

            using (var cm = new OleDbCommand(@"SELECT PublishSetID, PublishSetGUID, Name FROM CT_PublishSet ORDER BY PublishSetID"))
            {
                GetData(cm, (dr) =>
                {
                    while (dr.Read())
                    {
                        psids.Add(new PublishSetIdentifier(dr.GetInt32(0), dr.GetGuid(1), dr.GetString(2)));
                    }
                });
            }


            return psids;
        }

        private static List<int> readPublishSetIds(IDataReader dataReader)
        {
            // With a null reader the result is null, so the caller's Count call would throw inside
            // its try block.
            List<int> publishSetIds = null;
            if (dataReader != null)
            {
                publishSetIds = new List<int>();
                while (dataReader.Read())
                {
                    publishSetIds.Add(dataReader.GetInt32(0));
                }
            }

            return publishSetIds;
        }
    }
}
