/*
 * A DataTable that gives each row a new Guid in its "_ID_" column whenever that column is empty,
 * both when the row is created and after any change to an attached row, so the table must have an
 * "_ID_" column.
 */
using System.Data;

namespace Renlerio.TableDesigner.Support.Model
{
    public class ConfigTableBaseDataTable : DataTable
    {
        public ConfigTableBaseDataTable()
        { }

        public ConfigTableBaseDataTable(string tableName)
            : base(tableName)
        { }

        protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
        {
            DataRow r = base.NewRowFromBuilder(builder);

            r.BeginEdit();
            if (string.IsNullOrEmpty(r["_ID_"].ToString()))
                r["_ID_"] = System.Guid.NewGuid();
            r.EndEdit();

            return r;
        }

        protected override void OnRowChanged(DataRowChangeEventArgs e)
        {
            base.OnRowChanged(e);

            // Detached rows are skipped here; NewRowFromBuilder has already filled their ID.
            if (e.Row.RowState != DataRowState.Detached && string.IsNullOrEmpty(e.Row["_ID_"].ToString()))
                e.Row["_ID_"] = System.Guid.NewGuid();
        }
    }
}
