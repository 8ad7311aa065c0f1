/*
 * Holds one category's extension query definition, read from a data record or found through a
 * compatibility engine or the catalog tables, and turns it into SQL for default-value reads and
 * picker joins. The query text is wrapped in a derived table and filtered by option, category,
 * model and series columns. Input placeholders are then filled from property-sheet values, context
 * variables or special table-name tokens. The connection, the column mappings and the result's
 * column names are each resolved lazily on first use and cached under their own lock; building the
 * column-name lookup runs the defaults query itself, so it needs a resolvable connection.
 * Parameter names in picker joins get a category suffix that GetSqlParameters repeats, so the two
 * must be used together.
 */
#region Using

using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using Renlerio.Common.DataAccess;
using Renlerio.Common.Diagnostics;
using Renlerio.Common.Utility;
using Renlerio.Common.Web;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.MPC.Common.ExtensionQueries;
using Renlerio.RegexLib.WebConfig;
using Renlerio.Core.Mpc.DataAccess.OleDb;
using Renlerio.Common.Configuration.Settings;
using Renlerio.MPC.Common.CustomFunctions;
using Newtonsoft.Json;
using Renlerio.MPC.Common.Utility;
using Renlerio.Core.Mpc.DataAccess.Utility;
using Renlerio.Core.Utility;
using System.Data.OleDb;
using Microsoft.Data.SqlClient;
using Renlerio.Common;

#endregion

namespace Renlerio.MPC.Common.StateManagement
{
    /// <summary>
    /// Immutable apart from lazily filled caches; instances are built only through
    /// CreateFromReader, which LoadExtensionQuery also uses.
    /// </summary>
    [DebuggerDisplay("{GetType().Name}: {QueryId}")]
    public sealed class MasterCategoryExtensionQuery
    {
        #region Initialization Methods

        /// <summary>
        /// dbConnectionString, when given, takes priority over the saved connection for credentials
        /// and database names, and lets connections load when the master cache is unavailable.
        /// </summary>
        private MasterCategoryExtensionQuery(string catId, Renlerio.Core.Mpc.DataAccess.Identifiers.SeriesIdentifier seriesIdentifier, string queryId, int queryType, string connectionIdString, string queryText, string colSeriesId, string colModelId, string colCatId, string colOptId, bool isValidForPicker, bool isValidForRuleFlag, string columnInfoString, string dbConnectionString = null)
        {
            this.CatId = catId;
            _seriesIdentifier = seriesIdentifier;

            this.QueryId = queryId;
            this.QueryType = queryType;
            this.ConnectionIdString = connectionIdString;
            this.QueryText = queryText;
            this.ColumnSeriesId = colSeriesId;
            this.ColumnModelId = colModelId;
            this.ColumnCategoryId = colCatId;
            this.ColumnOptionId = colOptId;
            this.IsValidForPicker = isValidForPicker;
            this.IsValidForRuleFlag = isValidForRuleFlag;
            this.ColumnInfoString = columnInfoString;
            _dbConnectionString = dbConnectionString;
            try
            {
                // This must run after ColumnInfoString is assigned, because enumerating the
                // special columns parses ColumnInfo. Parsing or mapping errors are caught and
                // logged and leave the set null. Names compare without regard to case, so Abc and
                // ABC count as one entry.
                _specialMappedColumns = new HashSet<string>(resolveSpecialMappedColumns(), StringComparer.OrdinalIgnoreCase);
            }
            catch (Exception err)
            {
                Renlerio.Common.Utility.Log.WriteDiagExceptionIf(DiagLevel.Surface, err, () => "Unable to initialize collection of special mapped columns for Category Extension Query (" + QueryId + ");");
                _specialMappedColumns = null;
            }
        }

        #endregion Initialization Methods

        #region Exposed Properties

        public string CatId { get; }

        public string QueryId { get; }

        public int QueryType { get; }

        public string ConnectionIdString { get; }

        public string QueryText { get; }

        public string ColumnSeriesId { get; }

        public string ColumnModelId { get; }

        public string ColumnCategoryId { get; }

        public string ColumnOptionId { get; }

        public bool IsValidForPicker { get; }

        public bool IsValidForRuleFlag { get; }

        public string ColumnInfoString { get; }

