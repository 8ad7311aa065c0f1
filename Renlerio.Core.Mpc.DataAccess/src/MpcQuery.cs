/*
 * Runs SQL against one database through a single shared OleDbConnection, which is opened when
 * first needed and left open between calls. Most helpers take or build an OleDbCommand, rebind it
 * to that connection, and run it through the retrying execute extensions. The result is then
 * handed to a callback, mapped onto objects, or returned as a scalar, a row count or a DataSet.
 * GetDataAsync is the exception: it opens its own short-lived connection from ConnectionString. A
 * lazily computed flag classifies the database, and the settings, version and publish-set helpers
 * branch on it to choose which tables to query.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Linq;
using System.Threading.Tasks;
using Renlerio.Core.Utility;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.Core.Mpc.DataAccess.OleDb;
using Renlerio.Core.Mpc.DataAccess.Utility;

namespace Renlerio.Core.Mpc.DataAccess
{
    /// <summary>
    /// Instances come only from Create, CreateForMdb or InitDcDb, because the constructor is
    /// private.
    /// </summary>
    public class MpcQuery : IDisposable
    {
        #region Fields

        /// <summary>
        /// The one connection shared by every synchronous helper; whichever member first needs it
        /// opens it, and it stays open so later calls reuse it instead of reconnecting.
        /// </summary>
        private readonly OleDbConnection _cn;
        /// <summary>
        /// Caches the Design Studio check so the schema probe runs at most once per instance, on
        /// the first read of IsDesignStudioDb.
        /// </summary>
        private readonly Lazy<bool> _isDesignStudioDb;

        #endregion

        #region .ctor

        /// <summary>
        /// Only stores the string and builds an unopened connection; nothing reaches the database
        /// until a member needs the connection.
        /// </summary>
        private MpcQuery(string connectionString)
        {
            ConnectionString = connectionString;
            _cn = new OleDbConnection(connectionString);
            _isDesignStudioDb = new Lazy<bool>(isDesignStudioDb);
        }

        #endregion

        #region Properties

        public string ConnectionString { get; private set; }
        public bool IsDesignStudioDb => _isDesignStudioDb.Value;
        /// <summary>
        /// Decided from the connection string text alone, so it needs no open connection.
        /// </summary>
        public bool IsAccessDb => ConnectionUtil.IsAccessDbConnectionString(ConnectionString);

        #endregion

        #region Static Methods

        public static MpcQuery Create(string connectionString)
        {
            return new MpcQuery(connectionString);
        }
        /// <summary>
        /// Builds an Access connection string from the file path through ConnectionUtil and
        /// otherwise behaves like Create.
        /// </summary>
        public static MpcQuery CreateForMdb(string mdbPath)
        {
            return new MpcQuery(ConnectionUtil.GetAccessDbConnectionString(mdbPath));
        }

        #endregion

        #region Methods

        public void Dispose()
        {
            if (_cn.State != ConnectionState.Closed) _cn.Dispose();
        }

        public void TestConnectivity()
        {
            // Closing first forces a fresh Open, so a broken or stale connection shows up as an
            // exception here instead of in a later query.
            if (_cn.State != ConnectionState.Closed) _cn.Close();
            _cn.Open();
        }

        public OleDbCommand CreateCommand()
        {
            // The returned command is bound to the shared connection, which is opened here if
            // needed; the caller owns and disposes the command.
            if (_cn.State == ConnectionState.Closed) _cn.Open();
            return _cn.CreateCommand();
        }

        public OleDbCommand CreateCommand(string sql)
        {
            if (_cn.State == ConnectionState.Closed) _cn.Open();
            var cm = _cn.CreateCommand();
            cm.CommandText = sql;
            return cm;
        }

        /// <summary>
        /// Executes SQL, and the specified callback reads the results.
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="callback"></param>
        public void GetData(string sql, VoidDataReaderCallback callback)
        {
            if (callback == null) throw new ArgumentNullException(nameof(callback), "Callback must not be null.");

            // This overload creates the command itself, so it disposes both command and reader
            // when the callback returns; the callback must finish reading before then.
            using (var cm = CreateCommand(sql))
                using (var dr = cm.ExecuteReaderWithRetry())
                    callback(dr);
        }

        /// <summary>
        /// Executes SQL, and the specified callback reads the results.
        /// </summary>
        /// <param name="cm"></param>
        /// <param name="callback"></param>
        public void GetData(OleDbCommand cm, VoidDataReaderCallback callback)
        {
            if (callback == null) throw new ArgumentNullException(nameof(callback), "Callback must not be null.");

            // The caller's command is rebound to the shared connection whatever it pointed at
            // before; it is not disposed here and remains the caller's to release.
            if (_cn.State == ConnectionState.Closed) _cn.Open();
            cm.Connection = _cn;

            using (var dr = cm.ExecuteReaderWithRetry())
                callback(dr);
        }

        /// <summary>
        /// Executes SQL, and the specified callback reads the results.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="cm"></param>
        /// <param name="state"></param>
        /// <param name="callback"></param>
        public void GetData<T>(OleDbCommand cm, T state, VoidDataReaderCallback<T> callback)
        {
            if (callback == null) throw new ArgumentNullException(nameof(callback), "Callback must not be null.");

            if (_cn.State == ConnectionState.Closed) _cn.Open();
            cm.Connection = _cn;

            using (var dr = cm.ExecuteReaderWithRetry())
                callback(dr, state);
        }
        
        public async Task<IEnumerable<T>> GetDataAsync<T>(string sql) where T : new()
        {
            // Rows are buffered into a list so the results stay usable after the private
            // connection below is disposed.
            List<T> items = new List<T>();

            // Uses its own connection built from ConnectionString, so this call neither opens nor
            // depends on the state of the shared connection.
            using (OleDbConnection conn = new OleDbConnection(ConnectionString))
            {
                conn.Open();

                using (var cmd = new OleDbCommand(sql, conn))
                using (var dr = await cmd.ExecuteReaderAsync())
                {
                    // Ordinal-to-name map of every result column, e.g. {0: "SeriesID", 1: "Name"};
                    // the property mapping is built from it once per query rather than once per
                    // row.
                    Dictionary<int, string> availableColumns = new Dictionary<int, string>();
                    for (int i = 0; i < dr.FieldCount; i++)
                    {
                        availableColumns.Add(i, dr.GetName(i));
                    }

                    var propertiesToFill = getPropertiesToFill<T>(availableColumns);

                    while (await dr.ReadAsync())
                    {
                        items.Add(getItem<T>(dr, propertiesToFill));
                    }
                }
            }

            return items;
        }

        /// <summary>
        /// Pairs each column ordinal with a public instance property of T whose name matches
        /// ignoring case, and drops columns with no match; for columns SERIESID and Extra against a
        /// type with only SeriesId, the map is just {0: SeriesId}.
        /// </summary>
        Dictionary<int, System.Reflection.PropertyInfo> getPropertiesToFill<T>(Dictionary<int, string> availableColumns)
        {
            var result = new Dictionary<int, System.Reflection.PropertyInfo>();

            var sourceType = typeof(T);

            foreach (var kvp in availableColumns)
            {
                var foundProperty = sourceType.GetProperty(kvp.Value, System.Reflection.BindingFlags.IgnoreCase | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
                if (foundProperty != null)
                {
                    result.Add(kvp.Key, foundProperty);
                }
            }

            return result;
        }

        /// <summary>
        /// Creates one T and sets only the mapped properties; properties with no matching column
        /// keep whatever the parameterless constructor gave them.
        /// </summary>
        T getItem<T>(DbDataReader dr, Dictionary<int, System.Reflection.PropertyInfo> propertiesToFill) where T : new()
        {
            T obj = new T();

            foreach (var kvp in propertiesToFill)
            {
                var prop = kvp.Value;
                var val = dr[kvp.Key];

                // Database nulls become CLR null, which suits reference-type and Nullable<T>
                // properties.
                if (val == DBNull.Value)
                {
                    val = null;
                }
                else if (prop.PropertyType != val.GetType())
                {
                    // Convert.ChangeType handles widening such as Int16 to Int32; a Nullable<T>
                    // property type is converted to its underlying type.
                    val = Convert.ChangeType(val, Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType);
                }
                
                prop.SetValue(obj, val);
            }

            return obj;
        }

        /// <summary>
        /// Executes SQL, and the specified callback reads the results, and returns a result of type T.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="cm"></param>
        /// <param name="callback"></param>
        /// <returns></returns>
        public T GetData<T>(OleDbCommand cm, DataReaderCallback<T> callback, bool sequentialAccess = false)
        {
            if (callback == null) throw new ArgumentNullException(nameof(callback), "Callback must not be null.");

            if (_cn.State == ConnectionState.Closed) _cn.Open();
            cm.Connection = _cn;

            // SequentialAccess streams columns, so the callback must read each row's columns in
            // ascending ordinal order and cannot go back to an earlier one; Default allows any
            // order.
            using (var dr = cm.ExecuteReaderWithRetry(sequentialAccess ? CommandBehavior.SequentialAccess : CommandBehavior.Default))
                return callback(dr);
        }

        /// <summary>
        /// Executes SQL, and the specified callback reads the results, and returns a result of type T.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="cm"></param>
        /// <param name="state"></param>
        /// <param name="callback"></param>
        /// <returns></returns>
        public T GetData<T,K>(OleDbCommand cm, K state, DataReaderCallback<T,K> callback, bool sequentialAccess = false)
        {
            if (callback == null) throw new ArgumentNullException(nameof(callback), "Callback must not be null.");

            if (_cn.State == ConnectionState.Closed) _cn.Open();
            cm.Connection = _cn;

            using (var dr = cm.ExecuteReaderWithRetry(sequentialAccess ? CommandBehavior.SequentialAccess : CommandBehavior.Default))
                return callback(dr, state);
        }

        public DataSet GetDataSet(OleDbCommand cm)
        {
            if (_cn.State == ConnectionState.Closed) _cn.Open();

            using (var da = new OleDbDataAdapter(cm))
            {
                // The adapter holds a reference to cm, so binding the connection after creating
                // the adapter but before Fill still takes effect; because the connection is
                // already open, Fill leaves it open.
                cm.Connection = _cn;
                DataSet ds = new DataSet();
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
                DataSet ds = new DataSet();
                // Results land in a table named tableName; when there are several result sets,
                // later tables get that name with a number appended.
                da.Fill(ds, tableName);
                return ds;
            }
        }

        /// <summary>
        /// Executes SQL, and returns a single scalar value of the specified type.
        /// </summary>
        /// <typeparam name="T">Type of scalar value returned.</typeparam>
        /// <param name="cm"></param>
        /// <returns>The scalar value of type T, or the default value of type T if no value was retrieved.</returns>
        public T GetScalar<T>(OleDbCommand cm)
        {
            // default(T) is the fallback, so a missing row or a NULL gives null for reference
            // types and zero or Guid.Empty for value types.
            return GetScalar(cm, default(T));
        }

        public T GetScalar<T>(OleDbCommand cm, T defaultValue)
        {
            if (_cn.State == ConnectionState.Closed) _cn.Open();
            cm.Connection = _cn;
            var obj = cm.ExecuteScalarWithRetry();
            // The cast does no conversion, so T must match the provider's type exactly; a value
            // returned as Int32 but read with GetScalar<long> throws InvalidCastException.
            return (DBNull.Value != obj && obj != null) ? (T)obj : defaultValue;
        }

        public T GetScalar<T>(string sql)
        {
            // CreateCommand has already opened and bound the shared connection, and the command is
            // disposed once the single value is read.
            using (var cm = CreateCommand(sql))
            {
                var obj = cm.ExecuteScalarWithRetry();
                return (DBNull.Value != obj && obj != null) ? (T)obj : default(T);
            }
        }

        /// <summary>
        /// Executes SQL, and retrieves individual data rows via an enumerable implementation.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="cm"></param>
        /// <param name="getDataRowFunc"></param>
        /// <returns></returns>
        public IEnumerable<T> GetDataRows<T>(OleDbCommand cm, Func<OleDbDataReader, T> getDataRowFunc)
        {
            // Because this method is an iterator, this check, the connection open and the query
            // run only when enumeration starts, not when GetDataRows is called.
            if (getDataRowFunc == null) throw new ArgumentNullException(nameof(getDataRowFunc), "getDataRowFunc must not be null.");

            if (_cn.State == ConnectionState.Closed) _cn.Open();
            cm.Connection = _cn;

            // The reader stays open while the caller enumerates and is closed when the loop ends
            // or the enumerator is disposed early, for example by a break in a foreach.
            using (var dr = cm.ExecuteReaderWithRetry())
            {
                while (dr.Read())
                    yield return getDataRowFunc(dr);
            }
        }

        public int Execute(OleDbCommand cm)
        {
            if (_cn.State == ConnectionState.Closed) _cn.Open();
            cm.Connection = _cn;
            return cm.ExecuteNonQueryWithRetry();
        }

        public int ExecuteWithTransaction(string sql)
        {
            int retVal;
            using (var cm = CreateCommand(sql))
            {
                if (_cn.State == ConnectionState.Closed) _cn.Open();
                cm.Connection = _cn;
                // The transaction begins on the shared connection and covers only this one
                // command.
                using (var tx = _cn.BeginTransaction())
                {
                    try
                    {
                        cm.Transaction = tx;
                        retVal = cm.ExecuteNonQueryWithRetry();
                        // A transaction's Connection becomes null once it has been committed or
                        // rolled back, so this commits only a transaction that is still pending.
                        if (tx.Connection != null) tx.Commit();
                    }
                    catch
                    {
                        // Rolls back only while still pending, then rethrows the original
                        // exception so the caller sees the failure.
                        if (tx.Connection != null) tx.Rollback();
                        throw;
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Same commit-or-rollback flow as the string overload, but the caller supplies the command
        /// and keeps ownership of it.
        /// </summary>
        public int ExecuteWithTransaction(OleDbCommand cm)
        {
            if (_cn.State == ConnectionState.Closed) _cn.Open();
            cm.Connection = _cn;

            int retVal;
            using (var tx = _cn.BeginTransaction())
            {
                try
                {
                    cm.Transaction = tx;
                    retVal = cm.ExecuteNonQueryWithRetry();
                    if (tx.Connection != null) tx.Commit();
                }
                catch
                {
                    if (tx.Connection != null) tx.Rollback();
                    throw;
                }
            }
            return retVal;
        }

        public int Execute(string sql)
        {
            // CreateCommand has already opened and bound the shared connection, and the command is
            // disposed after it runs.
            using (var cm = CreateCommand(sql))
                return cm.ExecuteNonQueryWithRetry();
        }

        /// <summary>
        /// Retrieves value from CT_Settings.
        /// As of April 2014, this is only supported on Express Design Center DB's.
        /// </summary>
        /// <param name="settingName"></param>
        /// <returns></returns>
        public string GetSettingValue(string settingName)
        {
            // Design Studio databases return null at once, without querying CT_Settings.
            if (IsDesignStudioDb) return null;

            // OLE DB binds parameters by position, so the ? marker takes the single added value
            // whatever its name; GetScalar binds this unconnected command to the shared
            // connection.
            using (var cm = new OleDbCommand("SELECT Setting FROM CT_Settings WHERE [Name] = ?"))
            {
                cm.Parameters.ExpAddWithValue("@settingName", settingName);
                return GetScalar<string>(cm);
            }
        }

        public bool TableExists(string tableName)
        {
            // The OLE DB Tables rowset restricts by catalog, schema, then table name, so the nulls
            // leave catalog and schema unfiltered and only the name narrows the result.
            object[] restrictions = { null, null, tableName };
            if (_cn.State == ConnectionState.Closed) _cn.Open();
            DataTable schemaTable = _cn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, restrictions);
            return (schemaTable != null && schemaTable.Rows.Count > 0);
        }

        public int GetTableIndexCount(string tableName)
        {
            object[] schemaRestrictions = { null, null, tableName };
            if (_cn.State == ConnectionState.Closed) _cn.Open();
            // The Primary_Keys rowset has one row per key column, so a two-column composite key
            // counts 2 and a table without a primary key counts 0.
            DataTable schemaTable = _cn.GetOleDbSchemaTable(OleDbSchemaGuid.Primary_Keys, schemaRestrictions);
            return schemaTable?.Rows.Count ?? 0;
        }

        public IEnumerable<String> GetTableColumnNames(string tableName)
        {
            object[] schemaRestrictions = { null, null, tableName };
            if (_cn.State == ConnectionState.Closed) _cn.Open();
            DataTable schemaTable = _cn.GetOleDbSchemaTable(OleDbSchemaGuid.Columns, schemaRestrictions);

            // this probably happens because the tableName doesn't exist. Shouldn't be returning NULL, but safety first
            if (schemaTable == null) yield break;

            foreach (DataRow row in schemaTable.Rows)
                yield return row.ItemArray[3].ToString();
        }

        public IEnumerable<String> GetTableIndexColumnNamesByType(string tableName, OleDbType columnType)
        {
            object[] schemaRestrictions = { null, null, tableName };
            if (_cn.State == ConnectionState.Closed) _cn.Open();
            DataTable schemaTable = _cn.GetOleDbSchemaTable(OleDbSchemaGuid.Columns, schemaRestrictions);
            // DATA_TYPE holds the OLE DB type code that OleDbType values mirror, so OleDbType.Guid
            // selects GUID columns; the schema table is fetched immediately, but filtering happens
            // only when the result is enumerated.
            return from row in schemaTable.EnumDataRows()
                   where ((int)row["DATA_TYPE"] == (int)columnType) select row.ItemArray[3].ToString();
        }

        public string GetTargetDbVersion()
        {
            string targetSQLVersion = null;

            // Design Studio databases report the MigrationId that sorts last as text in the
            // migrations history table.
            if (IsDesignStudioDb)
            {
                using (var cm = new OleDbCommand("SELECT TOP 1 MigrationId FROM __EFMigrationsHistory ORDER BY MigrationId DESC"))
                {
                    targetSQLVersion = GetScalar<string>(cm);
                } 
                
            }
            else
            {
                // The pressure of consistency today is to use the setting, so..
                //   Version always comes from CT_Settings, but can fall back to Setup
                //   if no version is found.
                try
                {
                    // Any failure while reading CT_Settings is swallowed so that the Setup
                    // fallback below still runs.
                    targetSQLVersion = GetSettingValue("TargetSQLVersion");
                }
                catch
                { }

                // darn - let's try the Setup
                if (targetSQLVersion == null)
                {
                    // Reached when the setting is absent, NULL or failed to load; if Setup also
                    // yields nothing, the result stays null.
                    using (var cm = new OleDbCommand("SELECT TargetSQLVersion FROM Setup"))
                    {
                        targetSQLVersion = GetScalar<string>(cm);
                    } 
                }
            }

            return targetSQLVersion;
        }

        public bool IsDesignCenterDb()
        {
            bool isDbADcDb;
            try
            {
                List<int> psIds;
                using (var cm = new OleDbCommand("SELECT PublishSetID FROM CT_PublishSet"))
                {
                    psIds = GetData(cm, readPublishSetIds);
                }

                // Only exactly one CT_PublishSet row whose id equals the Design Center id
                // qualifies; zero rows or several publish sets give false.
                isDbADcDb = (psIds.Count == 1) && psIds[0] == PublishSetIdentifier.DesignCenterId;
            }
            catch (Exception)
            {
                // Any failure, such as a missing CT_PublishSet table or an id that is not an
                // Int32, reports false instead of throwing.
                isDbADcDb = false;
            }

            return isDbADcDb;
        }

        /// <summary>
        /// Factory for the lazy flag; for non-Access connections it needs a reachable database, and
        /// because Lazy caches an exception thrown by its factory, later reads of IsDesignStudioDb
        /// rethrow the same failure.
        /// </summary>
        private bool isDesignStudioDb()
        {
            var isDbADsDb = false;

            // Access files are never treated as Design Studio; otherwise the absence of the
            // CT_Renlerio table marks a Design Studio DB.
            if (!IsAccessDb)
            {
                // The connection is opened here before the schema probe in TableExists.
                if (_cn.State == ConnectionState.Closed) _cn.Open();
                isDbADsDb = !TableExists("CT_Renlerio");
            }

            return isDbADsDb;
        }

        /// <summary>
        /// Gets the PublishSetGUID for Design Center.
        /// If this is a Design Studio DB, always returns PublishSetIdentifier.DesignStudioPublishSetGuid
        /// instead of attempting to run the SQL.
        /// </summary>
        /// <returns></returns>
        public Guid GetDesignCenterPublishSetGuid()
        {
            if (IsDesignStudioDb)
            {
                return PublishSetIdentifier.DesignStudioPublishSetGuid;
            }
            else
            {
                // The literal + 0 produces the text PublishSetID = 0, so this reads the row with
                // id 0; GetScalar<Guid> returns Guid.Empty when that row does not exist.
                var cm = new OleDbCommand("SELECT PublishSetGUID FROM CT_PublishSet WHERE PublishSetID = " + 0);
                try
                {
                    return GetScalar<Guid>(cm);
                }
                finally
                {
                    cm?.Dispose();
                }
            }

        }

        public Guid GetPublishSetGuid(int publishSetId)
        {
            // publishSetId is an int, so only an integer literal enters the SQL, e.g. PublishSetID
            // = 7; a missing row gives Guid.Empty.
            using (var cm = new OleDbCommand("SELECT PublishSetGUID FROM CT_PublishSet WHERE PublishSetID = " + publishSetId))
                return GetScalar<Guid>(cm);
        }

        public List<PublishSetIdentifier> GetPublishSets()
        {
            var results = new List<PublishSetIdentifier>();

            using (var cm = new OleDbCommand("SELECT PublishSetID, PublishSetGUID, Name FROM CT_PublishSet ORDER BY PublishSetID"))
                GetData(cm, (dr) =>
                {
                    while (dr.Read())
                    {
                        // Ordinals follow the SELECT list: 0 is the int id, 1 the GUID and 2 the
                        // name, and rows arrive in PublishSetID order.
                        results.Add(new PublishSetIdentifier(dr.GetInt32(0), dr.GetGuid(1), dr.GetString(2)));
                    }
                });

            return results;
        }

        public static MpcQuery InitDcDb(SavedConnection savedConnection)
        {
            if (savedConnection == null) throw new ArgumentNullException("savedConnection");
            if (!savedConnection.IsDatabaseConnection) throw new InvalidOperationException("Expected a SavedConnection for a Design Center database.");

            // The connection type is checked first so that non-database connections fail before
            // any connection attempt; IsDesignCenterDb then opens the shared connection and probes
            // CT_PublishSet.
            MpcQuery query = MpcQuery.Create(savedConnection.ConnectionString);

            if (!query.IsDesignCenterDb()) throw new InvalidOperationException("Expected a SavedConnection for a Design Center database.");
            return query;
        }

        #endregion

        #region Other stuff

        /// <summary>
        /// This code works for 
        ///    SELECT PublishSetID FROM CT_PublishSet
        ///    Or
        ///    SELECT MAX(PublishSetID) FROM CT_PublishSet
        /// </summary>
        /// <param name="dataReader"></param>
        /// <returns></returns>
        static private List<Int32> readPublishSetIds(IDataReader dataReader)
        {
            // Stays null only for a null reader. Each row's first column must be an Int32, because
            // GetInt32 does not convert other numeric types.
            List<int> psIds = null;

            if (dataReader != null)
            {
                psIds = new List<int>();
                while (dataReader.Read()) psIds.Add(dataReader.GetInt32(0));
            }

            return psIds;
        }

        #endregion


        #region Features

        public List<string> GetAllSeries(int? publishSetId = null)
        {
            // Design Studio databases list EntityID from ds.Series with no publish-set filter;
            // otherwise CT_Series is filtered only when publishSetId has a value, e.g. 5 adds
            // WHERE PublishSetID = 5, and null lists every series.
            var result = (IsDesignStudioDb) ? getIdListFromDb("EntityID", "ds.Series") :
                                              getIdListFromDb("SeriesID", "CT_Series", (publishSetId.HasValue) ? " WHERE PublishSetID = " + publishSetId.Value : string.Empty);
            return result;
        }

        public List<string> GetListsToPublish()
        {
            // Rows whose RefreshType is 2 or 3 are excluded, and this query has no Design Studio
            // branch.
            return getIdListFromDb("ListID", "CT_ListMaster", "WHERE RefreshType <> 2 AND RefreshType <> 3");
        }

        public List<string> GetLookupTablesToPublish()
        {
            return getIdListFromDb("LookupID", "CT_LookupMaster");
        }

        /// <summary>
        /// Composes the query with string.Format, so a null whereClause leaves a trailing space, as
        /// in SELECT LookupID FROM CT_LookupMaster; every id is read with GetString, so the id
        /// column must hold strings.
        /// </summary>
        private List<string> getIdListFromDb(string idColName, string masterTableName, string whereClause = null)
        {
            var result = new List<string>();

            var sql = string.Format("SELECT {0} FROM {1} {2}", idColName, masterTableName, whereClause ?? string.Empty);
            using (var cm = new OleDbCommand(sql))
            {
                GetData(cm, (dr) =>
                {
                    while (dr.Read()) result.Add(dr.GetString(0));
                });
            }

            return result;
        }

        #endregion
    }
}
