// Stands for the change notification of FarPoint.Web.Spread.Model: the Changed event of a sheet data
// model, its arguments and the kinds of change it reports.
using System;

namespace FarPoint.Web.Spread.Model
{
    public enum SheetDataModelEventType
    {
        /// <summary>Values or formulas of a block of cells changed, by a write or by recalculation.</summary>
        CellsUpdated,
        /// <summary>The row or column count of the model changed.</summary>
        ModelChanged,
        /// <summary>A model swapped its whole content at once (DefaultSheetDataModel never does).</summary>
        DataModelChanged,
    }

    public class SheetDataModelEventArgs : EventArgs
    {
        public SheetDataModelEventArgs(SheetDataModelEventType type, int row, int column, int rowCount, int columnCount)
        {
            Type = type;
            Row = row;
            Column = column;
            RowCount = rowCount;
            ColumnCount = columnCount;
        }

        public SheetDataModelEventType Type { get; }
        public int Row { get; }
        public int Column { get; }
        public int RowCount { get; }
        public int ColumnCount { get; }
    }

    public delegate void SheetDataModelEventHandler(object sender, SheetDataModelEventArgs e);

    /// <summary>How a cell's address is written: "D5" or "R5C4".</summary>
    public enum ReferenceStyle
    {
        A1,
        R1C1,
    }

    /// <summary>The cells of a sheet, read and written by zero-based row and column.</summary>
    public interface ISheetDataModel
    {
        int RowCount { get; set; }
        int ColumnCount { get; set; }
        object GetValue(int row, int column);
        void SetValue(int row, int column, object value);
    }
}