        /// <summary>
        /// True only when parsed mappings exist and at least one is flagged as a picker;
        /// GetPickerJoinSql returns an empty string otherwise.
        /// </summary>
        public bool HasPickerColumns
        {
            get { return ColumnInfo != null && ColumnInfo.HasColumnMappings && ColumnInfo.ColumnMappings.Any(colMapping => colMapping.IsPicker); }
        }

        public bool HasSqlParameters
        {
            get { return ColumnInfo != null && ColumnInfo.HasSqlParamInputs; }
        }

        /// <summary>
        /// indicates whether the given prop/attribute id has special handling.
        /// </summary>
        /// <param name="propId">whose special handling is in question.</param>
        public bool HasSpecialMapping(string propId) => _specialMappedColumns.Contains(propId);

        /// <summary>
        /// Used to find the saved connection and the publish set id for table-name lookups.
        /// </summary>
        private readonly Renlerio.Core.Mpc.DataAccess.Identifiers.SeriesIdentifier _seriesIdentifier;

        private readonly object _connectionLock = new object();
        private Renlerio.Core.Mpc.DataAccess.SavedConnection _connection;
        /// <summary>
        /// Resolved on first read, and only when ConnectionIdString parses as a Guid. The
        /// connection comes from the master cache when that is available, otherwise from a fresh
        /// load of saved connections through the explicit database connection string. If nothing is
        /// found the field stays null, and later reads retry the lookup.
        /// </summary>
        public Renlerio.Core.Mpc.DataAccess.SavedConnection Connection
        {
            get
            {
                if (_connection == null && !string.IsNullOrWhiteSpace(ConnectionIdString))
                {
                    lock (_connectionLock)
                    {
                        Guid connId;
                        // Checked again inside the lock so that concurrent readers load only once.
                        if (_connection == null && Guid.TryParse(ConnectionIdString, out connId))
                        {
                            if (MasterCache.IsAvailable)
                            {
                                _connection = MasterCache.GetSavedConnectionCache(_seriesIdentifier)?.GetConnection(connId);
                            }
                            else if (!string.IsNullOrWhiteSpace(_dbConnectionString))
                            {
                                var loadConnections = SavedConnectionSet.LoadFromDatabase(
                                    _dbConnectionString,
                                    _seriesIdentifier.GetEarlyPublishSetId()
                                );
                                _connection = loadConnections?.Get(connId);
                            }
                        }
                    }
                }
                return _connection;
            }
        }

        private readonly object _columnInfoLock = new object();
        private ExtensionQueryMappings _columnInfo;
        /// <summary>
        /// Parses ColumnInfoString once. A blank string yields null, and the callers below check
        /// for that before using any mappings.
        /// </summary>
        public ExtensionQueryMappings ColumnInfo
        {
            get
            {
                if (_columnInfo == null && !string.IsNullOrWhiteSpace(ColumnInfoString))
                {
                    lock (_columnInfoLock)
                    {
                        if (_columnInfo == null && !string.IsNullOrWhiteSpace(ColumnInfoString))
                        {
                            _columnInfo = ExtensionQueryMappings.FromStringForRuntime(ColumnInfoString);
                        }
                    }
                }
                return _columnInfo;
            }
        }

        /// <summary>
        /// Lazily yields the names of auto-mapped columns and the default-for formula texts that
        /// IsValidSpecialMapping accepts. One mapping can contribute both, and duplicates collapse
        /// in the caller's HashSet.
        /// </summary>
        private IEnumerable<string> resolveSpecialMappedColumns()
        {
            var mappings = ColumnInfo?.ColumnMappings;
            if (mappings == null) { yield break; }
            foreach (var mapping in mappings)
            {
                // auto-map or special id info
                string colName = mapping.IsAutoMap ? mapping.Name : null;
                if (ExtensionQueryColumnMapping.IsValidSpecialMapping(colName))
                    yield return colName;

                // default for property info
                colName = mapping.DefaultFor?.GetFormulaText();
                if (ExtensionQueryColumnMapping.IsValidSpecialMapping(colName))
                    yield return colName;
            }
        }

