/*
 * Models one lookup table of the table designer on top of ConfigTableBase. It supplies the master
 * table and id column names, the column order and the comparison operator. Each column is
 * classified as index or data by its IsIndex flag. The source and the operator are written through
 * the table adapter first and only then applied to the object, so if the adapter call throws, the
 * object keeps its old value.
 */
using System.Collections.Generic;
using System.Diagnostics;
using Renlerio.TableDesigner.Support.PriceList;

namespace Renlerio.TableDesigner.Support.Model
{
    /// <summary>
    /// A lookup table (a row of CT_LookupMaster and its table): index columns that a property
    /// value is matched against with the comparison operator, and data columns that are returned.
    /// </summary>
    [DebuggerDisplay("Lookup {Id}")]
    public class ConfigLookup : ConfigTableBase, ITreeViewTable
    {
        private const string _masterTableName = "CT_LookupMaster";
        private const string _masterIdColumnName = "LookupID";
        private const string _listNameLeftPadding = "     ";

        /// <summary>
        /// Returned by ColumnOrdering: LookupIndex columns come before LookupData columns.
        /// </summary>
        private static readonly List<SpecialColumnFlags> _columnOrdering = new List<SpecialColumnFlags>
        {
            SpecialColumnFlags.LookupIndex,
            SpecialColumnFlags.LookupData
        };

        protected internal ConfigLookup(ConfigTableAdapter tableAdapter, string lookupId, ConfigTableSource source, ConfigTableMetadata metadata,
            ConfigLookupComparison comparisonOperator, string notes)
            : base(tableAdapter, ConfigTableType.Lookup, lookupId, source, notes)
        {
            ComparisonOperator = comparisonOperator;
            // Runs after ComparisonOperator is assigned, so anything UpdateMetadata reaches
            // already sees the operator.
            UpdateMetadata(metadata);
        }

        /// <summary>Copy constructor; the source and metadata are cloned.</summary>
        protected internal ConfigLookup(ConfigLookup copySource)
            : this(copySource.TableAdapter, copySource.Id, (ConfigTableSource)copySource.Source.Clone(), copySource.Metadata,
                copySource.ComparisonOperator, copySource.Notes)
        {
        }

        /// <summary>
        /// Builds exactly the same object as GetForExisting; the two factories differ only in name.
        /// </summary>
        internal static ConfigLookup GetForCreation(ConfigTableAdapter tableAdapter, string lookupId, ConfigTableSource source, ConfigTableMetadata metadata,
            ConfigLookupComparison comparisonOperator, string notes = null)
        {
            return new ConfigLookup(tableAdapter, lookupId, source, metadata, comparisonOperator, notes);
        }

        internal static ConfigLookup GetForExisting(ConfigTableAdapter tableAdapter, string lookupId, ConfigTableSource source, ConfigTableMetadata metadata,
            ConfigLookupComparison comparisonOperator, string notes = null)
        {
            return new ConfigLookup(tableAdapter, lookupId, source, metadata, comparisonOperator, notes);
        }

        internal override string MasterTableName { get { return _masterTableName; } }
        internal override string MasterTableIdColumnName { get { return _masterIdColumnName; } }

        internal override List<SpecialColumnFlags> ColumnOrdering { get { return _columnOrdering; } }

        public ConfigLookupComparison ComparisonOperator { get; private set; }

        /// <summary>
        /// Example: a lookup with Id "Sizes" displays as "     Sizes", indented by five spaces in
        /// the list.
        /// </summary>
        public string TableDisplayName { get { return _listNameLeftPadding + Id; } }

        protected internal override void PostDecorateColumnDef(ConfigTableColumnDef columnDef)
        {
            // Only IsIndex decides the role: every index column becomes LookupIndex and every
            // other column LookupData.
            columnDef.SpecialColumn = columnDef.IsIndex ? SpecialColumnFlags.LookupIndex : SpecialColumnFlags.LookupData;
        }

        public override void SetSource(ConfigTableSource newSource)
        {
            // The adapter persists the change before the base class applies it, so if the adapter
            // throws, the object keeps its old source.
            TableAdapter.SetTableSource(this, newSource);
            base.SetSource(newSource);
        }

        public void SetComparisonOperator(ConfigLookupComparison newComparisonOperator)
        {
            // Same order as SetSource: the property changes only after the adapter call returns
            // without throwing.
            TableAdapter.SetLookupComparisonOperator(this, newComparisonOperator);
            ComparisonOperator = newComparisonOperator;
        }
    }
}
