using System.Collections.Generic;
using System.Diagnostics;
using Renlerio.TableDesigner.Support.Importing;

namespace Renlerio.TableDesigner.Support.Model
{
    /// <summary>
    /// A list that is a view over another source (the distinct values of a lookup table's column,
    /// for example) instead of a table of its own; its source text holds the serialized import
    /// settings. Its rows cannot be edited.
    /// </summary>
    [DebuggerDisplay("Derived list {Id}")]
    public class DerivedList : ConfigList
    {
        internal DerivedList(ConfigTableAdapter tableAdapter, string listId, string valueColumnName, ConfigDataType softValueType, ImportSettings settings,
            ConfigTableSourceType sourceType, ListDependencyBehavior behavior, string columnMappings, string notes)
            : this(tableAdapter, listId, valueColumnName, softValueType, null,
                new ConfigTableSource(sourceType, ConfigTableSourceRefreshType.DerivedList, settings == null ? null : settings.Serialize()),
                behavior, columnMappings, notes)
        {
        }

        private DerivedList(ConfigTableAdapter tableAdapter, string listId, string valueColumnName, ConfigDataType softValueType,
            ConfigPropertySpecBase dependsOn, ConfigTableSource source, ListDependencyBehavior behavior, string columnMappings, string notes)
            : base(tableAdapter, listId, source, softValueType, valueColumnName, dependsOn, behavior, columnMappings, notes)
        {
            IsReadOnly = true;
        }

        /// <summary>Copy constructor; the source is cloned.</summary>
        public DerivedList(DerivedList copySource)
            : base(copySource)
        {
            IsReadOnly = true;
        }

        internal static DerivedList GetForExisting(ConfigTableAdapter tableAdapter, string listId, string valueColumnName, ConfigDataType softValueType,
            ConfigPropertySpecBase dependsOn, ConfigTableSource source, ListDependencyBehavior behavior, string columnMappings, string notes)
        {
            return new DerivedList(tableAdapter, listId, valueColumnName, softValueType, dependsOn, source, behavior, columnMappings, notes);
        }

        /// <summary>A lookup-derived list reads the lookup's table; its view is named after the list.</summary>
        public override string InternalTableName { get { return TableAdapter.Provider.GetDerivedListInternalTableName(this); } }

        public override string InternalViewName { get { return TableAdapter.Provider.GetDerivedListInternalTableName(this, forView: true); } }

        /// <summary>The lookup a lookup-derived list reads from; null for other sources.</summary>
        public string SourceLookupId
        {
            get { return Source.Type == ConfigTableSourceType.LookupTable ? LookupSettings.Deserialize(Source.Text).LookupName : null; }
        }

        /// <summary>The view selects SeqNo and the value column; a derived list has no detail columns.</summary>
        internal override List<ConfigTableColumnDef> GetInitialColumnDefs()
        {
            var columnDefs = new List<ConfigTableColumnDef>
            {
                ConfigTableColumnDef.GetForNew(TableType, SeqNoColumnName, ConfigDataType.Reserved),
                ConfigTableColumnDef.GetForNew(TableType, ValueColumnName, SoftValueType)
            };
            columnDefs.ForEach(PostDecorateColumnDef);
            return columnDefs;
        }

        /// <summary>The view is rebuilt over the given columns.</summary>
        public void UpdateViewSource(List<ConfigTableColumnDef> initialColumns)
        {
            TableAdapter.UpdateListViewSource(this, initialColumns);
        }

        public override void Rename(string newId)
        {
            TableAdapter.RenameDerivedList(this, newId);
            Id = newId;
        }

        public override void Delete()
        {
            TableAdapter.DeleteDerivedList(this, DeleteTableAction.All);
        }

        public DerivedList Copy(string newId)
        {
            return TableAdapter.CopyDerivedList(this, newId);
        }
    }
}
