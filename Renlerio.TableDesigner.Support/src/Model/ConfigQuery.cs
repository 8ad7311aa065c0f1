/*
 * Represents a query table whose content comes from a formula source evaluated at run time. Its Id
 * maps to a formula id by adding the "QueryFormula_" prefix. Rename, Delete, SetSource and
 * SetColumnMappings call the shared table adapter first and change this object only after that
 * call returns, so an exception from the adapter leaves the object as it was. The static helpers
 * convert between query ids and formula ids in both directions.
 */
using System.Collections.Generic;
using Renlerio.TableDesigner.Support.PriceList;

namespace Renlerio.TableDesigner.Support.Model
{
    using System;
    using System.Diagnostics;

    [DebuggerDisplay("Query {Id}")]
    public class ConfigQuery : ConfigTableBase, IDataMappable, ITreeViewTable
    {
        public const string FormulaIdPrefix = "QueryFormula_";

        private const string _masterTableName = "CT_QueryMaster";
        private const string _masterIdColumnName = "QueryID";

        /// <summary>
        /// Starts empty and is shared by every query instance through ColumnOrdering.
        /// </summary>
        private static readonly List<SpecialColumnFlags> _columnOrdering = new List<SpecialColumnFlags>();

        internal override string MasterTableName { get { return _masterTableName; } }
        internal override string MasterTableIdColumnName { get { return _masterIdColumnName; } }

        public string ColumnMappings { get; set; }

        internal override List<SpecialColumnFlags> ColumnOrdering
        {
            get { return _columnOrdering; }
        }

        /// <summary>
        /// Queries add nothing to column definitions.
        /// </summary>
        protected internal override void PostDecorateColumnDef(ConfigTableColumnDef columnDef)
        {
        }

        /// <summary>
        /// Rejects a null source and the shared ConfigTableSource.None instance, but only after the
        /// base constructor has already run with that source.
        /// </summary>
        protected internal ConfigQuery(
            ConfigTableAdapter tableAdapter,
            string queryId,
            ConfigQueryFormulaSource source,
            string columnMappings,
            string notes)
            : base(tableAdapter, ConfigTableType.Query, queryId, source, notes)
        {
            if (source == null) throw new ArgumentNullException("source");
            if (source == ConfigTableSource.None) throw new NotSupportedException(
                "The ConfigTableSource.None instance is not a valid source for a ConfigQuery.");

            ColumnMappings = columnMappings;
        }

        /// <summary>
        /// The source is cloned, so the copy and the original don't share one mutable formula
        /// source.
        /// </summary>
        internal ConfigQuery(ConfigQuery copySource)
            : this(copySource.TableAdapter, copySource.Id, (ConfigQueryFormulaSource)copySource.Source.Clone(),
                copySource.ColumnMappings, copySource.Notes)
        {
        }

        /// <summary>
        /// Builds a blank formula source named after the query. For example, query id "Prices"
        /// gives formula id "QueryFormula_Prices" with no formula or query text.
        /// </summary>
        internal static ConfigQuery GetForCreation(ConfigTableAdapter tableAdapter, string queryId, string columnMappings, string notes = null)
        {
            var source = ConfigQueryFormulaSource.GetBlank(queryId);
            var newTable = new ConfigQuery(tableAdapter, queryId, source, columnMappings, notes);
            return newTable;
        }

        internal static ConfigQuery GetForCreation(ConfigTableAdapter tableAdapter, string queryId,
            ConfigQueryFormulaSource source, string columnMappings, string notes = null)
        {
            var newTable = new ConfigQuery(tableAdapter, queryId, source,
               columnMappings, notes);
            return newTable;
        }

        internal static ConfigQuery GetForExisting(
            ConfigTableAdapter tableAdapter,
            string queryId,
            ConfigQueryFormulaSource source,
            string columnMappings,
            string notes = null)
        {
            var existingTable = new ConfigQuery(tableAdapter, queryId, source, columnMappings, notes);
            return existingTable;
        }

        /// <summary>
        /// The adapter receives the query while it still carries its old Id, so Id is updated only
        /// after the call.
        /// </summary>
        public override void Rename(string newId)
        {
            TableAdapter.RenameQuery(this, newId);
            Id = newId;
        }

        public override void Delete()
        {
            TableAdapter.DeleteQuery(this, DeleteTableAction.All);
        }

        /// <summary>
        /// The type is checked before the adapter is touched, so a wrong source type changes
        /// nothing.
        /// </summary>
        public override void SetSource(ConfigTableSource newSource)
        {
            var newQueryFormulaSource = newSource as ConfigQueryFormulaSource;
            if (newQueryFormulaSource == null)
                throw new ArgumentException("Incorrect source type for query.");

            TableAdapter.UpdateQuerySource(newQueryFormulaSource);
            base.SetSource(newSource);
        }

        public void SetColumnMappings(string columnMappings)
        {
            TableAdapter.SetColumnMappings(this, columnMappings);
            this.ColumnMappings = columnMappings;
        }

        /// <summary>
        /// Repeated calls give the same result: "Prices" becomes "QueryFormula_Prices", and
        /// "QueryFormula_Prices" comes back unchanged. A null or empty id yields the bare prefix.
        /// </summary>
        public static string ToFormulaId(string queryId)
        {
            if (!ConfigQuery.IsFormulaId(queryId))
                return FormulaIdPrefix + queryId;

            return queryId;
        }

        /// <summary>
        /// Reverses ToFormulaId: "QueryFormula_Prices" gives "Prices", and ids without the prefix,
        /// null included, come back unchanged.
        /// </summary>
        public static string ToQueryId(string formulaId)
        {
            if (!ConfigQuery.IsFormulaId(formulaId))
                return formulaId;

            return formulaId.Substring(FormulaIdPrefix.Length);
        }

        /// <summary>
        /// StartsWith(string) compares using the current culture.
        /// </summary>
        public static bool IsFormulaId(string formulaName)
        {
            return !string.IsNullOrEmpty(formulaName) && formulaName.StartsWith(FormulaIdPrefix);
        }

        /// <summary>
        /// Prepends five spaces to the Id, so "Prices" displays as "     Prices".
        /// </summary>
        public string TableDisplayName 
        { 
            get
            {
                return ListNameLeftPadding + Id;
            }
        }

        private const string ListNameLeftPadding = "     ";
    }
}