        private readonly object _columnOrdinalsLookupLock = new object();
        private Dictionary<string, int> _columnOrdinalsLookup;
        /// <summary>
        /// Maps result column names to ordinals and is built by running the defaults query. It
        /// stays null while QueryText is blank, so the lookup methods below need query text.
        /// </summary>
        private Dictionary<string, int> ColumnOrdinalsLookup
        {
            get
            {
                if (_columnOrdinalsLookup == null && !string.IsNullOrWhiteSpace(QueryText))
                {
                    lock (_columnOrdinalsLookupLock)
                    {
                        if (_columnOrdinalsLookup == null)
                        {
                            _columnOrdinalsLookup = getColumnNames();
                        }
                    }
                }
                return _columnOrdinalsLookup;
            }
        }

        private readonly object _columnNamesLookupLock = new object();
        private Dictionary<int, string> _columnNamesLookup;
        /// <summary>
        /// Inverse of ColumnOrdinalsLookup; ordinals are unique, so the inversion never collides.
        /// Example: {Price:2} becomes {2:Price}.
        /// </summary>
        private Dictionary<int, string> ColumnNamesLookup
        {
            get
            {
                if (_columnNamesLookup == null && !string.IsNullOrWhiteSpace(QueryText))
                {
                    lock (_columnNamesLookupLock)
                    {
                        if (_columnNamesLookup == null)
                        {
                            _columnNamesLookup = ColumnOrdinalsLookup.ToDictionary(pair => pair.Value, pair => pair.Key);
                        }
                    }
                }
                return _columnNamesLookup;
            }
        }

        #endregion Exposed Properties

        #region Primary Methods

        /// <summary>
        /// Executes the defaults query with empty series, model and option values, which still
        /// supplies the result's column names through the reader's field metadata. Duplicate column
        /// names in the result make ToDictionary throw.
        /// </summary>
        private Dictionary<string, int> getColumnNames()
        {
            // A null resource is allowed in using, so impersonation is reverted only when the
            // saved connection asks for it; a null connection counts as false.
            using (Connection?.RevertIdentity == true ? new RevertImpersonator() : null)
            using (var cmd = PrepareForDefaults(string.Empty, string.Empty, string.Empty))
            using (var reader = cmd.GetDataReader())
            {
                return Enumerable
                    .Range(0, reader.FieldCount)
                    .Select(i => new { Ordinal = i, Name = reader.GetName(i) })
                    .ToDictionary(pair => pair.Name, pair => pair.Ordinal);
            }
        }

        private readonly string _dbConnectionString;
        private readonly HashSet<string> _specialMappedColumns;

        #endregion Primary Methods

        #region Exposed Methods

        /// <summary>
        /// Property ids are matched against result column names with the dictionary's default
        /// comparer, which is case-sensitive.
        /// </summary>
        public bool ContainsColumnPropMatch(string propId)
        {
            return ColumnOrdinalsLookup.ContainsKey(propId);
        }

        /// <summary>
        /// -1 signals a column that is not in the query result.
        /// </summary>
        public int GetColumnOrdinal(string columnName)
        {
            return ColumnOrdinalsLookup.ContainsKey(columnName) ? ColumnOrdinalsLookup[columnName] : -1;
        }

        /// <summary>
        /// Returns null for an ordinal outside the result.
        /// </summary>
        public string GetColumnName(int columnOrdinal)
        {
            return ColumnNamesLookup.ContainsKey(columnOrdinal) ? ColumnNamesLookup[columnOrdinal] : null;
        }

        /// <summary>
        /// QueryType, IsValidForPicker, IsValidForRuleFlag and QueryID are read as required values;
        /// the other columns may be missing or null and become null. dbConnectionString is stored
        /// for later credential and catalog decisions.
        /// </summary>
        public static MasterCategoryExtensionQuery CreateFromReader(string catId, Renlerio.Core.Mpc.DataAccess.Identifiers.SeriesIdentifier seriesIdentifier, IDataReader reader, string dbConnectionString = null)
        {
            if (reader == null)
                throw new ArgumentNullException(nameof(reader));

            // read query information
            var queryType = reader.GetInt32("QueryType");
            bool isValidForPicker = reader.GetBoolean("IsValidForPicker");
            bool isValidForRuleFlag = reader.GetBoolean("IsValidForRuleFlag");
            var queryId = reader.GetString("QueryID");
            var connectionIdString = reader.GetStringOrDefault("ConnectionID", null);
            var queryText = reader.GetStringOrDefault("Query", null);
            var colSeriesId = reader.GetStringOrDefault("ColumnSeriesID", null);
            var colModelId = reader.GetStringOrDefault("ColumnModelID", null);
            var colCatId = reader.GetStringOrDefault("ColumnCategoryID", null);
            var colOptId = reader.GetStringOrDefault("ColumnOptionID", null);
            var colInfo = reader.GetStringOrDefault("ColumnInfo", null);

            // create instance
            return new MasterCategoryExtensionQuery(catId, seriesIdentifier, queryId, queryType, connectionIdString, queryText, colSeriesId, colModelId, colCatId, colOptId, isValidForPicker, isValidForRuleFlag, colInfo, dbConnectionString);
        }

