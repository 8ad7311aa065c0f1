// Part of the FarPoint.Web.Spread replacement: the calculation behind DefaultSheetDataModel. The
// sheet's cells and custom names are mirrored into an NPOI XSSF workbook; NPOI's WorkbookEvaluator
// computes the formulas, and custom functions (FunctionInfo) reach it as NPOI user-defined functions.
// NPOI's formula parser also turns formula text into the CalcEngine expression classes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using FarPoint.CalcEngine;
using NPOI.SS.Formula;
using NPOI.SS.Formula.Constant;
using NPOI.SS.Formula.Eval;
using NPOI.SS.Formula.Functions;
using NPOI.SS.Formula.PTG;
using NPOI.SS.Formula.UDF;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;

namespace FarPoint.Web.Spread.Model
{
    internal sealed class NpoiCalc
    {
        private readonly DefaultSheetDataModel _model;
        private readonly Dictionary<string, UdfBridge> _bridges = new Dictionary<string, UdfBridge>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, Expression> _mirroredNames = new Dictionary<string, Expression>(StringComparer.OrdinalIgnoreCase);
        private readonly HashSet<(int, int)> _dirty = new HashSet<(int, int)>();
        private readonly HashSet<(int, int)> _unparsable = new HashSet<(int, int)>();
        private XSSFWorkbook _book;
        private ISheet _sheet;
        private XSSFEvaluationWorkbook _parseBook;
        private bool _namesDirty, _formulasDirty, _pushAll;

        public NpoiCalc(DefaultSheetDataModel model)
        {
            _model = model;
        }

        #region keeping the NPOI copy up to date

        public void CellChanged(int row, int column)
        {
            if (_book != null) _dirty.Add((row, column));
        }

        public void NamesChanged()
        {
            _namesDirty = true;
            _formulasDirty = true;
        }

        /// <summary>A formula naming a function registered only now parses from now on.</summary>
        public void FunctionsChanged() => _formulasDirty = true;

        private void ensureNames()
        {
            if (_book == null)
            {
                _book = new XSSFWorkbook();
                var name = _model.SheetName;
                try { WorkbookUtil.ValidateSheetName(name); } catch (ArgumentException) { name = "Sheet1"; }
                _sheet = _book.CreateSheet(name);
                _book.AddToolPack(new ModelUdfFinder(this));
                _parseBook = XSSFEvaluationWorkbook.Create(_book);
                _mirroredNames.Clear();
                _namesDirty = true;
                _pushAll = true;
            }
            if (!_namesDirty) return;
            _namesDirty = false;
            foreach (var kv in _model.Names.ToList())
            {
                if (_mirroredNames.TryGetValue(kv.Key, out var done) && ReferenceEquals(done, kv.Value)) continue;
                _mirroredNames[kv.Key] = kv.Value;
                try
                {
                    var n = _book.GetName(kv.Key);
                    if (n == null)
                    {
                        n = _book.CreateName();
                        n.NameName = kv.Key;
                    }
                    n.RefersToFormula = nameFormula(kv.Value);
                }
                catch (Exception)
                {
                    // A name Excel does not accept stays undefined: formulas using it show #NAME?.
                }
            }
        }

        /// <summary>Text a workbook name refers to: references carry the sheet name.</summary>
        private string nameFormula(Expression e)
        {
            var text = e.ToFormula(0, 0);
            return e is ReferenceExpression ? "'" + _sheet.SheetName.Replace("'", "''") + "'!" + text : text;
        }

        private void ensureCells()
        {
            ensureNames();
            IEnumerable<(int, int)> todo;
            if (_pushAll)
                todo = _model.EnumCells().Select(t => (t.Row, t.Column)).ToList();
            else if (_formulasDirty)
                todo = _dirty.Concat(_model.EnumCells().Where(t => t.Data.Formula != null).Select(t => (t.Row, t.Column))).Distinct().ToList();
            else
                todo = _dirty.ToList();
            _pushAll = _formulasDirty = false;
            _dirty.Clear();
            foreach (var (r, c) in todo) push(r, c);
        }

