using Renlerio.Common.DataAccess;
using Renlerio.Common.Utility;
using Renlerio.TableDesigner.Support.Model;
using Renlerio.TableDesigner.Support.PriceList;
using Renlerio.TableDesigner.Support.Util;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Renlerio.Core.Mpc.DataAccess;

namespace Renlerio.TableDesigner.Support.ModelInboundProperties.Model {
    /// <summary>
    /// Business class representing a single entry in the CT_InboundPropQueryMaster table.
    /// </summary>
    [DebuggerDisplay("Inbound Prop Query: {Id}")]
    public class ConfigInboundPropQuery : ConfigTableBase, IDataMappable, ITreeViewTable {
        /// <summary>
        /// Shared by every instance and never filled here, so inbound property queries add no
        /// special column ordering.
        /// </summary>
        private static readonly List<SpecialColumnFlags> _columnOrdering = new List<SpecialColumnFlags>();
        /// <summary>
        /// Indent prefix for TableDisplayName, so entries show nested under their parent node in
        /// the tree view.
        /// </summary>
        private const string _listNameLeftPadding = "     ";
        private SavedConnection _connection;

        /// <summary>
        /// The base constructor stores the source first. SeqNo and ColumnMappings then write
        /// through to that source, so it must be a ConfigInboundPropQuerySource.
        /// </summary>
        public ConfigInboundPropQuery(
            ConfigTableAdapter tableAdapter,
            string id, int seqNo,
            ConfigInboundPropQuerySource source,
            string columnMappings,
            string notes)
            : base(tableAdapter, ConfigTableType.InboundPropQuery, id, source, notes) {
            SeqNo = seqNo;
            ColumnMappings = columnMappings;
        }
        /// <summary>
        /// Copy constructor. The source is cloned, so edits made through the copy do not reach the
        /// original's source object.
        /// </summary>
        internal ConfigInboundPropQuery(ConfigInboundPropQuery copySource)
            : this(copySource.TableAdapter, copySource.Id, copySource.SeqNo, copySource.Source.Clone() as ConfigInboundPropQuerySource, copySource.ColumnMappings, copySource.Notes) { }

        /// <summary>
        /// This is null when Source is not a ConfigInboundPropQuerySource. Every pass-through
        /// property below dereferences it.
        /// </summary>
        public ConfigInboundPropQuerySource InboundPropQuerySource { get { return Source as ConfigInboundPropQuerySource; } }

        internal override List<SpecialColumnFlags> ColumnOrdering { get { return _columnOrdering; } }

        protected internal override void PostDecorateColumnDef(ConfigTableColumnDef columnDef) { }


        internal override string MasterTableName { get { return ConfigInboundPropQuerySource.MasterTableName; } }
        internal override string MasterTableIdColumnName { get { return ConfigInboundPropQuerySource.MasterTableIdColumnName; } }
        internal override string ColumnMappingsColumnName { get { return ConfigInboundPropQuerySource.ColumnMappingsColumnName; } }

        /// <summary>
        /// Notes are stored on the source, so replacing Source also replaces the notes.
        /// </summary>
        public override string Notes {
            get { return InboundPropQuerySource.Notes; }
            set { InboundPropQuerySource.Notes = value; }
        }

        /// <summary>
        /// Gets and sets the ColumnInfo string value from the underlying InboundPropQuerySource.
        /// Format for column info values: "DbTableColName:[1|2|3],...". Where "1" is an lhs source and "2" is an rhs source.
        /// </summary>
        public string ColumnMappings {
            get { return InboundPropQuerySource.ColumnInfo; }
            set { InboundPropQuerySource.ColumnInfo = value; }
        }

        /// <summary>
        /// Gets and sets the SavedConnection to use for load and validation queries.
        /// </summary>
        public SavedConnection Connection {
            get { return ResolveConnection(); }
            // Assigning null stores an empty ConnectionId. The getter then finds nothing to
            // resolve and returns SavedConnection.Empty.
            set {
                _connection = value;
                if (InboundPropQuerySource != null && _connection != null)
                    InboundPropQuerySource.ConnectionId = _connection.ConnectionId.ToString();
                else if (_connection == null && InboundPropQuerySource != null)
                    InboundPropQuerySource.ConnectionId = string.Empty;
            }
        }

        /// <summary>
        /// Gets or sets the type of queries to be executed.
        /// </summary>
        public DynamicQuerySourceType QueryType {
            get { return InboundPropQuerySource.QueryType; }
            set { InboundPropQuerySource.QueryType = value; }
        }

