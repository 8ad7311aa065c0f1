/*
 * Binds a name to one spreadsheet cell, which can be rendered as notation text or turned into a
 * calc engine cell expression.
 */
using FarPoint.CalcEngine;

namespace Renlerio.MPC.Common
{
    [System.Diagnostics.DebuggerDisplay("{Name} ({CellNotation()})")]
    class PSNamedRange
    {
        public string Name;
        public int Row;
        public short Col;
        public bool RowRelative;
        public bool ColRelative;

        /// <summary>
        /// The relative flags are negated here because MakeCellRef's flags mark absolute
        /// references, while CreateCellExpression passes them unchanged.
        /// </summary>
        public string CellNotation() => PropSheetUtil.MakeCellRef(Row, Col, !ColRelative, !RowRelative);

        internal FarPoint.CalcEngine.CellExpression CreateCellExpression() => new FarPoint.CalcEngine.CellExpression(Row, Col, RowRelative, ColRelative);
    }
}