        private void push(int r, int c)
        {
            var d = _model.GetData(r, c);
            var row = _sheet.GetRow(r);
            var cell = row?.GetCell(c);
            if (cell != null) row.RemoveCell(cell);
            _unparsable.Remove((r, c));
            if (d == null || (d.Value == null && d.Formula == null)) return;
            cell = (row ?? _sheet.CreateRow(r)).CreateCell(c);
            if (d.Formula != null)
            {
                try
                {
                    cell.SetCellFormula(d.Formula);
                    return;
                }
                catch (Exception)
                {
                    _unparsable.Add((r, c));
                    row = _sheet.GetRow(r);
                    row.RemoveCell(row.GetCell(c));
                    row.CreateCell(c).SetCellErrorValue(FormulaError.NAME.Code);
                    return;
                }
            }
            WriteValue(cell, d.Value);
        }

        /// <summary>Writes a plain value to an NPOI cell: numbers, dates (as serial numbers), text, bools, errors.</summary>
        internal static void WriteValue(ICell cell, object value)
        {
            switch (value)
            {
                case null: break;
                case string s: cell.SetCellValue(s); break;
                case bool b: cell.SetCellValue(b); break;
                case DateTime dt: cell.SetCellValue(dt.ToOADate()); break;
                case CalcError e: cell.SetCellErrorValue((byte)e.ExcelCode); break;
                case BooleanExpression be: cell.SetCellValue(be.Value); break;
                case DoubleExpression de: cell.SetCellValue(de.Value); break;
                case StringExpression se: cell.SetCellValue(se.Value); break;
                case ErrorExpression ee: cell.SetCellErrorValue((byte)ee.Value.ExcelCode); break;
                case IConvertible cv when !(value is char):
                    cell.SetCellValue(Convert.ToDouble(cv, CultureInfo.InvariantCulture)); break;
                default: cell.SetCellValue(Convert.ToString(value, CultureInfo.CurrentCulture)); break;
            }
        }

        #endregion

        #region recalculation

        /// <summary>Evaluates every formula cell through NPOI and stores the results in the model.</summary>
        public void Recalculate()
        {
            ensureCells();
            var evalBook = XSSFEvaluationWorkbook.Create(_book);
            var evaluator = new WorkbookEvaluator(evalBook, null, new ModelUdfFinder(this));
            var evalSheet = evalBook.GetSheet(0);
            foreach (var (r, c, d) in _model.EnumCells().Where(t => t.Data.Formula != null).ToList())
            {
                object value;
                if (_unparsable.Contains((r, c)))
                    value = CalcError.Name;
                else
                {
                    try
                    {
                        var result = evaluator.Evaluate(evalSheet.GetCell(r, c));
                        value = result == ErrorEval.CIRCULAR_REF_ERROR
                            ? (_model.Iteration ? d.Value : CalcError.Value)
                            : CellValue(result);
                    }
                    catch (NotImplementedException)
                    {
                        // A function NPOI does not implement.
                        value = CalcError.Name;
                    }
                    catch (Exception)
                    {
                        value = CalcError.Value;
                    }
                }
                _model.SetComputedValue(r, c, value);
            }
        }

        /// <summary>The value a formula result gives its cell: a returned reference gives the value it points at.</summary>
        internal static object CellValue(ValueEval v)
        {
            var o = FromEval(v);
            return o is CalcReference cr ? cr.GetValue(cr.Row, cr.Column) : o;
        }

        internal static object FromEval(ValueEval v)
        {
            switch (v)
            {
                case ObjectEval o: return o.Value;
                case DateEval de: return de.Value;
                case NumberEval n: return n.NumberValue;
                case BoolEval b: return b.BooleanValue;
                case StringEval s: return s.StringValue;
                case ErrorEval e: return CalcError.FromExcelCode(e.ErrorCode);
                case RefEval re: return FromEval(re.GetInnerValueEval(re.FirstSheetIndex));
                case null: return null;
            }
            if (v == BlankEval.instance || v == MissingArgEval.instance) return null;
            return v.ToString();
        }

