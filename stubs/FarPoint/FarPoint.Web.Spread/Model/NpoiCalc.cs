// Part of the FarPoint.Web.Spread replacement: the calculation behind DefaultSheetDataModel. NPOI's
// formula evaluator (WorkbookEvaluator, the one its HSSF/XSSF workbooks use) computes the formulas,
// reading cells, names and functions from the model through NPOI's evaluation-workbook interfaces;
// custom functions (FunctionInfo) reach it as NPOI user-defined functions. NPOI's formula parser
// also turns formula text into the CalcEngine expression classes.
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
using NPOI.SS;

namespace FarPoint.Web.Spread.Model
{
    internal sealed class NpoiCalc
    {
        private readonly DefaultSheetDataModel _model;
        private readonly Dictionary<string, UdfBridge> _bridges = new Dictionary<string, UdfBridge>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, Ptg[]> _tokens = new Dictionary<string, Ptg[]>();
        private readonly HashSet<string> _unparsable = new HashSet<string>();
        private EvalBook _book;

        public NpoiCalc(DefaultSheetDataModel model)
        {
            _model = model;
        }

        private EvalBook book => _book ?? (_book = new EvalBook(this));

        #region keeping parsed formulas up to date

        /// <summary>Names and functions change what formula text parses to: parsed formulas are dropped.</summary>
        public void NamesChanged()
        {
            _book = null;
            _tokens.Clear();
            _unparsable.Clear();
        }

        /// <summary>A formula naming a function registered only now parses from now on.</summary>
        public void FunctionsChanged()
        {
            _tokens.Clear();
            _unparsable.Clear();
        }

        /// <summary>The tokens of a cell formula, or null when it does not parse (the cell shows #NAME?).</summary>
        private Ptg[] tokens(string formula)
        {
            if (_tokens.TryGetValue(formula, out var t)) return t;
            if (_unparsable.Contains(formula)) return null;
            try
            {
                t = FormulaParser.Parse(formula, book, FormulaType.Cell, 0, 0);
                _tokens[formula] = t;
                return t;
            }
            catch (Exception)
            {
                _unparsable.Add(formula);
                return null;
            }
        }

        #endregion

        #region the sheet as NPOI's evaluator and parser see it

        /// <summary>
        /// The model as an NPOI evaluation and parsing workbook of one sheet: cells come from the
        /// model, names from its custom names, functions from its custom functions plus NPOI's
        /// analysis tool pack.
        /// </summary>
        private sealed class EvalBook : IEvaluationWorkbook, IFormulaParsingWorkbook
        {
            private readonly NpoiCalc _calc;
            private readonly EvalSheet _sheet;
            private readonly List<EvalName> _names = new List<EvalName>();
            private readonly Dictionary<string, EvalName> _byName = new Dictionary<string, EvalName>(StringComparer.OrdinalIgnoreCase);
            private readonly UDFFinder _udf;

            public EvalBook(NpoiCalc calc)
            {
                _calc = calc;
                _sheet = new EvalSheet(calc);
                _udf = new AggregatingUDFFinder(UDFFinder.GetDefault(), new ModelUdfFinder(calc));
                foreach (var kv in calc._model.Names)
                {
                    var n = new EvalName(this, kv.Key, kv.Value, _names.Count);
                    _names.Add(n);
                    _byName[kv.Key] = n;
                }
            }

            public UDFFinder Udf => _udf;
            public EvalSheet Sheet => _sheet;
            public string NameAt(int index) => _names[index].NameText;
            private string sheetName => _calc._model.SheetName;

            public string GetSheetName(int sheetIndex) => sheetName;
            public int GetSheetIndex(IEvaluationSheet sheet) => sheet == _sheet ? 0 : -1;
            public int GetSheetIndex(string name) => string.Equals(name, sheetName, StringComparison.OrdinalIgnoreCase) ? 0 : -1;
            public IEvaluationSheet GetSheet(int sheetIndex) => _sheet;
            public ExternalSheet GetExternalSheet(int externSheetIndex) => throw new InvalidOperationException("Sheet index references belong to .xls workbooks.");
            public ExternalSheet GetExternalSheet(string firstSheetName, string lastSheetName, int externalWorkbookNumber)
            {
                if (externalWorkbookNumber > 0) throw new InvalidOperationException("Other workbooks are not available.");
                return new ExternalSheet(null, firstSheetName);
            }
            public int ConvertFromExternSheetIndex(int externSheetIndex) => externSheetIndex;
            public ExternalName GetExternalName(int externSheetIndex, int externNameIndex) => throw new InvalidOperationException("Other workbooks are not available.");
            public ExternalName GetExternalName(string nameName, string sheetName, int externalWorkbookNumber) => throw new InvalidOperationException("Other workbooks are not available.");
            public IEvaluationName GetName(NamePtg namePtg) => _names[namePtg.Index];
            public IEvaluationName GetName(string name, int sheetIndex) => _byName.TryGetValue(name, out var n) ? n : null;
            public string ResolveNameXText(NameXPtg ptg) => throw new InvalidOperationException("External names belong to .xls workbooks.");
            public Ptg[] GetFormulaTokens(IEvaluationCell cell) => _calc.tokens(((EvalCell)cell).Formula);
            public UDFFinder GetUDFFinder() => _udf;
            public void ClearAllCachedResultValues() => _sheet.ClearAllCachedResultValues();
            public SpreadsheetVersion GetSpreadsheetVersion() => SpreadsheetVersion.EXCEL2007;

