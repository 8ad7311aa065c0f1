using Renlerio.Common.DataAccess;
using Renlerio.Common.Utility;
using Renlerio.TableDesigner.Support.PriceList;
using Renlerio.TableDesigner.Support.Util;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Core.Utility;

namespace Renlerio.TableDesigner.Support.Model {
    /// <summary>
    /// Business class representing a single entry in the CT_ExtensionQuery table.
    /// Entries are generally created using factory methods.
    /// </summary>
    [DebuggerDisplay("Cat Extension Query {Id}")]
    public class ConfigExtQuery : ConfigTableBase, IDataMappable, ITreeViewTable {
        /// <summary>
        /// Indent prefix for TableDisplayName, so entries show nested in the tree view.
        /// </summary>
        private const string _listNameLeftPadding = "     ";

        // Cached value, use Connection to get resolved connection
        private SavedConnection _connection;

        #region Standard Tables
        /// <summary>
        /// The base stores the source before these checks run. Null and the shared None instance
        /// are rejected because every property here reads through the source.
        /// </summary>
        protected internal ConfigExtQuery(ConfigTableAdapter tableAdapter,
            string extQueryId,
            ConfigExtQuerySource source,
            string columnInfo,
            string notes)
            : base(tableAdapter, ConfigTableType.ExtensionQuery, extQueryId, source, notes) {
            if (source == null)
                throw new ArgumentNullException("source");
            if (source == ConfigTableSource.None)
                throw new NotSupportedException("The ConfigTableSource.None instance is not a valid source for a ConfigExtQuery.");
            ColumnMappings = columnInfo;
        }
        /// <summary>
        /// Copy constructor. The source is cloned, so the copy and the original never share a
        /// source object.
        /// </summary>
        internal ConfigExtQuery(ConfigExtQuery copySource)
            : this(copySource.TableAdapter, copySource.Id, (copySource.Source.Clone() as ConfigExtQuerySource), copySource.ColumnMappings, copySource.Notes) { }
        #endregion

        public bool IsValidForPicker {
            get { return CatExtQuerySource.IsValidForPicker; }
            set { CatExtQuerySource.IsValidForPicker = value; }
        }

        public bool IsValidForRuleFlag {
            get { return CatExtQuerySource.IsValidForRuleFlag; }
            set { CatExtQuerySource.IsValidForRuleFlag = value; }
        }

        /// <summary>
        /// This is null when Source is not a ConfigExtQuerySource. The pass-through properties
        /// below dereference it.
        /// </summary>
        public ConfigExtQuerySource CatExtQuerySource { get { return Source as ConfigExtQuerySource; } }

        internal override List<SpecialColumnFlags> ColumnOrdering { get; }

        protected internal override void PostDecorateColumnDef(ConfigTableColumnDef columnDef) { }


        internal override string MasterTableName { get { return ConfigExtQuerySource.MasterTableName; } }
        internal override string MasterTableIdColumnName { get { return ConfigExtQuerySource.MasterTableIdColumnName; } }
        internal override string ColumnMappingsColumnName { get { return ConfigExtQuerySource.ColumnMappingsColumnName; } }

        /// <summary>
        /// Notes live on the source and are replaced together with Source.
        /// </summary>
        public override string Notes {
            get { return CatExtQuerySource.Notes; }
            set { CatExtQuerySource.Notes = value; }
        }

        /// <summary>
        /// Gets and sets the ColumnInfo string value from the underlying ExtQuerySource.
        /// Format for column source values: "TableId!RuleDb:ColumnSubstitutionSource,...". Where "RuleDb" is the name of the dataservice substitution value.
        /// </summary>
        public string ColumnMappings {
            get { return CatExtQuerySource.ColumnInfo; }
            set { CatExtQuerySource.ColumnInfo = value; }
        }

        /// <summary>
        /// Gets and sets the Connection used to execute ExtQuerySource's
        /// </summary>
        public SavedConnection Connection {
            get { return ResolveConnection(); }
            // Assigning null stores an empty ConnectionID, so the getter returns
            // SavedConnection.Empty.
            set {
                _connection = value;
                if (CatExtQuerySource != null && _connection != null)
                    CatExtQuerySource.ConnectionID = _connection.ConnectionId.ToString();
                else if (_connection == null && CatExtQuerySource != null)
                    CatExtQuerySource.ConnectionID = string.Empty;
            }
        }

        /// <summary>
        /// The adapter is called before the local value changes. If the adapter throws,
        /// ColumnMappings keeps its old value.
        /// </summary>
        public void SetColumnMappings(string columnInfo) {
            TableAdapter.SetColumnMappings(this, columnInfo);
            ColumnMappings = columnInfo;
        }

