// Stands for FarPoint.CalcEngine.CalcReference: a rectangular block of cells handed to a custom
// function in place of a value when the function accepts a reference for that argument.
namespace FarPoint.CalcEngine
{
    public abstract class CalcReference
    {
        /// <summary>Top row of the block (zero-based, absolute).</summary>
        public abstract int Row { get; }
        /// <summary>Left column of the block (zero-based, absolute).</summary>
        public abstract int Column { get; }
        public abstract int RowCount { get; }
        public abstract int ColumnCount { get; }

        /// <summary>The value of the cell at an absolute row and column of the sheet.</summary>
        public abstract object GetValue(int row, int column);

        /// <summary>The reference this one was derived from.</summary>
        public abstract CalcReference GetSource();

        /// <summary>True when the cell holds a SUBTOTAL formula, which aggregate functions skip.</summary>
        public abstract bool IsSubtotal(int row, int column);
    }
}