        internal static ValueEval ToEval(object value)
        {
            switch (value)
            {
                case null: return BlankEval.instance;
                case ValueEval ve: return ve;
                case double d: return double.IsNaN(d) || double.IsInfinity(d) ? (ValueEval)ErrorEval.NUM_ERROR : new NumberEval(d);
                case bool b: return BoolEval.ValueOf(b);
                case string s: return new StringEval(s);
                case DateTime dt: return new DateEval(dt);
                case CalcError e: return ErrorEval.ValueOf(e.ExcelCode);
                case BooleanExpression be: return BoolEval.ValueOf(be.Value);
                case DoubleExpression de: return new NumberEval(de.Value);
                case StringExpression se: return new StringEval(se.Value);
                case ErrorExpression ee: return ErrorEval.ValueOf(ee.Value.ExcelCode);
                case IConvertible cv when !(value is char) && !(value is DBNull):
                    return new NumberEval(Convert.ToDouble(cv, CultureInfo.InvariantCulture));
                default:
                    // Any other object (a reference, a caller's own constant) travels unchanged to the
                    // custom functions that take it; built-in functions see its text.
                    return new ObjectEval(value);
            }
        }

        /// <summary>
        /// The value of a cell as a custom function gets it: a plain cell gives the object stored in it
        /// (a DateTime stays a DateTime); a formula cell gives its result in this evaluation.
        /// </summary>
        private object cellValueForFunction(int row, int column, Func<ValueEval> evaluate)
        {
            var d = _model.GetData(row, column);
            if (d == null) return null;
            if (d.Formula == null) return d.Value;
            try { return FromEval(evaluate()); }
            catch (Exception) { return d.Value; }
        }

        #endregion

        #region custom functions

        /// <summary>Finds the model's custom functions for NPOI's formula parser and evaluator.</summary>
        internal UDFFinder UdfFinder => new ModelUdfFinder(this);

        private sealed class ModelUdfFinder : UDFFinder
        {
            private readonly NpoiCalc _calc;
            public ModelUdfFinder(NpoiCalc calc) { _calc = calc; }

            public override FreeRefFunction FindFunction(string name)
            {
                var fi = _calc._model.GetCustomFunction(name);
                if (fi == null) return null;
                if (!_calc._bridges.TryGetValue(name, out var bridge) || bridge.Function != fi)
                    _calc._bridges[name] = bridge = new UdfBridge(_calc, fi);
                return bridge;
            }
        }

        /// <summary>Hands a call from NPOI's evaluator on to a FunctionInfo.</summary>
        private sealed class UdfBridge : FreeRefFunction
        {
            private readonly NpoiCalc _calc;
            public readonly FunctionInfo Function;

            public UdfBridge(NpoiCalc calc, FunctionInfo function)
            {
                _calc = calc;
                Function = function;
            }

            public ValueEval Evaluate(ValueEval[] args, OperationEvaluationContext ec)
            {
                if (args.Length < Function.MinArgs || (Function.MaxArgs >= 0 && args.Length > Function.MaxArgs))
                    return ErrorEval.VALUE_INVALID;
                var values = new object[args.Length];
                for (int i = 0; i < args.Length; i++)
                    values[i] = toArgument(args[i], Function.AcceptsReference(i), ec);
                try
                {
                    return ToEval(Function.Evaluate(values));
                }
                catch (Exception)
                {
                    return ErrorEval.VALUE_INVALID;
                }
            }

            private object toArgument(ValueEval arg, bool acceptsReference, OperationEvaluationContext ec)
            {
                switch (arg)
                {
                    case RefEval re:
                        if (acceptsReference) return new NpoiCalcReference(_calc, re.Row, re.Column, 1, 1, ec);
                        return _calc.cellValueForFunction(re.Row, re.Column, () => re.GetInnerValueEval(re.FirstSheetIndex));
                    case AreaEval ae:
                        if (acceptsReference) return new NpoiCalcReference(_calc, ae.FirstRow, ae.FirstColumn, ae.LastRow - ae.FirstRow + 1, ae.LastColumn - ae.FirstColumn + 1, ec);
                        try
                        {
                            // Implicit intersection with the formula's row or column, as Excel does.
                            var single = OperandResolver.GetSingleValue(ae, ec.RowIndex, ec.ColumnIndex);
                            return FromEval(single);
                        }
                        catch (EvaluationException ex)
                        {
                            return CalcError.FromExcelCode(ex.GetErrorEval().ErrorCode);
                        }
                    default:
                        return FromEval(arg);
                }
            }
        }