        public string TableDisplayName {
            // For example, Id "Q1" gives five spaces followed by "Q1", with no sequence number.
            get { return _listNameLeftPadding + Id; }
        }

        /// <summary>
        /// Gets a new instance that represents a creation source
        /// </summary>
        /// <param name="tableAdapter">The DTA SQLDescriptor Table Adapter</param>
        /// <param name="queryId">The extension query id to create</param>
        /// <param name="columnInfo">The column info mapping as db:service:&lt;columns,&gt;</param>
        /// <param name="notes">Optional notes for this ext query</param>
        public static ConfigExtQuery GetForCreation(ConfigTableAdapter tableAdapter,
            string queryId,
            string columnInfo,
            string notes = null) {
            // The blank source has empty QueryText, both picker flags false and no connection. A
            // connection must be set before the query can run.
            var blankExtQuerySource = ConfigExtQuerySource.GetBlank(queryId);

            return new ConfigExtQuery(tableAdapter, queryId, blankExtQuerySource, columnInfo, notes);
        }

        /// <summary>
        /// Factory method for creating ConfigExtQuery that represent a create/insert operation.
        /// </summary>
        public static ConfigExtQuery GetForCreation(ConfigTableAdapter tableAdapter,
            string queryId,
            ConfigExtQuerySource querySource, string columnInfo, string notes) {
            return new ConfigExtQuery(tableAdapter, queryId, querySource, columnInfo, notes);
        }

        /// <summary>
        /// Factory method for creating ConfigExtQuery that represent the loading of existing DTAs from the database.
        /// </summary>
        public static ConfigExtQuery GetForExisting(ConfigTableAdapter tableAdapter,
            string queryId,
            ConfigExtQuerySource source, string columnInfo, string notes) {
            // Builds the same object as GetForCreation with a source. Only the name marks the row
            // as already stored.
            return new ConfigExtQuery(tableAdapter, queryId, source, columnInfo, notes);
        }

        /// <summary>
        /// A null argument leaves this instance unchanged. Source is replaced by a clone of the new
        /// query's source. Connection and the two flags are written after that, so they land on the
        /// new source rather than the discarded one.
        /// </summary>
        public void UpdateFrom(ConfigExtQuery newExtQuery) {
            if (newExtQuery == null) return;

            Id = newExtQuery.Id;
            ColumnMappings = newExtQuery.ColumnMappings;
            Notes = newExtQuery.Notes;
            Source = (newExtQuery.CatExtQuerySource.Clone() as ConfigTableSource);
            Connection = newExtQuery.Connection;
            IsValidForPicker = newExtQuery.IsValidForPicker;
            IsValidForRuleFlag = newExtQuery.IsValidForRuleFlag;
        }

        /// <summary>
        /// Resolution runs only when nothing is cached or the cache holds Empty. A cached real
        /// connection is reused even if ConnectionID changed later. The result is never null.
        /// </summary>
        private SavedConnection ResolveConnection() {
            if (_connection == null || SavedConnection.Empty == _connection) {
                Guid connId;
                if (!string.IsNullOrWhiteSpace(CatExtQuerySource?.ConnectionID) && Guid.TryParse(CatExtQuerySource.ConnectionID, out connId) && !connId.IsEmpty())
                    _connection = SavedConnectionSet.ResolveConnection(TableAdapter.Provider.ConnectionString, 0, connId);
            }

            return _connection ?? SavedConnection.Empty;
        }
    }

    /// <summary>
    /// Business class representing a table snapshot source that is defined by a SQL query.
    /// </summary>
    [DebuggerDisplay("Cat Extension Query Source - {QueryId}")]
    public class ConfigExtQuerySource : ConfigTableSource {
        /// <summary>
        /// Gets a static singleton instance of ConfigExtQuerySource that represents none.
        /// </summary>
        public static ConfigExtQuerySource None { get; } = new ConfigExtQuerySource();

        /// <summary>
        /// Gets the query identifier, which is redundant with the base Text property; use this property for clarity.
        /// </summary>
        public string QueryId { get { return Text; } }
        /// <summary>
        /// Gets or sets the query text.
        /// </summary>
        public string QueryText { get; set; }
        /// <summary>
        /// Gets or sets the type of queryText, defaults to SqlStatement.
        /// </summary>
        public DynamicQuerySourceType QueryType { get; set; }

        /// <summary>
        /// Gets or sets the command connection id to use when updating.
        /// </summary>
        public string ConnectionID { get; set; }

        public string ColumnSeriesID { get; set; }

        public string ColumnModelID { get; set; }

        public string ColumnCategoryID { get; set; }

        public string ColumnOptionID { get; set; }

