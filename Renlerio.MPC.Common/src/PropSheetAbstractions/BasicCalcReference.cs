using System;
using FarPoint.CalcEngine;

namespace Renlerio.MPC.Common.PropSheetAbstractions
{
    /// <summary>
    /// A block of cells (Row, Column, RowCount, ColumnCount) whose values come from a cell getter, so
    /// both sheet engines and FarPoint's own CalcReference can be handed to custom functions alike.
    /// </summary>
    public sealed class BasicCalcReference : ICalcReference
    {
        private readonly Func<int, int, object> _getValue;

        public BasicCalcReference(int row, int column, int rowCount, int columnCount, Func<int, int, object> getValue)
        {
            Row = row;
            Column = column;
            RowCount = rowCount;
            ColumnCount = columnCount;
            _getValue = getValue ?? throw new ArgumentNullException(nameof(getValue));
        }

        public int Row { get; }
        public int RowCount { get; }
        public int Column { get; }
        public int ColumnCount { get; }
        public bool IsExternal { get; set; }
        public ICalcReferenceInfo Info { get; set; }

        public object GetValue(int row, int col) => _getValue(row, col);

        public static BasicCalcReference FromCalcReference(CalcReference reference)
            => new BasicCalcReference(reference.Row, reference.Column, reference.RowCount, reference.ColumnCount, reference.GetValue);
    }
}
