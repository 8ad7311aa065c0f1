/*
 * Describes a block of cells by its starting row and column plus row and column counts, with
 * GetValue reading a value at a given row and column.
 */
namespace Renlerio.MPC.Common.PropSheetAbstractions
{
    public interface ICalcReference
    {
        int Row { get; }

        int RowCount { get; }

        int Column { get; }

        int ColumnCount { get; }
        bool IsExternal { get; set; }

        ICalcReferenceInfo Info { get; set; }

        object GetValue(int row, int col);
    }
}
