using System.Collections.Generic;

namespace Renlerio.TableDesigner.Support.Model
{
    /// <summary>
    /// A design table recorded in a master table (lists, lookups, queries): besides its columns it
    /// has a source, notes and display metadata. Setters that persist go through the adapter
    /// first, so the object changes only when the database did.
    /// </summary>
    public abstract class ConfigTableBase : DesignableTableBase
    {
        protected internal ConfigTableBase(ConfigTableAdapter tableAdapter, ConfigTableType tableType, string id, ConfigTableSource source, string notes)
            : base(tableAdapter, tableType, id)
        {
            Source = source ?? ConfigTableSource.None;
            Notes = notes;
        }

        /// <summary>The master table that holds one row for each table of this type.</summary>
        internal abstract string MasterTableName { get; }

        internal abstract string MasterTableIdColumnName { get; }

        internal virtual string ColumnMappingsColumnName { get { return "ColumnMappings"; } }

        /// <summary>The key of the table's row in its master table.</summary>
        internal virtual string MasterTableRecordId { get { return Id; } }

        public ConfigTableSource Source { get; set; }

        public virtual string Notes { get; set; }

        public ConfigTableMetadata Metadata { get; internal set; }

        /// <summary>Set by the provider when the master row exists but its table does not.</summary>
        public bool IsMissingInDatabase { get; internal set; }

        /// <summary>Takes a copy of the metadata (or none) without writing it to the database.</summary>
        internal void UpdateMetadata(ConfigTableMetadata metadata)
        {
            Metadata = metadata == null ? null : (ConfigTableMetadata)metadata.Clone();
        }

        public void SetMetadata(ConfigTableMetadata metadata)
        {
            TableAdapter.SetMetadata(this, metadata);
            UpdateMetadata(metadata);
        }

        public void SetNotes(string notes)
        {
            TableAdapter.SetTableNotes(this, notes);
            Notes = notes;
        }

        /// <summary>
        /// Takes the new source; subclasses store it through the adapter first (lists and lookups
        /// as their master row's source, queries as their formula).
        /// </summary>
        public virtual void SetSource(ConfigTableSource newSource)
        {
            Source = newSource;
        }

        public virtual void Rename(string newId)
        {
            TableAdapter.Rename(this, newId);
            Id = newId;
        }

        public virtual void Delete()
        {
            TableAdapter.Delete(this, DeleteTableAction.All);
        }

        public ConfigTableBase Copy(string newId, bool copyData)
        {
            return TableAdapter.CopyTable(this, newId, copyData);
        }

        public void UpdateColumn(ConfigTableColumnDef columnDef)
        {
            TableAdapter.UpdateColumn(this, columnDef);
        }

        public void UpdateSchema(List<ConfigTableColumnDef> columnDefs)
        {
            TableAdapter.UpdateSchema(this, columnDefs);
        }
    }
}