        internal DataCommand PrepareForDefaults(ModelIdentifier modelIdentifier, string optionId = null)
        {
            return PrepareForDefaults(modelIdentifier.SeriesId, modelIdentifier.ModelId, optionId);
        }

        /// <summary>
        /// Order matters: the command is created with the raw SQL, SQL parameters are added to it,
        /// and only then is CommandText replaced by the placeholder-filled text. Positional
        /// placeholders such as {0} are filled only when ColumnInfo exists. When substitution
        /// inputs are present, string.Format reads every other brace in the text as well.
        /// </summary>
        internal DataCommand PrepareForDefaults(string seriesId, string modelId, string optionId)
        {
            var sql = generateDefaultsSql(seriesId, modelId, CatId, optionId);
            var cmd = new DataCommand(sql, CommandType.Text);
            if (ColumnInfo != null)
            {
                sql = substituteInputParameters(sql, (ColumnInfo.HasSubstitutionInputs ? ColumnInfo.SubstitutionInputs : null));
                if (ColumnInfo.HasSqlParamInputs)
                {
                    addSqlInputParameters(cmd, ColumnInfo.SqlParamInputs);
                }
                cmd.CommandText = sql;
            }

            // Detects an ACE OLE DB connection string, which is kept out of the
            // explicit-credentials branch below.
            var isAccessDb = !string.IsNullOrWhiteSpace(_dbConnectionString) && _dbConnectionString.Contains("Provider=Microsoft.ACE.OLEDB");

            // Credentials are picked in this order. First comes the explicit connection string,
            // when the saved connection is a publish database and the string is not ACE. Next come
            // the current DataContext credentials for a publish database. Otherwise the saved
            // connection's own string is used. Connection must resolve here, because it is
            // dereferenced.
            var credentials =
                !string.IsNullOrWhiteSpace(_dbConnectionString) && Connection.ConnectionType == SavedConnectionType.PublishDatabase && !isAccessDb ?
                DatabaseCredentials.FromConnectionString(_dbConnectionString) :
                Connection.ConnectionType == SavedConnectionType.PublishDatabase && DataContext.IsSet ? DataContext.Current.GetCredentials() :
                DatabaseCredentials.FromConnectionString(Connection.ConnectionString);
            // Any choice that lacks a database name falls back to the saved connection's string.
            if (string.IsNullOrWhiteSpace(credentials.Database))
            {
                credentials = DatabaseCredentials.FromConnectionString(Connection.ConnectionString);
            }

            cmd.Credentials = credentials;

            return cmd;
        }

        /// <summary>
        /// Values fill placeholders by position: the first substitution input replaces {0}, the
        /// second replaces {1}. Null inputs leave the SQL unchanged.
        /// </summary>
        private string substituteInputParameters(string sql, ExtensionQueryInputMapping[] substInputs)
        {
            if (substInputs == null) { return sql; }

            return string.Format(sql, substInputs.Select(input => getFormulaTokenValue(input.Source)).ToArray());
        }

        /// <summary>
        /// Each input becomes a named command parameter whose name is the input's Id and whose
        /// value comes from its formula token.
        /// </summary>
        private void addSqlInputParameters(DataCommand cmd, ExtensionQueryInputMapping[] sqlParamInputs)
        {
            if (sqlParamInputs == null) { return; }

            foreach (var inputParam in sqlParamInputs)
            {
                cmd.AddParameter(inputParam.Id, getFormulaTokenValue(inputParam.Source));
            }
        }

        internal IEnumerable<SqlParameter> GetSqlParameters()
        {
            if (ColumnInfo?.SqlParamInputs == null) { yield break; }

            foreach (var inputParam in ColumnInfo.SqlParamInputs)
            {
                yield return new SqlParameter(inputParam.Id + "_" + CatId, getFormulaTokenValue(inputParam.Source));
            }
        }

