using Renlerio.Common.DataAccess;
using Renlerio.Common.Utility;
using Renlerio.TableDesigner.Support.Util;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Renlerio.TableDesigner.Support.PriceList;
using System.Runtime.CompilerServices;
using Renlerio.Core.Mpc.DataAccess;

namespace Renlerio.TableDesigner.Support.Model {
    /// <summary>
    /// Business class representing a single entry in the CT_OptionQuery table.
    /// Entries are generally created using factory methods.
    /// </summary>
    [DebuggerDisplay("Option Query {Id}")]
    public class ConfigOptionQuery : ConfigTableBase, IDataMappable, ITreeViewTable {
        /// <summary>
        /// The source is stored by the base before these checks run. TargetOptionId and
        /// ColumnMappings write through to it, so null and None are rejected first.
        /// </summary>
        public ConfigOptionQuery(ConfigTableAdapter tableAdapter,
            string id, string targetOptionId,
            ConfigOptionQuerySource source,
            string columnMappings,
            string notes)
            : base(tableAdapter, ConfigTableType.OptionQuery, id, source, notes) {
            if (source == null)
                throw new ArgumentNullException("source");
            if (source == ConfigTableSource.None)
                throw new NotSupportedException("The ConfigTableSource.None instance is not a valid source for a ConfigOptionQuery.");
            TargetOptionId = targetOptionId;
            ColumnMappings = columnMappings;
        }
        /// <summary>
        /// Copy constructor. The source is cloned, so the copy never shares a source object with
        /// the original.
        /// </summary>
        internal ConfigOptionQuery(ConfigOptionQuery copySource)
            : this(copySource.TableAdapter, copySource.Id, copySource.TargetOptionId, (copySource.Source.Clone() as ConfigOptionQuerySource), copySource.ColumnMappings, copySource.Notes) { }

        /// <summary>
        /// This is null when Source is not a ConfigOptionQuerySource. The pass-through properties
        /// below dereference it.
        /// </summary>
        public ConfigOptionQuerySource OptionQuerySource { get { return Source as ConfigOptionQuerySource; } }

        internal override List<SpecialColumnFlags> ColumnOrdering { get { return _columnOrdering; } }

        protected internal override void PostDecorateColumnDef(ConfigTableColumnDef columnDef) { }


        internal override string MasterTableName { get { return ConfigOptionQuerySource.MasterTableName; } }
        internal override string MasterTableIdColumnName { get { return ConfigOptionQuerySource.MasterTableIdColumnName; } }
        internal override string ColumnMappingsColumnName { get { return ConfigOptionQuerySource.ColumnMappingsColumnName; } }

        /// <summary>
        /// Notes are stored on the source and are replaced together with Source.
        /// </summary>
        public override string Notes {
            get { return OptionQuerySource.Notes; }
            set { OptionQuerySource.Notes = value; }
        }

        /// <summary>
        /// Gets and sets the ColumnInfo string value from the underlying OptionQuerySource.
        /// Format for column info values: "DbTableColName:[1|2|3],...". Where "1" is an lhs source and "2" is an rhs source.
        /// </summary>
        public string ColumnMappings {
            get { return OptionQuerySource.ColumnInfo; }
            set { OptionQuerySource.ColumnInfo = value; }
        }

        /// <summary>
        /// Stored on the source, so it travels with Clone and with Source replacement.
        /// </summary>
        public string TargetOptionId {
            get { return OptionQuerySource.TargetOptionId; }
            set { OptionQuerySource.TargetOptionId = value; }
        }

        /// <summary>
        /// Gets and sets the SavedConnection to use for load and validation queries.
        /// </summary>
        public SavedConnection Connection {
            get { return ResolveConnection(); }
            // Assigning null stores an empty ConnectionId, so the getter returns
            // SavedConnection.Empty.
            set {
                _connection = value;
                if (OptionQuerySource != null && _connection != null)
                    OptionQuerySource.ConnectionId = _connection.ConnectionId.ToString();
                else if (_connection == null && OptionQuerySource != null)
                    OptionQuerySource.ConnectionId = string.Empty;
            }
        }

        /// <summary>
        /// Gets or sets the type of queries to be executed.
        /// </summary>
        public DynamicQuerySourceType QueryType {
            get { return OptionQuerySource.QueryType; }
            set { OptionQuerySource.QueryType = value; }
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
            get { return _listNameLeftPadding + Id; }
        }

        #region Initialization Factory Methods
        /// <summary>
        /// Gets a new instance that represents a creation source
        /// </summary>
        /// <param name="tableAdapter">The DTA SQLDescriptor Table Adapter</param>
        /// <param name="queryId">The option query id to create</param>
        /// <param name="targetOptionId">The option id that the option query will target</param>
        /// <param name="columnInfo">The column info mapping as db:service:&lt;columns,&gt;</param>
        /// <param name="notes">Optional notes for this option query</param>
        public static ConfigOptionQuery GetForCreation(ConfigTableAdapter tableAdapter,
            string queryId, string targetOptionId,
            string columnInfo,
            string notes = null) {
            // The blank source has empty QueryText and no connection. The given targetOptionId is
            // then written onto it by the constructor.
            var blankOptionQuerySource = ConfigOptionQuerySource.GetBlank(queryId);
            return new ConfigOptionQuery(tableAdapter, queryId, targetOptionId, blankOptionQuerySource, columnInfo, notes);
        }

