/*
 * Describes one sort key for picker data: a column position or a column name, plus a direction.
 * The index constructor leaves the name null, and the name constructor sets the index to -1;
 * ListPickerListData treats the name "$SeqNo" as sorting by list order.
 */
namespace Renlerio.MPC.Common.Picker
{
    public sealed class PickerSort
    {
        public string ColumnName;
        public int ColumnIndex;
        public SortOrder Order;

        public PickerSort( int columnIndex, SortOrder order )
        {
            this.ColumnIndex = columnIndex;
            this.ColumnName = null;
            this.Order = order;
        }

        public PickerSort( string columnName, SortOrder order )
        {
            this.ColumnName = columnName;
            this.ColumnIndex = -1;
            this.Order = order;
        }

        public enum SortOrder
        {
            Ascending,
            Descending
        }
    }
}