        /// <summary>
        /// Property tokens read the current user's property sheet, Special tokens resolve to a list
        /// or lookup table name, and every other token type returns its property-sheet text. A null
        /// token throws.
        /// </summary>
        private object getFormulaTokenValue(FormulaTokenBase source)
        {
            if (source == null) { throw new ArgumentNullException(nameof(source)); }

            switch (source.Type)
            {
                case FormulaTokenType.Property:
                    return getPropertyValue(source.GetFormulaText());

                case FormulaTokenType.Special:
                    // Design Center databases use set 0 and the table id; other databases also
                    // need the database name and the series' publish set id.
                    var isDesignCenter = !string.IsNullOrEmpty(_dbConnectionString) && DataUtil.IsDesignCenterDatabase(_dbConnectionString);
                    // Special tokens are handled as table-name tokens; any other subtype fails
                    // this cast.
                    var specialToken = (SpecialFormulaToken_TableName)source;
                    var forControl = specialToken.InternalTableUse.ToString();
                    switch (specialToken.SpecialType)
                    {
                        case SpecialFormulaTokenType.ListTableName:
                            // TableName_ListTableName
                            return isDesignCenter
                                ? DbTableNameUtil.GetListName(0, specialToken.TableId, forControl)
                                : DbTableNameUtil.GetListName(getDatabaseConnectionName(), _seriesIdentifier.PublishSetId, specialToken.TableId, forControl);
                           

                        case SpecialFormulaTokenType.LookupTableName:
                        // Any special type other than ListTableName is treated as a lookup table
                        // name.
                        default:
                            // TableName_LookupTableName
                            return isDesignCenter
                                ? DbTableNameUtil.GetLookupTableName(0, specialToken.TableId, forControl)
                                : DbTableNameUtil.GetLookupTableName(getDatabaseConnectionName(), _seriesIdentifier.PublishSetId, specialToken.TableId, forControl);
                           
                    }
                    break;
            }

            return source.GetPropSheetText();
        }

        /// <summary>
        /// Returns the initial catalog of the explicit connection string, or of the saved
        /// connection when no explicit string was given. Returns null when both are blank, and
        /// throws for an Access connection string.
        /// </summary>
        private string getDatabaseConnectionName()
        {
            if (string.IsNullOrWhiteSpace(Connection?.ConnectionString)
                && string.IsNullOrWhiteSpace(_dbConnectionString))
            {
                return null;
            }

            var connString = (!string.IsNullOrWhiteSpace(_dbConnectionString) ? _dbConnectionString : Connection?.ConnectionString);
            if (ConnectionUtil.IsAccessDbConnectionString(connString))
            {
                throw new InvalidOperationException("Access database connection string is not allowed here.");
            }
            return DataUtil.ExtractInitialCatalog(connString);
        }

        /// <summary>
        /// Parses the id with RegProperty into CATID and PROPID groups. For the MPC category it
        /// tries system properties first, then the user's context variables, and otherwise returns
        /// the NotAvailable error text. Any other category reads the compat engine's property sheet
        /// with the full id. Returns an empty string when no category option info is loaded.
        /// </summary>
        private object getPropertyValue(string propertyId)
        {
            var invalidValue = PropSheetCalcError.NotAvailable.ToString();
            string catId = null;
            string outPropId = null;

            var user = UserState.Get();
            var compatEngine = user.CompatEngineGraph.CompatEngine;
            var catInfo = compatEngine?.CategoryOptionInfo;
            if (catInfo == null)
            {
                return String.Empty;
            }

            // extract parameters from input
            var regProperty = new RegProperty();
            var matchPropResult = regProperty.Match(propertyId);
            if (matchPropResult.Success)
            {
                catId = matchPropResult.Groups["CATID"].Value;
                outPropId = matchPropResult.Groups["PROPID"].Value;
            }

