// Stands for the expression classes of FarPoint.CalcEngine: the parsed form of a formula (constants,
// cell and range references, names, function calls, operators). A relative reference holds its row
// and column as offsets from the cell the formula sits in; an absolute one holds sheet coordinates.
using System;
using System.Globalization;
using System.Text;

namespace FarPoint.CalcEngine
{
    public abstract class Expression
    {
        /// <summary>Writes the formula text of this expression as it reads in the cell (baseRow, baseColumn).</summary>
        internal abstract void Render(StringBuilder sb, int baseRow, int baseColumn);

        /// <summary>The formula text of the expression, with relative references read from cell A1.</summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            Render(sb, 0, 0);
            return sb.ToString();
        }

        /// <summary>The formula text of the expression as it reads in the cell (baseRow, baseColumn).</summary>
        internal string ToFormula(int baseRow, int baseColumn)
        {
            var sb = new StringBuilder();
            Render(sb, baseRow, baseColumn);
            return sb.ToString();
        }

        /// <summary>A1 text of one row or column part: "$D" / "$5" when absolute, else base plus offset.</summary>
        internal static void RenderCell(StringBuilder sb, int row, int column, bool rowRelative, bool columnRelative, int baseRow, int baseColumn)
        {
            int r = rowRelative ? baseRow + row : row;
            int c = columnRelative ? baseColumn + column : column;
            if (r < 0 || c < 0) { sb.Append(CalcError.Reference); return; }
            if (!columnRelative) sb.Append('$');
            sb.Append(ColumnName(c));
            if (!rowRelative) sb.Append('$');
            sb.Append((r + 1).ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>Letter name of a zero-based column: 0 gives "A", 26 gives "AA".</summary>
        internal static string ColumnName(int column)
        {
            var s = string.Empty;
            for (column++; column > 0; column = (column - 1) / 26)
                s = (char)('A' + (column - 1) % 26) + s;
            return s;
        }
    }

    #region constants

    /// <summary>A literal value inside a formula.</summary>
    public abstract class ConstantExpression : Expression
    {
        /// <summary>The literal's value; a derived constant without one renders as an empty string.</summary>
        internal virtual object ConstantValue => null;

        internal override void Render(StringBuilder sb, int baseRow, int baseColumn)
        {
            switch (ConstantValue)
            {
                case bool b: sb.Append(b ? "TRUE" : "FALSE"); break;
                case double d: sb.Append(d.ToString("R", CultureInfo.InvariantCulture)); break;
                case CalcError e: sb.Append(e); break;
                case null: sb.Append("\"\""); break;
                default: sb.Append('"').Append(Convert.ToString(ConstantValue, CultureInfo.InvariantCulture).Replace("\"", "\"\"")).Append('"'); break;
            }
        }
    }

    public class BooleanExpression : ConstantExpression
    {
        public BooleanExpression(bool value) { Value = value; }
        public bool Value { get; }
        public bool BooleanValue => Value;
        internal override object ConstantValue => Value;
    }

    public class DoubleExpression : ConstantExpression
    {
        public DoubleExpression(double value) { Value = value; }
        public double Value { get; }
        public double DoubleValue => Value;
        internal override object ConstantValue => Value;
    }

    public class StringExpression : ConstantExpression
    {
        public StringExpression(string value) { Value = value ?? string.Empty; }
        public string Value { get; }
        public string StringValue => Value;
        internal override object ConstantValue => Value;
    }

    public class ErrorExpression : ConstantExpression
    {
        public ErrorExpression(CalcError value) { Value = value ?? CalcError.Value; }
        public CalcError Value { get; }
        internal override object ConstantValue => Value;
    }

    /// <summary>An argument left out of a function call, as in IF(A1,,2).</summary>
    public class MissingArgumentExpression : Expression
    {
        internal override void Render(StringBuilder sb, int baseRow, int baseColumn) { }
    }

    /// <summary>An array constant such as {1,2;3,4}.</summary>
    public class ArrayExpression : Expression
    {
        private readonly object[,] _values;
        public ArrayExpression(object[,] values) { _values = values; }
        public int RowCount => _values.GetLength(0);
        public int ColumnCount => _values.GetLength(1);
        public object GetValue(int row, int column) => _values[row, column];

        internal override void Render(StringBuilder sb, int baseRow, int baseColumn)
        {
            sb.Append('{');
            for (int r = 0; r < RowCount; r++)
            {
                if (r > 0) sb.Append(';');
                for (int c = 0; c < ColumnCount; c++)
                {
                    if (c > 0) sb.Append(',');
                    var v = _values[r, c];
                    if (v is string s) sb.Append('"').Append(s.Replace("\"", "\"\"")).Append('"');
                    else if (v is bool b) sb.Append(b ? "TRUE" : "FALSE");
                    else if (v is double d) sb.Append(d.ToString("R", CultureInfo.InvariantCulture));
                    else sb.Append(v);
                }
            }
            sb.Append('}');
        }
    }

    #endregion

    #region references

    /// <summary>A cell or block of cells on the formula's own sheet.</summary>
    public abstract class ReferenceExpression : Expression
    {
        public abstract int Row { get; }
        public abstract int Column { get; }
        public abstract int RowCount { get; }
        public abstract int ColumnCount { get; }
        public abstract bool RowRelative { get; }
        public abstract bool ColumnRelative { get; }
    }

    public class CellExpression : ReferenceExpression
    {
        public CellExpression(int row, int column) : this(row, column, false, false) { }

        public CellExpression(int row, int column, bool rowRelative, bool columnRelative)
        {
            Row = row;
            Column = column;
            RowRelative = rowRelative;
            ColumnRelative = columnRelative;
        }

        public override int Row { get; }
        public override int Column { get; }
        public override int RowCount => 1;
        public override int ColumnCount => 1;
        public override bool RowRelative { get; }
        public override bool ColumnRelative { get; }

        internal override void Render(StringBuilder sb, int baseRow, int baseColumn)
            => RenderCell(sb, Row, Column, RowRelative, ColumnRelative, baseRow, baseColumn);
    }

    /// <summary>A block such as B2:D5; both corners share the relative flags of the first one.</summary>
    public class RangeExpression : ReferenceExpression
    {
        public RangeExpression(int row, int column, int rowCount, int columnCount, bool rowRelative, bool columnRelative)
        {
            Row = row;
            Column = column;
            RowCount = rowCount;
            ColumnCount = columnCount;
            RowRelative = rowRelative;
            ColumnRelative = columnRelative;
        }

        public override int Row { get; }
        public override int Column { get; }
        public override int RowCount { get; }
        public override int ColumnCount { get; }
        public override bool RowRelative { get; }
        public override bool ColumnRelative { get; }

        internal override void Render(StringBuilder sb, int baseRow, int baseColumn)
        {
            RenderCell(sb, Row, Column, RowRelative, ColumnRelative, baseRow, baseColumn);
            sb.Append(':');
            RenderCell(sb, Row + RowCount - 1, Column + ColumnCount - 1, RowRelative, ColumnRelative, baseRow, baseColumn);
        }
    }

    /// <summary>A cell or block on another sheet; Source is that sheet.</summary>
    public abstract class ExternalReferenceExpression : Expression
    {
        protected ExternalReferenceExpression(object source, string sheetName)
        {
            Source = source;
            SheetName = sheetName;
        }

        public object Source { get; }
        public string SheetName { get; }
        public abstract int Row { get; }
        public abstract int Column { get; }
        public abstract int RowCount { get; }
        public abstract int ColumnCount { get; }
        public abstract bool RowRelative { get; }
        public abstract bool ColumnRelative { get; }

        internal override void Render(StringBuilder sb, int baseRow, int baseColumn)
        {
            sb.Append('\'').Append((SheetName ?? string.Empty).Replace("'", "''")).Append("'!");
            RenderCell(sb, Row, Column, RowRelative, ColumnRelative, baseRow, baseColumn);
            if (RowCount > 1 || ColumnCount > 1)
            {
                sb.Append(':');
                RenderCell(sb, Row + RowCount - 1, Column + ColumnCount - 1, RowRelative, ColumnRelative, baseRow, baseColumn);
            }
        }
    }

    public class ExternalCellExpression : ExternalReferenceExpression
    {
        public ExternalCellExpression(object source, string sheetName, int row, int column, bool rowRelative, bool columnRelative)
            : base(source, sheetName)
        {
            Row = row;
            Column = column;
            RowRelative = rowRelative;
            ColumnRelative = columnRelative;
        }

        public override int Row { get; }
        public override int Column { get; }
        public override int RowCount => 1;
        public override int ColumnCount => 1;
        public override bool RowRelative { get; }
        public override bool ColumnRelative { get; }
    }

    public class ExternalRangeExpression : ExternalReferenceExpression
    {
        public ExternalRangeExpression(object source, string sheetName, int row, int column, int rowCount, int columnCount, bool rowRelative, bool columnRelative)
            : base(source, sheetName)
        {
            Row = row;
            Column = column;
            RowCount = rowCount;
            ColumnCount = columnCount;
            RowRelative = rowRelative;
            ColumnRelative = columnRelative;
        }

        public override int Row { get; }
        public override int Column { get; }
        public override int RowCount { get; }
        public override int ColumnCount { get; }
        public override bool RowRelative { get; }
        public override bool ColumnRelative { get; }
    }

    /// <summary>A custom (defined) name, resolved through the data model's custom names.</summary>
    public class NameExpression : Expression
    {
        public NameExpression(string name) { Name = name; }
        public string Name { get; }
        internal override void Render(StringBuilder sb, int baseRow, int baseColumn) => sb.Append(Name);
    }

    #endregion

    #region operations

    public class FunctionExpression : Expression
    {
        private readonly Expression[] _args;

        public FunctionExpression(string functionName, params Expression[] args)
        {
            FunctionName = functionName;
            _args = args ?? new Expression[0];
        }

        public string FunctionName { get; }
        public int ArgCount => _args.Length;
        public Expression GetArg(int index) => _args[index];

        internal override void Render(StringBuilder sb, int baseRow, int baseColumn)
        {
            sb.Append(FunctionName).Append('(');
            for (int i = 0; i < _args.Length; i++)
            {
                if (i > 0) sb.Append(',');
                _args[i].Render(sb, baseRow, baseColumn);
            }
            sb.Append(')');
        }
    }

    public sealed class BinaryOperatorInfo
    {
        public static readonly BinaryOperatorInfo Add = new BinaryOperatorInfo("+");
        public static readonly BinaryOperatorInfo Subtract = new BinaryOperatorInfo("-");
        public static readonly BinaryOperatorInfo Multiply = new BinaryOperatorInfo("*");
        public static readonly BinaryOperatorInfo Divide = new BinaryOperatorInfo("/");
        public static readonly BinaryOperatorInfo Exponent = new BinaryOperatorInfo("^");
        public static readonly BinaryOperatorInfo Concatenate = new BinaryOperatorInfo("&");
        public static readonly BinaryOperatorInfo Equal = new BinaryOperatorInfo("=");
        public static readonly BinaryOperatorInfo NotEqual = new BinaryOperatorInfo("<>");
        public static readonly BinaryOperatorInfo LessThan = new BinaryOperatorInfo("<");
        public static readonly BinaryOperatorInfo LessOrEqual = new BinaryOperatorInfo("<=");
        public static readonly BinaryOperatorInfo GreaterThan = new BinaryOperatorInfo(">");
        public static readonly BinaryOperatorInfo GreaterOrEqual = new BinaryOperatorInfo(">=");
        public static readonly BinaryOperatorInfo Range = new BinaryOperatorInfo(":");
        public static readonly BinaryOperatorInfo Union = new BinaryOperatorInfo(",");
        public static readonly BinaryOperatorInfo Intersection = new BinaryOperatorInfo(" ");

        private BinaryOperatorInfo(string symbol) { Symbol = symbol; }
        public string Symbol { get; }
        public override string ToString() => Symbol;
    }

    public sealed class UnaryOperatorInfo
    {
        public static readonly UnaryOperatorInfo Negate = new UnaryOperatorInfo("-", false);
        public static readonly UnaryOperatorInfo Plus = new UnaryOperatorInfo("+", false);
        public static readonly UnaryOperatorInfo Percent = new UnaryOperatorInfo("%", true);

        private UnaryOperatorInfo(string symbol, bool postfix) { Symbol = symbol; IsPostfix = postfix; }
        public string Symbol { get; }
        public bool IsPostfix { get; }
        public override string ToString() => Symbol;
    }

    public class BinaryOperatorExpression : Expression
    {
        public BinaryOperatorExpression(BinaryOperatorInfo op, Expression arg0, Expression arg1)
        {
            Operator = op;
            Arg0 = arg0;
            Arg1 = arg1;
        }

        public BinaryOperatorInfo Operator { get; }
        public Expression Arg0 { get; }
        public Expression Arg1 { get; }

        internal override void Render(StringBuilder sb, int baseRow, int baseColumn)
        {
            Arg0.Render(sb, baseRow, baseColumn);
            sb.Append(Operator.Symbol);
            Arg1.Render(sb, baseRow, baseColumn);
        }
    }

    public class UnaryOperatorExpression : Expression
    {
        public UnaryOperatorExpression(UnaryOperatorInfo op, Expression arg)
        {
            Operator = op;
            Arg = arg;
        }

        public UnaryOperatorInfo Operator { get; }
        public Expression Arg { get; }

        internal override void Render(StringBuilder sb, int baseRow, int baseColumn)
        {
            if (!Operator.IsPostfix) sb.Append(Operator.Symbol);
            Arg.Render(sb, baseRow, baseColumn);
            if (Operator.IsPostfix) sb.Append(Operator.Symbol);
        }
    }

    public class ParenthesesExpression : Expression
    {
        public ParenthesesExpression(Expression arg) { Arg = arg; }
        public Expression Arg { get; }

        internal override void Render(StringBuilder sb, int baseRow, int baseColumn)
        {
            sb.Append('(');
            Arg.Render(sb, baseRow, baseColumn);
            sb.Append(')');
        }
    }

    #endregion
}
