// Stands for FarPoint.Web.Spread.Model.DefaultSheetDataModel: the cells of one sheet (values and
// formulas), its custom names and custom functions, and recalculation. Formulas are Excel formulas;
// they are evaluated by NPOI's formula evaluator (see NpoiCalc), custom functions included.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using FarPoint.CalcEngine;

namespace FarPoint.Web.Spread.Model
{
    public class DefaultSheetDataModel : ISheetDataModel
    {
        internal sealed class CellData
        {
            public object Value;
            /// <summary>Formula text without the leading '='; null when the cell holds a plain value.</summary>
            public string Formula;
        }

        private readonly Dictionary<long, CellData> _cells = new Dictionary<long, CellData>();
        private readonly Dictionary<string, Expression> _names = new Dictionary<string, Expression>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, FunctionInfo> _functions = new Dictionary<string, FunctionInfo>(StringComparer.OrdinalIgnoreCase);
        private int _rowCount;
        private int _columnCount;
        private NpoiCalc _calc;

        public DefaultSheetDataModel() : this(0, 0) { }

        public DefaultSheetDataModel(int rowCount, int columnCount)
        {
            _rowCount = rowCount;
            _columnCount = columnCount;
        }

        public event SheetDataModelEventHandler Changed;

        /// <summary>When set, every change is followed by a recalculation of the whole sheet.</summary>
        public bool AutoCalculation { get; set; } = true;

        /// <summary>
        /// When set, a formula caught in a circular reference keeps its last value instead of
        /// turning into #VALUE!.
        /// </summary>
        public bool Iteration { get; set; }

        public int MaximumIterations { get; set; } = 1;

        /// <summary>The sheet this model belongs to, and its name, as formulas on other sheets see it.</summary>
        internal object Owner { get; set; }
        internal string SheetName { get; set; } = "Sheet1";

        internal NpoiCalc Calc => _calc ?? (_calc = new NpoiCalc(this));

        /// <summary>Drops the NPOI copy of the sheet; it is built again when next needed.</summary>
        internal void ReleaseCalc() => _calc = null;

        #region size

        public int RowCount
        {
            get => _rowCount;
            set
            {
                if (value == _rowCount) return;
                _rowCount = Math.Max(0, value);
                raise(SheetDataModelEventType.ModelChanged, 0, 0, _rowCount, _columnCount);
            }
        }

        public int ColumnCount
        {
            get => _columnCount;
            set
            {
                if (value == _columnCount) return;
                _columnCount = Math.Max(0, value);
                raise(SheetDataModelEventType.ModelChanged, 0, 0, _rowCount, _columnCount);
            }
        }

        // Cell writes bump _version; the non-empty extent is worked out again only after a write.
        private int _version, _extentVersion = -1, _nonEmptyRows, _nonEmptyColumns;

        private void updateExtent()
        {
            if (_extentVersion == _version) return;
            _nonEmptyRows = _nonEmptyColumns = 0;
            foreach (var kv in _cells)
            {
                if (isEmpty(kv.Value)) continue;
                _nonEmptyRows = Math.Max(_nonEmptyRows, rowOf(kv.Key) + 1);
                _nonEmptyColumns = Math.Max(_nonEmptyColumns, columnOf(kv.Key) + 1);
            }
            _extentVersion = _version;
        }

        /// <summary>One past the last row that holds a value or a formula.</summary>
        internal int NonEmptyRowCount { get { updateExtent(); return _nonEmptyRows; } }

        /// <summary>One past the last column that holds a value or a formula.</summary>
        internal int NonEmptyColumnCount { get { updateExtent(); return _nonEmptyColumns; } }

        #endregion

        #region cells

        private static long key(int row, int column) => ((long)row << 32) | (uint)column;
        private static int rowOf(long k) => (int)(k >> 32);
        private static int columnOf(long k) => (int)(k & 0xFFFFFFFF);
        private static bool isEmpty(CellData d) => d == null || (d.Value == null && d.Formula == null);

        internal IEnumerable<(int Row, int Column, CellData Data)> EnumCells()
            => _cells.Where(kv => !isEmpty(kv.Value)).Select(kv => (rowOf(kv.Key), columnOf(kv.Key), kv.Value)).OrderBy(t => t.Item1).ThenBy(t => t.Item2);