            if (catId.IsEqualTo("MPC"))
            {
                int arow;

                // system properties
                if (SystemPropertyHelper.IsSystemProperty(outPropId) && catInfo.PropSheet.TryGetSystemPropertyRow(outPropId, out arow))
                {
                    var propValue = catInfo.PropSheet.GetSystemProperty(outPropId.ToEnumValue(SystemProperty.totalprice));
                    var propDataType = SystemPropertyHelper.GetDataType(outPropId);

                    return convertPropValue(propDataType, propValue, catInfo.PropSheet.RowDataType(arow));
                }
                else if (user.ConfigContext.TryGetContextVariable(outPropId, out var value))
                {
                    // String context values have their quotes doubled; other values pass through
                    // unchanged as objects.
                    return (object)value.Item2 is string text ? escapeSqlLiteral(text) : (object)value.Item2;
                }
            }
            else
            {
                return getConvertPropValue(compatEngine.Fps, propertyId);
            }

            return invalidValue;
        }

        /// <summary>
        /// Reads the unformatted Value column of the property's row and converts it by the row's
        /// declared data type and flag.
        /// </summary>
        private object getConvertPropValue(IPropSheetCalc fps, string propertyId)
        {
            var row = fps.GetCellRow(propertyId);
            var dataType = fps.GetPropDataType(row);
            var propValue = fps.GetPropTextUnformatted(row, (int)PropSheetColType.Value);

            return convertPropValue(dataType, propValue, fps.RowDataType(row));
        }

        /// <summary>
        /// Turns a property-sheet string into SQL text. Number values switch on the row flag: flag
        /// 2 returns the raw text, flag 16384 keeps the first 10 characters and appends T00:00:00,
        /// flag 32768 keeps the text after position 11 behind a fixed prefix, and other flags quote
        /// the whole value. Values that are too short or empty use fixed fallback literals. Text
        /// only doubles quotes and adds none, Boolean becomes a predicate, and unknown types pass
        /// through.
        /// </summary>
        private object convertPropValue(string dataType, string propValue, long dataTypeFlag)
        {
            switch (dataType)
            {
                case "Number":
                    long dt = dataTypeFlag;
                    switch (dt)
                    {
                        case 2L:
                            return propValue;

                        case 16384L:
                            return "'" + ((propValue.Length < 10 ? "1899-12-30" :
                                                                  escapeSqlLiteral(propValue.Substring(0, 10))) + "T00:00:00") + "'";

                        case 32768L:
                            // Example: a 19-character value keeps its last 8 characters, while a
                            // value of 10 or fewer characters gives 00:00:00.
                            return "'" + "1899-12-30T" + (propValue.Length <= 10 ? "00:00:00" :
                                                                                   escapeSqlLiteral(propValue.Substring(11))) + "'";

                        default:
                            return "'" + (string.IsNullOrEmpty(propValue) ? "1899-12-30T00:00:00" : escapeSqlLiteral(propValue)) + "'";
                    }

                case "Text":
                    // escape single quote characters
                    return propValue.Replace("'", "''");

                case "Boolean":
                    // false or 0 yields an always-false predicate and anything else, empty
                    // included, an always-true one, so the value can stand where a condition is
                    // expected.
                    return (StringExt.AreEqual("false", propValue) || "0" == propValue) ? "(1=0)" : "(1=1)";
            }

            return propValue;
        }

