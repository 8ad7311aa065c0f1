/*
 * Models one designer list: its row in the list master table plus the list table holding SeqNo,
 * the value column and detail or visual columns. New lists come from GetForCreation with no
 * dependency, while existing ones come from GetForExisting, which also parses stored metadata XML.
 * PostDecorateColumnDef sorts each column into SeqNo, value, detail or visual by name and sets its
 * permissions. Each persisting setter first calls the table adapter and only then updates the
 * in-memory property, so if the adapter throws, the object keeps its previous state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Renlerio.Core.Utility;
using Renlerio.TableDesigner.Support.PriceList;

namespace Renlerio.TableDesigner.Support.Model
{
    /// <summary>
    /// A designer list (a row of CT_ListMaster and its list table): a SeqNo column, the value
    /// column and any detail columns; optionally dependent on a configurator property.
    /// </summary>
    [DebuggerDisplay("List {Id}")]
    public class ConfigList : ConfigTableBase, IDataMappable, ITreeViewTable
    {
        /// <summary>
        /// Matched case-insensitively in PostDecorateColumnDef, so a column stored as "SEQNO" is
        /// still treated as the SeqNo column.
        /// </summary>
        public const string SeqNoColumnName = "SeqNo";

        private const string _masterTableName = "CT_ListMaster";
        private const string _masterIdColumnName = "ListID";
        /// <summary>
        /// Prepended by TableDisplayName, so a list with Id "Colors" is displayed as "     Colors".
        /// </summary>
        private const string _listNameLeftPadding = "     ";

        /// <summary>SeqNo first, then the value column, the detail columns and visual columns.</summary>
        private static readonly List<SpecialColumnFlags> _columnOrdering = new List<SpecialColumnFlags>
        {
            SpecialColumnFlags.ListSeqNo,
            SpecialColumnFlags.ListValue,
            SpecialColumnFlags.ListDetail,
            SpecialColumnFlags.ListVisual
        };

        protected internal ConfigList(ConfigTableAdapter tableAdapter, string listId, ConfigTableSource source, ConfigDataType softValueType,
            string valueColumnName, ConfigPropertySpecBase dependsOn, ListDependencyBehavior behavior, string columnMappings, string notes)
            : base(tableAdapter, ConfigTableType.List, listId, source, notes)
        {
            SoftValueType = softValueType;
            ValueColumnName = valueColumnName;
            // A null dependency becomes the ConfigPropertySpecNone singleton, so a freshly built
            // list never has a null DependsOn.
            DependsOn = dependsOn ?? ConfigPropertySpecNone.Instance;
            Behavior = behavior;
            ColumnMappings = columnMappings;
        }

        /// <summary>Copy constructor; the source and metadata are cloned.</summary>
        protected internal ConfigList(ConfigList copySource)
            : this(copySource.TableAdapter, copySource.Id, (ConfigTableSource)copySource.Source.Clone(), copySource.SoftValueType,
                copySource.ValueColumnName, copySource.DependsOn, copySource.Behavior, copySource.ColumnMappings, copySource.Notes)
        {
            // UpdateMetadata stores a clone, so editing the copy's metadata leaves the source
            // list's metadata untouched.
            UpdateMetadata(copySource.Metadata);
        }

        internal static ConfigList GetForCreation(ConfigTableAdapter tableAdapter, string listId, ConfigTableSource source, ConfigDataType softValueType,
            string valueColumnName, ListDependencyBehavior behavior, string columnMappings, string notes = null)
        {
            // Passing null for dependsOn makes every new list start with ConfigPropertySpecNone.
            return new ConfigList(tableAdapter, listId, source, softValueType, valueColumnName, null, behavior, columnMappings, notes);
        }

        /// <summary>The stored metadata is XML; null or empty means none.</summary>
        internal static ConfigList GetForExisting(ConfigTableAdapter tableAdapter, string listId, string valueColumnName, ConfigDataType softValueType,
            ConfigPropertySpecBase dependsOn, ConfigTableSource source, string metadata, ListDependencyBehavior behavior, string columnMappings, string notes)
        {
            var list = new ConfigList(tableAdapter, listId, source, softValueType, valueColumnName, dependsOn, behavior, columnMappings, notes);
            // An empty string counts as no metadata, so FromXml is only called on non-empty text.
            list.UpdateMetadata(string.IsNullOrEmpty(metadata) ? null : ConfigTableMetadata.FromXml(metadata));
            return list;
        }

        internal override string MasterTableName { get { return _masterTableName; } }
        internal override string MasterTableIdColumnName { get { return _masterIdColumnName; } }

        internal override List<SpecialColumnFlags> ColumnOrdering { get { return _columnOrdering; } }

        /// <summary>The data type of the value column, as stored in the list master.</summary>
        public ConfigDataType SoftValueType { get; internal set; }

        public string ValueColumnName { get; set; }

        public ConfigPropertySpecBase DependsOn { get; internal set; }

        public ListDependencyBehavior Behavior { get; internal set; }

        public string ColumnMappings { get; set; }

        public virtual string TableDisplayName { get { return _listNameLeftPadding + Id; } }

        /// <summary>
        /// SeqNo is a read-only system column, the value column is the list's index, the rest are
        /// detail columns. The value column cannot be deleted and SeqNo cannot be changed at all.
        /// </summary>
        protected internal override void PostDecorateColumnDef(ConfigTableColumnDef columnDef)
        {
            // SeqNo is tested before the value column, so a value column also named "SeqNo" in any
            // casing would be classified as SeqNo and made read-only.
            if (string.Equals(columnDef.Name, SeqNoColumnName, StringComparison.OrdinalIgnoreCase))
            {
                columnDef.SpecialColumn = SpecialColumnFlags.ListSeqNo;
                columnDef.IsReadOnly = true;
                // None means the user can neither rename, retype nor delete this column.
                columnDef.InternalPermissions = ColumnPermissionsAllowed.None;
            }
            else if (string.Equals(columnDef.Name, ValueColumnName, StringComparison.OrdinalIgnoreCase))
            {
                columnDef.SpecialColumn = SpecialColumnFlags.ListValue;
                // Only rename and type change are granted, so the value column cannot be deleted.
                columnDef.InternalPermissions = ColumnPermissionsAllowed.UserRename | ColumnPermissionsAllowed.UserTypeChange;
            }
            else
            {
                // Every other column is a detail column unless IsVisual is set, which keeps visual
                // columns out of GetDetailColumns.
                columnDef.SpecialColumn = columnDef.IsVisual ? SpecialColumnFlags.ListVisual : SpecialColumnFlags.ListDetail;
            }
        }

        /// <summary>
        /// The columns of a new list: SeqNo and the value column, which is its index.
        /// </summary>
        internal virtual List<ConfigTableColumnDef> GetInitialColumnDefs()
        {
            // Reserved has no framework type, so SeqNo must be filtered out before any
            // ToFrameworkType call.
            var seqNo = ConfigTableColumnDef.GetForNew(TableType, SeqNoColumnName, ConfigDataType.Reserved);
            // The value column is created as the index and takes its type from SoftValueType.
            var value = ConfigTableColumnDef.GetForNew(TableType, ValueColumnName, SoftValueType, isIndex: true);
            var columnDefs = new List<ConfigTableColumnDef> { seqNo, value };
            // Decorating here gives the new defs their special-column flags and permissions before
            // they are written.
            columnDefs.ForEach(PostDecorateColumnDef);
            return columnDefs;
        }

        public IEnumerable<ConfigTableColumnDef> GetDetailColumns()
        {
            // Only ListDetail columns are returned; SeqNo, the value column and visual columns are
            // excluded.
            return GetColumnDefs().Where(c => c.SpecialColumn == SpecialColumnFlags.ListDetail);
        }

        public bool HasDetailColumns()
        {
            return GetDetailColumns().Any();
        }

        public bool IsDataEmpty()
        {
            return TableAdapter.IsDataEmpty(this);
        }

        /// <summary>The table-wide lang table of this list (translations of every detail column).</summary>
        public ConfigListLang GetLangTable()
        {
            // A new lang object is built on each call, and nothing is cached on the list.
            return new ConfigListLang(TableAdapter, this);
        }

        public ConfigListLangDetail GetLangTableDetail(string detailColumnName)
        {
            return new ConfigListLangDetail(TableAdapter, this, detailColumnName);
        }

        public override void SetSource(ConfigTableSource newSource)
        {
            // The adapter stores the source first, and base.SetSource then assigns it, so a failed
            // store leaves Source unchanged.
            TableAdapter.SetTableSource(this, newSource);
            base.SetSource(newSource);
        }

        public void SetColumnMappings(string columnMappings)
        {
            // ColumnMappings is only updated after the adapter call returns without throwing.
            TableAdapter.SetColumnMappings(this, columnMappings);
            ColumnMappings = columnMappings;
        }

        public void SetBehavior(ListDependencyBehavior behavior)
        {
            TableAdapter.SetListBehavior(this, behavior);
            Behavior = behavior;
        }

        /// <summary>The stored value type changes; SoftValueType follows once the database did.</summary>
        public void SetValueType(ConfigDataType newValueType)
        {
            // If the adapter rejects the type change, SoftValueType keeps the old type.
            TableAdapter.SetListValueType(this, newValueType);
            SoftValueType = newValueType;
        }

        public void RenameValueColumn(string newValueColumnName)
        {
            // ValueColumnName changes only after the database rename succeeds, so
            // PostDecorateColumnDef keeps matching the stored name.
            TableAdapter.RenameListValueColumn(this, newValueColumnName);
            ValueColumnName = newValueColumnName;
        }

        public ListDependencyDetails GetDependencyDetails()
        {
            return TableAdapter.GetListDependencyDetails(this);
        }

        public void SetDependency(ConfigPropertySpecBase newDependsOn, ListDependencyDetails newDepDetails = null, ListDependencyBehavior behavior = ListDependencyBehavior.AutoSelect)
        {
            // The behavior parameter defaults to AutoSelect, so a call that omits it resets
            // Behavior to AutoSelect even if it was set otherwise.
            TableAdapter.SetListDependency(this, newDependsOn, newDepDetails, behavior);
            DependsOn = newDependsOn;
            Behavior = behavior;
        }

        /// <summary>Carries renamed list values (old, new) into the stored dependency details.</summary>
        public void UpdateDependencyValues(IEnumerable<Pair<string>> listValueChanges)
        {
            // Only the stored dependency details change; no property of this object is updated.
            TableAdapter.UpdateListDependencyValues(this, listValueChanges);
        }
    }
}
