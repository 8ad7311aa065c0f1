using System.Collections.Generic;
using System.Data;
using System.Linq;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.TableDesigner.Support.Providers;

namespace Renlerio.TableDesigner.Support.Model
{
    /// <summary>
    /// A table the designer can show and edit: its id, type and the adapter that reads and writes
    /// it. Column defs come from the adapter, ordered by the subclass's special-column ordering
    /// and decorated by the subclass.
    /// </summary>
    public abstract class DesignableTableBase : IEditableTable
    {
        protected internal DesignableTableBase(ConfigTableAdapter tableAdapter, ConfigTableType tableType, string id)
        {
            TableAdapter = tableAdapter;
            TableType = tableType;
            Id = id;
        }

        public ConfigTableAdapter TableAdapter { get; private set; }

        public ConfigTableType TableType { get; private set; }

        public string Id { get; set; }

        public virtual bool IsReadOnly { get; internal set; }

        /// <summary>The name of the table in the design database.</summary>
        public virtual string InternalTableName { get { return TableAdapter.Provider.GetInternalTableName(this); } }

        /// <summary>The name of the view the designer reads the table through.</summary>
        public virtual string InternalViewName { get { return TableAdapter.Provider.GetInternalTableName(this, forView: true); } }

        /// <summary>The id with its quotes doubled, for SQL text that embeds it.</summary>
        public string SqlSanitizedId { get { return SqlGenerator.SanitizeString(Id); } }

        public PublishSetIdentifier PublishSetIdent { get { return TableAdapter.Provider.PublishSetIdent; } }

        public bool IsPriceList { get { return TableType == ConfigTableType.PriceList; } }

        /// <summary>
        /// Special-column groups in display order; columns of a group not listed come last, in
        /// the order the provider gave them.
        /// </summary>
        internal abstract List<SpecialColumnFlags> ColumnOrdering { get; }

        protected internal abstract void PostDecorateColumnDef(ConfigTableColumnDef columnDef);

        public List<ConfigTableColumnDef> GetColumnDefs()
        {
            var columnDefs = TableAdapter.GetColumnDefs(this, PostDecorateColumnDef);
            var ordering = ColumnOrdering;
            if (ordering == null || ordering.Count == 0) return columnDefs;

            // OrderBy is stable, so columns keep the provider's order within a group.
            return columnDefs.OrderBy(c => {
                int idx = ordering.IndexOf(c.SpecialColumn);
                return idx < 0 ? ordering.Count : idx;
            }).ToList();
        }

        public DataTable GetData(IEnumerable<TableViewFilter> filters = null)
        {
            return TableAdapter.GetData(this, filters);
        }

        public void SaveData(DataTable data)
        {
            TableAdapter.SaveData(this, data);
        }

        public void ClearData()
        {
            TableAdapter.ClearData(this);
        }
    }
}