        public bool IsValidForPicker { get; set; }

        public bool IsValidForRuleFlag { get; set; }

        /// <summary>
        /// Gets the database table name used to store ConfigExtQuerySource instance.
        /// </summary>
        internal static string MasterTableName { get { return "CT_ExtensionQuery"; } }
        /// <summary>
        /// Gets the database column name to store the id column value.
        /// </summary>
        internal static string MasterTableIdColumnName { get { return "QueryID"; } }
        /// <summary>
        /// Gets the database column name to store the column info mapping values.
        /// </summary>
        internal static string ColumnMappingsColumnName { get { return "ColumnInfo"; } }


        /// <summary>
        /// Gets the Column Mapping Information column to use when updating.
        /// ColumnInfo is defined as: "DbTableColName:[1|2|3],...". Where "1" is an lhs source and "2" is an rhs source.
        /// </summary>
        public string ColumnInfo { get; set; }

        public string Notes { get; set; }

        #region Initialization Factory Methods
        /// <summary>
        /// Gets a blank instance of ConfigExtQuerySource
        /// </summary>
        /// <param name="queryId">The identifier of the query source to create</param>
        public static ConfigExtQuerySource GetBlank(string queryId) {
            return new ConfigExtQuerySource(queryId, string.Empty,
                DynamicQuerySourceType.SQLStatement, connectionId: null,
                columnSeriesId: null, columnModelId: null, columnCatId: null, colOptionId: null,
                columnMappingInfo: null, isValidForPicker: false, isValidForRuleFlag: false, notes: null);
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="T:ConfigExtQuerySource"/> class.
        /// </summary>
        public ConfigExtQuerySource(string queryId, string queryText, DynamicQuerySourceType queryType = DynamicQuerySourceType.SQLStatement, string connectionId = null,
            string columnSeriesId = null, string columnModelId = null, string columnCatId = null, string colOptionId = null,
            string columnMappingInfo = null, bool isValidForPicker = false, bool isValidForRuleFlag = false, string notes = null)
            : base(ConfigTableSourceType.SqlStatement, ConfigTableSourceRefreshType.RuntimeEvaluated, queryId) {
            QueryText = queryText;
            QueryType = queryType;
            ConnectionID = connectionId;
            ColumnSeriesID = columnSeriesId;
            ColumnModelID = columnModelId;
            ColumnCategoryID = columnCatId;
            ColumnOptionID = colOptionId;
            // The ColumnInfo format follows the ColumnMappings description on ConfigExtQuery.
            ColumnInfo = columnMappingInfo; // passed by DTA
            IsValidForPicker = isValidForPicker;
            IsValidForRuleFlag = isValidForRuleFlag;
            Notes = notes;
        }

        /// <summary>
        /// For derived types and the None singleton only. QueryText starts null.
        /// </summary>
        protected ConfigExtQuerySource() : base(ConfigTableSourceType.SqlStatement, ConfigTableSourceRefreshType.RuntimeEvaluated) {
            QueryText = null;
        }

        protected ConfigExtQuerySource(ConfigExtQuerySource copySource)
            : this(copySource.QueryId, copySource.QueryText, copySource.QueryType,
                copySource.ConnectionID, copySource.ColumnSeriesID, copySource.ColumnModelID, copySource.ColumnCategoryID, copySource.ColumnOptionID,
                copySource.ColumnInfo, copySource.IsValidForPicker, copySource.IsValidForRuleFlag, copySource.Notes) { }

        #endregion

        #region Standard Support for Type
        /// <summary>
        /// Compares source type, refresh type, query id and query text. Connection, column ids,
        /// flags, mappings and notes do not take part.
        /// </summary>
        public bool Equals(ConfigExtQuerySource other) {
            var eq = Type == other.Type && RefreshType == other.RefreshType
                                && QueryId.AreEqual(other.QueryId)
                                && QueryText.AreEqual(other.QueryText);
            return eq;
        }
        public override bool Equals(object obj) {
            var result = false;
            if (obj is ConfigTableSource preqs)
                result = base.Equals(preqs);
            return result;
        }
        /// <summary>
        /// Hashes the lower-cased QueryId, so ids that differ only in case hash alike. A null id
        /// hashes like an empty string.
        /// </summary>
        public override int GetHashCode() {
            var hash = (QueryId ?? string.Empty).ToLowerInvariant();
            return hash.GetHashCode();
        }

        public override object Clone() {
            // Compares against ConfigTableSource.None, not ConfigExtQuerySource.None. The base
            // None is returned as is rather than copied.
            if (this == ConfigTableSource.None) return ConfigTableSource.None; // Singleton
            return new ConfigExtQuerySource(this);
        }
        #endregion
    }

}
