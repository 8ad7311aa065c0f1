/*
 * Reads and writes the design-time config tables of one publish set in a SQL Server database over
 * OLE DB. The tables are lists, lookups, queries, extension, option and inbound property queries,
 * and their language tables. Each member opens its own OleDbConnection from ConnectionString and
 * disposes it before returning, so no connection or transaction lasts across calls. Steps that
 * change several objects run in one transaction on that connection: the commit comes last, and the
 * catch rolls back, logs and rethrows. Formula-backed objects are created in two phases: the
 * master row commits first, then an Update…Source method writes the formula or source in its own
 * transaction. OLE DB binds "?" placeholders by position, so the order of the Parameters.Add and
 * AddPubSetId calls must follow the placeholder order of each generated statement.
 */
using Renlerio.Common.Utility;
using Renlerio.DesignCenter.Common.Data;
using Renlerio.TableDesigner.Support.DatabaseHelpers;
using Renlerio.TableDesigner.Support.ModelInboundProperties.Model;
using Renlerio.TableDesigner.Support.Util;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using System.Text;
using ConfigurationModel = Renlerio.TableDesigner.Support.Model;
using Renlerio.Core.Utility;

namespace Renlerio.TableDesigner.Support.Providers
{
    /// <summary>A SQL Server specific implementation of config table communications.</summary>
    public class SqlConfigTableProvider : ConfigTableProviderBase
    {
        /// <summary>
        /// Every generated statement qualifies objects with this schema. It already carries its
        /// brackets, so the format strings place it directly before ".[name]", which yields text
        /// such as "[dbo].[TableName]".
        /// </summary>
        private const string TABLE_SCHEMA = "[dbo]";

        /// <summary>
        /// Placeholders: {0} schema, {1} internal table name, {2} a full column definition from
        /// GetColumnDdl, not a bare name. The trailing semicolon lets UpdateSchema place this
        /// between the date conversion statements in one batch.
        /// </summary>
        private const string alterTableStatement = "ALTER TABLE {0}.[{1}] ALTER COLUMN {2} ;";
        /// <summary>
        /// {2} appears twice, once as the SET target and once in the WHERE. {3} is a SQL literal
        /// from GetDefaultValue. Only rows whose value is NULL change, so existing values are kept.
        /// </summary>
        private const string defaultValues = "UPDATE {0}.[{1}] SET [{2}] = {3} WHERE [{2}] IS NULL";
        /// <summary>
        /// The index name is built from the table name: for table "T1" the statement drops [idx_T1]
        /// on [dbo].[T1]. createKeyStatement uses the same rule, so the index that one creates is
        /// the one this drops.
        /// </summary>
        private const string dropKeyStatement = "DROP INDEX [idx_{1}] ON {0}.[{1}]";
        /// <summary>
        /// {2} is the comma-joined list built in UpdateSchema. For index columns A and B it is
        /// "[A],[B]", and the statement becomes CREATE INDEX [idx_T1] ON [dbo].[T1] ([A],[B]).
        /// </summary>
        private const string createKeyStatement = "CREATE INDEX [idx_{1}] ON {0}.[{1}] ({2})";
        /// <summary>
        /// {2} is a full column definition from GetColumnDdl. The trailing semicolon and space keep
        /// the statement separate if it is joined with others.
        /// </summary>
        private const string addColumnStatement = "ALTER TABLE {0}.[{1}] ADD {2} ; ";
        /// <summary>
        /// {2} is a bare column name, bracketed here. UpdateSchema passes the column's InitialName,
        /// so the drop targets the name the column has in the database.
        /// </summary>
        private const string dropColumnStatement = "ALTER TABLE {0}.[{1}] DROP COLUMN [{2}] ";
        /// <summary>
        /// Copies the old column values, keyed by _ID_, into a session temp table before the ALTER.
        /// The ALTER changes the type and loses the original date formatting. {2} must be the
        /// column's current name, after any rename.
        /// </summary>
        private const string copyDateTimeColumnToTemp = "CREATE TABLE #Temp (ID UNIQUEIDENTIFIER, TempDateTime DATETIME) INSERT INTO #Temp SELECT [_ID_], [{2}] FROM {0}.[{1}] ";
        /// <summary>
        /// Rebuilds the text as date, time and AM/PM from the copy in #Temp, joined back on _ID_.
        /// CONVERT style 101 gives "mm/dd/yyyy". Style 9 ends with "hh:mi:ss:mmmAM", so its last 14
        /// characters give the time at the front and "AM" or "PM" as the last 2. The result looks
        /// like "03/07/2021 4:05:09 PM".
        /// </summary>
        private const string convert_MMDDYY_HHMMSS_Statement = "UPDATE {0}.[{1}] SET [{2}] = CONVERT(VARCHAR(10), temp.[TempDateTime], 101) + ' ' + LTRIM(SUBSTRING(RIGHT(CONVERT(VARCHAR, temp.[TempDateTime], 9),14),0,9)) + ' ' + RIGHT(CONVERT(VARCHAR, temp.[TempDateTime], 9),2) FROM {0}.[{1}] INNER JOIN #Temp temp ON temp.ID = [_ID_]  ";
        /// <summary>
        /// The leading space keeps this separate from the statement before it in the batch. It
        /// removes the session table created by copyDateTimeColumnToTemp, so UpdateSchema appends
        /// it only when that copy step is in the same batch.
        /// </summary>
        private const string dropTempTable = " DROP TABLE #Temp ";

        /// <summary>
        /// Both public constructors resolve their key to a PublishSetIdentifier through SqlCommon
        /// and then chain here. The base class receives the identifier and the connection string,
        /// and every query in this class reads them back as PublishSetIdent and ConnectionString.
        /// </summary>
        private SqlConfigTableProvider(Core.Mpc.DataAccess.Identifiers.PublishSetIdentifier pubSetId, string dbConnectionString) : base(pubSetId, dbConnectionString)
        {
        }
        /// <summary>
        /// Construct a new SQL config table provider.
        /// </summary>
        /// <param name="publishSetGuid">The publish set Guid.</param>
        /// <param name="dbConnectionString">The database connection string.</param>
        public SqlConfigTableProvider(Guid publishSetGuid, string dbConnectionString) : this(SqlCommon.ResolvePubSetId(publishSetGuid, dbConnectionString), dbConnectionString)
        {
        }
        /// <summary>
        /// Construct a new SQL config table provider.
        /// </summary>
        /// <param name="publishSetId">The publish set Id.</param>
        /// <param name="dbConnectionString">The database connection string.</param>
        public SqlConfigTableProvider(int publishSetId, string dbConnectionString) : this(SqlCommon.ResolvePubSetId(publishSetId, dbConnectionString), dbConnectionString)
        {
        }
        #region ConfigTableProviderBase Overrides
        /// <summary>Indicates if column deletions must happen in a separate transaction from column alterations.</summary>
        internal override bool SeparateColumnDeletions
        {
            // Returning false means UpdateSchema drops deleted columns in the same transaction as
            // the renames, ALTERs and ADDs. A failure in any of those steps also undoes the drops.
            get
            {
                // False keeps column deletions in the same transaction as the other schema
                // changes.
                return false;
            }
        }
        /// <summary>
        /// Get all native List tables from the database.
        /// </summary>        
        /// <returns>A list of <see cref="ConfigList" />.</returns>
        internal override List<ConfigurationModel.ConfigList> GetLists()
        {
            // A null id selects the unfiltered master query, so every list of the publish set is
            // returned.
            return readLists();
        }
        /// <summary>
        /// Gets the list with the specified Id.
        /// </summary>
        /// <param name="listId">The table id.</param>
        /// <returns>A <see cref="ConfigList"/></returns>
        internal override ConfigurationModel.ConfigList GetList(string listId)
        {
            // The id selects the filtered form of the master query. The first row found is
            // returned, and null is returned when nothing matches.
            List<ConfigurationModel.ConfigList> lists = readLists(listId);
            return (lists != null && lists.Count > 0) ? lists[0] : null;
        }

        /// <summary>
        /// Builds one ConfigList model per row of the list master select. The ordinals 0 to 11 must
        /// match the column order produced by GetListMaster. Runtime formula lists look up their
        /// formula text through GetConfigFormula, and every other source type is built from the
        /// refresh type, source type and source columns.
        /// </summary>
        private List<ConfigurationModel.ConfigList> readLists(string listId = null)
        {
            List<ConfigurationModel.ConfigList> foundLists = new List<ConfigurationModel.ConfigList>();
            using (var connection = new OleDbConnection(this.ConnectionString))
            {
                connection.Open();

                var command = connection.CreateCommand();
                // GetListMaster(true) returns the form with an id filter. That form expects a
                // second positional parameter, which is added below only in that case.
                command.CommandText = SqlGenerator.GetListMaster(listId != null);
                command.CommandType = CommandType.Text;

                // The publish set parameter is added first because the statement's first
                // placeholder is the publish set. The optional id follows it.
                AddPubSetId(command.Parameters);
                if (listId != null)
                {
                    command.Parameters.AddWithValue("@id", listId);
                }

                using (var rs = command.ExecuteReader())
                {
                    while (rs.Read())
                    {
                        // The id column is read without a null check, so every list row must have
                        // an id.
                        string id = rs.GetString(0);
                        string valueColumnName = rs.IsDBNull(1) ? null : rs.GetString(1);
                        // A null data type defaults to Text ('T'). The first character of the
                        // stored code is cast to the enum.
                        ConfigDataType dataType = rs.IsDBNull(2) ? (ConfigDataType)'T' : (ConfigDataType)rs.GetString(2)[0];
                        // Behavior and dependency type are read as non-null Int32 values. A NULL
                        // in either column makes GetInt32 throw and stops the whole read.
                        ListDependencyBehavior behavior = (ListDependencyBehavior)rs.GetInt32(4);
                        // The dependency type tells the factory below which kind of property spec
                        // to build from the text in column 6.
                        ConfigPropertySpecType dependencyType = (ConfigPropertySpecType)rs.GetInt32(5);
                        // A NULL dependency gives the shared ConfigPropertySpecNone instance.
                        // Otherwise the factory parses the stored text according to the dependency
                        // type, so callers can compare against that instance and do not need a
                        // null check.
                        ConfigurationModel.ConfigPropertySpecBase dependsOn = rs.IsDBNull(6) ? ConfigurationModel.ConfigPropertySpecNone.Instance : ConfigurationModel.ConfigPropertySpecFactory.GetProperty(dependencyType, rs.GetString(6));
                        // The source type decides which of the two branches below builds the
                        // list's source.
                        ConfigTableSourceType sourceType = (ConfigTableSourceType)rs.GetInt32(7);
                        string source = rs.IsDBNull(8) ? null : rs.GetString(8);
                        string notes = rs.IsDBNull(9) ? null : rs.GetString(9);
                        string metadata = rs.IsDBNull(10) ? null : rs.GetString(10);
                        string columnMappings = rs.IsDBNull(11) ? null : rs.GetString(11);
                        // Only a runtime list whose formula row is absent sets this flag.
                        // Table-backed lists are checked later by FlagMissingInDatabase.
                        bool isMissingInDatabase = false;
                        ConfigurationModel.ConfigTableSource configSource;
                        // Runtime lists read their source from CT_Formula and ignore the refresh
                        // type column. A formula id with no matching row is flagged as missing.
                        if (sourceType == ConfigTableSourceType.RuntimeFormula)
                        {
                            // A runtime list with a NULL source column keeps this shared None
                            // source and is not flagged as missing.
                            configSource = ConfigurationModel.ConfigTableRuntimeSource.None;
                            // The following call is a text search on a large text type in the config database.  The large text type is necessary for very long scripting. 
                            if (source != null)
                            {
                                // GetConfigFormula opens its own connection for each runtime list
                                // while this reader stays open, so every runtime row costs one
                                // more round trip.
                                ConfigurationModel.ConfigFormulaInfo formula = this.GetConfigFormula(source);
                                if (formula != null)
                                {
                                    // The source copies the formula text, query text and formula
                                    // type from the formula row, keeping the formula id as its
                                    // text.
                                    configSource = new ConfigurationModel.ConfigTableRuntimeSource(source, formula.FormulaText, formula.QueryText, formula.FormulaType);
                                }
                                else
                                {
                                    // This occurs when the ConfigFormula table does not contain the formula backing the list.
                                    configSource = new ConfigurationModel.ConfigTableRuntimeSource(source, string.Empty);
                                    isMissingInDatabase = true;
                                }

                            }
                        }
                        else
                        {
                            // The refresh type column is read only for table-backed lists, as a
                            // non-null Int32.
                            ConfigTableSourceRefreshType refreshType = (ConfigTableSourceRefreshType)rs.GetInt32(3);
                            // A None source type with no text maps to the shared None source.
                            configSource = (string.IsNullOrEmpty(source) && sourceType == ConfigTableSourceType.None) ? ConfigurationModel.ConfigTableSource.None : new ConfigurationModel.ConfigTableSource(sourceType, refreshType, source);
                        }


                        // CreateExistingList builds the model from the row values. The missing
                        // flag is set on the result afterwards, because it is not one of that
                        // method's arguments.
                        ConfigurationModel.ConfigList list = CreateExistingList(id, valueColumnName, dataType, dependsOn, configSource, behavior, notes, metadata, columnMappings);
                        list.IsMissingInDatabase = isMissingInDatabase;
                        foundLists.Add(list);
                    }
                }
            }
            return foundLists;
        }

        /// <summary>
        /// Get all native Lookup tables from the database.
        /// </summary>        
        /// <returns>A list of <see cref="ConfigLookup" />.</returns>
        internal override List<ConfigurationModel.ConfigLookup> GetLookups()
        {
            // Builds one ConfigLookup per row of the unfiltered lookup master select for this
            // publish set. GetLookup reads the same columns and differs only in its id filter and
            // in reading a single row.
            List<ConfigurationModel.ConfigLookup> foundLookups = new List<ConfigurationModel.ConfigLookup>();
            using (OleDbConnection connection = new OleDbConnection(this.ConnectionString))
            {
                connection.Open();

                OleDbCommand command = connection.CreateCommand();
                // False selects the form without an id filter, so only the publish set parameter
                // is bound.
                command.CommandText = SqlGenerator.GetLookupMaster(false);
                command.CommandType = CommandType.Text;

                AddPubSetId(command.Parameters);

                using (var rs = command.ExecuteReader())
                {
                    while (rs.Read())
                    {
                        string id = rs.GetString(0);
                        // The stored operator is its symbolic text. CreateLookup and
                        // SetLookupComparisonOperator write it through ToSymbolic, and
                        // ToComparisonOperator turns it back into the enum.
                        ConfigLookupComparison comparison = rs.GetString(1).ToComparisonOperator();
                        // Notes are in column 5 and are read before the source columns. The reader
                        // is not in sequential mode, so any order works.
                        string notes = rs.IsDBNull(5) ? null : rs.GetString(5);

                        // Column 2 is unboxed straight to the enum. The boxed value must have the
                        // enum's underlying type, and a NULL in this column throws.
                        ConfigTableSourceType sourceType = (ConfigTableSourceType)rs[2];
                        string source = rs.IsDBNull(3) ? null : rs.GetString(3);
                        // Lookups always get ManualRefresh here. The refresh type stored by
                        // CreateLookup is not read back, and a None source type maps to the shared
                        // None source.
                        ConfigurationModel.ConfigTableSource configSource = sourceType == ConfigTableSourceType.None ? ConfigurationModel.ConfigTableSource.None : new ConfigurationModel.ConfigTableSource(sourceType, ConfigTableSourceRefreshType.ManualRefresh, source);

                        string metadata = rs.IsDBNull(4) ? null : rs.GetString(4);
                        // Metadata XML is parsed into a ConfigTableMetadata object. A NULL column
                        // stays null and is passed on as null.
                        ConfigurationModel.ConfigTableMetadata configMetadata = metadata == null ? null : ConfigurationModel.ConfigTableMetadata.FromXml(metadata);
                        // GetForExisting takes the table adapter, so the model can call back into
                        // the provider for later reads and writes.
                        foundLookups.Add(ConfigurationModel.ConfigLookup.GetForExisting(this.GetTableAdapter(), id, configSource, configMetadata, comparison, notes));
                    }
                }
            }
            return foundLookups;
        }

        /// <summary>
        /// Get the lookup with the specified Id.
        /// </summary>
        /// <param name="lookupId">The table id.</param>
        /// <returns>A <see cref="ConfigLookup"/></returns>
        internal override ConfigurationModel.ConfigLookup GetLookup(string lookupId)
        {
            // Same column layout as GetLookups, limited to one id. The id comes from the argument,
            // and column 0 is not read.
            using (OleDbConnection connection = new OleDbConnection(this.ConnectionString))
            {
                connection.Open();

                OleDbCommand command = connection.CreateCommand();
                // True selects the form of the lookup master query that filters on one id.
                command.CommandText = SqlGenerator.GetLookupMaster(true);
                command.CommandType = CommandType.Text;

                AddPubSetId(command.Parameters);
                // The lookup id follows the publish set parameter, matching the order of the
                // placeholders in the filtered statement.
                command.Parameters.AddWithValue("@lookupId", lookupId);

                using (var rs = command.ExecuteReader())
                {
                    // Only the first row is read. A second row with the same id would be ignored,
                    // and no row gives null.
                    if (rs.Read())
                    {
                        ConfigLookupComparison comparison = rs.GetString(1).ToComparisonOperator();
                        string notes = rs.IsDBNull(5) ? null : rs.GetString(5);

                        ConfigTableSourceType sourceType = (ConfigTableSourceType)rs[2];
                        string source = rs.IsDBNull(3) ? null : rs.GetString(3);
                        ConfigurationModel.ConfigTableSource configSource = sourceType == ConfigTableSourceType.None ? ConfigurationModel.ConfigTableSource.None : new ConfigurationModel.ConfigTableSource(sourceType, ConfigTableSourceRefreshType.ManualRefresh, source);

                        string metadata = rs.IsDBNull(4) ? null : rs.GetString(4);
                        ConfigurationModel.ConfigTableMetadata configMetadata = metadata == null ? null : ConfigurationModel.ConfigTableMetadata.FromXml(metadata);
                        return ConfigurationModel.ConfigLookup.GetForExisting(this.GetTableAdapter(), lookupId, configSource, configMetadata, comparison, notes);
                    }
                    else
                    {
                        return null;
                    }
                }
            }
        }
        
        /// <summary>
        /// Get all universal Queries from the database.
        /// </summary>        
        /// <returns>A list of <see cref="ConfigQuery" />.</returns>
        internal override List<ConfigurationModel.ConfigQuery> GetQueries()
        {
            // With no id, readQueries loads every query of the publish set, each with its formula
            // if one is found.
            return readQueries();
        }
        
        /// <summary>
        /// Get the query with the specified Id.
        /// </summary>
        /// <param name="queryId">The table id.</param>
        /// <returns>A <see cref="ConfigQuery"/></returns>
        internal override ConfigurationModel.ConfigQuery GetQuery(string queryId)
        {
            // The filtered read returns at most the matching queries. The first is returned, or
            // null when the list is empty.
            List<ConfigurationModel.ConfigQuery> foundQueries = readQueries(queryId);
            return (foundQueries != null && foundQueries.Count > 0) ? foundQueries[0] : null;
        }

        /// <summary>
        /// Get all option queries.
        /// </summary>
        /// <returns></returns>
        internal override List<ConfigurationModel.ConfigOptionQuery> GetOptionQueries()
        {
            // Without an id every option query of the publish set is read.
            return readOptionQueries();
        }

        /// <summary>
        /// Get an option query with the specified ID.
        /// </summary>
        /// <param name="optQueryId"></param>
        /// <returns></returns>
        internal override ConfigurationModel.ConfigOptionQuery GetOptionQuery(string optQueryId)
        {
            // readOptionQueries returns a list that may be empty. FirstOrDefault then yields null
            // when no row matched the id.
            var queries = readOptionQueries(optQueryId);
            if (queries == null)
                return null;
            return queries.FirstOrDefault();
        }

        /// <summary>
        /// Reads the rows for one inbound property query id and returns the first, or null when
        /// there is none.
        /// </summary>
        internal override ConfigInboundPropQuery GetInboundPropQuery(string inboundPropQueryId)
        {
            var queries = readInboundPropQueries(inboundPropQueryId);
            if (queries == null)
                return null;
            return queries.FirstOrDefault();
        }

        internal override List<ConfigInboundPropQuery> GetInboundPropQueries()
        {
            // Without an id every inbound property query of the publish set is loaded.
            return readInboundPropQueries();
        }