        internal CellData GetData(int row, int column) => _cells.TryGetValue(key(row, column), out var d) ? d : null;

        private CellData getOrAdd(int row, int column)
        {
            if (row < 0 || column < 0) throw new ArgumentOutOfRangeException(row < 0 ? nameof(row) : nameof(column));
            if (!_cells.TryGetValue(key(row, column), out var d)) _cells[key(row, column)] = d = new CellData();
            // A write past the edge grows the sheet, as a paste does.
            if (row >= _rowCount) RowCount = row + 1;
            if (column >= _columnCount) ColumnCount = column + 1;
            return d;
        }

        public object GetValue(int row, int column) => GetData(row, column)?.Value;

        /// <summary>Writes a plain value; any formula in the cell is removed.</summary>
        public void SetValue(int row, int column, object value)
        {
            var d = getOrAdd(row, column);
            d.Value = value;
            d.Formula = null;
            cellChanged(row, column);
        }

        /// <summary>The formula of the cell without '=', or an empty string.</summary>
        public string GetFormula(int row, int column) => GetData(row, column)?.Formula ?? string.Empty;

        /// <summary>
        /// Sets the formula (a leading '=' is dropped); null or empty removes it. The cell keeps its
        /// value until the next recalculation.
        /// </summary>
        public void SetFormula(int row, int column, string formula)
        {
            if (formula != null && formula.StartsWith("=", StringComparison.Ordinal)) formula = formula.Substring(1);
            if (string.IsNullOrEmpty(formula))
            {
                var old = GetData(row, column);
                if (old?.Formula == null) return;
                old.Formula = null;
            }
            else
            {
                getOrAdd(row, column).Formula = formula;
            }
            cellChanged(row, column);
        }

        /// <summary>The parsed formula of the cell (relative references as offsets from it), or null.</summary>
        public Expression GetExpression(int row, int column)
        {
            var f = GetData(row, column)?.Formula;
            return f == null ? null : Calc.Parse(f, row, column);
        }

        /// <summary>Sets the cell's formula to the text of the expression; null removes it.</summary>
        public void SetExpression(int row, int column, Expression expression)
            => SetFormula(row, column, expression?.ToFormula(row, column));

        /// <summary>The value as the cell shows it.</summary>
        public string GetText(int row, int column) => FormatValue(GetValue(row, column));

        internal static string FormatValue(object value)
        {
            switch (value)
            {
                case null: return string.Empty;
                case double d: return d.ToString(CultureInfo.CurrentCulture);
                default: return Convert.ToString(value, CultureInfo.CurrentCulture);
            }
        }

        /// <summary>Values of a block, indexed [row - row0, column - column0].</summary>
        public object[,] GetArray(int row, int column, int rowCount, int columnCount)
        {
            var a = new object[rowCount, columnCount];
            for (int r = 0; r < rowCount; r++)
                for (int c = 0; c < columnCount; c++)
                    a[r, c] = GetValue(row + r, column + c);
            return a;
        }

        /// <summary>Removes values and formulas of a block.</summary>
        public void Clear(int row, int column, int rowCount, int columnCount)
        {
            for (int r = row; r < row + rowCount; r++)
                for (int c = column; c < column + columnCount; c++)
                    _cells.Remove(key(r, c));
            raise(SheetDataModelEventType.CellsUpdated, row, column, rowCount, columnCount);
            autoCalc();
        }

        /// <summary>
        /// Copies values and formulas of a block to another place; relative references in the copied
        /// formulas keep their offsets, so they point at the same neighbours of the new cell.
        /// </summary>
        public void Copy(int fromRow, int fromColumn, int toRow, int toColumn, int rowCount, int columnCount)
            => transfer(fromRow, fromColumn, toRow, toColumn, rowCount, columnCount, false);

        /// <summary>As Copy, and the source cells that the target does not cover are emptied.</summary>
        public void Move(int fromRow, int fromColumn, int toRow, int toColumn, int rowCount, int columnCount)
            => transfer(fromRow, fromColumn, toRow, toColumn, rowCount, columnCount, true);