        /// <summary>
        /// Factory method for creating ConfigOptionQuery that represent a create/insert operation.
        /// </summary>
        public static ConfigOptionQuery GetForCreation(ConfigTableAdapter tableAdapter,
            string queryId, string targetOptionId,
            ConfigOptionQuerySource source,
            string columnInfo,
            string notes = null) {
            return new ConfigOptionQuery(tableAdapter, queryId, targetOptionId, source, columnInfo, notes);
        }

        /// <summary>
        /// Factory method for creating ConfigOptionQuery that represent the loading of existing DTAs from the database.
        /// </summary>
        public static ConfigOptionQuery GetForExisting(ConfigTableAdapter tableAdapter,
            string queryId, string targetOptionId,
            ConfigOptionQuerySource source,
            string columnInfo,
            string notes = null) {
            // Builds the same object as GetForCreation with a source. Only the name marks the row
            // as already stored.
            return new ConfigOptionQuery(tableAdapter, queryId, targetOptionId, source, columnInfo, notes);
        }
        #endregion

        /// <summary>
        /// A null argument leaves this instance unchanged. TargetOptionId is not copied directly
        /// but arrives with the cloned source. Connection is set last so its id lands on the new
        /// source.
        /// </summary>
        public void UpdateFrom(ConfigOptionQuery newQuery) {
            if (newQuery == null) return;

            Id = newQuery.Id;
            ColumnMappings = newQuery.ColumnMappings;
            Notes = newQuery.Notes;
            Source = (newQuery.OptionQuerySource.Clone() as ConfigOptionQuerySource);
            Connection = newQuery.Connection;
        }

        /// <summary>
        /// Resolution runs only when nothing is cached or the cache holds Empty. A cached real
        /// connection is reused even if ConnectionId changed later. The result is never null.
        /// </summary>
        private SavedConnection ResolveConnection() {
            if (_connection == null || SavedConnection.Empty == _connection) {
                Guid connId;
                if (!String.IsNullOrWhiteSpace(OptionQuerySource?.ConnectionId)
                    && Guid.TryParse(OptionQuerySource.ConnectionId, out connId) && !connId.IsEmpty())
                    _connection = SavedConnectionSet.ResolveConnection(TableAdapter.Provider.ConnectionString, 0, connId);
            }

            return _connection ?? SavedConnection.Empty;
        }

        /// <summary>
        /// Shared by every instance and never filled, so option queries add no special column
        /// ordering.
        /// </summary>
        private static readonly List<SpecialColumnFlags> _columnOrdering = new List<SpecialColumnFlags>();
        private SavedConnection _connection;
        private const string _listNameLeftPadding = "     ";
    }
    /// <summary>
    /// Business class representing a table snapshot source that is defined by a SQL query.
    /// </summary>
    public class ConfigOptionQuerySource : ConfigTableSource {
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
        public string ConnectionId { get; set; }

        /// <summary>
        /// Gets the target option for which the query source will provide results
        /// </summary>
        public string TargetOptionId { get; set; }

        /// <summary>
        /// Gets or sets the Column Mapping Information column to use when updating.
        /// </summary>
        public string ColumnInfo { get; set; }

        public string Notes { get; set; }

        /// <summary>
        /// Gets the database table name used to store OptionQuerySource instance.
        /// </summary>
        internal static string MasterTableName { get { return "CT_OptionQuery"; } }
        /// <summary>
        /// Gets the database column name to store the id column value.
        /// </summary>
        internal static string MasterTableIdColumnName { get { return "QueryID"; } }
        /// <summary>
        /// Gets the database column name to store the column info mapping values.
        /// </summary>
        internal static string ColumnMappingsColumnName { get { return "ColumnInfo"; } }

        #region Initialization Factory Methods
        /// <summary>
        /// Gets a blank instance of OptionQuerySource
        /// </summary>
        /// <param name="queryId">The identifier of the query source to create</param>
        public static ConfigOptionQuerySource GetBlank(string queryId) {
            return new ConfigOptionQuerySource(queryId, string.Empty,
                DynamicQuerySourceType.SQLStatement, connectionId: null,
                targetOption: null, columnInfo: null, notes: null);
        }

        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="T:ConfigOptionQuerySource"/> class.
        /// </summary>
        public ConfigOptionQuerySource(string queryId, string queryText,
            DynamicQuerySourceType queryType = DynamicQuerySourceType.SQLStatement,
            string connectionId = null,
            string targetOption = null,
            string columnInfo = null,
            string notes = null)
            : base(ConfigTableSourceType.SqlStatement, ConfigTableSourceRefreshType.RuntimeEvaluated, queryId) {
            QueryText = queryText;
            QueryType = queryType;
            ConnectionId = connectionId;
            TargetOptionId = targetOption;
            ColumnInfo = columnInfo;
            Notes = notes;
        }

        /// <summary>
        /// For derived types only. No query id is passed to the base, and QueryText starts null.
        /// </summary>
        protected ConfigOptionQuerySource() : base(ConfigTableSourceType.SqlStatement, ConfigTableSourceRefreshType.RuntimeEvaluated) {
            QueryText = null;
        }
        protected ConfigOptionQuerySource(ConfigOptionQuerySource copySource)
            : this(copySource.QueryId, copySource.QueryText, copySource.QueryType,
                copySource.ConnectionId,
                copySource.TargetOptionId, copySource.ColumnInfo, copySource.Notes) { }

        #endregion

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
            return new ConfigOptionQuerySource(this);
        }
        #endregion
    }
}