            public IName CreateName() => throw new InvalidOperationException("Names are defined through DefaultSheetDataModel.AddCustomName.");
            public ITable GetTable(string name) => null;
            public Ptg GetNameXPtg(string name, SheetIdentifier sheet) => _udf.FindFunction(name) != null ? new NameXPxg(name) : null;
            public Ptg Get3DReferencePtg(CellReference cell, SheetIdentifier sheet) => new Ref3DPxg(sheet, cell);
            public Ptg Get3DReferencePtg(AreaReference area, SheetIdentifier sheet) => new Area3DPxg(sheet, area);
            public int GetExternalSheetIndex(string sheetName) => GetSheetIndex(sheetName);
            public int GetExternalSheetIndex(string workbookName, string sheetName) => throw new FormulaParseException("Other workbooks are not available.");
        }

        private sealed class EvalName : IEvaluationName
        {
            private readonly EvalBook _book;
            private readonly Expression _expression;
            private readonly int _index;
            private Ptg[] _definition;

            public EvalName(EvalBook book, string name, Expression expression, int index)
            {
                _book = book;
                NameText = name;
                _expression = expression;
                _index = index;
            }

            public string NameText { get; }
            public bool IsFunctionName => false;
            public bool HasFormula => true;
            public bool IsRange => _expression is ReferenceExpression;
            public NamePtg CreatePtg() => new NamePtg(_index);

            public Ptg[] NameDefinition
                => _definition ?? (_definition = _expression is CellExpression c
                    ? new Ptg[] { new RefPtg(c.Row, c.Column, c.RowRelative, c.ColumnRelative) }
                    : _expression is RangeExpression r
                        ? new Ptg[] { new AreaPtg(r.Row, r.Row + r.RowCount - 1, r.Column, r.Column + r.ColumnCount - 1, r.RowRelative, r.RowRelative, r.ColumnRelative, r.ColumnRelative) }
                        : FormulaParser.Parse(_expression.ToFormula(0, 0), _book, FormulaType.NamedRange, 0));
        }

        private sealed class EvalSheet : IEvaluationSheet
        {
            private readonly NpoiCalc _calc;
            private readonly Dictionary<(int, int), EvalCell> _cells = new Dictionary<(int, int), EvalCell>();

            public EvalSheet(NpoiCalc calc) { _calc = calc; }

            public IEvaluationCell GetCell(int rowIndex, int columnIndex)
            {
                if (_cells.TryGetValue((rowIndex, columnIndex), out var cell)) return cell;
                var d = _calc._model.GetData(rowIndex, columnIndex);
                if (d == null || (d.Value == null && d.Formula == null)) return null;
                var formula = _calc._frozen.Contains((rowIndex, columnIndex)) ? null : d.Formula;
                return _cells[(rowIndex, columnIndex)] = new EvalCell(this, rowIndex, columnIndex, formula, formula != null && _calc.tokens(formula) == null, d.Value);
            }

            public void ClearAllCachedResultValues() => _cells.Clear();
        }

        /// <summary>One cell as the evaluator reads it; a formula that does not parse reads as #NAME?.</summary>
        private sealed class EvalCell : IEvaluationCell
        {
            private readonly object _value;

            public EvalCell(EvalSheet sheet, int row, int column, string formula, bool unparsable, object value)
            {
                Sheet = sheet;
                RowIndex = row;
                ColumnIndex = column;
                Formula = unparsable ? null : formula;
                _value = unparsable ? CalcError.Name : value;
                var plain = typeOf(_value);
                CellType = Formula != null ? CellType.Formula : plain;
                CachedFormulaResultType = plain;
            }

