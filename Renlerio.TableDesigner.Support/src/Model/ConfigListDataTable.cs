/*
 * A list data table that gives each new or changed row a SeqNo whenever the row has none or holds
 * -1. NewRowFromBuilder and OnRowChanged both take the last row's SeqNo and round it up to the
 * next multiple of ten. Sequence numbers therefore grow in steps of ten and stay ascending as long
 * as rows are appended in order.
 */
using System;
using System.Data;

namespace Renlerio.TableDesigner.Support.Model
{
    public class ConfigListDataTable : ConfigTableBaseDataTable
    {
        public ConfigListDataTable()
        {
        }

        public ConfigListDataTable(string tableName) : base(tableName)
        {
        }

        public override DataTable Clone()
        {
            return base.Clone();
        }

        protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
        {
            DataRow row = base.NewRowFromBuilder(builder);
            row.BeginEdit();
            object val = row["SeqNo"];
            // A DBNull value prints as empty and short-circuits before the int cast; the cast
            // otherwise needs the value to be a boxed int.
            if (String.IsNullOrEmpty(val.ToString()) || (int) val == -1)
            {
                int maxSeq = getMaxSequence();
                // Rounds up to the next multiple of ten, always strictly higher: 0 gives 10, 37
                // gives 40, and 40 gives 50.
                maxSeq += 10 - maxSeq%10;
                row["SeqNo"] = maxSeq;
            }
            row.EndEdit();
            return row;
        }

        protected override void OnRowChanged(DataRowChangeEventArgs e)
        {
            base.OnRowChanged(e);
            // Skips detached rows. An attached row still missing a SeqNo gets one here, which also
            // covers a value cleared after the row was created.
            if (e.Row.RowState != DataRowState.Detached)
            {
                object val = e.Row["SeqNo"];
                if (String.IsNullOrEmpty(val.ToString()) || (int) val == -1)
                {
                    // getMaxSequence steps back past a last row whose SeqNo is empty. A last row
                    // holding -1 yields -1, and -1 + (10 - (-1)) rounds to 10.
                    int maxSeq = getMaxSequence();
                    maxSeq += 10 - maxSeq%10;
                    e.Row["SeqNo"] = maxSeq;
                }
            }
        }

        /// <summary>
        /// Reads only the last row (or the one before it when the last row's SeqNo is empty), not
        /// the highest value, so rows must be kept in ascending SeqNo order. A deleted last row or
        /// an empty table yields 0.
        /// </summary>
        private int getMaxSequence()
        {
            int index = Rows.Count - 1;
            if (index >= 0 && Rows[index].RowState != DataRowState.Deleted
                && String.IsNullOrEmpty(Rows[index]["SeqNo"].ToString()))
            {
                index--;
            }

            if (index >= 0)
            {
                DataRow lastRow = Rows[index];
                if (lastRow.RowState != DataRowState.Deleted)
                {
                    object val = lastRow["SeqNo"];
                    if (val is int)
                    {
                        return (int) val;
                    }

                    if (val is byte[])
                    {
                        // Reads the first four bytes in the machine's byte order.
                        return BitConverter.ToInt32((byte[]) val, 0);
                    }

                    if (!String.IsNullOrEmpty(val.ToString()))
                    {
                        return int.Parse(val.ToString());
                    }
                }
            }

            return 0;
        }
    }
}