        /// <summary>
        /// Gets or sets Series Model
        /// </summary>
        public string SeriesModel {
            get { return InboundPropQuerySource.SeriesModel; }
            set { InboundPropQuerySource.SeriesModel = value; }
        }


        public bool IsEnabled {
            get { return InboundPropQuerySource.IsEnabled; }
            set { InboundPropQuerySource.IsEnabled = value; }
        }

        /// <summary>
        /// Gets or sets the Sequence number
        /// </summary>
        public int SeqNo {
            get { return InboundPropQuerySource.SeqNo; }
            set { InboundPropQuerySource.SeqNo = value; }
        }

        /// <summary>
        /// Gets or sets the Environments string
        /// </summary>
        public string Environments {
            get { return InboundPropQuerySource.Environments; }
            set { InboundPropQuerySource.Environments = value; }
        }

        /// <summary>
        /// Gets or sets the IntegrationType string
        /// </summary>
        public string IntegrationType {
            get { return InboundPropQuerySource.IntegrationType; }
            set { InboundPropQuerySource.IntegrationType = value; }
        }


        /// <summary>
        /// The adapter is called before the local value changes. If the adapter throws,
        /// ColumnMappings keeps its old value.
        /// </summary>
        public void SetColumnMappings(string columnMappings) {
            TableAdapter.SetColumnMappings(this, columnMappings);
            ColumnMappings = columnMappings;
        }

        public string TableDisplayName {
            // For example, SeqNo 3 and Id "Q1" give five spaces followed by "3 - Q1".
            get { return _listNameLeftPadding + SeqNo + " - " + Id; }
        }

        /// <summary>
        /// Starts from a blank source whose SeqNo is -1 and QueryText is empty. The constructor
        /// then writes the given seqNo onto that source.
        /// </summary>
        public static ConfigInboundPropQuery GetForCreation(
            ConfigTableAdapter tableAdapter, string queryId, int seqNo,
            string columnInfo,
            string notes = null) {
            var blankSource = ConfigInboundPropQuerySource.GetBlank(queryId);

            return new ConfigInboundPropQuery(tableAdapter, queryId, seqNo, blankSource, columnInfo, notes);
        }

        public static ConfigInboundPropQuery GetForCreation(
            ConfigTableAdapter tableAdapter,
            string queryId, int seqNo,
            ConfigInboundPropQuerySource source,
            string columnInfo,
            string notes = null) {
            return new ConfigInboundPropQuery(tableAdapter, queryId, seqNo, source, columnInfo, notes);
        }

        /// <summary>
        /// Builds the same object as GetForCreation with a source. Only the name marks the row as
        /// already stored.
        /// </summary>
        public static ConfigInboundPropQuery GetForExisting(
            ConfigTableAdapter tableAdapter,
            string queryId, int seqNo,
            ConfigInboundPropQuerySource source,
            string columnInfo,
            string notes = null) {
            return new ConfigInboundPropQuery(tableAdapter, queryId, seqNo, source, columnInfo, notes);
        }

        /// <summary>
        /// A null argument leaves this instance unchanged. ColumnMappings and Notes are first
        /// written to the current source, then Source is replaced by a clone that carries the new
        /// query's values. Connection is set last so its id lands on the new source.
        /// </summary>
        public void UpdateFrom(ConfigInboundPropQuery newQuery) {
            if (newQuery == null) return;

            Id = newQuery.Id;
            ColumnMappings = newQuery.ColumnMappings;
            Notes = newQuery.Notes;
            Source = (newQuery.InboundPropQuerySource.Clone() as ConfigInboundPropQuerySource);
            Connection = newQuery.Connection;
        }

        /// <summary>
        /// Resolution runs only when nothing is cached or the cache holds Empty. A cached real
        /// connection is returned even if ConnectionId changed since. A lookup happens only for a
        /// ConnectionId that parses to a non-empty Guid. The result is never null.
        /// </summary>
        private SavedConnection ResolveConnection() {
            if (_connection == null || SavedConnection.Empty == _connection) {
                Guid connId;
                if (!String.IsNullOrWhiteSpace(InboundPropQuerySource?.ConnectionId)
                    && Guid.TryParse(InboundPropQuerySource.ConnectionId, out connId) && !connId.IsEmpty())
                    _connection = SavedConnectionSet.ResolveConnection(TableAdapter.Provider.ConnectionString, 0, connId);
            }

            return _connection ?? SavedConnection.Empty;
        }
    }