        /// <summary>A block of this sheet handed to a custom function that accepts references.</summary>
        private sealed class NpoiCalcReference : CalcReference
        {
            private readonly NpoiCalc _calc;
            private readonly OperationEvaluationContext _ec;

            public NpoiCalcReference(NpoiCalc calc, int row, int column, int rowCount, int columnCount, OperationEvaluationContext ec)
            {
                _calc = calc;
                Row = row;
                Column = column;
                RowCount = rowCount;
                ColumnCount = columnCount;
                _ec = ec;
            }

            public override int Row { get; }
            public override int Column { get; }
            public override int RowCount { get; }
            public override int ColumnCount { get; }

            public override object GetValue(int row, int column)
                => _calc.cellValueForFunction(row, column, () =>
                {
                    var re = (RefEval)_ec.GetRefEval(row, column);
                    return re.GetInnerValueEval(re.FirstSheetIndex);
                });

            public override CalcReference GetSource() => this;

            public override bool IsSubtotal(int row, int column)
                => _calc._model.GetFormula(row, column).TrimStart().StartsWith("SUBTOTAL(", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>A value that is neither number, text, bool nor error; built-in functions see its text.</summary>
        private sealed class ObjectEval : StringEval
        {
            public ObjectEval(object value) : base(Convert.ToString(value, CultureInfo.CurrentCulture) ?? string.Empty) { Value = value; }
            public object Value { get; }
        }

        /// <summary>A date: a serial number to built-in functions, a DateTime again in the cell.</summary>
        private sealed class DateEval : NumberEval
        {
            public DateEval(DateTime value) : base(value.ToOADate()) { Value = value; }
            public DateTime Value { get; }
        }

        #endregion

        #region parsing

        private static readonly Regex _simpleRef = new Regex(@"^(\$?)([A-Za-z]{1,3})(\$?)(\d+)(?::(\$?)([A-Za-z]{1,3})(\$?)(\d+))?$", RegexOptions.Compiled);

        /// <summary>
        /// Parses formula text as it stands in cell (baseRow, baseColumn). Throws FormulaParseException
        /// (from NPOI) for text that is no valid formula, e.g. one naming an unknown function.
        /// </summary>
        public Expression Parse(string formula, int baseRow, int baseColumn)
        {
            formula = (formula ?? string.Empty).Trim();
            var m = _simpleRef.Match(formula);
            if (m.Success)
            {
                // Plain cell or block references need no workbook.
                bool colRel = m.Groups[1].Value.Length == 0, rowRel = m.Groups[3].Value.Length == 0;
                int c = CellReference.ConvertColStringToIndex(m.Groups[2].Value), r = int.Parse(m.Groups[4].Value, CultureInfo.InvariantCulture) - 1;
                int ro = rowRel ? r - baseRow : r, co = colRel ? c - baseColumn : c;
                if (!m.Groups[6].Success) return new CellExpression(ro, co, rowRel, colRel);
                int c2 = CellReference.ConvertColStringToIndex(m.Groups[6].Value), r2 = int.Parse(m.Groups[8].Value, CultureInfo.InvariantCulture) - 1;
                return new RangeExpression(Math.Min(ro, ro + r2 - r), Math.Min(co, co + c2 - c), Math.Abs(r2 - r) + 1, Math.Abs(c2 - c) + 1, rowRel, colRel);
            }
            ensureNames();
            var ptgs = FormulaParser.Parse(formula, _parseBook, FormulaType.Cell, 0, baseRow);
            return toExpression(ptgs, baseRow, baseColumn);
        }

        /// <summary>
        /// The formula of cell (fromRow, fromColumn) as it reads once copied to (toRow, toColumn):
        /// relative references keep their offsets. Text without relative references stays as written.
        /// </summary>
        public string Shift(string formula, int fromRow, int fromColumn, int toRow, int toColumn)
        {
            if (fromRow == toRow && fromColumn == toColumn) return formula;
            try
            {
                var e = Parse(formula, fromRow, fromColumn);
                return hasRelative(e) ? e.ToFormula(toRow, toColumn) : formula;
            }
            catch (Exception)
            {
                return formula;
            }
        }

        private static bool hasRelative(Expression e)
        {
            switch (e)
            {
                case ReferenceExpression r: return r.RowRelative || r.ColumnRelative;
                case ExternalReferenceExpression x: return x.RowRelative || x.ColumnRelative;
                case BinaryOperatorExpression b: return hasRelative(b.Arg0) || hasRelative(b.Arg1);
                case UnaryOperatorExpression u: return hasRelative(u.Arg);
                case ParenthesesExpression p: return hasRelative(p.Arg);
                case FunctionExpression f: return Enumerable.Range(0, f.ArgCount).Any(i => hasRelative(f.GetArg(i)));
                default: return false;
            }
        }

        private Expression toExpression(Ptg[] ptgs, int baseRow, int baseColumn)
        {
            var stack = new Stack<Expression>();
            Expression[] pop(int n)
            {
                var a = new Expression[n];
                for (int i = n - 1; i >= 0; i--) a[i] = stack.Pop();
                return a;
            }
            foreach (var ptg in ptgs)
            {
                switch (ptg)
                {
                    case AttrPtg attr:
                        if (attr.IsSum) stack.Push(new FunctionExpression("SUM", pop(1)));
                        break;
                    case MemFuncPtg _:
                    case MemAreaPtg _:
                        break;
                    case ParenthesisPtg _:
                        stack.Push(new ParenthesesExpression(stack.Pop()));
                        break;
                    case IntPtg ip: stack.Push(new DoubleExpression(ip.Value)); break;
                    case NumberPtg np: stack.Push(new DoubleExpression(np.Value)); break;
                    case StringPtg sp: stack.Push(new StringExpression(sp.Value)); break;
                    case BoolPtg bp: stack.Push(new BooleanExpression(bp.Value)); break;
                    case ErrPtg ep: stack.Push(new ErrorExpression(CalcError.FromExcelCode(ep.ErrorCode))); break;
                    case MissingArgPtg _: stack.Push(new MissingArgumentExpression()); break;
                    case ArrayPtg ap: stack.Push(new ArrayExpression(arrayValues(ap))); break;
                    case RefErrorPtg _:
                    case AreaErrPtg _:
                    case DeletedRef3DPtg _:
                    case DeletedArea3DPtg _:
                        stack.Push(new ErrorExpression(CalcError.Reference));
                        break;
                    case Ref3DPxg r3:
                        stack.Push(reference(r3.SheetName, r3.Row, r3.Column, 1, 1, r3.IsRowRelative, r3.IsColRelative, baseRow, baseColumn));
                        break;
                    case Area3DPxg a3:
                        stack.Push(reference(a3.SheetName, a3.FirstRow, a3.FirstColumn, a3.LastRow - a3.FirstRow + 1, a3.LastColumn - a3.FirstColumn + 1, a3.IsFirstRowRelative, a3.IsFirstColRelative, baseRow, baseColumn));
                        break;
                    case RefPtgBase rp:
                        stack.Push(reference(null, rp.Row, rp.Column, 1, 1, rp.IsRowRelative, rp.IsColRelative, baseRow, baseColumn));
                        break;
                    case AreaPtgBase ar:
                        stack.Push(reference(null, ar.FirstRow, ar.FirstColumn, ar.LastRow - ar.FirstRow + 1, ar.LastColumn - ar.FirstColumn + 1, ar.IsFirstRowRelative, ar.IsFirstColRelative, baseRow, baseColumn));
                        break;
                    case NamePtg nm: stack.Push(new NameExpression(_book.GetNameAt(nm.Index).NameName)); break;
                    case NameXPxg nx: stack.Push(new NameExpression(nx.NameName)); break;
                    case AbstractFunctionPtg fn:
                    {
                        var args = pop(fn.NumberOfOperands);
                        if (fn.IsExternalFunction && args.Length > 0 && args[0] is NameExpression udf)
                            stack.Push(new FunctionExpression(udf.Name, args.Skip(1).ToArray()));
                        else
                            stack.Push(new FunctionExpression(fn.Name, args));
                        break;
                    }
                    case UnaryMinusPtg _: stack.Push(new UnaryOperatorExpression(UnaryOperatorInfo.Negate, stack.Pop())); break;
                    case UnaryPlusPtg _: stack.Push(new UnaryOperatorExpression(UnaryOperatorInfo.Plus, stack.Pop())); break;
                    case PercentPtg _: stack.Push(new UnaryOperatorExpression(UnaryOperatorInfo.Percent, stack.Pop())); break;
                    case OperationPtg op:
                    {
                        var a = pop(2);
                        stack.Push(new BinaryOperatorExpression(binaryOperator(op), a[0], a[1]));
                        break;
                    }
                    default:
                        throw new FormulaParseException("Unsupported formula token " + ptg.GetType().Name);
                }
            }
            if (stack.Count != 1) throw new FormulaParseException("Formula did not reduce to one expression.");
            return stack.Pop();
        }

        private static BinaryOperatorInfo binaryOperator(OperationPtg op)
        {
            switch (op)
            {
                case AddPtg _: return BinaryOperatorInfo.Add;
                case SubtractPtg _: return BinaryOperatorInfo.Subtract;
                case MultiplyPtg _: return BinaryOperatorInfo.Multiply;
                case DividePtg _: return BinaryOperatorInfo.Divide;
                case PowerPtg _: return BinaryOperatorInfo.Exponent;
                case ConcatPtg _: return BinaryOperatorInfo.Concatenate;
                case EqualPtg _: return BinaryOperatorInfo.Equal;
                case NotEqualPtg _: return BinaryOperatorInfo.NotEqual;
                case LessThanPtg _: return BinaryOperatorInfo.LessThan;
                case LessEqualPtg _: return BinaryOperatorInfo.LessOrEqual;
                case GreaterThanPtg _: return BinaryOperatorInfo.GreaterThan;
                case GreaterEqualPtg _: return BinaryOperatorInfo.GreaterOrEqual;
                case RangePtg _: return BinaryOperatorInfo.Range;
                case UnionPtg _: return BinaryOperatorInfo.Union;
                case IntersectionPtg _: return BinaryOperatorInfo.Intersection;
            }
            throw new FormulaParseException("Unsupported operator " + op.GetType().Name);
        }

        private Expression reference(string sheetName, int row, int column, int rowCount, int columnCount, bool rowRelative, bool columnRelative, int baseRow, int baseColumn)
        {
            int r = rowRelative ? row - baseRow : row, c = columnRelative ? column - baseColumn : column;
            bool own = sheetName == null || string.Equals(sheetName, _sheet.SheetName, StringComparison.OrdinalIgnoreCase);
            if (own)
                return rowCount == 1 && columnCount == 1
                    ? (Expression)new CellExpression(r, c, rowRelative, columnRelative)
                    : new RangeExpression(r, c, rowCount, columnCount, rowRelative, columnRelative);
            return rowCount == 1 && columnCount == 1
                ? (Expression)new ExternalCellExpression(null, sheetName, r, c, rowRelative, columnRelative)
                : new ExternalRangeExpression(null, sheetName, r, c, rowCount, columnCount, rowRelative, columnRelative);
        }

        private static object[,] arrayValues(ArrayPtg ap)
        {
            var v = ap.GetTokenArrayValues();
            var a = new object[v.GetLength(0), v.GetLength(1)];
            for (int r = 0; r < v.GetLength(0); r++)
                for (int c = 0; c < v.GetLength(1); c++)
                    a[r, c] = v[r, c] is ErrorConstant ec ? CalcError.FromExcelCode(ec.ErrorCode) : v[r, c];
            return a;
        }

        #endregion
    }
}