        /// <summary>
        /// Returns one more than the largest stored inbound property query sequence number for the
        /// publish set, or 1 when there is none. CopyTable uses it to number a copied query.
        /// </summary>
        internal override int GetNextInboundPropQuerySeqNo()
        {
            var nextSeqNo = 1;
            using (var connection = new OleDbConnection(ConnectionString))
            {
                connection.Open();
                var transaction = connection.BeginTransaction();
                try
                {
                    using (var cmd = connection.CreateCommand())
                    {
                        cmd.Transaction = transaction;
                        // The generated statement returns one scalar, the largest sequence number.
                        // It is DBNull when no rows exist.
                        cmd.CommandText = SqlGenerator.GetSql_NextInboundPropQuerySeqNo();
                        cmd.CommandType = CommandType.Text;

                        // The parameter is added directly, not through AddPubSetId, but it binds
                        // the same publish set value in the same first position.
                        cmd.Parameters.AddWithValue("@publishSetId", PublishSetIdent.PublishSetId);

                        var result = cmd.ExecuteScalar();
                        // An empty table yields DBNull, so numbering starts at 1. Otherwise the
                        // result is the maximum plus 1, for example 7 becomes 8. The transaction
                        // only wraps the read, so two callers at the same time can get the same
                        // number.
                        if (result != DBNull.Value)
                        {
                            // The scalar is unboxed to int, so the statement must return an
                            // int-typed value.
                            nextSeqNo = ((int)result) + 1;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // After a commit or rollback a transaction's Connection is null, so this check
                    // stops a second rollback on a transaction that has already ended.
                    if (transaction?.Connection != null)
                        transaction.Rollback();

                    Log.WriteException(ex);
                    // The bare throw keeps the original stack trace after the exception is logged.
                    throw;
                }
            }
            return nextSeqNo;
        }

        /// <summary>
        /// Get all extension queries.
        /// </summary>
        /// <returns></returns>
        internal override List<ConfigurationModel.ConfigExtQuery> GetExtQueries()
        {
            // With no id every extension query of the publish set is read.
            return readExtensionQueries();
        }

        /// <summary>
        /// Get an extension query with the specified ID.
        /// </summary>
        /// <param name="extQueryId"></param>
        /// <returns></returns>
        internal override ConfigurationModel.ConfigExtQuery GetExtQuery(string extQueryId)
        {
            // Reads the one id and returns the first match, or null.
            var queries = readExtensionQueries(extQueryId);
            if (queries == null)
                return null;
            return queries.FirstOrDefault();
        }

        /// <summary>
        /// Builds one ConfigExtQuery per row. The source object holds the assembly, type, function
        /// and definition columns, while metadata, column mappings and the two flags go onto the
        /// query model. Ordinals 0 to 11 must follow the select from GetSQL_SelectExtensionQuery.
        /// </summary>
        private List<ConfigurationModel.ConfigExtQuery> readExtensionQueries(string queryId = null)
        {
            List<ConfigurationModel.ConfigExtQuery> foundQueries = new List<ConfigurationModel.ConfigExtQuery>();
            using (var connection = new OleDbConnection(this.ConnectionString))
            {
                connection.Open();

                using (var command = connection.CreateCommand())
                {
                    // True selects the id-filtered form. Its extra placeholder is bound below only
                    // when an id was given.
                    command.CommandText = SqlGenerator.GetSQL_SelectExtensionQuery(queryId != null);
                    command.CommandType = CommandType.Text;

                    AddPubSetId(command.Parameters);
                    if (queryId != null)
                    {
                        command.Parameters.AddWithValue("@id", queryId);
                    }

                    using (var rs = command.ExecuteReader())
                    {
                        while (rs.Read())
                        {
                            // Column 0, the id, is read with GetString and must not be NULL. The
                            // other columns go through GetValueOrDefault.
                            string id = rs.GetString(0);
                            string assemblyPath = rs.GetValueOrDefault<string>(2);
                            string functionProductSource = rs.GetValueOrDefault<string>(3);
                            string metadataFunctionSource = rs.GetValueOrDefault<string>(4);
                            string definitionSourceName = rs.GetValueOrDefault<string>(5);
                            string typeName = rs.GetValueOrDefault<string>(6);
                            string functionName = rs.GetValueOrDefault<string>(7);
                            string metadataXml = rs.GetValueOrDefault<string>(10);
                            string columnMappingsXml = rs.GetValueOrDefault<string>(11);
                            // The flags in columns 8 and 9 are read after column 11. The reader is
                            // not in sequential access mode, so reading out of order is allowed.
                            bool isValidForPicker = rs.GetValueOrDefault<bool>(8);
                            bool isValidForRuleFlag = rs.GetValueOrDefault<bool>(9);
                            // The source type is stored as an integer in column 1 and cast
                            // straight to the enum.
                            var sourceType = (DynamicQuerySourceType)rs.GetValueOrDefault<int>(1);

                            // The argument order of the source constructor differs from the column
                            // order: product source (column 3) comes before the source type and
                            // the assembly path (column 2).
                            var source = new ConfigurationModel.ConfigExtQuerySource(id, functionProductSource,
                                sourceType, assemblyPath, metadataFunctionSource,
                                definitionSourceName, typeName, functionName);

                            // CreateExistingExtQuery receives the raw metadata and column mapping
                            // XML. The picker and rule flags are not constructor arguments, so
                            // they are set on the result afterwards.
                            var query = CreateExistingExtQuery(id, source, metadataXml, columnMappingsXml);
                            query.IsValidForPicker = isValidForPicker;
                            query.IsValidForRuleFlag = isValidForRuleFlag;
                            foundQueries.Add(query);
                        }
                    }
                }
            }
            return foundQueries;
        }

        /// <summary>
        /// Builds one ConfigQuery per row of GetSQL_SelectQueryMaster. The source column holds a
        /// formula id, and the formula text comes from a separate GetConfigFormula read for each
        /// row.
        /// </summary>
        private List<ConfigurationModel.ConfigQuery> readQueries(string queryId = null)
        {
            List<ConfigurationModel.ConfigQuery> foundQueries = new List<ConfigurationModel.ConfigQuery>();
            using (var connection = new OleDbConnection(this.ConnectionString))
            {
                connection.Open();

                using (var command = connection.CreateCommand())
                {
                    // True selects the id-filtered form of the query master select.
                    command.CommandText = SqlGenerator.GetSQL_SelectQueryMaster(queryId != null);
                    command.CommandType = CommandType.Text;

                    AddPubSetId(command.Parameters);
                    if (queryId != null)
                    {
                        command.Parameters.AddWithValue("@id", queryId);
                    }

                    using (var rs = command.ExecuteReader())
                    {
                        while (rs.Read())
                        {
                            // Columns 2 to 4 may be NULL. The id in column 0 is read only when the
                            // model is created below.
                            string source = rs.IsDBNull(2) ? null : rs.GetString(2);
                            string metadata = rs.IsDBNull(3) ? null : rs.GetString(3);
                            string columnMappings = rs.IsDBNull(4) ? null : rs.GetString(4);

                            // A query counts as missing unless its formula is found, so a query
                            // with no source at all is also flagged.
                            bool isMissingInDatabase = true;
                            // The shared None source stays in place when the source column is
                            // NULL.
                            ConfigurationModel.ConfigQueryFormulaSource configSource = ConfigurationModel.ConfigQueryFormulaSource.None;
                            if (source != null)
                            {
                                // GetConfigFormula opens a second connection while this reader is
                                // open, once for each query with a source.
                                ConfigurationModel.ConfigFormulaInfo formula = this.GetConfigFormula(source);
                                if (formula != null)
                                {
                                    // When the formula row is found, the source copies its text,
                                    // query text and formula type, and the query is not flagged.
                                    configSource = new ConfigurationModel.ConfigQueryFormulaSource(source, formula.FormulaText, formula.QueryText, formula.FormulaType);
                                    isMissingInDatabase = false;
                                }
                                else
                                {
                                    // This occurs when the ConfigFormula table does not contain the formula backing the query.
                                    configSource = new ConfigurationModel.ConfigQueryFormulaSource(source, string.Empty);
                                }
                            }

                            // The model is created from the id, the source chosen above, and the
                            // raw metadata and column mapping strings.
                            ConfigurationModel.ConfigQuery query = CreateExistingQuery(rs.GetString(0), configSource, metadata, columnMappings);
                            query.IsMissingInDatabase = isMissingInDatabase;
                            foundQueries.Add(query);
                        }
                    }
                }
            }
            return foundQueries;
        }

        /// <summary>
        /// Builds one ConfigOptionQuery per row of GetSQL_SelectOptionQuery, optionally filtered to
        /// one id.
        /// </summary>
        private List<ConfigurationModel.ConfigOptionQuery> readOptionQueries(string optQueryId = null)
        {
            var foundQueries = new List<ConfigurationModel.ConfigOptionQuery>();
            using (var connection = new OleDbConnection(this.ConnectionString))
            {
                connection.Open();

                using (var command = connection.CreateCommand())
                {
                    // True selects the id-filtered form of the option query select.
                    command.CommandText = SqlGenerator.GetSQL_SelectOptionQuery(optQueryId != null);
                    command.CommandType = CommandType.Text;

                    AddPubSetId(command.Parameters);
                    if (optQueryId != null)
                    {
                        command.Parameters.AddWithValue("@id", optQueryId);
                    }

                    using (var rs = command.ExecuteReader())
                    {
                        while (rs.Read())
                        {
                            // The id and the target option id in column 3 are read with GetString
                            // and must not be NULL.
                            var id = rs.GetString(0);
                            var assemblyPath = rs.GetValueOrDefault<string>(2);
                            var optionId = rs.GetString(3);
                            var productSource = rs.GetValueOrDefault<string>(4);
                            var metadataSource = rs.GetValueOrDefault<string>(5);
                            var definitionModuleName = rs.GetValueOrDefault<string>(6);

                            // Column 1 holds the integer source type, cast to
                            // DynamicQuerySourceType.
                            var sourceType = (DynamicQuerySourceType)rs.GetValueOrDefault<int>(1);
                            // The source info gets the id, product source, source type, assembly
                            // path, option id, metadata source and definition module, in that
                            // argument order.
                            var sourceInfo = new ConfigurationModel.ConfigOptionQuerySource(id, productSource, sourceType, assemblyPath, optionId,
                                metadataSource, definitionModuleName);

                            // The metadata source and definition module name go both into the
                            // source info and directly to CreateExistingOptionQuery.
                            var config = CreateExistingOptionQuery(id, optionId, sourceInfo, metadataSource, definitionModuleName);

                            foundQueries.Add(config);
                        }
                    }
                }
            }
            return foundQueries;
        }

        /// <summary>
        /// Builds one ConfigInboundPropQuery per row of GetSQL_SelectInboundPropQuery, optionally
        /// filtered to one id.
        /// </summary>
        private List<ConfigInboundPropQuery> readInboundPropQueries(string inboundPropQueryId = null)
        {
            var foundQueries = new List<ConfigInboundPropQuery>();
            using (var connection = new OleDbConnection(this.ConnectionString))
            {
                connection.Open();

                using (var command = connection.CreateCommand())
                {
                    // True selects the id-filtered form of the inbound property query select.
                    command.CommandText = SqlGenerator.GetSQL_SelectInboundPropQuery(inboundPropQueryId != null);
                    command.CommandType = CommandType.Text;

                    AddPubSetId(command.Parameters);
                    if (inboundPropQueryId != null)
                    {
                        command.Parameters.AddWithValue("@id", inboundPropQueryId);
                    }

                    using (var rs = command.ExecuteReader())
                    {
                        while (rs.Read())
                        {
                            // Only the id is read with GetString. Every other column goes through
                            // GetValueOrDefault.
                            var id = rs.GetString(0);
                            var typeName = rs.GetValueOrDefault<string>(2);
                            var propertyId = rs.GetValueOrDefault<string>(4);
                            var integrationType = rs.GetValueOrDefault<string>(5);
                            var columnInfo = rs.GetValueOrDefault<string>(7);
                            var notes = rs.GetValueOrDefault<string>(9);
                            var assemblyName = rs.GetValueOrDefault<string>(8);
                            var methodName = rs.GetValueOrDefault<string>(10);

                            // Column 3 is the enabled flag and column 6 the sequence number. The
                            // sequence number is passed both to the source and to the model.
                            var isEnabled = rs.GetValueOrDefault<bool>(3);
                            var seqNo = rs.GetValueOrDefault<int>(6);
                            var queryType = (DynamicQuerySourceType)rs.GetValueOrDefault<int>(1); // this is the DB value. do not convert.

                            // The source object holds every column read above, including notes,
                            // integration type and method name.
                            var queryConfigSource = new ConfigInboundPropQuerySource(id, propertyId, seqNo, queryType, assemblyName, typeName,
                                                                      isEnabled, columnInfo, notes, integrationType, methodName);

                            // The integration type and method name are also passed directly to
                            // CreateExistingInboundPropQuery, as well as inside the source.
                            var queryConfigTable = CreateExistingInboundPropQuery(id, seqNo, queryConfigSource, integrationType, methodName);

                            foundQueries.Add(queryConfigTable);

                        }
                    }
                }
            }
            return foundQueries;
        }

        /// <summary>
        /// Flags tables for which the underlying database resources are missing.
        /// </summary>
        /// <param name="tables">Tables to be checked.</param>
        internal override void FlagMissingInDatabase(IEnumerable<ConfigurationModel.ConfigTableBase> tables)
        {
            // All table names and all view names are loaded once into hash sets, so each config
            // table costs only two lookups instead of a database query. The default string
            // comparer matches case-sensitively, so a name that differs only in case counts as
            // absent.
            var tableNames = new HashSet<string>(SqlCommon.GetAllTableNames(ConnectionString));
            var viewNames = new HashSet<string>(SqlCommon.GetAllViewNames(ConnectionString));
            // Tables skipped by the check below keep whatever IsMissingInDatabase value they
            // already had.
            foreach (var configTable in tables)
            {
                // Tables using Runtime source do not have a table resource.
                if ((configTable.Source != null) && (configTable.Source.Type != ConfigTableSourceType.RuntimeFormula))
                {
                    // A table is flagged as missing when either its table or its view is absent.
                    // Runtime lists have neither, and a null Source is skipped.
                    configTable.IsMissingInDatabase = !tableNames.Contains(configTable.InternalTableName) || !viewNames.Contains(configTable.InternalViewName);
                }
            }
        }
        /// <summary>
        /// Create a new copy of an existing config table.
        /// </summary>     
        /// <remarks>This method is not used for runtime lists. It is used for all other config tables.</remarks>   
        /// <param name="table">An existing table.</param>
        /// <param name="newName">The new table id.</param>
        /// <param name="copyData">True to copy data from the existing table.</param>
        /// <returns>A new table with the same metadata as the existing table.</returns>
        internal override ConfigurationModel.ConfigTableBase CopyTable(ConfigurationModel.ConfigTableBase table, string newName, bool copyData)
        {
            // Dispatches on TableType. Each branch builds a new model with GetForCreation under
            // newName and then persists it with the matching Create method. Only lists and lookups
            // have a physical table, so only they can also copy rows.
            if (table.TableType == ConfigurationModel.ConfigTableType.List)
            {
                // it's a list
                ConfigurationModel.ConfigList list = table as ConfigurationModel.ConfigList;
                // The new list is given the same Source instance as the original. The lookup and
                // query branches below pass a Clone of the source instead.
                ConfigurationModel.ConfigList newList = ConfigurationModel.ConfigList.GetForCreation(this.GetTableAdapter(), newName, table.Source, list.SoftValueType, list.ValueColumnName, list.Behavior, list.ColumnMappings, table.Notes);
                // CreateList creates the table, the view and the master row in one transaction,
                // using the original table's column definitions.
                CreateList(newList, table.GetColumnDefs());

                // The data copy runs after CreateList has committed, because it inserts into the
                // new internal table. It uses its own connection, so a failed copy leaves the new,
                // empty list in place.
                if (copyData) { CopyData(table, newName); }
                return newList;
            }
            else if (table.TableType == ConfigurationModel.ConfigTableType.Lookup)
            {
                // it's a lookup
                ConfigurationModel.ConfigLookup lookup = ConfigurationModel.ConfigLookup.GetForCreation(
                    this.GetTableAdapter(),
                    newName,
                    (ConfigurationModel.ConfigTableSource)table.Source.Clone(),
                    table.Metadata != null ? (ConfigurationModel.ConfigTableMetadata)table.Metadata.Clone() : null,
                    ((ConfigurationModel.ConfigLookup)table).ComparisonOperator, table.Notes);

                // CreateLookup validates each column before it opens a connection, then creates
                // the table, the view and the master row in one transaction.
                CreateLookup(lookup, table.GetColumnDefs());
                // Rows are copied only after the lookup table exists, on a separate connection.
                if (copyData) { CopyData(table, newName); }
                return lookup;
            }
            else if (table.TableType == ConfigurationModel.ConfigTableType.Query)
            {
                // it's a query
                var query = ConfigurationModel.ConfigQuery.GetForCreation(this.GetTableAdapter(),
                    newName,
                    (ConfigurationModel.ConfigQueryFormulaSource)table.Source.Clone(),
                    table.Notes);
                // The copied formula text is edited by plain string replace of the old formula id,
                // so any other text that matches is changed too.
                query.Id = newName;
                // The new formula id comes from ToFormulaId(newName), so the copy does not share
                // the original's formula row.
                query.Source.Text = ConfigurationModel.ConfigQuery.ToFormulaId(newName);
                var source = (ConfigurationModel.ConfigQueryFormulaSource)query.Source;
                // For a copy of query "Q1" named "Q2", every "QueryFormula_Q1" in the cloned
                // formula text becomes "QueryFormula_Q2".
                source.FormulaText = source.FormulaText.Replace("QueryFormula_" + table.Id, "QueryFormula_" + newName);
                // CreateQuery writes the master row and then, because the source text is set,
                // writes the formula row through UpdateQuerySource.
                CreateQuery(query);
                return query;
            }
            else if (table.TableType == ConfigurationModel.ConfigTableType.ExtensionQuery)
            {
                // The cast is safe because TableType is ExtensionQuery. Column mappings come from
                // the original query, not from the source clone.
                var baseQuery = (ConfigurationModel.ConfigExtQuery)table;
                var query = ConfigurationModel.ConfigExtQuery.GetForCreation(this.GetTableAdapter(),
                    newName,
                    (ConfigurationModel.ConfigExtQuerySource)table.Source.Clone(),
                    baseQuery.ColumnMappings,
                    table.Notes);
                query.Id = newName;
                // CreateExtQuery stores the master row with query type 0 and then writes the
                // cloned source through UpdateExtQuerySource.
                CreateExtQuery(query);
                return query;
            }
            else if (table.TableType == ConfigurationModel.ConfigTableType.OptionQuery)
            {
                // The target option id and column mappings are taken from the original option
                // query.
                var baseQuery = (ConfigurationModel.ConfigOptionQuery)table;
                var query = ConfigurationModel.ConfigOptionQuery.GetForCreation(this.GetTableAdapter(), newName, baseQuery.TargetOptionId,
                    (ConfigurationModel.ConfigOptionQuerySource)table.Source.Clone(), baseQuery.ColumnMappings, table.Notes);
                query.Id = newName;
                // CreateOptionQuery inserts the master row, then stores the cloned source if it
                // has text.
                CreateOptionQuery(query);
                return query;
            }
            else if (table.TableType == ConfigurationModel.ConfigTableType.InboundPropQuery)
            {
                // The cast is safe because TableType is InboundPropQuery.
                var baseQuery = (ConfigInboundPropQuery)table;
                // An inbound property query copy takes the next sequence number, not the source's
                // number.
                var seqNo = GetNextInboundPropQuerySeqNo();
                // The copy is created with the new sequence number, a clone of the source, and the
                // original's column mappings and notes.
                var query = ConfigInboundPropQuery.GetForCreation(this.GetTableAdapter(), newName, seqNo, (ConfigInboundPropQuerySource)table.Source.Clone(), baseQuery.ColumnMappings, table.Notes);
                query.Id = newName;
                // CreateInboundPropQuery inserts the master row with that sequence number and then
                // writes the source if it has text.
                CreateInboundPropQuery(query);
                return query;
            }
            // else shouldn't get here...
            throw new ArgumentException("Unknown table type in CopyTable");
        }
        /// <summary>
        /// Create a new copy of an existing runtime list.
        /// </summary>        
        /// <param name="table">An existing table.</param>
        /// <param name="newName">The new table id.</param>
        /// <returns>A new table with the same metadata as the existing runtime list.</returns>
        internal override ConfigurationModel.RuntimeList CopyRuntimeList(ConfigurationModel.RuntimeList table, string newName)
        {
            // The copy constructor duplicates the runtime list. The id, source text and formula
            // text are then changed to the new name before anything is stored.
            ConfigurationModel.RuntimeList copyList = new ConfigurationModel.RuntimeList(table);
            copyList.Id = newName;
            // The source text is the formula id, so the copy points at a new formula row named
            // from newName.
            copyList.Source.Text = ConfigurationModel.ConfigTableRuntimeSource.ToFormulaId(newName);
            var source = (ConfigurationModel.ConfigTableRuntimeSource)copyList.Source;
            // For a copy of "A" named "B", every "RuntimeListFormula_A" in the formula text
            // becomes "RuntimeListFormula_B".
            source.FormulaText = source.FormulaText.Replace("RuntimeListFormula_" + table.Id, "RuntimeListFormula_" + newName);
            // CreateListRuntime commits the master row and then writes the formula row through
            // UpdateRuntimeListSource.
            CreateListRuntime(copyList);
            return copyList;
        }

        /// <summary>
        /// Create a new copy of an existing derived list.
        /// </summary>        
        /// <param name="sourceTable">An existing table.</param>
        /// <param name="newName">The new table id.</param>
        /// <returns>A new table with the same metadata as the existing Derived List.</returns>
        internal override ConfigurationModel.DerivedList CopyDerivedList(ConfigurationModel.DerivedList sourceTable, string newName)
        {
            // A derived list has only a view and a master row, so the copy creates a new view from
            // the copy's initial column definitions. No rows are copied.
            ConfigurationModel.DerivedList copyList = new ConfigurationModel.DerivedList(sourceTable);
            copyList.Id = newName;
            CreateListDerived(copyList, copyList.GetInitialColumnDefs());
            return copyList;
        }

        /// <summary>
        /// Gets the list of configuration formula records in the database.
        /// </summary>
        /// <returns></returns>
        internal override List<ConfigurationModel.ConfigFormulaInfo> GetConfigFormulas()
        {
            // Reads every formula row of the publish set into ConfigFormulaInfo objects, using the
            // same column mapping as GetConfigFormula.
            var foundFormulas = new List<ConfigurationModel.ConfigFormulaInfo>();
            using (var connection = new OleDbConnection(ConnectionString))
            {
                connection.Open();
                try
                {
                    var command = connection.CreateCommand();
                    // No CommandType is set, so the default, Text, applies.
                    command.CommandText = SqlGenerator.RetrieveFormulaList();
                    AddPubSetId(command.Parameters);

                    using (var rs = command.ExecuteReader())
                    {
                        while (rs.Read())
                        {
                            // The order of the `foundFormulas` argument list should mirror the select statement.
                            foundFormulas.Add(
                                new ConfigurationModel.ConfigFormulaInfo(
                                rs.GetString(0), // The formulaId
                                rs.IsDBNull(1) ? null : rs.GetString(1), // The query text for formula
                                rs.IsDBNull(4) ? null : rs.GetString(4), // Timestamp for the formula
                                (FormulaType)rs.GetString(2)[0], // Formula type
                                rs.IsDBNull(3) ? RuntimeType.None : (RuntimeType)rs.GetString(3)[0])); // Runtime type
                        } // while
                    }
                }
                catch (OleDbException ex)
                {
                    Log.WriteException(ex);
                    throw;
                }
            }

            return foundFormulas;
        }

        /// <summary>
        /// Get the formula of a configurator's backing formula.
        /// </summary>
        /// <param name="formulaId">The unique identifier for a configurator's backing formula.</param>
        /// <returns></returns>
        internal override ConfigurationModel.ConfigFormulaInfo GetConfigFormula(string formulaId)
        {
            // A null or empty id returns null without touching the database. readLists and
            // readQueries treat null as a missing formula.
            if (string.IsNullOrEmpty(formulaId))
            {
                return null;
            }
            // Stays null when no row matches, which callers read as a missing formula.
            ConfigurationModel.ConfigFormulaInfo foundFormula = null;
            using (OleDbConnection connection = new OleDbConnection(this.ConnectionString))
            {
                connection.Open();
                try
                {

                    OleDbCommand command = connection.CreateCommand();
                    // The generated select filters by publish set and formula id, bound in that
                    // order below.
                    command.CommandText = SqlGenerator.GetSelectStatementForFormula();
                    AddPubSetId(command.Parameters);
                    command.Parameters.AddWithValue("@formulaId", formulaId);
                    // The order of the `foundFormulas` argument list should mirror the select statement.
                    using (var rs = command.ExecuteReader())
                    {
                        if (rs.Read())
                        {
                            // The formula id comes from the argument, so column 0 is not read.
                            foundFormula = new ConfigurationModel.ConfigFormulaInfo(formulaId,  // The formulaId
                                                    rs.IsDBNull(1) ? null : rs.GetString(1), // The query text for the formula
                                                    rs.IsDBNull(4) ? null : rs.GetString(4), // Timestamp for the formula
                                                    (FormulaType)rs.GetString(2)[0], // Formula type
                                                    rs.IsDBNull(3) ? RuntimeType.None : (RuntimeType)rs.GetString(3)[0]); // Runtime type
                        }
                    }
                }
                catch (OleDbException ex)
                {
                    Log.WriteException(ex);
                    throw;
                }
            }
            return foundFormula;
        }

        /// <summary>
        /// Create a new list.
        /// </summary>
        /// <param name="newList">The new list.</param>
        /// <param name="initialColumns">The columns of the new list.</param>
        internal override void CreateList(ConfigurationModel.ConfigList newList, List<ConfigurationModel.ConfigTableColumnDef> initialColumns)
        {
            // Creates the physical table, its view, and the list master row inside one
            // transaction. A failed master insert also rolls back the table and view, so no orphan
            // table is left.
            using (OleDbConnection connection = new OleDbConnection(this.ConnectionString))
            {
                connection.Open();

                OleDbTransaction transaction = connection.BeginTransaction();
                try
                {
                    OleDbCommand command = connection.CreateCommand();
                    command.Transaction = transaction;
                    // The arguments match the CreateTable call in CreateLookup except for the
                    // first flag, which is true here and false for lookups.
                    command.CommandText = SqlGenerator.CreateTable(newList.Id, TABLE_SCHEMA, newList.InternalTableName, true, false, initialColumns);
                    command.ExecuteNonQuery();
                    // The view is built over the new table from the same column definitions, so
                    // both expose the same columns.
                    command.CommandText = SqlGenerator.CreateView(TABLE_SCHEMA, newList.InternalTableName, newList.InternalViewName, initialColumns);
                    command.ExecuteNonQuery();
                    command.CommandText = SqlGenerator.CreateLists();
                    // The parameter collection is cleared before the master insert, so it holds
                    // only the insert's own positional values in placeholder order.
                    command.Parameters.Clear();
                    AddPubSetId(command.Parameters);
                    command.Parameters.Add(new OleDbParameter("@id", newList.Id));
                    command.Parameters.Add(new OleDbParameter("@valueColumnName", newList.ValueColumnName));
                    // The data type is stored as a single character from the enum value. readLists
                    // casts the first character back to the enum.
                    command.Parameters.Add(new OleDbParameter("@DataType", (char)newList.SoftValueType));
                    command.Parameters.Add(new OleDbParameter("@RefreshType", newList.Source.RefreshType));
                    command.Parameters.Add(new OleDbParameter("@Behavior", (int)newList.Behavior));
                    command.Parameters.Add(new OleDbParameter("@DependencyType", newList.DependsOn.SpecifierType));
                    // A null specifier text is sent as DBNull. A parameter whose Value is null is
                    // treated as having no value and is not sent as NULL.
                    command.Parameters.Add(new OleDbParameter("@DependsOn", newList.DependsOn.SpecifierText ?? (object)DBNull.Value));
                    command.Parameters.Add(new OleDbParameter("@SourceType", newList.Source.Type));
                    command.Parameters.Add(new OleDbParameter("@Source", newList.Source.Text ?? (object)DBNull.Value));
                    command.Parameters.Add(new OleDbParameter("@ColumnMappings", newList.ColumnMappings ?? (object)DBNull.Value));
                    // Metadata is stored as XML from ToXml, or as NULL when the list has none.
                    command.Parameters.Add(new OleDbParameter("@Metadata", newList.Metadata == null ? (object)DBNull.Value : (object)newList.Metadata.ToXml()));
                    command.Parameters.Add(new OleDbParameter("@Notes", newList.Notes ?? (object)DBNull.Value));
                    command.ExecuteNonQuery();

                    // The commit comes after all three statements, so the table, the view and the
                    // master row are stored together or not at all.
                    transaction.Commit();
                }
                catch (OleDbException ex)
                {
                    // Only the rollback check is shared with the other methods. After rolling
                    // back, the exception is logged and rethrown.
                    if ((transaction != null) && (transaction.Connection != null))
                        transaction.Rollback();

                    Log.WriteException(ex);
                    throw;
                }
            }
        }
        /// <summary>
        /// Create a new runtime List.
        /// </summary>
        /// <param name="newList">The new List.</param>
        internal override void CreateListRuntime(ConfigurationModel.ConfigList newList)
        {
            // A runtime list has no table or view, so only the master row is inserted in the
            // transaction. The formula row is written afterwards, in its own transaction.
            using (OleDbConnection connection = new OleDbConnection(this.ConnectionString))
            {
                connection.Open();

                OleDbTransaction transaction = connection.BeginTransaction();
                try
                {
                    OleDbCommand command = connection.CreateCommand();
                    command.Transaction = transaction;
                    command.CommandText = SqlGenerator.CreateLists();
                    // The master insert gets the same twelve parameters as in CreateList, in the
                    // same order.
                    AddPubSetId(command.Parameters);
                    command.Parameters.Add(new OleDbParameter("@id", newList.Id));
                    // Value column and data type are NULL for runtime lists. readLists reads a
                    // NULL data type back as Text.
                    command.Parameters.Add(new OleDbParameter("@valueColumnName", DBNull.Value));
                    command.Parameters.Add(new OleDbParameter("@DataType", DBNull.Value));
                    // The refresh type is stored, though readLists does not read it back for
                    // runtime formula sources.
                    command.Parameters.Add(new OleDbParameter("@RefreshType", newList.Source.RefreshType));
                    command.Parameters.Add(new OleDbParameter("@Behavior", (int)newList.Behavior));
                    command.Parameters.Add(new OleDbParameter("@DependencyType", newList.DependsOn.SpecifierType));
                    command.Parameters.Add(new OleDbParameter("@DependsOn", newList.DependsOn.SpecifierText ?? (object)DBNull.Value));
                    command.Parameters.Add(new OleDbParameter("@SourceType", newList.Source.Type));
                    command.Parameters.Add(new OleDbParameter("@Source", newList.Source.Text ?? (object)DBNull.Value));
                    command.Parameters.Add(new OleDbParameter("@ColumnMappings", newList.ColumnMappings ?? (object)DBNull.Value));
                    command.Parameters.Add(new OleDbParameter("@Metadata", newList.Metadata == null ? (object)DBNull.Value : (object)newList.Metadata.ToXml()));
                    command.Parameters.Add(new OleDbParameter("@Notes", newList.Notes ?? (object)DBNull.Value));
                    command.ExecuteNonQuery();

                    transaction.Commit();
                }
                catch (OleDbException ex)
                {
                    if ((transaction != null) && (transaction.Connection != null))
                        transaction.Rollback();

                    Log.WriteException(ex);
                    throw;
                }
            }

            // The runtime formula is written only after the list row commits, and only when there
            // is a formula id.
            if ((newList.Source != null) && (!string.IsNullOrEmpty(newList.Source.Text)))
            {
                // The cast requires the list's source to be a ConfigTableRuntimeSource.
                // UpdateRuntimeListSource deletes any formula row with this id and then inserts
                // the new one.
                this.UpdateRuntimeListSource((ConfigurationModel.ConfigTableRuntimeSource)newList.Source);
            }
        }

        /// <summary>
        /// Create a new derived List.
        /// </summary>
        /// <param name="newList">The new List.</param>
        internal override void CreateListDerived(ConfigurationModel.ConfigList newList, List<ConfigurationModel.ConfigTableColumnDef> initialColumns)
        {
            // A derived list gets a view and a master row but no table of its own. Both are
            // created in one transaction.
            using (OleDbConnection connection = new OleDbConnection(this.ConnectionString))
            {
                connection.Open();

                OleDbTransaction transaction = connection.BeginTransaction();
                try
                {
                    OleDbCommand command = connection.CreateCommand();
                    command.Transaction = transaction;
                    // The view is built by CreateDerivedView from the list's InternalTableName and
                    // the given columns. No physical table is created.
                    command.CommandText = SqlGenerator.CreateDerivedView(TABLE_SCHEMA, newList.InternalTableName, newList.InternalViewName, initialColumns);
                    command.ExecuteNonQuery();
                    // The same command object is reused for the master insert. Its parameters are
                    // cleared first and then added in placeholder order.
                    command.CommandText = SqlGenerator.CreateLists();
                    command.Parameters.Clear();
                    AddPubSetId(command.Parameters);
                    command.Parameters.Add(new OleDbParameter("@id", newList.Id));
                    command.Parameters.Add(new OleDbParameter("@valueColumnName", newList.ValueColumnName));
                    command.Parameters.Add(new OleDbParameter("@DataType", (char)newList.SoftValueType));
                    command.Parameters.Add(new OleDbParameter("@RefreshType", newList.Source.RefreshType));
                    command.Parameters.Add(new OleDbParameter("@Behavior", (int)newList.Behavior));
                    command.Parameters.Add(new OleDbParameter("@DependencyType", newList.DependsOn.SpecifierType));
                    command.Parameters.Add(new OleDbParameter("@DependsOn", newList.DependsOn.SpecifierText ?? (object)DBNull.Value));
                    command.Parameters.Add(new OleDbParameter("@SourceType", newList.Source.Type));
                    command.Parameters.Add(new OleDbParameter("@Source", newList.Source.Text ?? (object)DBNull.Value));
                    command.Parameters.Add(new OleDbParameter("@ColumnMappings", newList.ColumnMappings ?? (object)DBNull.Value));
                    command.Parameters.Add(new OleDbParameter("@Metadata", newList.Metadata == null ? (object)DBNull.Value : (object)newList.Metadata.ToXml()));
                    command.Parameters.Add(new OleDbParameter("@Notes", newList.Notes ?? (object)DBNull.Value));
                    command.ExecuteNonQuery();

                    transaction.Commit();
                }
                catch (OleDbException ex)
                {
                    if ((transaction != null) && (transaction.Connection != null))
                        transaction.Rollback();

                    Log.WriteException(ex);
                    throw;
                }
            }
        }
        /// <summary>
        /// Create a new Lookup.
        /// </summary>
        /// <param name="newLookup">The new lookup.</param>
        /// <param name="initialColumns">The columns of the new lookup.</param>
        internal override void CreateLookup(ConfigurationModel.ConfigLookup newLookup, IList<ConfigurationModel.ConfigTableColumnDef> initialColumns)
        {
            // Every column is validated before anything is opened, so an invalid definition fails
            // with no change to the database.
            foreach (var col in initialColumns)
            {
                // Every column must pass Validate(true) before the transaction starts.
                col.Validate(true);
            }

            using (OleDbConnection connection = new OleDbConnection(this.ConnectionString))
            {
                connection.Open();

                OleDbTransaction transaction = connection.BeginTransaction();
                try
                {
                    OleDbCommand command = connection.CreateCommand();
                    command.Transaction = transaction;
                    // Both CreateTable flags are false for a lookup. CreateList passes true as the
                    // first one.
                    command.CommandText = SqlGenerator.CreateTable(newLookup.Id, TABLE_SCHEMA, newLookup.InternalTableName, false, false, initialColumns);
                    command.ExecuteNonQuery();
                    command.CommandText = SqlGenerator.CreateView(TABLE_SCHEMA, newLookup.InternalTableName, newLookup.InternalViewName, initialColumns);
                    command.ExecuteNonQuery();
                    // No Clear is needed before these parameters, because the two DDL statements
                    // above ran without any.
                    command.CommandText = SqlGenerator.CreateLookup();
                    AddPubSetId(command.Parameters);
                    command.Parameters.Add(new OleDbParameter("@id", newLookup.Id));
                    // The operator is stored in symbolic form, which GetLookups reads back through
                    // ToComparisonOperator.
                    command.Parameters.Add(new OleDbParameter("@ComparisonOp", newLookup.ComparisonOperator.ToSymbolic()));
                    // The refresh type is stored, but GetLookups always reads lookups back with
                    // ManualRefresh.
                    command.Parameters.Add(new OleDbParameter("@RefreshType", newLookup.Source.RefreshType));
                    command.Parameters.Add(new OleDbParameter("@SourceType", newLookup.Source.Type));
                    command.Parameters.Add(new OleDbParameter("@Source", newLookup.Source.Text ?? (object)DBNull.Value));
                    command.Parameters.Add(new OleDbParameter("@Metadata", newLookup.Metadata == null ? (object)DBNull.Value : (object)newLookup.Metadata.ToXml()));
                    command.Parameters.Add(new OleDbParameter("@Notes", newLookup.Notes ?? (object)DBNull.Value));
                    command.ExecuteNonQuery();

                    transaction.Commit();
                }
                catch (OleDbException ex)
                {
                    if ((transaction != null) && (transaction.Connection != null))
                        transaction.Rollback();

                    Log.WriteException(ex);
                    throw;
                }
            }
        }
        /// <summary>
        /// Create a new Query
        /// </summary>
        /// <param name="newQuery">The new query.</param>
        internal override void CreateQuery(ConfigurationModel.ConfigQuery newQuery)
        {
            // Inserts the query master row in a transaction, then writes the formula row
            // separately through UpdateQuerySource. If that second write fails, the master row
            // stays, and readQueries reports the query with IsMissingInDatabase set.
            using (OleDbConnection connection = new OleDbConnection(this.ConnectionString))
            {
                connection.Open();

                OleDbTransaction transaction = connection.BeginTransaction();
                try
                {
                    using (OleDbCommand command = connection.CreateCommand())
                    {
                        command.Transaction = transaction;
                        command.CommandText = SqlGenerator.CreateQuery();
                        AddPubSetId(command.Parameters);
                        command.Parameters.Add(new OleDbParameter("@id", newQuery.Id));
                        // These parameters are added in placeholder order: publish set, id, source
                        // type, source, mappings, metadata, notes.
                        command.Parameters.AddWithValue("@sourceType", newQuery.Source.Type);
                        command.Parameters.AddWithValue("@source", newQuery.Source.Text ?? (object)DBNull.Value);
                        command.Parameters.AddWithValue("@columnMappings", newQuery.ColumnMappings ?? (object)DBNull.Value);
                        command.Parameters.Add(new OleDbParameter("@metadata", newQuery.Metadata == null ? (object)DBNull.Value : (object)newQuery.Metadata.ToXml()));
                        command.Parameters.AddWithValue("@notes", newQuery.Notes ?? (object)DBNull.Value);
                        command.ExecuteNonQuery();

                        // The commit runs inside the command's using block, after the single
                        // insert.
                        transaction.Commit();
                    }
                }
                catch (OleDbException ex)
                {
                    if ((transaction != null) && (transaction.Connection != null))
                        transaction.Rollback();

                    Log.WriteException(ex);
                    throw;
                }
            }

            // Because source for a query/runtime list is a formula, update it separately from Create().
            if ((newQuery.Source != null) && (!string.IsNullOrEmpty(newQuery.Source.Text)))
            {
                // The cast requires a ConfigQueryFormulaSource. A source with empty text writes no
                // formula row.
                this.UpdateQuerySource((ConfigurationModel.ConfigQueryFormulaSource)newQuery.Source);
            }
        }

        /// <summary>
        /// Inserts the option query master row in its own transaction, then stores the query's
        /// source through UpdateOptionQuerySource when its text is not empty.
        /// </summary>
        internal override void CreateOptionQuery(ConfigurationModel.ConfigOptionQuery newQuery)
        {
            using (var connection = new OleDbConnection(ConnectionString))
            {
                connection.Open();
                var transaction = connection.BeginTransaction();
                try
                {
                    using (var command = connection.CreateCommand())
                    {
                        command.Transaction = transaction;
                        command.CommandText = SqlGenerator.CreateOptionQuery();
                        AddPubSetId(command.Parameters);
                        command.Parameters.AddWithValue("@id", newQuery.Id);
                        // The query type is stored as its integer value, which readOptionQueries
                        // casts back to DynamicQuerySourceType.
                        command.Parameters.AddWithValue("@queryType", (int)newQuery.QueryType);
                        // The target option id is stored as given, without the empty-string check
                        // used for mappings and notes.
                        command.Parameters.AddWithValue("@optionId", newQuery.TargetOptionId);
                        // Empty column mappings and notes go through CheckEmptyString before they
                        // are stored.
                        command.Parameters.AddWithValue("@columnInfo", DbUtil.CheckEmptyString(newQuery.ColumnMappings));
                        command.Parameters.AddWithValue("@notes", DbUtil.CheckEmptyString(newQuery.Notes));
                        command.ExecuteNonQuery();
                        transaction.Commit();
                    }
                }
                catch (OleDbException ex)
                {
                    if (transaction?.Connection != null)
                        transaction.Rollback();
                    // The extra message marks the log entry as coming from option query creation.
                    Log.WriteException(ex, "Failed to create Option Query");
                    throw;
                }
            }
            // Because source for a query/runtime list is a formula, update it separately from Create().
            if (!string.IsNullOrEmpty(newQuery.Source?.Text))
            {
                // The source is cast to ConfigOptionQuerySource and written in a separate
                // transaction after the master row commits.
                UpdateOptionQuerySource((ConfigurationModel.ConfigOptionQuerySource)newQuery.Source);
            }
        }
        /// <summary>
        /// Inserts the inbound property query master row, including the caller's sequence number
        /// and enabled flag, then writes the source when it has text. CopyTable gets that sequence
        /// number from GetNextInboundPropQuerySeqNo.
        /// </summary>
        internal override void CreateInboundPropQuery(ConfigInboundPropQuery newQuery)
        {
            using (var connection = new OleDbConnection(ConnectionString))
            {
                connection.Open();
                var transaction = connection.BeginTransaction();
                try
                {
                    using (var command = connection.CreateCommand())
                    {
                        command.Transaction = transaction;
                        command.CommandText = SqlGenerator.CreateInboundPropQuery();
                        AddPubSetId(command.Parameters);
                        command.Parameters.AddWithValue("@id", newQuery.Id);
                        command.Parameters.AddWithValue("@queryType", (int)newQuery.QueryType);
                        // The sequence number is stored exactly as the model holds it. Nothing
                        // here checks it against other rows.
                        command.Parameters.AddWithValue("@seqNo", newQuery.SeqNo);
                        command.Parameters.AddWithValue("@isEnabled", newQuery.IsEnabled);
                        // Integration type, column info and notes all go through CheckEmptyString
                        // before they are stored.
                        command.Parameters.AddWithValue("@integrationType", DbUtil.CheckEmptyString(newQuery.IntegrationType));
                        command.Parameters.AddWithValue("@columnInfo", DbUtil.CheckEmptyString(newQuery.ColumnMappings));
                        command.Parameters.AddWithValue("@notes", DbUtil.CheckEmptyString(newQuery.Notes));
                        command.ExecuteNonQuery();
                        transaction.Commit();
                    }
                }
                catch (OleDbException ex)
                {
                    if (transaction?.Connection != null)
                        transaction.Rollback();
                    Log.WriteException(ex, "Failed to create Inbound Property Query");
                    throw;
                }
            }
            // Because source for a query/runtime list is a formula, update it separately from Create().
            if (!string.IsNullOrEmpty(newQuery.Source?.Text))
            {
                // The source is written after the master row commits, in its own transaction.
                UpdateInboundPropQuerySource((ConfigInboundPropQuerySource)newQuery.Source);
            }
        }
        /// <summary>
        /// Create a new Extension Query.
        /// </summary>
        /// <param name="newQuery">The new query.</param>
        internal override void CreateExtQuery(ConfigurationModel.ConfigExtQuery newQuery)
        {
            // Inserts the extension query master row with a placeholder query type, then writes
            // the real source through UpdateExtQuerySource.
            using (OleDbConnection connection = new OleDbConnection(this.ConnectionString))
            {
                connection.Open();
                OleDbTransaction transaction = connection.BeginTransaction();
                try
                {
                    using (var command = connection.CreateCommand())
                    {
                        command.Transaction = transaction;
                        command.CommandText = SqlGenerator.CreateExtensionQuery();
                        AddPubSetId(command.Parameters);
                        command.Parameters.Add(new OleDbParameter("@id", newQuery.Id));
                        // Extension queries are always created with query type 0. The real source
                        // type is written by UpdateExtQuerySource.
                        command.Parameters.AddWithValue("@queryType", 0);
                        // Column mappings and notes go through CheckEmptyString, as in the option
                        // and inbound property queries.
                        command.Parameters.AddWithValue("@columnInfo", DbUtil.CheckEmptyString(newQuery.ColumnMappings));
                        command.Parameters.AddWithValue("@notes", DbUtil.CheckEmptyString(newQuery.Notes));
                        command.ExecuteNonQuery();
                        transaction.Commit();
                    }
                }
                catch (OleDbException ex)
                {
                    if ((transaction != null) && (transaction.Connection != null))
                        transaction.Rollback();

                    Log.WriteException(ex);
                    throw;
                }
            }

            // Because source for an extension query is a formula, update it separately from Create().
            if ((newQuery.Source != null) && (!string.IsNullOrEmpty(newQuery.Source.Text)))
            {
                // The cast requires a ConfigExtQuerySource. With no source text the stored query
                // type stays at 0.
                UpdateExtQuerySource((ConfigurationModel.ConfigExtQuerySource)newQuery.Source);
            }
        }
        /// <summary>
        /// Gets the column metadata for a config table from the native location.
        /// </summary>
        /// <param name="configTable">A config table.</param>
        /// <returns></returns>
        internal override List<ConfigurationModel.ConfigTableColumnDef> GetColumnDefs(ConfigurationModel.ConfigTableBase configTable)
        {
            // Reads the columns of the table's view, not of its table, and marks each one that
            // appears in the table's index. Every ConfigTableColumnDef built here is an existing
            // column.
            List<ConfigurationModel.ConfigTableColumnDef> columnDefs = new List<ConfigurationModel.ConfigTableColumnDef>();
            using (OleDbConnection connection = new OleDbConnection(this.ConnectionString))
            {
                connection.Open();

                // GetIndexColumns opens a separate connection and reads the index of the internal
                // table. It returns null when there is no index.
                string indexColumns = GetIndexColumns(configTable);
                // Index columns come as one comma-separated string. They are trimmed so they
                // compare exactly against the column names.
                string[] indexes = String.IsNullOrEmpty(indexColumns) ? null : indexColumns.Split(',');
                // For "Width, Height" the array becomes ["Width", "Height"] after trimming. A null
                // array is left alone.
                RemoveWhitespace(indexes);

                // The object name is the schema-qualified view, such as "[dbo].[ViewName]", which
                // the ColumnDefinition select receives as one parameter.
                String tableName = String.Format("{0}.[{1}]", TABLE_SCHEMA, configTable.InternalViewName);
                using (var command = new OleDbCommand(SqlGenerator.ColumnDefinition(), connection))
                {
                    command.Parameters.AddWithValue("@objectName", tableName);
                    using (var rs = command.ExecuteReader())
                    {
                        while (rs.Read())
                        {
                            string columnName = rs.GetString(0);
                            // The system type name in column 1 and the 16-bit value in column 2
                            // are passed to GetConfigDataTypeFromSystemTypeId to get the config
                            // data type.
                            ConfigDataType datatype = DatabaseHelpers.SqlCommon.GetConfigDataTypeFromSystemTypeId(rs.GetString(1), rs.GetInt16(2));
                            
                            // SeqNo is a reserved system column, whatever its SQL type.
                            if (columnName == "SeqNo") { datatype = ConfigDataType.Reserved; }
                            // A column is an index column when its trimmed name equals one of the
                            // index entries exactly, including case. With no index every column
                            // gets false.
                            ConfigurationModel.ConfigTableColumnDef currentColumnDef = ConfigurationModel.ConfigTableColumnDef.GetForExisting(configTable.TableType, columnName, datatype, indexes != null && Array.Exists(indexes, s => s.Equals(columnName.Trim())));
                            columnDefs.Add(currentColumnDef);

                        }
                    }
                }
                return columnDefs;
            }

        }

        /// <summary>
        /// Updates a column in a config table.
        /// </summary>
        /// <param name="table">The config table to update.</param>
        /// <param name="updatedColumnDef">The updated column.</param>
        internal override void UpdateColumn(ConfigurationModel.ConfigTableBase table, ConfigurationModel.ConfigTableColumnDef updatedColumnDef)
        {
            // Reloads the current column list from the database, merges in the single change, and
            // hands the whole list to UpdateSchema. That call then works out the drops, renames,
            // alters and adds.
            var columns = this.GetColumnDefs(table);
            if (updatedColumnDef.IsNew)
            {
                // A new column is appended, so it comes after the existing columns in the index
                // order and in the rebuilt view.
                columns.Add(updatedColumnDef);
            }
            else
            {
                // Existing columns are matched by InitialName, so a column being renamed is still
                // found under its current table name.
                var i = columns.FindIndex(c => c.Name == updatedColumnDef.InitialName);
                // No current column has the definition's InitialName, so there is nothing to
                // replace.
                if (i < 0) { throw new ArgumentException("Updated column does not exist in current table"); }
                columns[i] = updatedColumnDef;
            }

            // UpdateSchema receives every current column, changed or not, because it rebuilds the
            // view and the index from the full list.
            UpdateSchema(table, columns);
        }

        /// <summary>
        /// Updates the columns of an existing table using supplied column definitions.
        /// </summary>
        /// <param name="table">The config table to update.</param>
        /// <param name="newColumnDefs">The column definitions.</param>
        internal override void UpdateSchema(ConfigurationModel.ConfigTableBase table, List<ConfigurationModel.ConfigTableColumnDef> newColumnDefs)
        {
            // Applies a full column list to an existing table in one transaction. It drops the
            // view and, when needed, the index; drops deleted columns; renames and alters modified
            // ones; adds new ones; then recreates the index and the view. For lookups it also
            // fixes the CatPropLookup rows for changed index columns. A list's lang table gets the
            // same drops, renames and adds.
            ConfigurationModel.ConfigListLang langTable = null;
            if (table is ConfigurationModel.ConfigList)
                langTable = ((ConfigurationModel.ConfigList)table).GetLangTable();
            // Lang table changes are made only for a list whose lang table already has a schema.
            bool hasLangTableSchema = (langTable != null && langTable.HasSchema());

            // Collects "[Name]" for each surviving index column, joined by commas. It becomes the
            // column list of the index created near the end.
            var index = new DelimitedString(",");
            var deleted = new List<ConfigurationModel.ConfigTableColumnDef>();
            var added = new List<ConfigurationModel.ConfigTableColumnDef>();
            var modified = new List<ConfigurationModel.ConfigTableColumnDef>();
            // Set when any deleted, added or modified column touches the index. It controls both
            // the index drop and the index rebuild.
            var anyKeyChanged = false;

            // Each column lands in at most one of deleted, added or modified. Unchanged existing
            // columns land in none, but they stay in newColumnDefs for the view and the index.
            foreach (var col in newColumnDefs)
            {
                if (col.IsMarkedForDeletion)
                {
                    deleted.Add(col);
                    // A change to any key column, whether deleted, added or modified, forces the
                    // index to be dropped and recreated.
                    anyKeyChanged |= col.IsIndex;
                }
                else
                {
                    // Validation runs only for surviving columns, before any database work, so an
                    // invalid column stops the update with nothing changed.
                    col.Validate(true);
                    if (col.IsNew) { added.Add(col); anyKeyChanged |= col.IsIndex; }
                    if (!col.IsNew)
                    {
                        // Only an index, name or type change counts as a modification. Other
                        // changes to an existing column cause no statement here.
                        if (col.IsIndexChanged || col.IsRenamed || col.IsTypeChanged)
                        {
                            modified.Add(col);
                            // A column that just stopped being an index has IsIndex false but
                            // IsIndexChanged true, so it still forces the index to be rebuilt.
                            anyKeyChanged |= col.IsIndex || col.IsIndexChanged;
                        }
                    }
                    // The index columns are appended in the order of newColumnDefs, and that order
                    // becomes the column order of the rebuilt index.
                    if (col.IsIndex && !col.IsMarkedForDeletion)
                    {
                        index.Append(string.Format("[{0}]", col.Name));
                    }
                }
            }

            // The transaction is declared outside the using block, so the catch can roll it back
            // whatever step throws. The catch handles every Exception here, not only
            // OleDbException.
            OleDbTransaction transaction = null;
            // The current index column list is read on its own connection before the transaction.
            // It only decides whether an index exists to be dropped.
            String previousIndexColumns = GetIndexColumns(table);
            try
            {
                using (OleDbConnection connection = new OleDbConnection(this.ConnectionString))
                {
                    connection.Open();
                    // We need to find out what Lookups are using this table *before* we change the columns.
                    // This is because we change the id of config columns that are no longer indexes, making it impossible to find them afterwards.
                    var previousLookupUsages = getLookupUsages(connection, table);

                    // The transaction starts after the lookup usages are read, so every change
                    // below is committed or rolled back as one unit.
                    transaction = connection.BeginTransaction();

                    // The view is dropped first because it selects the table's columns. It is
                    // rebuilt from the new column definitions after all the ALTERs have run.
                    using (var command = SqlGenerator.GetCommand_DropView(connection, table.InternalViewName))
                    {
                        command.Transaction = transaction;
                        command.ExecuteNonQuery();
                    }

                    // The index is dropped only when some key column changes and an index already
                    // exists. Dropping an index that does not exist would fail the whole
                    // transaction.
                    if (anyKeyChanged && !String.IsNullOrEmpty(previousIndexColumns))
                    {
                        // The index name follows dropKeyStatement's idx_ rule for the current
                        // internal table name.
                        exec(connection, transaction, string.Format(dropKeyStatement, TABLE_SCHEMA, table.InternalTableName));
                    }

                    // Deleted columns are dropped before renames and adds, so a new column may
                    // reuse the name of a deleted one.
                    if (deleted.Count > 0)
                    {
                        using (var command = connection.CreateCommand())
                        {
                            command.Transaction = transaction;
                            foreach (ConfigurationModel.ConfigTableColumnDef col in deleted)
                            {
                                // InitialName is used because it is the column's name in the
                                // database before any rename in this update.
                                command.CommandText = String.Format(dropColumnStatement, TABLE_SCHEMA, table.InternalTableName, col.InitialName);
                                command.ExecuteNonQuery();
                                // The lang table is checked for the column on this connection,
                                // inside the transaction. The lang table may not have
                                // every base column.
                                if (hasLangTableSchema && columnExistsInTable(connection, transaction, langTable.InternalTableName, col.InitialName))
                                {
                                    // The same statement drops the lang table's copy of the
                                    // column, when that copy exists.
                                    command.CommandText = String.Format(dropColumnStatement, TABLE_SCHEMA, langTable.InternalTableName, col.InitialName);
                                    command.ExecuteNonQuery();
                                }
                                // Deleted columns are removed from the list passed in by the
                                // caller, so that the view created later, and the CatPropLookup
                                // loops, see only the surviving columns.
                                newColumnDefs.Remove(col);
                            }
                        }
                        using (var command = connection.CreateCommand())
                        {
                            command.Transaction = transaction;
                            // The names are quoted and joined by hand into an IN list and are not
                            // sent as parameters. A name that contains a quote would break this
                            // statement.
                            var cols = deleted.Select(col => string.Format("'{0}'", col.OriginalName));
                            // Catalog property references to the deleted columns are set to null
                            // for this table, limited by publish set, table type and table id.
                            command.CommandText = SqlGenerator.UpdateCatPropColumnRefToNull(DelimitedString.Build(cols, ","));
                            command.Parameters.AddWithValue("@publishSetId", table.PublishSetIdent.PublishSetId);
                            // The source type is the enum's name, such as "Lookup" or "List",
                            // which matches how catalog property rows name their source table
                            // type.
                            command.Parameters.AddWithValue("@sourceType", table.TableType.ToString());
                            command.Parameters.AddWithValue("@sourceName", table.Id);
                            command.ExecuteNonQuery();
                        }
                    }

                    // The Where filter keeps only modified columns that are not marked for
                    // deletion. Renames run before the ALTER below, so the ALTER's column DDL uses
                    // the new name.
                    foreach (var col in modified.Where(c => (c.IsMarkedForDeletion == false)))
                    {
                        if (col.IsRenamed)
                        {
                            // GetCommand_RenameColumn takes the whole column definition and builds
                            // the rename from it.
                            using (var command = SqlGenerator.GetCommand_RenameColumn(connection, TABLE_SCHEMA, table.InternalTableName, col))
                            {
                                command.Transaction = transaction;
                                command.ExecuteNonQuery();
                            }

                            // The list value column has no copy in the lang table, so it is not
                            // renamed there.
                            if (hasLangTableSchema && (!col.SpecialColumn.HasFlag(SpecialColumnFlags.ListValue)))
                            {
                                // The lang table's copy of the column is renamed the same way,
                                // inside the same transaction.
                                using (var command = SqlGenerator.GetCommand_RenameColumn(connection, TABLE_SCHEMA, langTable.InternalTableName, col))
                                {
                                    command.Transaction = transaction;
                                    command.ExecuteNonQuery();
                                }
                            }
                        }

                        // Catalog property references are updated from OriginalName to the
                        // column's current Name for every modified column, not only renamed ones.
                        using (var command = connection.CreateCommand())
                        {
                            command.Transaction = transaction;
                            command.CommandText = SqlGenerator.RenameCatPropColumnRef();
                            command.Parameters.AddWithValue("@newColumnName", col.Name);
                            command.Parameters.AddWithValue("@publishSetId", table.PublishSetIdent.PublishSetId);
                            command.Parameters.AddWithValue("@sourceType", table.TableType.ToString());
                            command.Parameters.AddWithValue("@sourceName", table.Id);
                            command.Parameters.AddWithValue("@oldColumnName", col.OriginalName);
                            command.ExecuteNonQuery();
                        }

                        // Before an existing column can take part in the index, its NULLs are
                        // filled with the type's default value.
                        if (col.IsIndex && !col.IsNew)
                        {
                            // NULLs are replaced before the ALTER, so the column can take its
                            // non-null index definition without failing on existing rows.
                            exec(connection, transaction, String.Format(defaultValues, TABLE_SCHEMA, table.InternalTableName, col.Name, DatabaseHelpers.SqlCommon.GetDefaultValue(col.DataType)));
                        }

                        // Only type and index changes need an ALTER. A rename alone is finished by
                        // the rename command above.
                        if ((col.IsTypeChanged) || (col.IsIndexChanged))
                        {
                            // A new column is never ALTERed here, since it does not exist until
                            // the add step below.
                            if (!col.IsNew)
                            {
                                // Both conversion parts are empty unless the column becomes Text
                                // with the MMDDYYYY_HHMMSS format.
                                var beforeConversion = getBeforeConversion(table, col);
                                var afterConversion = getAfterConversion(table, col);
                                // The DROP TABLE is added only when the before part created #Temp.
                                var cleanupStament = string.IsNullOrEmpty(beforeConversion) ? String.Empty : dropTempTable;

                                // The statement is composed as before-conversion + ALTER COLUMN +
                                // after-conversion + cleanup and run as one batch. When the target
                                // is Text with the MM/DD/YYYY HH:MM:SS format, the prior values
                                // are first copied into #Temp, the column is altered, and then the
                                // text is rebuilt from #Temp. Both halves are empty otherwise, so
                                // only the ALTER runs. The cleanup is added only when the before
                                // part is non-empty, because #Temp exists only then.
                                exec(connection,transaction, string.Format(beforeConversion + alterTableStatement + afterConversion + cleanupStament, TABLE_SCHEMA, table.InternalTableName, SqlGenerator.GetColumnDdl(col,false)));
                            }
                        }
                    }

                    using (OleDbCommand command = connection.CreateCommand())
                    {
                        command.Transaction = transaction;
                        foreach (ConfigurationModel.ConfigTableColumnDef col in added)
                        {
                            // Each new column is added with GetColumnDdl(col, true). The later
                            // ALTER for index columns uses false.
                            command.CommandText = String.Format(addColumnStatement, TABLE_SCHEMA, table.InternalTableName, SqlGenerator.GetColumnDdl(col,true));
                            command.ExecuteNonQuery();
                            if (hasLangTableSchema)
                            {
                                // The lang table gets the same column definition. The default fill
                                // and the ALTER below run only on the main table.
                                command.CommandText = String.Format(addColumnStatement, TABLE_SCHEMA, langTable.InternalTableName, SqlGenerator.GetColumnDdl(col,true));
                                command.ExecuteNonQuery();
                            }


                            // A new index column is added as nullable, filled with defaults, and
                            // then altered to its non-null definition, because existing rows would
                            // otherwise block the constraint.
                            if (col.IsIndex)
                            {
                                // Rows that already exist get the type's default value in the new
                                // index column.
                                command.CommandText = String.Format(defaultValues, TABLE_SCHEMA, table.InternalTableName, col.Name, DatabaseHelpers.SqlCommon.GetDefaultValue(col.DataType));
                                command.ExecuteNonQuery();

                                // The column is then altered to its final definition,
                                // GetColumnDdl(col, false), now that no NULLs remain.
                                command.CommandText = String.Format(alterTableStatement, TABLE_SCHEMA, table.InternalTableName, SqlGenerator.GetColumnDdl(col,false));
                                command.ExecuteNonQuery();
                            }
                        }
                    }


                    // The index is rebuilt only from the columns that remain indexed. If no
                    // columns remain indexed, no index is created.
                    if (anyKeyChanged && (!String.IsNullOrEmpty(index.ToString())))
                    {
                        // The index is rebuilt from the comma-joined list, so with index columns A
                        // and C the statement creates idx on ([A],[C]).
                        exec(connection, transaction, String.Format(createKeyStatement, TABLE_SCHEMA, table.InternalTableName, index));
                    }
                    // The view is always rebuilt, from newColumnDefs with the deleted columns
                    // already removed, so it matches the altered table.
                    exec(connection, transaction, SqlGenerator.CreateView(TABLE_SCHEMA, table.InternalTableName, table.InternalViewName, newColumnDefs));

                    // When Lookup columns are added, deleted, or changed, their fingerprints change, so old records in and new records to CatPropLookup must be computed and updated
                    if (previousLookupUsages.Count > 0)
                    {
                        // Delete records in CatPropLookup AND update any CatProp record for changed index columns that will not change record count (rename; indexed/non indexed)
                        foreach (ConfigurationModel.ConfigTableColumnDef indexCol in newColumnDefs.Concat(deleted).Where(c => (c.IsIndex && c.IsMarkedForDeletion) || (!c.IsIndex && c.IsIndexChanged)))
                        {
                            using (var command = connection.CreateCommand())
                            {
                                command.Transaction = transaction;
                                command.CommandText = SqlGenerator.DeleteFromCatPropLookup();
                                command.Parameters.AddWithValue("@publishSetId", table.PublishSetIdent.PublishSetId);
                                command.Parameters.AddWithValue("@lookupId", table.Id);
                                // CatPropLookup rows are matched by publish set, lookup id and
                                // index column name, so every usage of that column for this lookup
                                // is removed.
                                command.Parameters.AddWithValue("@indexColumnName", indexCol.Name);
                                command.ExecuteNonQuery();
                            }
                        }
                        // Insert records in CatPropLookup for the new Index columns
                        {
                            // seqNo counts every surviving index column in order, not only the
                            // ones inserted, so the positions match the column order of the index.
                            int seqNo = 0;
                            // Columns that are still index columns, in newColumnDefs order, which
                            // is the same order used for the index.
                            var newIndexColumns = newColumnDefs.Where(c => c.IsIndex);
                            foreach (ConfigurationModel.ConfigTableColumnDef indexCol in newIndexColumns)
                            {
                                // With index columns A (unchanged) then C (new), A gets seqNo 1
                                // and C gets seqNo 2. A's rows are updated, and one row is
                                // inserted for C per usage.
                                seqNo++;
                                // New or newly indexed columns get one CatPropLookup row for each
                                // prior usage. The other index columns keep their rows and only
                                // have their name and sequence updated.
                                if (indexCol.IsNew || indexCol.IsIndexChanged)
                                {
                                    foreach (LookupUsage lookupUsage in previousLookupUsages)
                                    {
                                        using (var command = connection.CreateCommand())
                                        {
                                            command.Transaction = transaction;
                                            command.CommandText = SqlGenerator.InsertIntoCatPropLookup();
                                            // The insert uses each usage's own publish set id,
                                            // taken from the CT_CatProp read, not the table's
                                            // publish set.
                                            command.Parameters.AddWithValue("@publishSetId", lookupUsage.PublishSetId);
                                            command.Parameters.AddWithValue("@catId", lookupUsage.CatId);
                                            command.Parameters.AddWithValue("@propId", lookupUsage.PropId);
                                            command.Parameters.AddWithValue("@indexColumnName", indexCol.Name);
                                            command.Parameters.AddWithValue("@seqNo", seqNo);
                                            command.ExecuteNonQuery();

                                        }
                                    }

                                }
                                else
                                {
                                    using (var command = connection.CreateCommand())
                                    {
                                        command.Transaction = transaction;
                                        // Existing rows are found by OriginalName and given the
                                        // current name and position. This covers a renamed index
                                        // column.
                                        command.CommandText = SqlGenerator.UpdateCatPropLookup();
                                        command.Parameters.AddWithValue("@indexColumnName", indexCol.Name);
                                        command.Parameters.AddWithValue("@seqNo", seqNo);
                                        command.Parameters.AddWithValue("@publishSetId", table.PublishSetIdent.PublishSetId);
                                        command.Parameters.AddWithValue("@lookupId", table.Id);
                                        command.Parameters.AddWithValue("@origIndexColumnName", indexCol.OriginalName);
                                        command.ExecuteNonQuery();
                                    }
                                }
                            }

                        }
                    }
                    // Everything above, from the view drop to the CatPropLookup rows, is stored
                    // only by this commit.
                    transaction.Commit();
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a UserNotifyException or one from Validate, reaches
                // this rollback.
                if ((transaction != null) && (transaction.Connection != null))
                    transaction.Rollback();

                Log.WriteException(ex);
                throw;
            }
        }

        /// <summary>
        /// Runs on the caller's connection and transaction, so it sees columns dropped or added
        /// earlier in the same transaction. Object_ID resolves the bare table name in the caller's
        /// default schema.
        /// </summary>
        private static bool columnExistsInTable(OleDbConnection connection, OleDbTransaction transaction, string tableName, string columnName)
        {
            using (OleDbCommand command = connection.CreateCommand())
            {
                command.Transaction = transaction;
                command.CommandText = "SELECT COUNT(*) FROM sys.columns WHERE Name = ? AND Object_ID = Object_ID(?)";
                command.Parameters.AddWithValue("@columnName", columnName ?? string.Empty);
                command.Parameters.AddWithValue("@tableName", tableName ?? string.Empty);
                // COUNT(*) returns an int in SQL Server, so the unboxing cast holds. Any count
                // above zero means the column exists.
                return (int)command.ExecuteScalar() > 0;
            }
        }

        /// <summary>
        /// Runs the same sys.columns check as columnExistsInTable, but opens its own connection
        /// from the given string and uses no transaction.
        /// </summary>
        static bool doesColumnExistInMSSQLTable(string connectionString, string tableName, string columnName)
        {
           
            string query = "SELECT COUNT(*) FROM sys.columns " +
                           "WHERE Name = ? AND Object_ID = Object_ID(?)";

            using (OleDbConnection connection = new OleDbConnection(connectionString))
            {
                connection.Open();
                using (OleDbCommand command = new OleDbCommand(query, connection))
                {
                    command.Parameters.AddWithValue("@columnName", columnName ?? string.Empty);
                    command.Parameters.AddWithValue("@tableName", tableName ?? string.Empty);
                    // The parameters are positional and bound in order: name, then object id. Null
                    // inputs become empty strings, which match nothing.
                    int count = (int)command.ExecuteScalar();
                    return count > 0;
                }
            }
        }

        /// <summary>
        /// Lists every catalog property that uses the given lookup, as publish set, category and
        /// property ids. UpdateSchema reads this before changing columns, and Delete reads it
        /// before removing CatPropLookup rows.
        /// </summary>
        private static List<LookupUsage> getLookupUsages(OleDbConnection dbConn, ConfigurationModel.ConfigTableBase table, OleDbTransaction trans = null)
        {
            var usages = new List<LookupUsage>();
            // Only lookups have CatProp usages here. For other table types the list is empty.
            if (table is ConfigurationModel.ConfigLookup) // Update any CatProp record using this Lookup, which will change record count (index added/deleted)
            {
                // The optional transaction lets Delete read inside its own transaction.
                // UpdateSchema calls this before it begins one.
                using (var command = dbConn.CreateCommand())
                {
                    if (trans != null)
                        command.Transaction = trans;

                    // Matches CT_CatProp rows whose Source is 'Lookup' and whose V1 is the lookup
                    // id. Rows of every publish set match, and each usage carries its own
                    // PublishSetID.
                    command.CommandText = "SELECT PublishSetID, CatID, PropID FROM dbo.CT_CatProp WHERE Source = N'Lookup' AND V1 = ?";
                    command.Parameters.AddWithValue("@lookupId", table.Id);

                    using (var rs = command.ExecuteReader())
                    {
                        while (rs.Read())
                        {
                            // PublishSetID is read as Int32, and CatID and PropID as non-NULL
                            // strings.
                            usages.Add(new LookupUsage(rs.GetInt32(0), rs.GetString(1), rs.GetString(2)));
                        }
                    }
                }
            }
            return usages;
        }


        /// <summary>
        /// Runs one statement on the given connection within the given transaction. It is used for
        /// the generated DDL strings in UpdateSchema.
        /// </summary>
        private void exec(OleDbConnection cn, OleDbTransaction trans, string sql)
        {
            using (var command = cn.CreateCommand())
            {
                command.Transaction = trans;
                command.CommandText = sql;
                command.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Returns the statement that copies a column into #Temp before it is altered. It is empty
        /// unless the target type is Text with the MMDDYYYY_HHMMSS format. The column's current
        /// Name goes into the copy.
        /// </summary>
        private string getBeforeConversion(ConfigurationModel.ConfigTableBase table, ConfigurationModel.ConfigTableColumnDef modifiedColumn)
        {
            string returnStatement = string.Empty;
            // The conversion format is read from the column definition. Only MMDDYYYY_HHMMSS has a
            // conversion statement here.
            var conversionFormat = modifiedColumn.DataTypeConversionFormat;

            // copy date time column data to #temp before being altered since we lose formatting.
            if (modifiedColumn.DataType == ConfigDataType.Text)
            {
                var sb = new System.Text.StringBuilder();
                if (conversionFormat == DataTypeConversionFormat.MMDDYYYY_HHMMSS)
                {
                    // The copy statement is formatted with the schema, the internal table and the
                    // column's Name.
                    sb.Append(String.Format(copyDateTimeColumnToTemp, TABLE_SCHEMA, table.InternalTableName, modifiedColumn.Name));
                }
                
                returnStatement = sb.ToString();
            }
            return returnStatement;
        }


        /// <summary>
        /// Returns the UPDATE that rebuilds the Text values from #Temp. It has the same condition
        /// as getBeforeConversion, so #Temp exists whenever this is non-empty.
        /// </summary>
        private string getAfterConversion(ConfigurationModel.ConfigTableBase table, ConfigurationModel.ConfigTableColumnDef modifiedColumn)
        {
            string returnStatement = string.Empty;
            var conversionFormat = modifiedColumn.DataTypeConversionFormat;

            if (modifiedColumn.DataType == ConfigDataType.Text)
            {
                var sb = new System.Text.StringBuilder();
                if (conversionFormat == DataTypeConversionFormat.MMDDYYYY_HHMMSS)
                {
                    // The update uses the new Name, because by the time this part of the batch
                    // runs the column has already been renamed.
                    sb.Append(String.Format(convert_MMDDYY_HHMMSS_Statement, TABLE_SCHEMA, table.InternalTableName, modifiedColumn.Name));

                }

                returnStatement = sb.ToString();
            }

            return returnStatement;
        }
        /// <summary>
        /// Gets data for the specified table from the database.
        /// </summary>
        /// <param name="table">The config table.</param>
        /// <param name="filters">The filters to apply to the grid.</param>
        /// <returns></returns>
        internal override DataTable GetData(ConfigurationModel.DesignableTableBase table, IEnumerable<ConfigurationModel.TableViewFilter> filters = null)
        {
            // Fills a DataTable for the grid from a list, lookup or lang table. Any other table
            // type returns null without opening a connection. Lists and lookups get an ORDER BY
            // clause.
            DataTable dataTable;

            string[] idxCols = null;
            switch (table.TableType)
            {
                case ConfigurationModel.ConfigTableType.Lookup:
                    // Only lookups need their index column names, for the ORDER BY below. idxCols
                    // stays null for every other type and is read only in the lookup branch.
                    idxCols = table.GetColumnDefs().Where(c => c.IsIndex).Select(c => c.Name).ToArray();
                    dataTable = new ConfigurationModel.ConfigTableBaseDataTable(table.Id);
                    break;
                case ConfigurationModel.ConfigTableType.List:
                    dataTable = new ConfigurationModel.ConfigListDataTable(table.Id);
                    break;
                case ConfigurationModel.ConfigTableType.Localization:
                    dataTable = new ConfigurationModel.ConfigLangDataTable(table.Id);
                    break;
                default:
                    // Queries and other formula-backed types have no grid data, so null is
                    // returned.
                    return null;
            }

            using (OleDbConnection connection = new OleDbConnection(this.ConnectionString))
            {
                ConfigurationModel.ConfigTableBase configTable = table as ConfigurationModel.ConfigTableBase;
                ConfigurationModel.ConfigLang langTable = table as ConfigurationModel.ConfigLang;
                connection.Open();
                // A config table is read through its view. A lang table is not a ConfigTableBase
                // and is read from its InternalTableName.
                String objectName = String.Format("{0}.[{1}]", TABLE_SCHEMA, configTable == null ? table.InternalTableName : configTable.InternalViewName);
                // Lang tables build their select over every loaded language and apply the filters.
                // Other tables select from their view, or from the table when the object is not a
                // config table.
                string selectStatement = langTable == null ? SqlGenerator.GetSelectStatementForTable(this.ConnectionString, objectName) : SqlGenerator.GetSelectStatementForLangTable(langTable, this.LoadLanguages().Select(l => l.LangId), filters);
                if (table.TableType == ConfigurationModel.ConfigTableType.List)
                {
                    ConfigurationModel.DerivedList derivedList = table as ConfigurationModel.DerivedList;
                    // Derived lists that are not Text sort values with a cast, so dates and
                    // numbers sort by value and not as strings. Other list types sort as text
                    // after SeqNo.
                    if(derivedList != null && derivedList.SoftValueType != ConfigDataType.Text)
                    {
                        switch (derivedList.SoftValueType)
                        {
                            case ConfigDataType.DateTime:
                                // For value column "Val" the clause is " ORDER BY [SeqNo],
                                // CAST([Val] AS DATETIME)". A non-Text derived type other than
                                // DateTime or Number gets no ORDER BY.
                                selectStatement += string.Format(" ORDER BY [{0}], CAST([{1}] AS DATETIME)", "SeqNo", ((ConfigurationModel.ConfigList)table).ValueColumnName);
                                break;
                            case ConfigDataType.Number:
                                selectStatement += string.Format(" ORDER BY [{0}], CAST([{1}] AS NUMERIC)", "SeqNo", ((ConfigurationModel.ConfigList)table).ValueColumnName);
                                break;

                        }
                    }
                    else
                    {
                        // Text derived lists and all other lists sort by SeqNo, then by the value
                        // column as stored.
                        selectStatement += string.Format(" ORDER BY [{0}], [{1}]", "SeqNo", ((ConfigurationModel.ConfigList)table).ValueColumnName);
                    }
                }
                else if (table.TableType == ConfigurationModel.ConfigTableType.Lookup)
                {
                    // Lookups sort by their index columns in order. With no index columns they are
                    // left unsorted.
                    if (idxCols.Length > 0)
                    {
                        // For index columns A and B this appends " ORDER BY [A], [B]".
                        selectStatement += " ORDER BY " + String.Join(", ", idxCols.Select(c => "[" + c + "]"));
                    }
                }

                using (OleDbDataAdapter adapter = new OleDbDataAdapter(selectStatement, connection))
                {
                    // AddWithKey brings in the primary key, so the grid can track rows for the
                    // later adapter update.
                    adapter.MissingSchemaAction = MissingSchemaAction.AddWithKey;
                    // Fill creates the columns and key from the select's schema and loads all
                    // rows.
                    adapter.Fill(dataTable);
                }
            }
            return dataTable;
        }

        /// <summary>
        /// Saves the DataTable for the specified table to the database.
        /// </summary>
        /// <param name="table">The config table.</param>
        /// <param name="data">The data to save.</param>
        /// <remarks>
        /// Warning!  The DataTable may have been created with a different version of the design model.
        /// </remarks>
        internal override void SaveData(ConfigurationModel.DesignableTableBase table, DataTable data)
        {
            // Config tables are written through a command builder. Lang tables go through the
            // language helper and are then cleaned up.
            var configTable = table as ConfigurationModel.ConfigTableBase;
            var langTable = table as ConfigurationModel.ConfigLang;

            if (configTable != null)
            {
                this.writeDataTableToView(configTable, data);
            }
            else if (langTable != null)
            {
                var stringsTable = langTable as ConfigurationModel.ConfigLangStrings;
                DataRow[] modifiedRows = null;
                if (stringsTable != null)
                {
                    // Capture the modified strings table rows before we merge them into the generalized langTable.
                    modifiedRows = data.AsEnumerable().Where(r => r.RowState == DataRowState.Modified || r.RowState == DataRowState.Added).ToArray();
                    // Push any modifications to the string table into the lang table.
                    this.writeDataTableToStringsTable(stringsTable, data);
                }

                // The captured rows tell the lang table writer which rows changed, since their
                // RowState has already been reset by the strings table write.
                this.writeDataTableToLangTable(langTable, data, modifiedRows);
                // After the write, rows left holding only nulls are removed, and for strings the
                // unused string rows are culled.
                this.deleteLangTableNulls(langTable);
                if (stringsTable != null)
                {
                    this.cullStringLang(stringsTable);
                }
            }
        }

        /// <summary>
        /// Clears the DataTable for the specified table in the database.
        /// </summary>
        /// <param name="table">The config table.</param>
        internal override void ClearData(ConfigurationModel.DesignableTableBase table)
        {
            using (OleDbConnection connection = new OleDbConnection(this.ConnectionString))
            {
                connection.Open();
                // Deletes every row of the internal table in one statement, on its own connection
                // and without a transaction. The master record and the view are left in place.
                using (OleDbCommand command = new OleDbCommand(SqlGenerator.GetDeleteStatementForTable(String.Format("{0}.[{1}]", TABLE_SCHEMA, table.InternalTableName)), connection))
                {
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// With flags References|View: toFind References gives (flags &amp; References) ==
        /// References, which is true; toFind Table gives 0, which is false.
        /// </summary>
        private bool isSet(DeleteTableAction toFind, DeleteTableAction flags)
        {
            // True only when every bit of toFind is present in flags.
            return toFind == (flags & toFind);
        }

        /// <summary>
        /// Deletes a config table from the database.
        /// </summary>
        /// <param name="table">The config table.</param>
        /// <param name="action">Specifies how much of the table to delete.</param>
        internal override void Delete(ConfigurationModel.DesignableTableBase table, DeleteTableAction action)
        {
            // Removes the parts of a table chosen by action, all in one transaction: references
            // first, then the view, the table, and the master record. configTable is null for lang
            // tables, which skips every step except the table drop.
            var configTable = table as ConfigurationModel.ConfigTableBase;

            using (OleDbConnection connection = new OleDbConnection(this.ConnectionString))
            {
                connection.Open();

                OleDbTransaction transaction = connection.BeginTransaction();
                try
                {
                    // For a lookup, the CatPropLookup rows of each catalog property that uses it
                    // are deleted before anything else.
                    if (isSet(DeleteTableAction.References, action) && table.TableType == ConfigurationModel.ConfigTableType.Lookup)
                    {
                        var usages = getLookupUsages(connection, configTable, transaction);
                        foreach (LookupUsage usage in usages)
                        {
                            using (var command = connection.CreateCommand())
                            {
                                command.Transaction = transaction;
                                command.CommandText = SqlGenerator.DeleteUsagesFromCatPropLookup();
                                command.Parameters.AddWithValue("@publishSetId", usage.PublishSetId);
                                command.Parameters.AddWithValue("@catId", usage.CatId);
                                command.Parameters.AddWithValue("@propId", usage.PropId);
                                command.ExecuteNonQuery();
                            }
                        }
                    }

                    // For an extension query, category and series category references to the query
                    // are set to null.
                    if ((configTable != null) && isSet(DeleteTableAction.References, action) && table.TableType == ConfigurationModel.ConfigTableType.ExtensionQuery)
                    {
                        using (var command = connection.CreateCommand())
                        {
                            command.Transaction = transaction;
                            command.CommandText = SqlGenerator.UpdateCategoryQueryRefToNull();
                            command.Parameters.AddWithValue("@publishSetId", configTable.PublishSetIdent.PublishSetId);
                            command.Parameters.AddWithValue("@queryId", configTable.Id);
                            command.ExecuteNonQuery();
                        }
                        using (var command = connection.CreateCommand())
                        {
                            command.Transaction = transaction;
                            command.CommandText = SqlGenerator.UpdateSeriesCatQueryRefToNull();
                            command.Parameters.AddWithValue("@publishSetId", configTable.PublishSetIdent.PublishSetId);
                            command.Parameters.AddWithValue("@queryId", configTable.Id);
                            command.ExecuteNonQuery();
                        }
                    }
                    else if ((configTable != null) && isSet(DeleteTableAction.References, action) && table.TableType == ConfigurationModel.ConfigTableType.OptionQuery)
                    {
                        // Option query references are cleared by a helper that opens its own
                        // connection. This step is not part of this transaction and is not undone
                        // if a later step fails.
                        TemplateHelper.ChangeTemplate(ConnectionString, "OptionQuery", table.Id, string.Empty, true);
                    }
                    else if ((configTable != null) && isSet(DeleteTableAction.References, action))
                    {
                        // Every other config table type, lookups included, has its catalog
                        // property references set to null for its type and id.
                        using (var command = connection.CreateCommand())
                        {
                            command.Transaction = transaction;
                            command.CommandText = SqlGenerator.UpdateCatPropTableRefToNull();
                            command.Parameters.AddWithValue("@publishSetId", configTable.PublishSetIdent.PublishSetId);
                            command.Parameters.AddWithValue("@sourceType", configTable.TableType.ToString());
                            command.Parameters.AddWithValue("@sourceName", configTable.Id);
                            command.ExecuteNonQuery();
                        }
                    }



                    // Queries have no view or table of their own, so the drop steps skip them.
                    if ((configTable != null) && isSet(DeleteTableAction.View, action) && (table.TableType != ConfigurationModel.ConfigTableType.Query))
                    {
                        // Queries are skipped because they have no view. Every other config table
                        // has its view dropped here.
                        using (OleDbCommand command = SqlGenerator.GetCommand_DropView(connection, TABLE_SCHEMA, configTable.InternalViewName))
                        {
                            command.Transaction = transaction;
                            command.ExecuteNonQuery();
                        }
                    }

                    // The table drop does not need configTable, so a lang table's internal table
                    // can also be dropped.
                    if (isSet(DeleteTableAction.Table, action) && (table.TableType != ConfigurationModel.ConfigTableType.Query))
                    {
                        using (OleDbCommand command = SqlGenerator.GetCommand_DropTable(connection, TABLE_SCHEMA, table.InternalTableName))
                        {
                            command.Transaction = transaction;
                            command.ExecuteNonQuery();
                        }
                    }

                    // The master row is matched by MasterTableRecordId. The statement and
                    // parameters depend on the model type.
                    if ((configTable != null) && isSet(DeleteTableAction.MasterRecord, action))
                    {
                        using (var command = connection.CreateCommand())
                        {
                            command.Transaction = transaction;
                            if (configTable is ConfigurationModel.ConfigList)
                            {
                                command.CommandText = SqlGenerator.DeleteList();
                                AddPubSetId(command.Parameters);
                                // The list delete statement uses the publish set and list id pair
                                // twice, so the parameters are added twice, in the same order as
                                // the placeholders.
                                command.Parameters.Add(new OleDbParameter("@ListID", configTable.MasterTableRecordId));
                                AddPubSetId(command.Parameters);
                                command.Parameters.Add(new OleDbParameter("@ListID", configTable.MasterTableRecordId));
                            }
                            else if (configTable is ConfigurationModel.ConfigLookup)
                            {
                                command.CommandText = SqlGenerator.DeleteLookup();
                                AddPubSetId(command.Parameters);
                                command.Parameters.Add(new OleDbParameter("@LookupID", configTable.MasterTableRecordId));
                            }
                            else if (configTable is ConfigurationModel.ConfigQuery)
                            {
                                command.CommandText = SqlGenerator.DeleteQuery();
                                AddPubSetId(command.Parameters);
                                command.Parameters.Add(new OleDbParameter("@QueryID", configTable.MasterTableRecordId));
                            }
                            else if (configTable is ConfigurationModel.ConfigOptionQuery)
                            {
                                command.CommandText = SqlGenerator.DeleteOptionQuery();
                                AddPubSetId(command.Parameters);
                                command.Parameters.Add(new OleDbParameter("@QueryId", configTable.MasterTableRecordId));
                            }
                            else if (configTable is ConfigurationModel.ConfigExtQuery)
                            {
                                command.CommandText = SqlGenerator.DeleteExtensionQuery();
                                AddPubSetId(command.Parameters);
                                command.Parameters.Add(new OleDbParameter("@QueryID", configTable.MasterTableRecordId));
                            }
                            else if (configTable is ConfigInboundPropQuery)
                            {
                                command.CommandText = SqlGenerator.DeleteInboundPropQuery();
                                AddPubSetId(command.Parameters);
                                command.Parameters.Add(new OleDbParameter("@QueryID", configTable.MasterTableRecordId));
                            }
                            // The single delete statement chosen above runs within the
                            // transaction.
                            command.ExecuteNonQuery();
                        }
                    }

                    // All chosen steps are stored together by this commit.
                    transaction.Commit();
                }
                catch (OleDbException ex)
                {
                    // The exception is logged before the rollback and rethrown afterwards.
                    Log.WriteException(ex);
                    if ((transaction != null) && (transaction.Connection != null))
                        transaction.Rollback();

                    throw;
                }
            }
        }

        /// <summary>
        /// Deletes a configuration formula and it's reference in cat props depending upon delete table action flags. 
        /// </summary>
        /// <param name="table"></param>
        /// <param name="action"></param>
        internal override void DeleteFormulaBackedTable(ConfigurationModel.ConfigTableBase table, DeleteTableAction action)
        {
            // Deletes a formula-backed table's pieces chosen by action, in one transaction: the
            // formula row when Table is set, the catalog property references, and then the master
            // record.
            using (OleDbConnection connection = new OleDbConnection(this.ConnectionString))
            {
                connection.Open();

                OleDbTransaction transaction = connection.BeginTransaction();
                try
                {
                    if (isSet(DeleteTableAction.Table, action))
                    {
                        // The source text is the formula id. An empty id skips the formula delete.
                        var configFormulaId = table.Source.Text;
                        if (!string.IsNullOrEmpty(configFormulaId))
                        {
                            using (var command = connection.CreateCommand())
                            {
                                command.Transaction = transaction;
                                command.CommandText = SqlGenerator.DeleteFormula();
                                command.Parameters.AddWithValue("@publishSetId", table.PublishSetIdent.PublishSetId);
                                command.Parameters.AddWithValue("@formulaId", configFormulaId);
                                command.ExecuteNonQuery();
                            }
                        }
                    }

                    if (isSet(DeleteTableAction.References, action))
                    {
                        using (var command = connection.CreateCommand())
                        {
                            command.Transaction = transaction;
                            command.CommandText = SqlGenerator.UpdateCatPropTableRefToNull();
                            command.Parameters.AddWithValue("@publishSetId", table.PublishSetIdent.PublishSetId);
                            command.Parameters.AddWithValue("@sourceType", table.TableType.ToString());
                            command.Parameters.AddWithValue("@sourceName", table.Id);
                            command.ExecuteNonQuery();
                        }
                    }

                    // Here the master row is matched by the table's Id. Only lists, lookups and
                    // queries have a statement here.
                    if (isSet(DeleteTableAction.MasterRecord, action))
                    {
                        using (var command = connection.CreateCommand())
                        {
                            command.Transaction = transaction;
                            if (table is ConfigurationModel.ConfigList)
                            {
                                command.CommandText = SqlGenerator.DeleteList();
                                AddPubSetId(command.Parameters);
                                // The parameters are added twice for the same reason as in Delete.
                                // Here the master record is matched by Id, not
                                // MasterTableRecordId.
                                command.Parameters.Add(new OleDbParameter("@ListID", table.Id));
                                AddPubSetId(command.Parameters);
                                command.Parameters.Add(new OleDbParameter("@ListID", table.Id));
                            }
                            else if (table is ConfigurationModel.ConfigLookup)
                            {
                                command.CommandText = SqlGenerator.DeleteLookup();
                                AddPubSetId(command.Parameters);
                                command.Parameters.Add(new OleDbParameter("@LookupID", table.Id));
                            }
                            else if (table is ConfigurationModel.ConfigQuery)
                            {
                                command.CommandText = SqlGenerator.DeleteQuery();
                                AddPubSetId(command.Parameters);
                                command.Parameters.Add(new OleDbParameter("@QueryID", table.Id));
                            }
                            command.ExecuteNonQuery();
                        }
                    }

                    transaction.Commit();
                }
                catch (OleDbException ex)
                {
                    Log.WriteException(ex);
                    if ((transaction != null) && (transaction.Connection != null))
                        transaction.Rollback();

                    throw;
                }
            }
        }

        /// <summary>
        /// Delete a derived list from the database.
        /// </summary>
        /// <param name="table"></param>
        /// <param name="action"></param>
        internal override void DeleteDerivedList(ConfigurationModel.ConfigTableBase table, DeleteTableAction action)
        {
            // A derived list has no physical table, so action can remove only references, the view
            // and the master record, all in one transaction.
            using (OleDbConnection connection = new OleDbConnection(this.ConnectionString))
            {
                connection.Open();

                OleDbTransaction transaction = connection.BeginTransaction();
                try
                {
                    if (this.isSet(DeleteTableAction.References, action))
                    {
                        using (var command = connection.CreateCommand())
                        {
                            command.Transaction = transaction;
                            command.CommandText = SqlGenerator.UpdateCatPropTableRefToNull();
                            command.Parameters.AddWithValue("@publishSetId", table.PublishSetIdent.PublishSetId);
                            command.Parameters.AddWithValue("@sourceType", table.TableType.ToString());
                            command.Parameters.AddWithValue("@sourceName", table.Id);
                            command.ExecuteNonQuery();
                        }
                    }

                    if (this.isSet(DeleteTableAction.View, action))
                    {
                        using (OleDbCommand command = SqlGenerator.GetCommand_DropView(connection, TABLE_SCHEMA, table.InternalViewName))
                        {
                            command.Transaction = transaction;
                            command.ExecuteNonQuery();
                        }
                    }

                    if (this.isSet(DeleteTableAction.MasterRecord, action))
                    {
                        using (var command = connection.CreateCommand())
                        {
                            command.Transaction = transaction;
                            if (table is ConfigurationModel.ConfigList)
                            {
                                command.CommandText = SqlGenerator.DeleteList();
                                AddPubSetId(command.Parameters);
                                // The list delete takes the publish set id and list id twice, in
                                // positional order.
                                command.Parameters.Add(new OleDbParameter("@ListID", table.Id));
                                AddPubSetId(command.Parameters);
                                command.Parameters.Add(new OleDbParameter("@ListID", table.Id));
                            }
                            else if (table is ConfigurationModel.ConfigLookup)
                            {
                                command.CommandText = SqlGenerator.DeleteLookup();
                                AddPubSetId(command.Parameters);
                                command.Parameters.Add(new OleDbParameter("@LookupID", table.Id));
                            }
                            command.ExecuteNonQuery();
                        }
                    }

                    transaction.Commit();

                }
                catch (OleDbException ex)
                {
                    Log.WriteException(ex);
                    if ((transaction != null) && (transaction.Connection != null))
                        transaction.Rollback();

                    throw;

                }
            }
        }

        /// <summary>
        /// Set the value datatype for a list.
        /// </summary>
        /// <param name="list">The list to update.</param>
        /// <param name="newValueType">The new data type.</param>
        internal override void SetListValueType(ConfigurationModel.ConfigList list, ConfigDataType newValueType)
        {
            // Updates one list's data type code with a single UPDATE and no transaction. The
            // stored character is what readLists casts back.
            using (OleDbConnection connection = new OleDbConnection(this.ConnectionString))
            {
                connection.Open();

                using (OleDbCommand command = new OleDbCommand(SqlGenerator.SetListValueType(), connection))
                {
                    // The parameters are in placeholder order: data type, publish set, list id.
                    // The publish set is second here, not first.
                    command.Parameters.AddWithValue("@DataType", (char)newValueType);
                    command.Parameters.AddWithValue("@PublishSetID", PublishSetIdent.PublishSetId);
                    command.Parameters.AddWithValue("@ListID", list.Id);
                    int rows = command.ExecuteNonQuery();

                    // Any row count other than 1 is logged but not raised.
                    if (rows != 1)
                    {
                        // Guid format "N" prints the publish set guid as 32 hex digits without
                        // hyphens.
                        Log.WriteWarning(String.Format("SetListValueType affected {0} rows. PublishSetID:{1} ListID:{2}", rows, PublishSetIdent.PublishSetGuid.ToString("N"), list.Id));
                    }
                }
            }
        }

        /// <summary>
        /// Renames a list value column.
        /// </summary>
        /// <param name="list">The list to be modified.</param>
        /// <param name="newValueColumnName">The column to rename.</param>
        /// <remarks>
        /// The list object passed in supplies the existing column name.
        /// </remarks>
        internal override void RenameListValueColumn(ConfigurationModel.ConfigList list, String newValueColumnName)
        {
            // The column list is read on its own connection before the transaction. It is later
            // used to rebuild the view under the new name.
            var columnDefs = this.GetColumnDefs(list);
            // Single throws unless exactly one current column has the old value column name.
            var updatedCol = columnDefs.Single(c => c.Name == list.ValueColumnName);

            // Updates the master record, drops the view, renames the physical column if present,
            // and rebuilds the view, all in one transaction.
            using (OleDbConnection connection = new OleDbConnection(this.ConnectionString))
            {
                connection.Open();

                OleDbTransaction transaction = connection.BeginTransaction();
                try
                {
                    // The master record gets the new value column name first. A row count other
                    // than 1 is only logged.
                    using (OleDbCommand command = SqlGenerator.GetCommand_UpdateListValueColumnName(connection, list, newValueColumnName))
                    {
                        command.Transaction = transaction;
                        int rows = command.ExecuteNonQuery();
                        if (rows != 1)
                        {
                            Log.WriteWarning(String.Format("RenameListValueColumn affected {0} rows. PublishSetID:{1} ListID:{2}", rows, list.PublishSetIdent.PublishSetGuid.ToString("N"), list.Id));
                        }
                    }

                    // The view is dropped before the rename, since it selects the old column name.
                    using (OleDbCommand command = SqlGenerator.GetCommand_DropView(connection, list.InternalViewName))
                    {
                        command.Transaction = transaction;
                        command.ExecuteNonQuery();
                    }

                    // The physical column is renamed only if the old value column still exists in
                    // the table. The master record is updated first, whether or not that column
                    // exists.
                    if (oldValueColumnNameExists(list, transaction, connection))
                    {
                        // The rename uses list.ValueColumnName, which still holds the old name at
                        // this point.
                        using (OleDbCommand command = SqlGenerator.GetCommand_RenameColumn(connection, TABLE_SCHEMA, list.InternalTableName, list.ValueColumnName, newValueColumnName))
                        {
                            command.Transaction = transaction;
                            command.ExecuteNonQuery();
                        }
                    }

                    // The in-memory column takes the new name before the view is recreated, so the
                    // view selects the renamed column.
                    updatedCol.Name = newValueColumnName;
                    using (OleDbCommand command = connection.CreateCommand())
                    {
                        command.Transaction = transaction;
                        // The view is rebuilt from columnDefs, which now hold the new value column
                        // name.
                        command.CommandText = SqlGenerator.CreateView(TABLE_SCHEMA, list.InternalTableName, list.InternalViewName, columnDefs);
                        command.ExecuteNonQuery();
                    }

                    transaction.Commit();
                }
                catch (OleDbException ex)
                {
                    if ((transaction != null) && (transaction.Connection != null))
                        transaction.Rollback();

                    Log.WriteException(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Returns true when any row of the ColumnDefinition select has the list's current value
        /// column name as its first column. It runs on the caller's connection and transaction, so
        /// it sees their uncommitted changes.
        /// </summary>
        private bool oldValueColumnNameExists(ConfigurationModel.ConfigList list, OleDbTransaction trans, OleDbConnection dbConn)
        {
            bool found = false;
            using (OleDbCommand command = new OleDbCommand(SqlGenerator.ColumnDefinition()))
            {
                command.Transaction = trans;
                command.Connection = dbConn;
                // The ColumnDefinition select is called elsewhere with a schema-qualified name.
                // Here it gets the bare internal table name, and only the first column of each row
                // is compared.
                command.Parameters.AddWithValue("@object_id", list.InternalTableName);
                using (OleDbDataReader rs = command.ExecuteReader())
                {
                    while ((rs != null) && (rs.Read()))
                    {
                        // The comparison is ordinal and case-sensitive, and once found is set it
                        // stays true.
                        if (rs.GetString(0) == list.ValueColumnName)
                        {
                            found = true;
                        }
                    }
                }
            }
            return found;
        }
        /// <summary>
        /// Renames an existing configuration table.
        /// </summary>
        /// <param name="table">The original configuration table.</param>
        /// <param name="newId">The new, unqualified table name.</param>
        internal override void Rename(ConfigurationModel.ConfigTableBase table, String newId)
        {
            // The four query types keep no physical table, so each is renamed by its own method.
            // Every other type continues with the table rename below.
            switch (table.TableType)
            {
                case ConfigurationModel.ConfigTableType.Query:
                    this.RenameQuery(table, newId);
                    return;
                case ConfigurationModel.ConfigTableType.ExtensionQuery:
                    this.RenameExtQuery(table, newId);
                    return;
                case ConfigurationModel.ConfigTableType.OptionQuery:
                    this.RenameOptionQuery(table, newId);
                    return;
                case ConfigurationModel.ConfigTableType.InboundPropQuery:
                    this.RenameInboundPropQuery(table, newId);
                    return;
                default: // Continue below
                    break;
            }

            // oldInternalTableName is the internal table name computed for newId, despite its
            // name. The table is renamed to it and the view is rebuilt on it.
            var oldInternalTableName = GetInternalTableName(table, newId, false);
            // The view name for newId, computed with the same helper and the view flag set to
            // true.
            var newInternalViewName = GetInternalTableName(table, newId, true);
            // Column definitions are read before the transaction, on their own connection, and
            // used to rebuild the view.
            var columnDefs = this.GetColumnDefs(table);

            using (OleDbConnection connection = new OleDbConnection(this.ConnectionString))
            {
                connection.Open();

                OleDbTransaction transaction = connection.BeginTransaction();
                try
                {
                    // The existence check runs inside the transaction, before anything is dropped,
                    // so a duplicate name leaves the schema untouched. UserNotifyException is not
                    // an OleDbException, though, so that catch does not roll back the transaction.
                    // The transaction is abandoned when the connection is disposed.
                    using (OleDbCommand command = SqlGenerator.GetCommand_Exists(connection, table, newId)) // Ensure that new Id does not exist.
                    {
                        command.Transaction = transaction;
                        // A non-zero count from the existence check means the new id is taken.
                        var found = (int)command.ExecuteScalar();
                        if (found != 0)
                        {
                            throw new UserNotifyException("A " + table.TableType.ToString().ToLowerInvariant() + " with that name already exists.");
                        }
                    }

                    // The view is dropped before the table rename, since it refers to the table by
                    // its old name.
                    using (OleDbCommand command = SqlGenerator.GetCommand_DropView(connection, TABLE_SCHEMA, table.InternalViewName))
                    {
                        command.Transaction = transaction;
                        command.ExecuteNonQuery();
                    }

                    // The table is renamed from its current internal name to the name computed for
                    // newId.
                    using (OleDbCommand command = SqlGenerator.GetCommand_RenameTable(connection, TABLE_SCHEMA, table.InternalTableName, oldInternalTableName))
                    {
                        command.Transaction = transaction;
                        command.ExecuteNonQuery();
                    }

                    // The primary key and the index are renamed too, because their names come from
                    // the table name. Without this, the old names would clash with a later table
                    // that reuses the old id.
                    using (OleDbCommand command = SqlGenerator.GetCommand_RenamePrimaryKey(connection, TABLE_SCHEMA, table.InternalTableName, oldInternalTableName))
                    {
                        command.Transaction = transaction;
                        command.ExecuteNonQuery();
                    }
                    using (OleDbCommand command = SqlGenerator.GetCommand_RenameIndex(connection, TABLE_SCHEMA, table.InternalTableName, oldInternalTableName))
                    {
                        command.Transaction = transaction;
                        command.ExecuteNonQuery();
                    }
                    // The master record moves to newId after the physical objects are renamed,
                    // within the same transaction.
                    using (OleDbCommand command = SqlGenerator.GetCommand_RenameMaster(connection, table, newId))
                    {
                        command.Transaction = transaction;
                        command.ExecuteNonQuery();
                    }
                    if (table.TableType == ConfigurationModel.ConfigTableType.List)
                    {
                        // For a list, other lists' dependencies that name the old list id are
                        // moved to newId.
                        using (OleDbCommand command = SqlGenerator.GetCommand_RenameListDependencies(connection, table.Id, newId))
                        {
                            command.Transaction = transaction;
                            command.ExecuteNonQuery();
                        }
                    }
                    if (table.TableType == ConfigurationModel.ConfigTableType.List || table.TableType == ConfigurationModel.ConfigTableType.Lookup)
                    {
                        // For lists and lookups, runtime and query dependencies that name the
                        // table are updated.
                        using (OleDbCommand command = SqlGenerator.GetCommand_RenameQueryRuntimeDependencies(connection, table, newId))
                        {
                            command.Transaction = transaction;
                            command.ExecuteNonQuery();
                        }
                    }

                    using (OleDbCommand command = connection.CreateCommand())
                    {
                        command.Transaction = transaction;
                        // The view is recreated under the new view name over the renamed table,
                        // with the columns read earlier.
                        command.CommandText = SqlGenerator.CreateView(TABLE_SCHEMA, oldInternalTableName, newInternalViewName, columnDefs);
                        command.ExecuteNonQuery();
                    }

                    // Catalog property references to the table are moved to the new name in the
                    // same transaction.
                    using (OleDbCommand command = SqlGenerator.GetCommand_UpdateCatPropRenamedTableUsage(connection, table, newId)) // Update any CatProp record using this table, which will rename the table
                    {
                        command.Transaction = transaction;
                        command.ExecuteNonQuery();
                    }

                    if (table is ConfigurationModel.RuntimeList)
                    {
                        // A runtime list also has its category references updated.
                        using (OleDbCommand command = SqlGenerator.GetCommand_UpdateCatForRenamedRuntimeList(connection, table, newId)) // Update any CatProp record using this table, which will rename the table
                        {
                            command.Transaction = transaction;
                            command.ExecuteNonQuery();
                        }

                    }

                    transaction.Commit();
                }
                catch (OleDbException ex)
                {
                    if ((transaction != null) && (transaction.Connection != null))
                        transaction.Rollback();

                    Log.WriteException(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Renames an existing configuration table of type ConfigurationModel.ConfigList but uses a formula source instead of a table.
        /// </summary>
        /// <param name="table">The original configuration table.</param>
        /// <param name="newId">The new, unqualified table name.</param>
        internal override void RenameFormulaBackedTable(ConfigurationModel.ConfigTableBase table, string newId)
        {
            // A formula-backed table has no physical objects, so the rename changes only rows: the
            // master record, catalog property and category references, the source text and the
            // formula row, all in one transaction.
            using (OleDbConnection connection = new OleDbConnection(this.ConnectionString))
            {
                connection.Open();
                OleDbTransaction transaction = connection.BeginTransaction();
                try
                {
                    using (OleDbCommand command = SqlGenerator.GetCommand_Exists(connection, table, newId)) // Ensure that new Id does not exist.
                    {
                        command.Transaction = transaction;
                        // A non-zero count means the new id is already used, and the rename stops
                        // before any change.
                        var found = (int)command.ExecuteScalar();
                        if (found != 0)
                        {
                            throw new UserNotifyException("A " + table.TableType.ToString().ToLowerInvariant() + " with that name already exists.");
                        }
                    }
                    using (OleDbCommand command = SqlGenerator.GetCommand_RenameMaster(connection, table, newId))
                    {
                        command.Transaction = transaction;
                        command.ExecuteNonQuery();
                    }

                    using (OleDbCommand command = SqlGenerator.GetCommand_UpdateCatPropRenamedTableUsage(connection, table, newId)) // Update any CatProp record using this table, which will rename the table
                    {
                        command.Transaction = transaction;
                        command.ExecuteNonQuery();
                    }

                    if (table is ConfigurationModel.RuntimeList)
                    {
                        using (OleDbCommand command = SqlGenerator.GetCommand_UpdateCatForRenamedRuntimeList(connection, table, newId)) // Update any CatProp record using this table, which will rename the table
                        {
                            command.Transaction = transaction;
                            command.ExecuteNonQuery();
                        }

                        // Series category references are updated only in this rename, not in
                        // Rename or RenameDerivedList.
                        using (OleDbCommand command = SqlGenerator.GetCommand_UpdateSeriesCatForRenamedRuntimeList(connection, table, newId)) // Update any CatProp record using this table, which will rename the table
                        {
                            command.Transaction = transaction;
                            command.ExecuteNonQuery();
                        }
                    }



                    // Lists keep their formula under the runtime list naming and queries under the
                    // query naming, so both the source text and the formula row are renamed by
                    // type.
                    using (OleDbCommand command = (table is ConfigurationModel.ConfigList) ? SqlGenerator.GetCommand_UpdateRuntimeTableSourceForRename(connection, table, newId) : SqlGenerator.GetCommand_UpdateQuerySourceForRename(connection, table, newId))
                    {
                        // The master row's source text moves to the formula id built from newId.
                        command.Transaction = transaction;
                        command.ExecuteNonQuery();
                    }

                    using (OleDbCommand command = (table is ConfigurationModel.ConfigList) ? SqlGenerator.GetCommand_RenameRuntimeListFormula(connection, table, newId) : SqlGenerator.GetCommand_RenameQueryFormula(connection, table, newId))
                    {
                        // The formula row itself is renamed, so the master row and the formula
                        // keep pointing at each other.
                        command.Transaction = transaction;
                        command.ExecuteNonQuery();
                    }
                    

                    transaction.Commit();
                }
                catch (OleDbException ex)
                {
                    if ((transaction != null) && (transaction.Connection != null))
                        transaction.Rollback();

                    Log.WriteException(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Renames an existing configuration table of type Derived List.
        /// </summary>
        /// <param name="table">The original configuration table.</param>
        /// <param name="newId">The new, unqualified table name.</param>
        internal override void RenameDerivedList(ConfigurationModel.ConfigTableBase table, String newId)
        {
            var oldInternalTableName = base.GetInternalTableName(table, newId, false);
            // The view name for newId. The derived view is rebuilt under this name.
            var newInternalViewName = base.GetInternalTableName(table, newId, true);
            // Column definitions are read from the current view before it is dropped.
            var columnDefs = this.GetColumnDefs(table);

            using (OleDbConnection connection = new OleDbConnection(this.ConnectionString))
            {
                connection.Open();

                OleDbTransaction transaction = connection.BeginTransaction();
                try
                {
                    using (OleDbCommand command = SqlGenerator.GetCommand_Exists(connection, table, newId)) // Ensure that new Id does not exist.
                    {
                        command.Transaction = transaction;
                        var found = (int)command.ExecuteScalar();
                        if (found != 0)
                        {
                            throw new UserNotifyException("A " + table.TableType.ToString().ToLowerInvariant() + " with that name already exists.");
                        }
                    }

                    // The old view is dropped first, so the new one can be created under its new
                    // name.
                    using (OleDbCommand command = SqlGenerator.GetCommand_DropView(connection, TABLE_SCHEMA, table.InternalViewName))
                    {
                        command.Transaction = transaction;
                        command.ExecuteNonQuery();
                    }

                    // The master row moves to newId within the same transaction.
                    using (OleDbCommand command = SqlGenerator.GetCommand_RenameMaster(connection, table, newId))
                    {
                        command.Transaction = transaction;
                        command.ExecuteNonQuery();
                    }
                    if (table.TableType == ConfigurationModel.ConfigTableType.List)
                    {
                        // Other lists' dependencies on this list are moved to newId, as in Rename.
                        using (OleDbCommand command = SqlGenerator.GetCommand_RenameListDependencies(connection, table.Id, newId))
                        {
                            command.Transaction = transaction;
                            command.ExecuteNonQuery();
                        }
                    }

                    using (OleDbCommand command = connection.CreateCommand())
                    {
                        command.Transaction = transaction;
                        // A derived list has no physical table, so only its view is rebuilt. Its
                        // InternalTableName here is the name of its base source.
                        command.CommandText = SqlGenerator.CreateDerivedView(TABLE_SCHEMA, table.InternalTableName, newInternalViewName, columnDefs);
                        command.ExecuteNonQuery();
                    }

                    // Catalog property references move to the new name.
                    using (OleDbCommand command = SqlGenerator.GetCommand_UpdateCatPropRenamedTableUsage(connection, table, newId)) // Update any CatProp record using this table, which will rename the table
                    {
                        command.Transaction = transaction;
                        command.ExecuteNonQuery();
                    }

                    if (table is ConfigurationModel.RuntimeList)
                    {
                        using (OleDbCommand command = SqlGenerator.GetCommand_UpdateCatForRenamedRuntimeList(connection, table, newId)) // Update any CatProp record using this table, which will rename the table
                        {
                            command.Transaction = transaction;
                            command.ExecuteNonQuery();
                        }
                    }

                    transaction.Commit();
                }
                catch (OleDbException ex)
                {
                    if ((transaction != null) && (transaction.Connection != null))
                        transaction.Rollback();

                    Log.WriteException(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Renames only the query's master record, to the formula id form of the new name, in one
        /// transaction. No catalog property or formula rows are touched here.
        /// </summary>
        internal void RenameQuery(ConfigurationModel.ConfigTableBase table, String newQueryId)
        {
            // A query is renamed through its formula id, not its bare id, so both the existence
            // check and the master update use the ToFormulaId form.
            var newRuntimeListId = ConfigurationModel.ConfigQuery.ToFormulaId(newQueryId);

            using (OleDbConnection connection = new OleDbConnection(this.ConnectionString))
            {
                connection.Open();

                OleDbTransaction transaction = connection.BeginTransaction();
                try
                {
                    using (OleDbCommand command = SqlGenerator.GetCommand_Exists(connection, table, newRuntimeListId)) // Ensure that new Id does not exist.
                    {
                        command.Transaction = transaction;
                        var found = (int)command.ExecuteScalar();
                        if (found != 0)
                        {
                            throw new UserNotifyException("A " + table.TableType.ToString().ToLowerInvariant() + " with that name already exists.");
                        }
                    }
                    using (OleDbCommand command = SqlGenerator.GetCommand_RenameMaster(connection, table, newRuntimeListId))
                    {
                        command.Transaction = transaction;
                        command.ExecuteNonQuery();
                    }

                    transaction.Commit();
                }
                catch (OleDbException ex)
                {
                    if ((transaction != null) && (transaction.Connection != null))
                        transaction.Rollback();

                    Log.WriteException(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Renames the option query master row in a transaction. ChangeTemplate then rewrites
        /// function formula references on its own connection, before the commit. If the commit
        /// fails, those template changes stay.
        /// </summary>
        internal void RenameOptionQuery(ConfigurationModel.ConfigTableBase table, string newOptQueryId)
        {
            using (var connection = new OleDbConnection(ConnectionString))
            {
                connection.Open();
                var transaction = connection.BeginTransaction();
                try
                {
                    using (var command = SqlGenerator.GetCommand_Exists(connection, table, newOptQueryId)) // Ensure that new Id does not exist.
                    {
                        command.Transaction = transaction;
                        var found = (int)command.ExecuteScalar();
                        if (found != 0)
                        {
                            throw new UserNotifyException("A " + table.TableType.ToString().ToLowerInvariant() + " with that name already exists.");
                        }
                    }

                    using (var command = SqlGenerator.GetCommand_RenameMaster(connection, table, newOptQueryId))
                    {
                        command.Transaction = transaction;
                        command.ExecuteNonQuery();
                    }

                    // Rename reference(s) in function formulas.
                    TemplateHelper.ChangeTemplate(ConnectionString, "OptionQuery", table.Id, newOptQueryId, false);

                    transaction.Commit();
                }
                catch (OleDbException ex)
                {
                    if (transaction?.Connection != null)
                        transaction.Rollback();
                    Log.WriteException(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Checks that the new id is free and renames only the master row, in one transaction.
        /// </summary>
        internal void RenameInboundPropQuery(ConfigurationModel.ConfigTableBase table, string newInboundPropQueryId)
        {
            using (var connection = new OleDbConnection(ConnectionString))
            {
                connection.Open();
                var transaction = connection.BeginTransaction();
                try
                {
                    using (var command = SqlGenerator.GetCommand_Exists(connection, table, newInboundPropQueryId)) // Ensure that new Id does not exist.
                    {
                        command.Transaction = transaction;
                        var found = (int)command.ExecuteScalar();
                        if (found != 0)
                        {
                            throw new UserNotifyException("A " + table.TableType.ToString().ToLowerInvariant() + " with that name already exists.");
                        }
                    }

                    using (var command = SqlGenerator.GetCommand_RenameMaster(connection, table, newInboundPropQueryId))
                    {
                        command.Transaction = transaction;
                        command.ExecuteNonQuery();
                    }

                    transaction.Commit();
                }
                catch (OleDbException ex)
                {
                    if (transaction?.Connection != null)
                        transaction.Rollback();
                    Log.WriteException(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Checks the new id, then renames the master row and the category and series category
        /// references to the query, all in one transaction.
        /// </summary>
        internal void RenameExtQuery(ConfigurationModel.ConfigTableBase table, string newExtQueryId)
        {
            using (var connection = new OleDbConnection(this.ConnectionString))
            {
                connection.Open();
                var transaction = connection.BeginTransaction();
                try
                {
                    using (var command = SqlGenerator.GetCommand_Exists(connection, table, newExtQueryId)) // Ensure that new Id does not exist.
                    {
                        command.Transaction = transaction;
                        var found = (int)command.ExecuteScalar();
                        if (found != 0)
                        {
                            throw new UserNotifyException("A " + table.TableType.ToString().ToLowerInvariant() + " with that name already exists.");
                        }
                    }
                    using (var command = SqlGenerator.GetCommand_RenameMaster(connection, table, newExtQueryId))
                    {
                        command.Transaction = transaction;
                        command.ExecuteNonQuery();
                    }

                    using (var command = SqlGenerator.GetCommand_RenameCategoryQueryRefs(connection, table, newExtQueryId))
                    {
                        command.Transaction = transaction;
                        command.ExecuteNonQuery();
                    }
                    using (var command = SqlGenerator.GetCommand_RenameSeriesCatQueryRefs(connection, table, newExtQueryId))
                    {
                        command.Transaction = transaction;
                        command.ExecuteNonQuery();
                    }

                    transaction.Commit();
                }
                catch (OleDbException ex)
                {
                    if ((transaction != null) && (transaction.Connection != null))
                        transaction.Rollback();

                    Log.WriteException(ex);
                    throw;
                }
            }
        }


        /// <summary>
        /// Updates the view of a list to reflect changes in the view column.
        /// </summary>
        /// <param name="list">The list to update.</param>
        /// <param name="columns">The updated columns.</param>
        internal override void UpdateListViewSource(ConfigurationModel.ConfigList list, List<ConfigurationModel.ConfigTableColumnDef> columns)
        {
            // Replaces a list's view with a derived view over the given columns. The drop and the
            // create share a transaction, so a failed create keeps the old view.
            using (OleDbConnection connection = new OleDbConnection(this.ConnectionString))
            {
                connection.Open();

                OleDbTransaction transaction = connection.BeginTransaction();
                try
                {
                    using (OleDbCommand command = SqlGenerator.GetCommand_DropView(connection, TABLE_SCHEMA, list.InternalViewName))
                    {
                        command.Transaction = transaction;
                        command.ExecuteNonQuery();
                    }

                    using (OleDbCommand command = connection.CreateCommand())
                    {
                        command.Transaction = transaction;
                        command.CommandText = SqlGenerator.CreateDerivedView(TABLE_SCHEMA, list.InternalTableName, list.InternalViewName, columns);
                        command.ExecuteNonQuery();
                    }

                    transaction.Commit();
                }
                catch (OleDbException ex)
                {
                    if ((transaction != null) && (transaction.Connection != null))
                        transaction.Rollback();

                    Log.WriteException(ex);
                    throw;
                }
            }
        }
        /// <summary>
        /// Sets a dependency using a data list column.
        /// </summary>
        /// <param name="list">The list.</param>
        /// <param name="newDependsOn">The list column to set.</param>
        /// <param name="dependencyDetails">The dependencies on which list values to be included.</param>
        /// <param name="behavior">Controls how this list shows values.</param>
        internal override void SetListDependency(ConfigurationModel.ConfigList list, ConfigurationModel.ConfigPropertySpecBase newDependsOn, ConfigurationModel.ListDependencyDetails dependencyDetails, ListDependencyBehavior behavior)
        {
            // Writes the list's dependency fields, then replaces its dependency detail rows,
            // reusing one command and connection for every statement.
            using (OleDbConnection connection = new OleDbConnection(this.ConnectionString))
            {
                connection.Open();
                using (OleDbCommand command = new OleDbCommand(SqlGenerator.SetListDependency(), connection))
                {
                    // Parameter order follows the placeholders: dependency type, dependency text,
                    // behavior, publish set, list id.
                    command.Parameters.Add(new OleDbParameter("@DependencyType", newDependsOn.SpecifierType));
                    command.Parameters.Add(new OleDbParameter("@DependsOn", newDependsOn.SpecifierText ?? (object)DBNull.Value));
                    command.Parameters.Add(new OleDbParameter("@Behavior", (int)behavior));
                    AddPubSetId(command.Parameters);
                    // A null list id is sent as an empty string in these first two statements.
                    command.Parameters.Add(new OleDbParameter("@ListID", (list.Id ?? String.Empty)));
                    // The dependency detail is replaced in full: old rows are deleted, then one
                    // row is added per link. None of this runs in a transaction, so a failure
                    // midway leaves the list partly updated.
                    command.ExecuteNonQuery();

                    // Add the list dependency metadata.
                    command.Parameters.Clear();
                    command.CommandText = SqlGenerator.RemoveDependencyDetail();
                    AddPubSetId(command.Parameters);
                    command.Parameters.Add(new OleDbParameter("@ListID", (list.Id ?? String.Empty)));
                    // The old detail rows for this list are removed before the new ones are added.
                    command.ExecuteNonQuery();

                    if (dependencyDetails != null)
                    {
                        command.Parameters.Clear();
                        AddPubSetId(command.Parameters);
                        command.Parameters.Add(new OleDbParameter("@ListID", list.Id));
                        command.Parameters.Add(new OleDbParameter("@ListValueID", SqlDbType.NVarChar));
                        command.Parameters.Add(new OleDbParameter("@DependsOnValue", SqlDbType.NVarChar));

                        // The parameters are created once. Only the two value parameters are
                        // reassigned for each link.
                        command.CommandText = SqlGenerator.AddDependencyDetail();
                        foreach (var depLink in dependencyDetails.ValueListMap.GetDepValueLinks())
                        {
                            // A null parent value id is stored as an empty string.
                            command.Parameters["@ListValueID"].Value = depLink.ParentListValueId ?? String.Empty;
                            // The dependency value is sent as given. A null here is not turned
                            // into DBNull.
                            command.Parameters["@DependsOnValue"].Value = depLink.DependsOnValue;
                            command.ExecuteNonQuery();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets the dependency metadata from the database.
        /// </summary>
        /// <param name="list">The list for which metadata is desired.</param>
        /// <returns></returns>
        internal override ConfigurationModel.ListDependencyDetails GetListDependencyDetails(ConfigurationModel.ConfigList list)
        {
            // Builds the dependency details from stored rows. Column 1 picks the list value entry,
            // and column 0 holds the dependency value.
            var depDetails = new ConfigurationModel.ListDependencyDetails(list);
            using (OleDbConnection connection = new OleDbConnection(this.ConnectionString))
            {
                connection.Open();
                using (OleDbCommand command = new OleDbCommand(SqlGenerator.ListDependencyDetails(), connection))
                {
                    AddPubSetId(command.Parameters);
                    command.Parameters.AddWithValue("@listId", list.Id);

                    using (var rs = command.ExecuteReader())
                    {
                        while (rs.Read())
                        {
                            // The indexer returns the entry for the list value id in column 1.
                            var valueMessage = depDetails[rs.GetString(1)];
                            string depValue = rs.GetString(0);
                            // An empty dependency value is read as "exclude all" and not as a
                            // value to include.
                            if (depValue == string.Empty)
                            {
                                valueMessage.ExcludeAll();
                            }
                            else
                            {
                                valueMessage.Include(depValue);
                            }
                        }
                    }
                }
            }
            return depDetails;
        }

        /// <summary>
        /// Updates the database with new list value Ids.
        /// </summary>
        /// <param name="list">The list involved in the update.</param>
        /// <param name="listValueChanges">The id changes for list values in the list.</param>
        internal override void UpdateListDependencyValues(ConfigurationModel.ConfigList list, IEnumerable<Pair<string>> listValueChanges)
        {
            // Changes list value ids in the dependency detail rows, one UPDATE per pair, in a
            // single transaction.
            using (OleDbConnection connection = new OleDbConnection(this.ConnectionString))
            {
                connection.Open();

                OleDbTransaction transaction = connection.BeginTransaction();
                try
                {
                    using (var command = new OleDbCommand(SqlGenerator.UpdateDependencyDetail_ValueId(), connection))
                    {
                        command.Transaction = transaction;

                        // The parameters are added in the order the positional placeholders
                        // expect: new value id, publish set, list, old value id. Their values are
                        // assigned by name inside the loop.
                        command.Parameters.Add("@newListValueId", OleDbType.VarWChar, 255);
                        AddPubSetId(command.Parameters);
                        command.Parameters.AddWithValue("@listId", list.Id);
                        command.Parameters.Add("@oldListValueId", OleDbType.VarWChar, 255);

                        // Each pair's First is the old id and Second the new one, so ("A1", "A2")
                        // changes rows with value id A1 to A2.
                        foreach (var p in listValueChanges)
                        {
                            command.Parameters["@oldListValueId"].Value = p.First;
                            command.Parameters["@newListValueId"].Value = p.Second;
                            // The same command runs once per pair with the parameter values
                            // reassigned, so the prepared parameters stay in placeholder order.
                            command.ExecuteNonQuery();
                        }
                    }
                    transaction.Commit();

                }
                catch (OleDbException ex)
                {
                    if ((transaction != null) && (transaction.Connection != null))
                        transaction.Rollback();

                    Log.WriteException(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Replaces the formula row for a runtime list source: delete, then insert with RuntimeType
        /// 'L', in one transaction. CreateListRuntime calls this after its master row commits.
        /// </summary>
        internal override void UpdateRuntimeListSource(ConfigurationModel.ConfigTableRuntimeSource source)
        {
            using (var connection = new OleDbConnection(this.ConnectionString))
            {
                connection.Open();
                var transaction = connection.BeginTransaction();
                try
                {

                    // One command object is reused for both statements, with its parameters
                    // cleared in between.
                    var cmd = connection.CreateCommand();
                    cmd.Transaction = transaction;
                    // The formula row is replaced by a delete followed by an insert inside one
                    // transaction. Either step alone would leave a duplicate or a missing formula.
                    cmd.CommandText = "DELETE FROM dbo.CT_Formula WHERE PublishSetID = ? /*@publishSetId*/ AND FormulaID = ? /*@formulaId*/";
                    cmd.Parameters.Add(new OleDbParameter("@publishSetId", this.PublishSetIdent.PublishSetId));
                    cmd.Parameters.Add(new OleDbParameter("@formulaId", source.Text));
                    cmd.ExecuteNonQuery();

                    cmd.CommandText = "INSERT dbo.CT_Formula ( PublishSetID, FormulaID, Formula, RuntimeQueryText, Notes, FormulaType, RuntimeType, Unused ) " +
                    "VALUES (?, ?, ?, ?, 'Auto-generated formula for runtime list.', ?, 'L', 0)";
                    cmd.Parameters.Clear();
                    cmd.Parameters.Add(new OleDbParameter("@publishSetId", this.PublishSetIdent.PublishSetId));
                    cmd.Parameters.Add(new OleDbParameter("@formulaId", source.Text));
                    cmd.Parameters.Add(new OleDbParameter("@formula", source.FormulaText));
                    // Empty query text is stored as NULL, not as an empty string.
                    cmd.Parameters.Add(new OleDbParameter("@queryText", String.IsNullOrEmpty(source.QueryText) ? (object)DBNull.Value : source.QueryText));
                    // The formula type is stored as one character. GetConfigFormula reads the
                    // first character back.
                    cmd.Parameters.Add(new OleDbParameter("@formulaType", (char)source.FormulaType));
                    cmd.ExecuteNonQuery();

                    transaction.Commit();

                }
                catch (OleDbException ex)
                {
                    if ((transaction != null) && (transaction.Connection != null))
                        transaction.Rollback();

                    Log.WriteException(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Same delete and insert as UpdateRuntimeListSource, but with RuntimeType 'Q' and query
        /// notes. CreateQuery calls it after the master row commits.
        /// </summary>
        internal override void UpdateQuerySource(ConfigurationModel.ConfigQueryFormulaSource source)
        {
            using (var connection = new OleDbConnection(this.ConnectionString))
            {
                connection.Open();
                var transaction = connection.BeginTransaction();
                try
                {

                    var cmd = connection.CreateCommand();
                    cmd.Transaction = transaction;
                    cmd.CommandText = "DELETE FROM dbo.CT_Formula WHERE PublishSetID = ? /*@publishSetId*/ AND FormulaID = ? /*@formulaId*/";
                    cmd.Parameters.Add(new OleDbParameter("@publishSetId", this.PublishSetIdent.PublishSetId));
                    cmd.Parameters.Add(new OleDbParameter("@formulaId", source.Text));
                    cmd.ExecuteNonQuery();

                    cmd.CommandText = "INSERT dbo.CT_Formula ( PublishSetID, FormulaID, Formula, RuntimeQueryText, Notes, FormulaType, RuntimeType, Unused ) " +
                    "VALUES (?, ?, ?, ?, 'Auto-generated formula for query.', ?, 'Q', 0)";
                    cmd.Parameters.Clear();
                    cmd.Parameters.Add(new OleDbParameter("@publishSetId", this.PublishSetIdent.PublishSetId));
                    cmd.Parameters.Add(new OleDbParameter("@formulaId", source.Text));
                    cmd.Parameters.Add(new OleDbParameter("@formula", source.FormulaText));
                    // Empty query text is stored as NULL, as for runtime lists.
                    cmd.Parameters.Add(new OleDbParameter("@queryText", String.IsNullOrEmpty(source.QueryText) ? (object)DBNull.Value : source.QueryText));
                    cmd.Parameters.Add(new OleDbParameter("@formulaType", (char)source.FormulaType));
                    cmd.ExecuteNonQuery();

                    transaction.Commit();

                }
                catch (OleDbException ex)
                {
                    if ((transaction != null) && (transaction.Connection != null))
                        transaction.Rollback();

                    Log.WriteException(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Writes an option query source with one command built by SqlGenerator, in its own
        /// transaction.
        /// </summary>
        internal override void UpdateOptionQuerySource(ConfigurationModel.ConfigOptionQuerySource source)
        {
            using (var connection = new OleDbConnection(ConnectionString))
            {
                connection.Open();
                var transaction = connection.BeginTransaction();
                try
                {
                    using (var command = SqlGenerator.GetCommand_UpdateOptionQuerySource(connection, PublishSetIdent.PublishSetId, source))
                    {
                        command.Transaction = transaction;
                        command.ExecuteNonQuery();
                        transaction.Commit();
                    }
                }
                catch (OleDbException ex)
                {
                    if (transaction?.Connection != null)
                        transaction.Rollback();

                    Log.WriteException(ex, "Failed to update Option Query source.");
                    throw;
                }
            }
        }


        /// <summary>
        /// Writes an inbound property query source with one generated command in its own
        /// transaction.
        /// </summary>
        internal override void UpdateInboundPropQuerySource(ConfigInboundPropQuerySource source)
        {
            using (var connection = new OleDbConnection(ConnectionString))
            {
                connection.Open();
                var transaction = connection.BeginTransaction();
                try
                {
                    using (var command = SqlGenerator.GetCommand_UpdateInboundPropQuerySource(connection, PublishSetIdent.PublishSetId, source))
                    {
                        command.Transaction = transaction;
                        command.ExecuteNonQuery();
                        transaction.Commit();
                    }
                }
                catch (OleDbException ex)
                {
                    if (transaction?.Connection != null)
                        transaction.Rollback();

                    Log.WriteException(ex, "Failed to update the Inbound Property Query source.");
                    throw;
                }
            }
        }

        /// <summary>
        /// Writes an extension query source, including its real source type, with one generated
        /// command in its own transaction.
        /// </summary>
        internal override void UpdateExtQuerySource(ConfigurationModel.ConfigExtQuerySource extQuerySource)
        {
            using (OleDbConnection connection = new OleDbConnection(this.ConnectionString))
            {
                connection.Open();
                OleDbTransaction transaction = connection.BeginTransaction();
                try
                {
                    using (var command = SqlGenerator.GetCommand_UpdateExtensionQuerySource(connection, PublishSetIdent.PublishSetId, extQuerySource))
                    {
                        command.Transaction = transaction;
                        command.ExecuteNonQuery();
                        transaction.Commit();
                    }
                }
                catch (OleDbException ex)
                {
                    if ((transaction != null) && (transaction.Connection != null))
                        transaction.Rollback();

                    Log.WriteException(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Updates the source for a config table.
        /// </summary>
        /// <param name="table">The config table.</param>
        /// <param name="newSource">The new config table source.</param>
        internal override void SetTableSource(ConfigurationModel.ConfigTableBase table, ConfigurationModel.ConfigTableSource newSource)
        {
            // Extension, option and inbound property queries store their source through their own
            // update methods. Every other table type gets a direct UPDATE of its master row.
            if (table is ConfigurationModel.ConfigExtQuery)
            {
                this.UpdateExtQuerySource((ConfigurationModel.ConfigExtQuerySource)newSource);
                return;
            }

            if (table is ConfigurationModel.ConfigOptionQuery)
            {
                this.UpdateOptionQuerySource((ConfigurationModel.ConfigOptionQuerySource)newSource);
                return;
            }

            if (table is ConfigInboundPropQuery)
            {
                this.UpdateInboundPropQuerySource((ConfigInboundPropQuerySource)newSource);
                return;
            }

            // The source type and refresh type are numbers formatted into the SQL. Only the source
            // text and the id are parameters. A null source text is stored as an empty string.
            string command = (table is ConfigurationModel.ConfigQuery) ?
                String.Format("UPDATE {0} SET SourceType = {1}, Source = ? WHERE {2} = ?", table.MasterTableName, (int)newSource.Type, table.MasterTableIdColumnName) :
                String.Format("UPDATE {0} SET RefreshType = {1}, SourceType = {2}, Source = ? WHERE {3} = ?", table.MasterTableName, (int)newSource.RefreshType, (int)newSource.Type, table.MasterTableIdColumnName);

            using (OleDbConnection connection = new OleDbConnection(this.ConnectionString))
            {
                connection.Open();

                using (OleDbCommand oleDbCommand = new OleDbCommand(command, connection))
                {
                    // A null source text is sent as an empty string, and a null id likewise.
                    oleDbCommand.Parameters.AddWithValue("@source", newSource.Text ?? string.Empty);
                    oleDbCommand.Parameters.AddWithValue("@id", table.Id ?? string.Empty);
                    oleDbCommand.ExecuteNonQuery();
                }
            }

        }
        /// <summary>
        /// Updates the notes for a config table.
        /// </summary>
        /// <param name="table">The config table.</param>
        /// <param name="newNotes">The new config table notes.</param>
        internal override void SetTableNotes(ConfigurationModel.ConfigTableBase table, string newNotes)
        {
            // hasNotes picks the statement variant. The empty variant takes no parameter.
            bool hasNotes = !String.IsNullOrEmpty(newNotes);
            using (OleDbConnection connection = new OleDbConnection(this.ConnectionString))
            {
                connection.Open();

                // SetTableNotes builds the statement for this table's master table, with or
                // without a notes placeholder.
                using (OleDbCommand oleDbCommand = new OleDbCommand(SqlGenerator.SetTableNotes(table, hasNotes), connection))
                {
                    // When there are no notes, the generated statement takes no parameter.
                    if (hasNotes)
                        oleDbCommand.Parameters.AddWithValue("@notes", newNotes);
                    oleDbCommand.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Like SetTableNotes: a null or empty XML picks the statement variant that takes no
        /// parameter.
        /// </summary>
        internal override void SetTableMetadata(ConfigurationModel.ConfigTableBase table, string metadataXml)
        {
            bool hasMetadata = !String.IsNullOrEmpty(metadataXml);
            using (OleDbConnection connection = new OleDbConnection(this.ConnectionString))
            {
                connection.Open();

                using (OleDbCommand oleDbCommand = new OleDbCommand(SqlGenerator.SetTableMetadata(table, hasMetadata), connection))
                {
                    if (hasMetadata)
                        oleDbCommand.Parameters.AddWithValue("@metadata", metadataXml);
                    oleDbCommand.ExecuteNonQuery();
                }
            }
        }


        /// <summary>
        /// Sets the behavior of a list for showing values.
        /// </summary>
        /// <param name="list">The list to update.</param>
        /// <param name="behavior">The new behavior.</param>
        internal override void SetListBehavior(ConfigurationModel.ConfigList list, ListDependencyBehavior behavior)
        {
            // A single UPDATE without a transaction. The parameters are in order behavior, publish
            // set, list id.
            using (OleDbConnection connection = new OleDbConnection(this.ConnectionString))
            {
                connection.Open();

                using (OleDbCommand command = new OleDbCommand(SqlGenerator.SetTableBehavior(), connection))
                {
                    command.Parameters.AddWithValue("@behavior", (int)behavior);
                    command.Parameters.AddWithValue("@publishSetID", list.PublishSetIdent.PublishSetId);
                    command.Parameters.AddWithValue("@listID", list.Id);
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Sets the column mappings for a config table.
        /// </summary>
        /// <param name="table">The table to update.</param>
        /// <param name="columnMappings">The new column mapping value.</param>
        internal override void SetColumnMappings(ConfigurationModel.ConfigTableBase table, string columnMappings)
        {
            // Sets the column mapping text on the table's master row. A null mapping is stored as
            // NULL.
            using (OleDbConnection connection = new OleDbConnection(this.ConnectionString))
            {
                connection.Open();

                using (var command = new OleDbCommand(SqlGenerator.SetColumnMappings(table), connection))
                {
                    command.Parameters.AddWithValue("@columnMappings", columnMappings ?? (object)DBNull.Value);
                    command.Parameters.AddWithValue("@publishSetID", table.PublishSetIdent.PublishSetId);
                    // The id parameter is named @listID, but it carries the id of whatever table
                    // type is passed in.
                    command.Parameters.AddWithValue("@listID", table.Id);
                    command.ExecuteNonQuery();
                }
            }
        }

        internal override void SetLookupComparisonOperator(ConfigurationModel.ConfigLookup lookup, ConfigLookupComparison newComparisonOperator)
        {
            // The comparison operator is written in its symbolic form, matching how GetLookups
            // reads it back through ToComparisonOperator.
            string sqlStatement = "UPDATE CT_LookupMaster SET ComparisonOp = ? WHERE PublishSetID = ? AND LookupID = ?";

            using (OleDbConnection connection = new OleDbConnection(this.ConnectionString))
            {
                connection.Open();

                using (OleDbCommand command = new OleDbCommand(sqlStatement, connection))
                {
                    // A null symbolic form is sent as an empty string.
                    command.Parameters.AddWithValue("@comparisonOp", newComparisonOperator.ToSymbolic() ?? string.Empty);
                    AddPubSetId(command.Parameters);
                    command.Parameters.AddWithValue("@lookupId", lookup.Id ?? string.Empty);
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Returns catalog property specs matching the filter, with no single-property restriction.
        /// </summary>
        internal override List<ConfigurationModel.ConfigPropertySpecSpecific> GetConfigProperties_Specific(ConfigurationModel.ConfigPropertyFilter filter)
        {
            return this.readConfigProps_Specific(filter);
        }

        /// <summary>
        /// Returns relative property specs matching the filter.
        /// </summary>
        internal override List<ConfigurationModel.ConfigPropertySpecRelative> GetConfigProperties_Relative(ConfigurationModel.ConfigPropertyFilter filter)
        {
            return this.readConfigProps_Relative(filter);
        }

        /// <summary>
        /// Returns context property specs matching the filter, numbered in read order.
        /// </summary>
        internal override List<ConfigurationModel.ConfigPropertySpecSpecific> GetConfigProperties_Context(ConfigurationModel.ConfigPropertyFilter filter)
        {
            return this.readConfigProps_Context(filter);
        }

        internal override ConfigurationModel.ConfigPropertySpecSpecific GetConfigProperty_Specific(ConfigurationModel.ConfigPropertySpecBase propertySpec)
        {
            // An empty filter is used, and the single spec passed in narrows the read. The first
            // result is returned, or null.
            List<ConfigurationModel.ConfigPropertySpecSpecific> properties = this.readConfigProps_Specific(new ConfigurationModel.ConfigPropertyFilter(), propertySpec);
            return (properties != null && properties.Count > 0) ? properties[0] : null;
        }

        internal override ConfigurationModel.ConfigPropertySpecRelative GetConfigProperty_Relative(ConfigurationModel.ConfigPropertySpecBase propertySpec)
        {
            // Same as GetConfigProperty_Specific for relative specs: an empty filter plus the
            // given spec, first result or null.
            List<ConfigurationModel.ConfigPropertySpecRelative> properties = this.readConfigProps_Relative(new ConfigurationModel.ConfigPropertyFilter(), propertySpec);
            return (properties != null && properties.Count > 0) ? properties[0] : null;
        }

        /// <summary>
        /// Reads the language master rows of the publish set into LanguageInfo objects, from two
        /// strings, an Int32 and a Boolean in column order.
        /// </summary>
        internal override List<ConfigurationModel.LanguageInfo> LoadLanguages()
        {
            List<ConfigurationModel.LanguageInfo> languages = new List<ConfigurationModel.LanguageInfo>();
            using (var conn = new OleDbConnection(this.ConnectionString))
            {
                conn.Open();
                try
                {
                    var cmd = conn.CreateCommand();
                    cmd.CommandText = SqlGenerator.GetLanguages();
                    this.AddPubSetId(cmd.Parameters);

                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            var l = new ConfigurationModel.LanguageInfo(reader.GetString(0),
                                                    reader.GetString(1),
                                                    reader.GetInt32(2),
                                                    reader.GetBoolean(3));
                            languages.Add(l);
                        }
                    }


                }
                catch (OleDbException exc)
                {
                    Log.WriteException(exc);
                    throw;
                }
            }
            return languages;
        }

        /// <summary>
        /// Builds the insert statement and hands the command to the base helper, which runs it for
        /// the given languages under this publish set. No transaction is opened here.
        /// </summary>
        internal override void InsertLanguages(IEnumerable<ConfigurationModel.LanguageInfo> languages)
        {
            using (var conn = new OleDbConnection(this.ConnectionString))
            {
                conn.Open();
                try
                {

                    var cmd = conn.CreateCommand();
                    cmd.CommandText = SqlGenerator.InsertMasterLangTable();

                    ConfigTableProviderBase.InsertLanguageMasterTable(this.PublishSetIdent.PublishSetId, languages, cmd);
                }
                catch (OleDbException exc)
                {
                    Log.WriteException(exc);
                    throw;
                }
            }
        }

        /// <summary>
        /// Same pattern as InsertLanguages, with the update statement for the language master
        /// table.
        /// </summary>
        internal override void UpdateLanguages(IEnumerable<ConfigurationModel.LanguageInfo> languages)
        {
            using (var conn = new OleDbConnection(this.ConnectionString))
            {
                conn.Open();
                try
                {

                    var cmd = conn.CreateCommand();
                    cmd.CommandText = SqlGenerator.UpdateMasterLangTable();


                    ConfigTableProviderBase.UpdateLanguageMasterTable(this.PublishSetIdent.PublishSetId, languages, cmd);
                }
                catch (OleDbException exc)
                {
                    Log.WriteException(exc);
                    throw;
                }
            }
        }

        /// <summary>
        /// Deletes the languages from the master table and then from every standard lang table and
        /// the strings lang table, with no shared transaction.
        /// </summary>
        internal override void DeleteLanguages(IEnumerable<ConfigurationModel.LanguageInfo> languages)
        {
            var publishSetId = this.PublishSetIdent.PublishSetId;
            // The languages are listed once, because the sequence is read again for every lang
            // table.
            var langsList = languages.ToList();
            using (var conn = new OleDbConnection(this.ConnectionString))
            {
                conn.Open();
                try
                {
                    var cmd = conn.CreateCommand();
                    cmd.CommandText = SqlGenerator.DeleteMasterLangTable();
                    ConfigTableProviderBase.DeleteLanguageMasterTable(publishSetId, langsList, cmd);

                    // Delete the corresponding rows from all lang tables.
                    var langTables = this.GetStandardLangTables().ToList();
                    // The strings lang table is added so that deleted languages are also removed
                    // from translated strings. None of these deletes share a transaction.
                    langTables.Add(this.GetStringsLangTable());
                    foreach (var lang in langTables)
                    {
                        var langCmd = conn.CreateCommand();
                        // Each lang table gets its own command and delete statement, run by the
                        // base helper for the listed languages.
                        langCmd.CommandText = SqlGenerator.DeleteLangTableForLang(lang, TABLE_SCHEMA);
                        ConfigTableProviderBase.DeleteLanguageTableForLangs(publishSetId, lang, langsList, langCmd);
                    }
                }
                catch (OleDbException exc)
                {
                    Log.WriteException(exc);
                    throw;
                }
            }
        }

        /// <summary>Creates the specified list lang table and view.</summary>
        /// <param name="listLang">The list lang table object.</param>
        internal override void CreateListLangSchema(ConfigurationModel.ConfigListLang listLang)
        {
            // The lang table takes its columns from the base list's detail columns. The table and
            // its view are created in one transaction.
            List<ConfigurationModel.ConfigTableColumnDef> langTableColumns = listLang.BaseList.GetDetailColumns().ToList();

            using (var conn = new OleDbConnection(this.ConnectionString))
            {
                conn.Open();

                var transaction = conn.BeginTransaction();
                try
                {
                    var cmd = conn.CreateCommand();
                    cmd.Transaction = transaction;
                    cmd.CommandText = SqlGenerator.CreateListLangTable(listLang, langTableColumns, TABLE_SCHEMA);
                    cmd.ExecuteNonQuery();
                    cmd.CommandText = SqlGenerator.CreateListLangView(listLang, langTableColumns, TABLE_SCHEMA);
                    cmd.ExecuteNonQuery();
                    transaction.Commit();
                }
                catch (OleDbException ex)
                {
                    if ((transaction != null) && (transaction.Connection != null))
                        transaction.Rollback();

                    Log.WriteException(ex);
                    throw;
                }
            }
        }

        /// <summary>Creates the View for the list lang table.</summary>
        /// <param name="listLang">The list lang table object.</param>
        internal override void CreateListLangView(ConfigurationModel.ConfigListLang listLang)
        {
            // Rebuilds only the lang view, from the base list's current detail columns, in its own
            // transaction.
            List<ConfigurationModel.ConfigTableColumnDef> langTableColumns = listLang.BaseList.GetDetailColumns().ToList();
            
            using (var conn = new OleDbConnection(this.ConnectionString))
            {
                conn.Open();

                var transaction = conn.BeginTransaction();
                try
                {
                    var cmd = conn.CreateCommand();
                    cmd.Transaction = transaction;
                    cmd.CommandText = SqlGenerator.CreateListLangView(listLang, langTableColumns, TABLE_SCHEMA);
                    cmd.ExecuteNonQuery();

                    transaction.Commit();
                }
                catch (OleDbException ex)
                {
                    if ((transaction != null) && (transaction.Connection != null))
                        transaction.Rollback();

                    Log.WriteException(ex);
                    throw;
                }
            }
        }
        /// <summary>
        /// Drops the list lang view in a transaction when it exists.
        /// </summary>
        internal override void DeleteListLangView(ConfigurationModel.ConfigListLang listLang)
        {
            // A missing view is treated as already deleted.
            if (!SqlCommon.ViewExists(this.ConnectionString, listLang.InternalViewName))
            {
                // Since we can't find it, we don't need to delete it.
                return;
            }
            using (var conn = new OleDbConnection(this.ConnectionString))
            {
                conn.Open();

                var transaction = conn.BeginTransaction();
                try
                {
                    var cmd = conn.CreateCommand();
                    cmd.Transaction = transaction;
                    cmd.CommandText = SqlGenerator.DeleteListLangView(listLang, TABLE_SCHEMA);
                    cmd.ExecuteNonQuery();

                    transaction.Commit();
                }
                catch (OleDbException ex)
                {
                    if ((transaction != null) && (transaction.Connection != null))
                        transaction.Rollback();

                    Log.WriteException(ex);
                    throw;
                }

            }
        }
        /// <summary>
        /// Drops the list lang view and then the table, skipping either one found absent by the
        /// checks made before the connection opens.
        /// </summary>
        internal override void DeleteListLangSchema(ConfigurationModel.ConfigListLang listLang)
        {
            // Existence is checked before the transaction opens, so each drop runs only for an
            // object that exists.
            bool viewExists = SqlCommon.ViewExists(this.ConnectionString, listLang.InternalViewName);
            bool tableExists = SqlCommon.TableExists(this.ConnectionString, listLang.InternalTableName);

            using (var conn = new OleDbConnection(this.ConnectionString))
            {
                conn.Open();

                var transaction = conn.BeginTransaction();
                try
                {
                    var cmd = conn.CreateCommand();
                    if (viewExists)
                    {
                        cmd.Transaction = transaction;
                        cmd.CommandText = SqlGenerator.DeleteListLangView(listLang, TABLE_SCHEMA);
                        cmd.ExecuteNonQuery();
                    }
                    if (tableExists)
                    {
                        cmd.Transaction = transaction;
                        cmd.CommandText = SqlGenerator.DeleteListLangTable(listLang, TABLE_SCHEMA);
                        cmd.ExecuteNonQuery();
                    }
                    transaction.Commit();
                }
                catch (OleDbException ex)
                {
                    if ((transaction != null) && (transaction.Connection != null))
                        transaction.Rollback();

                    Log.WriteException(ex);
                    throw;
                }
            }
        }
        /// <summary>
        /// Looks for the lang table for the specified list.
        /// </summary>
        /// <param name="listLang">The specified list</param>
        /// <returns>True if a lang table exists.</returns>
        internal override bool ListLangTableExists(ConfigurationModel.ConfigListLang listLang)
        {
            
            // Runs the generated table existence count for the list lang table's internal name.
            using (var conn = new OleDbConnection(this.ConnectionString))
            {
                conn.Open();
                try
                {
                    var cmd = conn.CreateCommand();
                    cmd.CommandText = SqlGenerator.TableExists(listLang.InternalTableName);

                    // Exactly one match counts as existing.
                    var count = (int)cmd.ExecuteScalar();
                    return count == 1;
                }
                catch (OleDbException ex)
                {
                    Log.WriteException(ex);
                    throw;
                }
            }
        }
        /// <summary>
        /// Queries the database for any strings stored in this lang.
        /// </summary>
        /// <param name="listLang">The list to scan for string in.</param>
        /// <returns>True if there are any strings to be found.</returns>
        internal override bool ListLangDataExists(ConfigurationModel.ConfigListLang listLang)
        {
            // Any row in the lang table counts as data.
            using (var conn = new OleDbConnection(this.ConnectionString))
            {
                conn.Open();
                try
                {
                    var cmd = conn.CreateCommand();
                    cmd.CommandText = SqlGenerator.DataExists(listLang.InternalTableName);
                    
                    var count = (int)cmd.ExecuteScalar();
                    return count > 0;
                }
                catch (OleDbException ex)
                {
                    Log.WriteException(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Renames the lang table and its primary key in one transaction. Any view over the table
        /// is left as it is.
        /// </summary>
        internal override void RenameListLangTable(ConfigurationModel.ConfigListLang listLang, String newTableName)
        {
            var oldTableName = listLang.InternalTableName;
            using (OleDbConnection connection = new OleDbConnection(this.ConnectionString))
            {
                connection.Open();

                OleDbTransaction transaction = connection.BeginTransaction();
                try
                {
                    using (OleDbCommand command = SqlGenerator.GetCommand_RenameTable(connection, TABLE_SCHEMA, oldTableName, newTableName))
                    {
                        command.Transaction = transaction;
                        command.ExecuteNonQuery();
                    }

                    using (OleDbCommand command = SqlGenerator.GetCommand_RenamePrimaryKey(connection, TABLE_SCHEMA, oldTableName, newTableName))
                    {
                        command.Transaction = transaction;
                        command.ExecuteNonQuery();
                    }

                    transaction.Commit();
                }
                catch (OleDbException ex)
                {
                    if ((transaction != null) && (transaction.Connection != null))
                        transaction.Rollback();

                    Log.WriteException(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Retrieves all series keys used in Category assignments.
        /// </summary>
        internal override List<ConfigurationModel.SeriesKeyInfo> GetSeriesKeys()
        {
            // Reads every series key used in category assignments. The reader is not wrapped in
            // using; it closes when the connection is disposed.
            using (OleDbConnection connection = new OleDbConnection(ConnectionString))
            {
                connection.Open();
                try
                {
                    OleDbCommand command = connection.CreateCommand();
                    command.CommandText = SqlGenerator.SelectSeriesKeys();
                    AddPubSetId(command.Parameters);
                    var series = new List<ConfigurationModel.SeriesKeyInfo>();
                    // SequentialAccess requires the columns to be read in order, as here.
                    OleDbDataReader rs = command.ExecuteReader(CommandBehavior.SequentialAccess);
                    while (rs.Read())
                    {
                        string seriesKey = rs.GetString(0);
                        series.Add(new ConfigurationModel.SeriesKeyInfo(seriesKey));
                    }
                    return series;
                }
                catch (OleDbException ex)
                {
                    Log.WriteException(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Retrieves all model keys used in Category assignments.
        /// </summary>
        internal override List<ConfigurationModel.ModelKeyInfo> GetModelKeys()
        {
            // Reads model keys with their optional series key. A NULL series key becomes null.
            using (OleDbConnection connection = new OleDbConnection(ConnectionString))
            {
                connection.Open();
                try
                {
                    OleDbCommand command = connection.CreateCommand();
                    command.CommandText = SqlGenerator.SelectModelKeys();
                    AddPubSetId(command.Parameters);
                    var keys = new List<ConfigurationModel.ModelKeyInfo>();
                    OleDbDataReader rs = command.ExecuteReader(CommandBehavior.SequentialAccess);
                    while (rs.Read())
                    {
                        string seriesKey = rs.IsDBNull(0) ? null : rs.GetString(0);
                        string modelKey = rs.GetString(1);
                        keys.Add(new ConfigurationModel.ModelKeyInfo(seriesKey, modelKey));
                    }
                    return keys;
                }
                catch (OleDbException ex)
                {
                    Log.WriteException(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Retrieves all category keys used in Category assignments.
        /// </summary>
        internal override List<ConfigurationModel.CategoryKeyInfo> GetCategoryKeys()
        {
            // Reads category keys with their optional series key, in the columns' order as
            // SequentialAccess requires.
            using (OleDbConnection connection = new OleDbConnection(ConnectionString))
            {
                connection.Open();
                try
                {
                    OleDbCommand command = connection.CreateCommand();
                    command.CommandText = SqlGenerator.SelectCategoryKeys();
                    AddPubSetId(command.Parameters);
                    var catKeys = new List<ConfigurationModel.CategoryKeyInfo>();
                    OleDbDataReader rs = command.ExecuteReader(CommandBehavior.SequentialAccess);
                    while (rs.Read())
                    {
                        string seriesKey = rs.IsDBNull(0) ? null : rs.GetString(0);
                        string catKey = rs.GetString(1);
                        catKeys.Add(new ConfigurationModel.CategoryKeyInfo(seriesKey, catKey));
                    }
                    return catKeys;
                }
                catch (OleDbException ex)
                {
                    Log.WriteException(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Retrieves all option keys used in Category/Property assignments.
        /// </summary>
        internal override List<ConfigurationModel.OptionKeyInfo> GetOptionKeys()
        {
            // Reads option keys. The model and property keys must be non-NULL.
            using (OleDbConnection connection = new OleDbConnection(ConnectionString))
            {
                connection.Open();
                try
                {
                    OleDbCommand command = connection.CreateCommand();
                    command.CommandText = SqlGenerator.SelectOptionKeys();
                    AddPubSetId(command.Parameters);
                    var optKeys = new List<ConfigurationModel.OptionKeyInfo>();
                    OleDbDataReader rs = command.ExecuteReader(CommandBehavior.SequentialAccess);
                    while (rs.Read())
                    {
                        string seriesKey = rs.IsDBNull(0) ? null : rs.GetString(0);
                        string modelKey = rs.GetString(1);
                        string propertyKey = rs.GetString(2);
                        optKeys.Add(new ConfigurationModel.OptionKeyInfo(seriesKey, modelKey, propertyKey));
                    }
                    return optKeys;
                }
                catch (OleDbException ex)
                {
                    Log.WriteException(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Retrieves all property keys used in Category/Property assignments.
        /// </summary>
        internal override List<ConfigurationModel.PropertyKeyInfo> GetPropertyKeys()
        {
            // Reads property keys. Only the property key in column 2 must be non-NULL.
            using (OleDbConnection connection = new OleDbConnection(ConnectionString))
            {
                connection.Open();
                try
                {
                    OleDbCommand command = connection.CreateCommand();
                    command.CommandText = SqlGenerator.SelectPropertyKeys();
                    AddPubSetId(command.Parameters);
                    var propKeys = new List<ConfigurationModel.PropertyKeyInfo>();
                    OleDbDataReader rs = command.ExecuteReader(CommandBehavior.SequentialAccess);
                    while (rs.Read())
                    {
                        string seriesKey = rs.IsDBNull(0) ? null : rs.GetString(0);
                        string modelKey = rs.IsDBNull(1) ? null : rs.GetString(1);
                        string propertyKey = rs.GetString(2);
                        propKeys.Add(new ConfigurationModel.PropertyKeyInfo(seriesKey, modelKey, propertyKey));
                    }
                    return propKeys;
                }
                catch (OleDbException ex)
                {
                    Log.WriteException(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Counts the rows of the list's internal table. Zero rows means empty.
        /// </summary>
        internal override bool IsDataEmpty(ConfigurationModel.ConfigList configList)
        {
            using (OleDbConnection connection = new OleDbConnection(ConnectionString))
            {
                connection.Open();
                try
                {
                    OleDbCommand command = connection.CreateCommand();
                    command.CommandText = SqlGenerator.SelectRowCount(configList.InternalTableName, TABLE_SCHEMA);
                    int rowCount = (int)command.ExecuteScalar();
                    return rowCount == 0;
                }
                catch (OleDbException ex)
                {
                    Log.WriteException(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Gets the value of the AssignLevel column for the Category-Property relationship.
        /// </summary>
        /// <param name="catId">The Category ID for the selected CatProp assignment.</param>
        /// <param name="propId">The Property ID for the selected CatProp assignment.</param>
        /// <returns>'Category' or 'Series' for the AssignLevel of the passed in CatID-PropID relationship.  If the combination is not found then returns null.</returns>
        internal override string GetCatPropAssignLevel(string catId, string propId)
        {
            // Reads column 2, the assign level, from the first matching CatProp row. It stays null
            // when no row matches or the column is NULL.
            string assignLevel = null;
            using (var connection = new OleDbConnection(ConnectionString))
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = SqlGenerator.GetCatPropAssignment(TABLE_SCHEMA);
                    command.CommandType = CommandType.Text;
                    command.Parameters.AddWithValue("@publishSetID", this.PublishSetIdent.PublishSetId);
                    command.Parameters.AddWithValue("@catID", catId);
                    command.Parameters.AddWithValue("@propID", propId);
                    using (var rs = command.ExecuteReader())
                    {
                        if (rs.Read())
                        {
                            assignLevel = rs.IsDBNull(2) ? null : rs.GetString(2);
                        }
                    }
                    return assignLevel;
                }
            }
        }

        /// <summary>
        /// Gets a list of Category and Property IDs with AssignLevel equal to the passed in filter.
        /// </summary>
        /// <param name="filterAssignLevel">The AssignLevel to filter the returned Category-Property relationships.</param>
        internal override List<ConfigurationModel.CategoryPropertyInfo> GetCatPropAssignLevels(string filterAssignLevel)
        {
            // Returns every category and property pair whose assign level matches the filter, with
            // NULL columns read as null.
            var categoryProperties = new List<ConfigurationModel.CategoryPropertyInfo>();
           
            using (var connection = new OleDbConnection(ConnectionString))
            {
                connection.Open();
                using (OleDbCommand command = connection.CreateCommand())
                {
                    command.CommandText = SqlGenerator.GetCatPropAssignments(TABLE_SCHEMA);
                    command.CommandType = CommandType.Text;
                    command.Parameters.AddWithValue("@publishSetID", this.PublishSetIdent.PublishSetId);
                    command.Parameters.AddWithValue("@propertyAssignLevel", filterAssignLevel);

                    using (var rs = command.ExecuteReader())
                    {
                        while (rs.Read())
                        {
                            string catId = rs.IsDBNull(0) ? null : rs.GetString(0);
                            string propId = rs.IsDBNull(1) ? null : rs.GetString(1);
                            string assignLevel = rs.IsDBNull(2) ? null : rs.GetString(2);

                            categoryProperties.Add(new ConfigurationModel.CategoryPropertyInfo(catId, propId, assignLevel));
                        }
                    }
                }
            }
            return categoryProperties;
        }


        #endregion
        #region Helpers

        /// <summary>
        /// Loads category-specific property specs. When a spec is given, its ids narrow the select
        /// by property and, for a Specific spec, by category too.
        /// </summary>
        private List<ConfigurationModel.ConfigPropertySpecSpecific> readConfigProps_Specific(ConfigurationModel.ConfigPropertyFilter filter, ConfigurationModel.ConfigPropertySpecBase propertySpec = null)
        {
            string filterCategoryId = null;
            string filterPropertyId = null;
            // CreateWithIds converts the given spec. A null result leaves both filters off.
            ConfigurationModel.ConfigPropertySpecBase propSpec = ConfigurationModel.ConfigPropertySpecFactory.CreateWithIds(propertySpec);
            if (propSpec != null)
            {
                filterPropertyId = propSpec.PropertyName;
                if (propSpec.SpecifierType == ConfigPropertySpecType.Specific)
                {
                    filterCategoryId = ((ConfigurationModel.ConfigPropertySpecSpecific)propSpec).CategoryName;
                }
            }

            var props = new List<ConfigurationModel.ConfigPropertySpecSpecific>();
            using (var connection = new OleDbConnection(this.ConnectionString))
            {
                connection.Open();

                bool foundList = false;
                // The flags choose which placeholders the statement has. The parameters below are
                // added in that order: publish set, property id, category id.
                using (var command = new OleDbCommand(SqlGenerator.GetCatPropSelectStatement(filterPropertyId != null, filterCategoryId != null, filter), connection))
                {
                    command.Parameters.AddWithValue("@PublishSetID", this.PublishSetIdent.PublishSetId);
                    if (filterPropertyId != null)
                    {
                        command.Parameters.AddWithValue("@PropID", filterPropertyId);
                    }
                    if (filterCategoryId != null)
                    {
                        command.Parameters.AddWithValue("@CatID", filterCategoryId);
                    }

                    using (var rs = command.ExecuteReader())
                    {
                        while (rs.Read())
                        {
                            string source = rs.IsDBNull(5) ? null : rs.GetString(5);
                            // The match with "List" is ordinal and case-sensitive.
                            bool isNValue = String.Equals(source, "List", StringComparison.Ordinal);
                            foundList |= isNValue;
                            // The property source is built from the source kind in column 5 and
                            // columns 6 to 8, each NULL read as null.
                            ConfigurationModel.ConfigPropertySource configPropSource = ConfigurationModel.ConfigPropertySource.Create(source, rs.IsDBNull(6) ? null : rs.GetString(6), rs.IsDBNull(7) ? null : rs.GetString(7), rs.IsDBNull(8) ? null : rs.GetString(8));   
                            // The display type comes from column 1 through
                            // GetConfigDataTypeFromDcTypeData. The remaining arguments map columns
                            // 0, 3, 2, 4, 10 and 9.
                            var config = new ConfigurationModel.ConfigPropertySpecSpecific(SqlCommon.GetConfigDataTypeFromDcTypeData(rs.GetString(1)), rs.GetString(0), rs.IsDBNull(3) ? null : rs.GetString(3), rs.GetInt32(2), (string)null, rs.GetString(4), rs.IsDBNull(10) ? null : rs.GetString(10), rs.GetInt32(9), configPropSource);
                            props.Add(config);
                        }
                    }
                }
            }
            return props;
        }

        /// <summary>
        /// Loads relative property specs. A given spec narrows the select to its property name
        /// only.
        /// </summary>
        private List<ConfigurationModel.ConfigPropertySpecRelative> readConfigProps_Relative(ConfigurationModel.ConfigPropertyFilter filter, ConfigurationModel.ConfigPropertySpecBase propertySpec = null)
        {
            string filterPropertyId = null;
            ConfigurationModel.ConfigPropertySpecBase propSpec = ConfigurationModel.ConfigPropertySpecFactory.CreateWithIds(propertySpec);
            if (propSpec != null)
            {
                filterPropertyId = propSpec.PropertyName;
            }

            var props = new List<ConfigurationModel.ConfigPropertySpecRelative>();
            using (var connection = new OleDbConnection(this.ConnectionString))
            {
                connection.Open();
                using (var command = new OleDbCommand(SqlGenerator.GetPropSelectStatement(filter, filterPropertyId != null), connection))
                {
                    command.Parameters.AddWithValue("@PublishSetID", this.PublishSetIdent.PublishSetId);
                    if (filterPropertyId != null)
                    {
                        command.Parameters.AddWithValue("@PropID", filterPropertyId);
                    }

                    using (var rs = command.ExecuteReader())
                    {
                        while (rs.Read())
                        {
                            // Relative specs are built with a null source list, from columns 1, 0,
                            // 3 and 2.
                            var config = new ConfigurationModel.ConfigPropertySpecRelative(SqlCommon.GetConfigDataTypeFromDcTypeData(rs.GetString(1)), rs.GetString(0), rs.IsDBNull(3) ? null : rs.GetString(3), rs.GetInt32(2), (List<ConfigurationModel.ConfigPropertySource>)null);
                            props.Add(config);
                        }
                    }
                }
            }
            return props;
        }

        /// <summary>
        /// Builds context property specs in two passes over one connection: category-qualified
        /// properties first, then properties without a category, grouped with their category names
        /// joined.
        /// </summary>
        private List<ConfigurationModel.ConfigPropertySpecSpecific> readConfigProps_Context(ConfigurationModel.ConfigPropertyFilter filter)
        {
            var props = new List<ConfigurationModel.ConfigPropertySpecSpecific>();
            int idxCount = 0;
            // Context properties are numbered from 1 across both passes, in the order they are
            // read.
            Action<string, string, string, int> addProp = (dcType, name, dispName, index) =>
            {
                var c = ConfigurationModel.ConfigPropertySpecSpecific.GetContextProperty(SqlCommon.GetConfigDataTypeFromDcTypeData(dcType), name, dispName, index);
                props.Add(c);
            };


            using (var connection = new OleDbConnection(this.ConnectionString))
            {
                connection.Open();

                // First get the values where CategoryName is not empty.
                using (var command = new OleDbCommand(SqlGenerator.GetContextPropSelectStatement(filter, true), connection))
                {
                    command.Parameters.AddWithValue("@PublishSetID", this.PublishSetIdent.PublishSetId);
                    using (var rs = command.ExecuteReader())
                    {
                        while (rs.Read())
                        {
                            // Category "Doors" and property "Width" give the name "Doors_Width",
                            // with no display name.
                            string comboName = rs.GetString(0) + "_" + rs.GetString(1);
                            addProp(rs.GetString(2), comboName, null, ++idxCount);
                        }
                    }
                }

                // Then get the property values where "Category" is empty.
                using (var command = new OleDbCommand(SqlGenerator.GetContextPropSelectStatement(filter, false), connection))
                {
                    command.Parameters.AddWithValue("@PublishSetID", this.PublishSetIdent.PublishSetId);
                    using (var rs = command.ExecuteReader())
                    {
                        string currentPropName = null;
                        string currentDcType = null;
                        var catNames = new DelimitedString(", ");
                        while (rs.Read())
                        {
                            // Rows (Doors, Width), (Frames, Width), (Doors, Height) give "Width
                            // (Doors, Frames)" when Height arrives, and "Height (Doors)" after the
                            // loop.
                            string newPropName = rs.GetString(1);
                            // The second pass expects rows grouped by property name. Each group
                            // becomes one entry, and its category names are joined into the
                            // display name, such as "Width (Doors, Frames)".
                            if (newPropName != currentPropName)
                            {
                                if (currentPropName != null)
                                {
                                    var dispName = currentPropName + " (" + catNames + ")";
                                    addProp(currentDcType, currentPropName, dispName, ++idxCount);
                                    catNames.Clear();
                                }
                                currentPropName = newPropName;
                                catNames.Append(rs.GetString(0));
                                currentDcType = rs.GetString(2);
                            }
                            else
                            {
                                catNames.Append(rs.GetString(0));
                            }
                        }
                        // The last group is written after the loop, since nothing follows it to
                        // trigger the flush.
                        if (currentPropName != null)
                        {
                            var dispName = currentPropName + " (" + catNames + ")";
                            addProp(currentDcType, currentPropName, dispName, ++idxCount);
                        }
                    }
                }
            }

            return props;
        }

        private void AddPubSetId(OleDbParameterCollection commandParams, string paramName = "@publishSetId")
        {
            commandParams.AddWithValue(paramName, this.PublishSetIdent.PublishSetId);
        }

        /// <summary>
        /// Copies rows into the internal table computed for newName, using the generated copy
        /// statement. It runs on its own connection without a transaction.
        /// </summary>
        private void CopyData(ConfigurationModel.ConfigTableBase table, String newName)
        {
            string internalTableName = base.GetInternalTableName(table, newName, false);
            string sqlStatement = SqlGenerator.GetCopyStatementForTable(TABLE_SCHEMA, table, internalTableName);

            using (OleDbConnection connection = new OleDbConnection(this.ConnectionString))
            {
                connection.Open();
                using (OleDbCommand command = new OleDbCommand(sqlStatement, connection))
                {
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Returns the comma-separated column list of the table's idx_ index from column 2 of the
        /// index info select, or null when there is no such index.
        /// </summary>
        private String GetIndexColumns(ConfigurationModel.ConfigTableBase configTable)
        {
            String tableName = String.Format("{0}.[{1}]", TABLE_SCHEMA, configTable.InternalTableName);
            using (var conn = new OleDbConnection(this.ConnectionString))
            {
                conn.Open();
                using (OleDbCommand command = new OleDbCommand(SqlGenerator.GetIndexInfo(), conn))
                {
                    command.Parameters.AddWithValue("@indexName", tableName);
                    using (OleDbDataReader rs = command.ExecuteReader())
                    {
                        while (rs.Read())
                        {
                            // Only the index whose name starts with the index prefix counts. The
                            // primary key is skipped. The first match is returned.
                            if (rs.GetString(0).StartsWith(PrefixIndex))
                            {
                                return rs.GetString(2);
                            }
                        }
                    }
                }
                return null;
            }

        }

        /// <summary>
        /// Trims every entry in place. A null array is left as it is.
        /// </summary>
        private void RemoveWhitespace(String[] indexColumns)
        {
            if (indexColumns == null) { return; }

            for (int i = 0; i < indexColumns.Length; i++)
            {
                indexColumns[i] = indexColumns[i].Trim();
            }
        }

        /// <summary>
        /// Writes the grid changes through a command builder over a keyed select of the internal
        /// table.
        /// </summary>
        private void writeDataTableToView(ConfigurationModel.ConfigTableBase table, DataTable data)
        {
            using (OleDbConnection connection = new OleDbConnection(this.ConnectionString))
            {
                connection.Open();
                String objectName = String.Format("{0}.[{1}]", TABLE_SCHEMA, table.InternalTableName);
                using (OleDbDataAdapter adapter = new OleDbDataAdapter(SqlGenerator.GetSelectStatementForTable(this.ConnectionString, objectName), connection))
                {
                    adapter.MissingSchemaAction = MissingSchemaAction.AddWithKey;
                    // The command builder creates the insert, update and delete commands from the
                    // keyed select. The brackets let column names with spaces or reserved words
                    // through.
                    OleDbCommandBuilder cmdBuilder = new OleDbCommandBuilder(adapter) { QuotePrefix = "[", QuoteSuffix = "]" };
                    // Update runs one command per changed row, based on its RowState, and then
                    // accepts the changes.
                    adapter.Update(data);
                }
            }
        }
        /// <summary>
        /// Writes the strings table rows through a command builder over the full strings table
        /// select.
        /// </summary>
        private void writeDataTableToStringsTable(ConfigurationModel.ConfigLangStrings stringsTable, DataTable data)
        {
            using (OleDbConnection connection = new OleDbConnection(this.ConnectionString))
            {
                connection.Open();
                using (OleDbDataAdapter adapter = new OleDbDataAdapter(SqlGenerator.SelectStringsTableAll(stringsTable, TABLE_SCHEMA), connection))
                {
                    adapter.MissingSchemaAction = MissingSchemaAction.AddWithKey;
                    OleDbCommandBuilder cmdBuilder = new OleDbCommandBuilder(adapter) { QuotePrefix = "[", QuoteSuffix = "]" };
                    adapter.Update(data);
                }
            }
        }

        /// <summary>
        /// Builds select, insert and update commands for the lang table and hands them to the base
        /// helper together with the data and the row override.
        /// </summary>
        private void writeDataTableToLangTable(ConfigurationModel.ConfigLang langTable, DataTable data, DataRow[] modifiedRowsOverride)
        {
            String selectCmdText = SqlGenerator.SelectLangTableByKey(langTable);
            String insertCmdText = SqlGenerator.InsertLangTable(langTable);
            String updateCmdText = SqlGenerator.UpdateLangTable(langTable);

            using (OleDbConnection connection = new OleDbConnection(this.ConnectionString))
            {
                connection.Open();
                var selectCmd = new OleDbCommand(selectCmdText, connection);
                var insertCmd = new OleDbCommand(insertCmdText, connection);
                var updateCmd = new OleDbCommand(updateCmdText, connection);
                ConfigTableProviderBase.WriteLanguageDataTable(langTable, data, modifiedRowsOverride, selectCmd, insertCmd, updateCmd);
            }
        }

        /// <summary>
        /// Deletes lang table rows left empty after a write. List lang tables take no publish set
        /// parameter.
        /// </summary>
        private void deleteLangTableNulls(ConfigurationModel.ConfigLang langTable)
        {
            var sqlStr = SqlGenerator.DeleteLangTableNulls(langTable);
            using (OleDbConnection connection = new OleDbConnection(this.ConnectionString))
            {
                connection.Open();
                OleDbCommand cmd = new OleDbCommand(sqlStr, connection);
                // List lang tables are not split by publish set. The others need the publish set
                // id for the delete.
                if (!(langTable is ConfigurationModel.ConfigListLang))
                    cmd.Parameters.AddWithValue("@publishSetId", langTable.PublishSetIdent.PublishSetId);
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Removes unused rows from the strings lang table for this publish set.
        /// </summary>
        private void cullStringLang(ConfigurationModel.ConfigLangStrings stringsTable)
        {
            string sqlStr = SqlGenerator.CullStringLangTable(TABLE_SCHEMA);
            using (OleDbConnection connection = new OleDbConnection(this.ConnectionString))
            {
                connection.Open();
                OleDbCommand cmd = new OleDbCommand(sqlStr, connection);
                cmd.Parameters.AddWithValue("@publishSetId", stringsTable.PublishSetIdent.PublishSetId);
                cmd.ExecuteNonQuery();
            }
        }

        #endregion
    }
}