        private void transfer(int fromRow, int fromColumn, int toRow, int toColumn, int rowCount, int columnCount, bool move)
        {
            if (rowCount <= 0 || columnCount <= 0) return;
            // Read the whole source first, so overlapping blocks copy the original contents.
            var block = new CellData[rowCount, columnCount];
            for (int r = 0; r < rowCount; r++)
                for (int c = 0; c < columnCount; c++)
                {
                    var d = GetData(fromRow + r, fromColumn + c);
                    if (!isEmpty(d))
                        block[r, c] = new CellData { Value = d.Value, Formula = d.Formula == null ? null : Calc.Shift(d.Formula, fromRow + r, fromColumn + c, toRow + r, toColumn + c) };
                }
            if (move)
                for (int r = fromRow; r < fromRow + rowCount; r++)
                    for (int c = fromColumn; c < fromColumn + columnCount; c++)
                        _cells.Remove(key(r, c));
            for (int r = 0; r < rowCount; r++)
                for (int c = 0; c < columnCount; c++)
                {
                    if (block[r, c] == null)
                    {
                        _cells.Remove(key(toRow + r, toColumn + c));
                        continue;
                    }
                    var d = getOrAdd(toRow + r, toColumn + c);
                    d.Value = block[r, c].Value;
                    d.Formula = block[r, c].Formula;
                }
            raise(SheetDataModelEventType.CellsUpdated, toRow, toColumn, rowCount, columnCount);
            autoCalc();
        }

        private void cellChanged(int row, int column)
        {
            raise(SheetDataModelEventType.CellsUpdated, row, column, 1, 1);
            autoCalc();
        }

        /// <summary>Stores a result of recalculation and reports the cell when its value changed.</summary>
        internal void SetComputedValue(int row, int column, object value)
        {
            var d = GetData(row, column);
            if (d == null || Equals(d.Value, value)) return;
            d.Value = value;
            raise(SheetDataModelEventType.CellsUpdated, row, column, 1, 1);
        }

        private void raise(SheetDataModelEventType type, int row, int column, int rowCount, int columnCount)
        {
            _version++;
            Changed?.Invoke(this, new SheetDataModelEventArgs(type, row, column, rowCount, columnCount));
        }

        #endregion

        #region calculation

        private bool _inAutoCalc;

        private void autoCalc()
        {
            if (!AutoCalculation || _inAutoCalc) return;
            _inAutoCalc = true;
            try { Recalculate(); }
            finally { _inAutoCalc = false; }
        }

        /// <summary>Evaluates every formula of the sheet and stores the results as the cells' values.</summary>
        public void Recalculate() => Calc.Recalculate();

        #endregion

        #region custom functions and names

        /// <summary>Registers a function that formulas call by its Name; a later one of the same name replaces it.</summary>
        public void AddCustomFunction(FunctionInfo function)
        {
            if (function == null) throw new ArgumentNullException(nameof(function));
            _functions[function.Name] = function;
            Calc.FunctionsChanged();
        }

        /// <summary>The function registered under the name, or null.</summary>
        public FunctionInfo GetCustomFunction(string name)
            => name != null && _functions.TryGetValue(name, out var f) ? f : null;

        /// <summary>Enumerates the names (strings) of the registered functions.</summary>
        public IEnumerator GetCustomFunctionEnumerator() => _functions.Keys.ToList().GetEnumerator();

        /// <summary>Defines a name by formula text, e.g. "$D$5", read as if it stood in cell (baseRow, baseColumn).</summary>
        public void AddCustomName(string name, string value, int baseRow, int baseColumn)
        {
            if (value != null && value.StartsWith("=", StringComparison.Ordinal)) value = value.Substring(1);
            AddCustomName(name, Calc.Parse(value, baseRow, baseColumn));
        }

        public void AddCustomName(string name, Expression expression)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentNullException(nameof(name));
            _names[name] = expression ?? throw new ArgumentNullException(nameof(expression));
            Calc.NamesChanged();
        }

        /// <summary>The expression a name stands for, or null for an unknown name.</summary>
        public Expression GetCustomName(string name)
            => name != null && _names.TryGetValue(name, out var e) ? e : null;

        /// <summary>Enumerates the defined names (strings).</summary>
        public IEnumerator GetCustomNameEnumerator() => _names.Keys.ToList().GetEnumerator();

        internal IEnumerable<KeyValuePair<string, Expression>> Names => _names;

        #endregion
    }
}
