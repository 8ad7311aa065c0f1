// Stands for FarPoint.Web.Spread's Cell, Cells, Row, Column and Columns: handles on the cells, rows
// and columns of a SheetView, reading and writing through the sheet's data model.
using System;
using System.Globalization;
using FarPoint.Web.Spread.Model;

namespace FarPoint.Web.Spread
{
    public class Cell
    {
        private readonly SheetView _sheet;

        internal Cell(SheetView sheet, int row, int column)
        {
            _sheet = sheet;
            Row = new Row(row);
            Column = new Column(column);
        }

        public Row Row { get; }
        public Column Column { get; }

        /// <summary>The value; writing one removes the cell's formula.</summary>
        public object Value
        {
            get => _sheet.Model.GetValue(Row.Index, Column.Index);
            set => _sheet.Model.SetValue(Row.Index, Column.Index, value);
        }

        /// <summary>The formula without '=' (empty when none); writing an empty one removes it.</summary>
        public string Formula
        {
            get => _sheet.Model.GetFormula(Row.Index, Column.Index);
            set => _sheet.Model.SetFormula(Row.Index, Column.Index, value);
        }

        /// <summary>The value as the cell shows it.</summary>
        public string Text => _sheet.Model.GetText(Row.Index, Column.Index);

        /// <summary>Empties the cell's text: its formula goes, its value stays until recalculation.</summary>
        public void ResetText() => _sheet.Model.SetFormula(Row.Index, Column.Index, null);

        /// <summary>Empties the cell's value.</summary>
        public void ResetValue() => _sheet.Model.SetValue(Row.Index, Column.Index, null);

        /// <summary>The cell's address: "D5" (A1) or "R5C4" (R1C1).</summary>
        public string ToString(ReferenceStyle style)
            => style == ReferenceStyle.R1C1
                ? "R" + (Row.Index + 1).ToString(CultureInfo.InvariantCulture) + "C" + (Column.Index + 1).ToString(CultureInfo.InvariantCulture)
                : new NPOI.SS.Util.CellReference(Row.Index, Column.Index).FormatAsString();

        public override string ToString() => ToString(ReferenceStyle.A1);
    }

    public class Cells
    {
        private readonly SheetView _sheet;
        internal Cells(SheetView sheet) { _sheet = sheet; }

        public Cell this[int row, int column]
        {
            get
            {
                if (row < 0 || column < 0) throw new ArgumentOutOfRangeException(row < 0 ? nameof(row) : nameof(column));
                return new Cell(_sheet, row, column);
            }
        }
    }

    public class Row
    {
        internal Row(int index) { Index = index; }
        public int Index { get; }
    }

    public class Column
    {
        internal Column(int index) { Index = index; }
        public int Index { get; }
    }

    public class Columns
    {
        private readonly SheetView _sheet;
        internal Columns(SheetView sheet) { _sheet = sheet; }

        public int Count => _sheet.ColumnCount;
    }
}
