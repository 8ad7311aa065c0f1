using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Renlerio.TableDesigner.Support.Model
{
    /// <summary>
    /// A list whose rows a formula works out at run time: it has a list master row and a formula,
    /// but no table of its own, so it has no columns, data or lang table.
    /// </summary>
    [DebuggerDisplay("Runtime list {Id}")]
    public class RuntimeList : ConfigList
    {
        protected internal RuntimeList(ConfigTableAdapter tableAdapter, string listId, ConfigTableSource source, ConfigDataType softValueType,
            string valueColumnName, ConfigPropertySpecBase dependsOn, ListDependencyBehavior behavior, string columnMappings, string notes)
            : base(tableAdapter, listId, source, softValueType, valueColumnName, dependsOn, behavior, columnMappings, notes)
        {
            IsReadOnly = true;
        }

        /// <summary>Copy constructor; the formula source is cloned.</summary>
        public RuntimeList(RuntimeList copySource)
            : base(copySource)
        {
            IsReadOnly = true;
        }

        internal static RuntimeList GetForCreationRuntime(ConfigTableAdapter tableAdapter, string listId, ConfigTableRuntimeSource source,
            ListDependencyBehavior behavior, string columnMappings, string notes)
        {
            return new RuntimeList(tableAdapter, listId, source, ConfigDataType.Text, null, null, behavior, columnMappings, notes);
        }

        internal static RuntimeList GetForExisting(ConfigTableAdapter tableAdapter, string listId, string valueColumnName, ConfigDataType softValueType,
            ConfigPropertySpecBase dependsOn, ConfigTableSource source, ListDependencyBehavior behavior, string columnMappings, string notes, string metadata)
        {
            var list = new RuntimeList(tableAdapter, listId, source, softValueType, valueColumnName, dependsOn, behavior, columnMappings, notes);
            list.UpdateMetadata(string.IsNullOrEmpty(metadata) ? null : ConfigTableMetadata.FromXml(metadata));
            return list;
        }

        internal override List<ConfigTableColumnDef> GetInitialColumnDefs()
        {
            return new List<ConfigTableColumnDef>();
        }

        /// <summary>The formula is written first; the list takes the new source once it is stored.</summary>
        public override void SetSource(ConfigTableSource newSource)
        {
            var runtimeSource = newSource as ConfigTableRuntimeSource;
            if (runtimeSource == null)
                throw new ArgumentException("Incorrect source type for runtime list.");

            TableAdapter.UpdateRuntimeListSource(runtimeSource);
            Source = newSource;
        }

        public override void Rename(string newId)
        {
            TableAdapter.RenameRuntimeList(this, newId);
            Id = newId;
        }

        public override void Delete()
        {
            TableAdapter.DeleteRuntimeList(this, DeleteTableAction.All);
        }

        public RuntimeList Copy(string newId)
        {
            return TableAdapter.CopyRuntimeList(this, newId);
        }
    }
}