            public string Formula { get; }
            public IEvaluationSheet Sheet { get; }
            public int RowIndex { get; }
            public int ColumnIndex { get; }
            public CellType CellType { get; }
            public CellType CachedFormulaResultType { get; }
            public object IdentityKey => this;
            public bool IsPartOfArrayFormulaGroup => false;
            public CellRangeAddress ArrayFormulaRange => null;

            public double NumericCellValue => _value is DateTime dt ? dt.ToOADate() : ToEval(_value) is NumberEval n ? n.NumberValue : 0;
            public string StringCellValue => ToEval(_value) is StringEval s ? s.StringValue : DefaultSheetDataModel.FormatValue(_value);
            public bool BooleanCellValue => ToEval(_value) is BoolEval b && b.BooleanValue;
            public int ErrorCellValue => ToEval(_value) is ErrorEval e ? e.ErrorCode : FormulaError.VALUE.Code;

            private static CellType typeOf(object value)
            {
                switch (ToEval(value))
                {
                    case NumberEval _: return CellType.Numeric;
                    case BoolEval _: return CellType.Boolean;
                    case ErrorEval _: return CellType.Error;
                    case StringEval _: return CellType.String;
                    default: return CellType.Blank;
                }
            }
        }

        #endregion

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


        #region recalculation

        /// <summary>Cells read as their stored value (not their formula) while circular references iterate.</summary>
        private readonly HashSet<(int, int)> _frozen = new HashSet<(int, int)>();

        /// <summary>
        /// Evaluates every formula cell through NPOI and stores the results in the model. With
        /// Iteration on, the cells of circular references are then computed again from each
        /// other's last values until no value moves by 0.001 or more, at most MaximumIterations times.
        /// </summary>
        public void Recalculate()
        {
            var b = book;
            _frozen.Clear();
            var formulaCells = _model.EnumCells().Where(t => t.Data.Formula != null).Select(t => (t.Row, t.Column)).ToList();
            var circular = pass(b, formulaCells);
            if (circular.Count > 0 && _model.Iteration)
            {
                _frozen.UnionWith(circular);
                for (int i = 0; i < Math.Max(1, _model.MaximumIterations); i++)
                {
                    b.ClearAllCachedResultValues();
                    var evaluator = new WorkbookEvaluator(b, null, b.Udf);
                    var results = circular.Select(rc => (rc, value: evaluate(() => evaluator.Evaluate(_model.GetFormula(rc.Item1, rc.Item2),
                        new CellReference(_model.SheetName, rc.Item1, rc.Item2, false, false))))).ToList();
                    bool moved = false;
                    foreach (var (rc, value) in results)
                    {
                        var old = _model.GetValue(rc.Item1, rc.Item2);
                        moved |= !(Equals(old, value) || (old is double o && value is double v && Math.Abs(o - v) < 0.001));
                        _model.SetComputedValue(rc.Item1, rc.Item2, value);
                    }
                    if (!moved) break;
                }
                // Formulas that depend on the circular cells read their final values.
                pass(b, formulaCells.Where(rc => !_frozen.Contains(rc)).ToList());
                _frozen.Clear();
            }
            // The next recalculation reads the values just stored.
            b.ClearAllCachedResultValues();
        }

        /// <summary>One evaluation of the given cells; returns those caught in a circular reference.</summary>
        private List<(int, int)> pass(EvalBook b, List<(int, int)> cells)
        {
            b.ClearAllCachedResultValues();
            var evaluator = new WorkbookEvaluator(b, null, b.Udf);
            var circular = new List<(int, int)>();
            foreach (var (r, c) in cells)
            {
                var value = evaluate(() => evaluator.Evaluate(b.Sheet.GetCell(r, c)));
                if (value == (object)ErrorEval.CIRCULAR_REF_ERROR)
                {
                    circular.Add((r, c));
                    if (_model.Iteration) continue;
                    value = CalcError.Value;
                }
                _model.SetComputedValue(r, c, value);
            }
            return circular;
        }

        /// <summary>The cell value of one evaluation; a circular reference comes back as NPOI's marker.</summary>
        private static object evaluate(Func<ValueEval> evaluation)
        {
            try
            {
                var result = evaluation();
                return result == ErrorEval.CIRCULAR_REF_ERROR ? result : CellValue(result);
            }
            catch (NotImplementedException)
            {
                // A function NPOI does not implement.
                return CalcError.Name;
            }
            catch (Exception)
            {
                return CalcError.Value;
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
            var ptgs = FormulaParser.Parse(formula, book, FormulaType.Cell, 0, baseRow);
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
                    case NamePtg nm: stack.Push(new NameExpression(book.NameAt(nm.Index))); break;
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
            bool own = sheetName == null || string.Equals(sheetName, _model.SheetName, StringComparison.OrdinalIgnoreCase);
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