        /// <summary>
        /// Doubles single quotes, so it's becomes it''s; null stays null.
        /// </summary>
        private static string escapeSqlLiteral(string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// Example: optionId A1, ColumnOptionId OptID and ColumnCategoryId Cat give SELECT * FROM
        /// (query) AS [ExpExtensionQueryTableAlias] WHERE OptID = 'A1' AND Cat = 'the category id'.
        /// A null optionId gives WHERE 1=1, so the AND clauses still attach. Column names are
        /// inserted without brackets.
        /// </summary>
        private string generateDefaultsSql(string seriesId, string modelId, string categoryId, string optionId = null)
        {
            // base sql
            var sql = "SELECT * FROM (" + PropSheetUtil.ConvertFormulaTokens(QueryText) + ") AS [ExpExtensionQueryTableAlias] WHERE " + ((optionId != null) ? ColumnOptionId + " = '" + escapeSqlLiteral(optionId) + "'" : "1=1");

            // apply category
            if (!string.IsNullOrWhiteSpace(ColumnCategoryId))
            {
                sql += " AND " + ColumnCategoryId + " = '" + escapeSqlLiteral(categoryId) + "'";
            }

            // apply model
            if (!string.IsNullOrWhiteSpace(ColumnModelId))
            {
                sql += " AND " + ColumnModelId + " = '" + escapeSqlLiteral(modelId) + "'";
            }

            // apply series
            if (!string.IsNullOrWhiteSpace(ColumnSeriesId))
            {
                sql += " AND " + ColumnSeriesId + " = '" + escapeSqlLiteral(seriesId) + "'";
            }

            return sql;
        }

        /// <summary>
        /// Builds the text that follows a JOIN keyword: the query as derived table [ext_CatId],
        /// joined on option, category, model and series columns of the aliases [mo] and [o], which
        /// the caller's SQL must define. Placeholders are then filled, and SQL parameter ids are
        /// renamed with the _CatId suffix that GetSqlParameters uses.
        /// </summary>
        internal string GetPickerJoinSql()
        {
            if (!HasPickerColumns)
                return string.Empty;

            string sql = "( " + PropSheetUtil.ConvertFormulaTokens(QueryText) + " ) AS [ext_" + CatId + "]" +
                            " ON [ext_" + CatId + "].[" + ColumnOptionId + "] = [mo].[OptionID]";

            // apply category
            if (!string.IsNullOrWhiteSpace(ColumnCategoryId))
            {
                sql += " AND [ext_" + CatId + "].[" + ColumnCategoryId + "] = [o].[CatID]";
            }

            // apply model
            if (!string.IsNullOrWhiteSpace(ColumnModelId))
            {
                sql += " AND [ext_" + CatId + "].[" + ColumnModelId + "] = [mo].[ModelID]";
            }

            // apply series
            if (!string.IsNullOrWhiteSpace(ColumnSeriesId))
            {
                sql += " AND [ext_" + CatId + "].[" + ColumnSeriesId + "] = [mo].[SeriesID]";
            }

            if (ColumnInfo != null)
            {
                sql = substituteInputParameters(sql, (ColumnInfo.HasSubstitutionInputs ? ColumnInfo.SubstitutionInputs : null));
            }

            if (this.HasSqlParameters && ColumnInfo != null)
            {
                foreach (var inputParam in ColumnInfo.SqlParamInputs.AsEnumerable().Reverse())
                {
                    // Plain text replacement, so every occurrence of the id in the fragment is
                    // renamed.
                    sql = sql.Replace(inputParam.Id, inputParam.Id + "_" + CatId);
                }
            }

            return sql;
        }

        private readonly object _filterColumnCacheSync = new object();
        private ExtensionQueryColumnInfo[] _filterColumnCache;
        /// <summary>
        /// Built once and then cached. Each picker mapping's Id must be an integer ordinal present
        /// in the query result, and it is turned into that column's name. The data reference
        /// [ext_CatId].[name] matches the alias from GetPickerJoinSql. ColumnInfo must be non-null
        /// here.
        /// </summary>
        internal IEnumerable<ExtensionQueryColumnInfo> GetPickerColumnInfo()
        {
            if (_filterColumnCache == null)
            {
                lock (_filterColumnCacheSync)
                {
                    if (_filterColumnCache == null)
                    {
                        _filterColumnCache = ColumnInfo.ColumnMappings
                            .Where(colMap => colMap.IsPicker)
                            .Select(colMap =>
                            {
                                var ordinalName = this.ColumnNamesLookup[int.Parse(colMap.Id)];
                                var info = new ExtensionQueryColumnInfo(ordinalName, ordinalName, colMap.DefaultFor?.GetFormulaText(), colMap.PickerDataType.ToString());
                                info.AddCategoryData(new FilterFormulaCategoryExtensionQueryColumnData(this.CatId, "[ext_" + this.CatId + "].[" + ordinalName + "]"));
                                return info;
                            })
                            .ToArray();
                    }
                }
            }
            return _filterColumnCache;
        }

        #endregion Exposed Methods

        #region Database Methods

        /// <summary>
        /// Returns the extension query already held by the compat engine's category when there is
        /// one, and returns null when there is none and the connection string is null. Otherwise it
        /// reads a matching record from the catalog tables, either through the series-category link
        /// or directly from the category. Only rows with a null or empty RuntimeType count.
        /// </summary>
        internal static MasterCategoryExtensionQuery LoadExtensionQuery(string catId, Renlerio.Core.Mpc.DataAccess.Identifiers.SeriesIdentifier seriesIdentifier, string connectionString, bool includeSeriesCriteria = true, CompatEngine compatEngine = null)
        {
            MasterCategoryExtensionQuery foundQuery = compatEngine?.CategoryOptionInfo?.GetCategoryById(catId)?.ExtensionQuery;
            if (foundQuery != null || connectionString == null)
                return foundQuery;

            // attempt to query database engine object
            //  - this is probably happening within the Design Center
            const string cmdText_All = @"
SELECT eq.[QueryID]
      ,eq.[QueryType]
      ,eq.[ConnectionID]
      ,eq.[Query]
      ,eq.[ColumnSeriesID]
      ,eq.[ColumnModelID]
      ,eq.[ColumnCategoryID]
      ,eq.[ColumnOptionID]
      ,eq.[IsValidForPicker]
      ,eq.[IsValidForRuleFlag]
      ,eq.[ColumnInfo]
  FROM ( [CT_Category] AS c
  INNER JOIN [CT_SeriesCat] AS sc ON sc.[CatID] = c.[CatID] )
  INNER JOIN [CT_ExtensionQuery] AS eq ON eq.[QueryID] = sc.[QueryID]
  WHERE sc.[SeriesID] = ? AND c.[CatID] = ? AND ( sc.RuntimeType IS NULL OR sc.RuntimeType = '' )";

            const string cmdText_CatOnly = @"
SELECT eq.[QueryID]
      ,eq.[QueryType]
      ,eq.[ConnectionID]
      ,eq.[Query]
      ,eq.[ColumnSeriesID]
      ,eq.[ColumnModelID]
      ,eq.[ColumnCategoryID]
      ,eq.[ColumnOptionID]
      ,eq.[IsValidForPicker]
      ,eq.[IsValidForRuleFlag]
      ,eq.[ColumnInfo]
  FROM [CT_Category] AS c
  INNER JOIN [CT_ExtensionQuery] AS eq ON eq.[QueryID] = c.[QueryID]
  WHERE c.[CatID] = ? AND ( c.RuntimeType IS NULL OR c.RuntimeType = '' )";

            var cmdText = includeSeriesCriteria ? cmdText_All : cmdText_CatOnly;

            var tempConnectionString = connectionString;
            // OLE DB needs a provider, so strings without one get MSOLEDBSQL appended;
            // Server=x;Database=y becomes Server=x;Database=y;Provider=MSOLEDBSQL;. The new
            // instance keeps the unmodified string.
            if (!string.IsNullOrWhiteSpace(connectionString) && !connectionString.Contains("Provider="))
            {
                connectionString = connectionString + (connectionString.TrimEnd().EndsWith(";") ? string.Empty : ";") + "Provider=MSOLEDBSQL;";
            }

            DiagTiming diagTiming = null;
            // Timing is recorded only when the database-read trace flag is set, and it ends in the
            // finally block.
            if (CustomFunctionHelper.IsFlagSet(FunctionTraceLevel.CFuncDBReads))
            {
                var log = new DiagLog(true);
                diagTiming = new DiagTiming(log, includeSeriesCriteria ?
                    "LoadExtensionQuery - Series: '"
                    + seriesIdentifier.SeriesId
                    + "' Category: '" + catId + "'"
                    : "LoadExtensionQuery - Category: '" + catId + "'");
            }
            try
            {
                using (var query = MpcQuery.Create(connectionString))
                using (var cmd = query.CreateCommand(cmdText))
                {
                    // The ? placeholders are positional, so the series value must be added before
                    // the category id, matching their order in the WHERE clause.
                    if (includeSeriesCriteria)
                        cmd.Parameters.ExpAddWithValue("@seriesId", seriesIdentifier.SeriesId);
                    cmd.Parameters.ExpAddWithValue("@catId", catId);

                    using (var reader = cmd.ExecuteReaderWithRetry())
                    {
                        // Only the first row counts; a missing row or a null in any of these
                        // required columns gives null.
                        if (reader != null && reader.Read()
                            && !reader.IsDBNull("QueryID")
                            && !reader.IsDBNull("QueryType")
                            && !reader.IsDBNull("ConnectionID")
                            && !reader.IsDBNull("Query")
                            && !reader.IsDBNull("ColumnOptionID")
                            )
                        {
                            return MasterCategoryExtensionQuery.CreateFromReader(catId, seriesIdentifier, reader, tempConnectionString);
                        }
                    }
                }
            }
            finally
            {
                diagTiming?.Dispose();
            }

            return null;
        }

        #endregion Database Methods
    }
}