    /// <summary>
    /// Business class representing a table snapshot source that is defined by a SQL query.
    /// </summary>
    public class ConfigInboundPropQuerySource : ConfigTableSource {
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
        /// Gets or sets Series Model
        /// </summary>
        public string SeriesModel { get; set; }
        /// <summary>
        /// Gets or sets whether query is executable and included at runtime.
        /// </summary>
        public bool IsEnabled { get; set; }
        /// <summary>
        /// Gets or sets the sequence number which will determine the order in which the queries are initialized.
        /// </summary>
        public int SeqNo { get; set; }
        /// <summary>
        /// Gets or sets the environments.
        /// </summary>
        public string Environments { get; set; }
        /// <summary>
        /// Gets or sets the IntegrationType.
        /// </summary>
        public string IntegrationType { get; set; }

        /// <summary>
        /// Gets or sets the command connection id to use when updating.
        /// </summary>
        public string ConnectionId { get; set; }

        /// <summary>
        /// Gets or sets the Column Mapping Information column to use when updating.
        /// </summary>
        public string ColumnInfo { get; set; }

        /// <summary>
        /// Notes are kept on the source so they travel with Clone and with Source replacement.
        /// </summary>
        public string Notes { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:ConfigInboundPropQuerySource"/> class.
        /// </summary>
        public ConfigInboundPropQuerySource(
            string queryId,
            string queryText,
            int seqNo,
            DynamicQuerySourceType queryType = DynamicQuerySourceType.SQLStatement,
            string seriesModel = null,
            string connectionId = null,
            bool isEnabled = true,
            string environments = null,
            string integrationType = null,
            string columnInfo = null,
            string notes = null)
            : base(ConfigTableSourceType.SqlStatement, ConfigTableSourceRefreshType.RuntimeEvaluated, queryId) {
            QueryText = queryText;
            QueryType = queryType;
            SeriesModel = seriesModel;
            IsEnabled = isEnabled;
            SeqNo = seqNo;
            Environments = environments;
            IntegrationType = integrationType;
            ConnectionId = connectionId;
            ColumnInfo = columnInfo;
            Notes = notes;
        }

        /// <summary>
        /// For derived types only. No query id is passed to the base, and QueryText starts null.
        /// </summary>
        protected ConfigInboundPropQuerySource() : base(ConfigTableSourceType.SqlStatement, ConfigTableSourceRefreshType.RuntimeEvaluated) {
            QueryText = null;
        }

        protected ConfigInboundPropQuerySource(ConfigInboundPropQuerySource copySource)
            : this(
                copySource.QueryId, copySource.QueryText, copySource.SeqNo,
                copySource.QueryType, copySource.SeriesModel,
                copySource.ConnectionId, copySource.IsEnabled,
                copySource.Environments, copySource.IntegrationType,
                copySource.ColumnInfo, copySource.Notes) { }

        /// <summary>
        /// Gets the database table name used to store InboundPropQuerySource instance.
        /// </summary>
        internal static string MasterTableName { get { return "CT_InboundPropQueryMaster"; } }
        /// <summary>
        /// Gets the database column name to store the id column value.
        /// </summary>
        internal static string MasterTableIdColumnName { get { return "QueryID"; } }
        /// <summary>
        /// Gets the database column name to store the column info mapping values.
        /// </summary>
        internal static string ColumnMappingsColumnName { get { return "ColumnInfo"; } }


        /// <summary>
        /// Gets a blank instance of InboundPropQuerySource
        /// </summary>
        /// <param name="queryId">The identifier of the query source to create</param>
        public static ConfigInboundPropQuerySource GetBlank(string queryId) {
            // SeqNo -1 and empty QueryText mark a source that has not been filled in yet. Callers
            // overwrite SeqNo as needed.
            return new ConfigInboundPropQuerySource(
                queryId, string.Empty, -1, DynamicQuerySourceType.SQLStatement,
                seriesModel: null, connectionId: null, isEnabled: true,
                environments: null, integrationType: null,
                columnInfo: null, notes: null
            );
        }

        #region Standard Support for Type
        /// <summary>
        /// Accepts any ConfigTableSource as a candidate, not only this type.
        /// </summary>
        public override bool Equals(object obj) {
            var result = false;
            if (obj is ConfigTableSource preqs)
                result = Equals(preqs);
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
            // The shared None instance is returned as is rather than copied.
            if (this == None) return None; // Singleton
            return new ConfigInboundPropQuerySource(this);
        }
        #endregion
    }
}
