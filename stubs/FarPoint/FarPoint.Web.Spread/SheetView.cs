// Stands for FarPoint.Web.Spread.SheetView: one sheet of a Spread workbook, a view over its data
// model (DefaultSheetDataModel) with cell access, formulas, custom names and calculation settings.
using FarPoint.CalcEngine;
using FarPoint.Web.Spread.Model;

namespace FarPoint.Web.Spread
{
    public class SheetView
    {
        private readonly DefaultSheetDataModel _model;
        private string _sheetName = "Sheet1";

        public SheetView() : this(new DefaultSheetDataModel()) { }

        internal SheetView(DefaultSheetDataModel model)
        {
            _model = model;
            _model.Owner = this;
            _model.SheetName = _sheetName;
            Cells = new Cells(this);
            Columns = new Columns(this);
        }

        public ISheetDataModel DataModel => _model;

        internal DefaultSheetDataModel Model => _model;

        public string SheetName
        {
            get => _sheetName;
            set => _model.SheetName = _sheetName = value;
        }

        public int RowCount
        {
            get => _model.RowCount;
            set => _model.RowCount = value;
        }

        public int ColumnCount
        {
            get => _model.ColumnCount;
            set => _model.ColumnCount = value;
        }

        /// <summary>One past the last row holding a value or formula.</summary>
        public int NonEmptyRowCount => _model.NonEmptyRowCount;

        /// <summary>One past the last column holding a value or formula.</summary>
        public int NonEmptyColumnCount => _model.NonEmptyColumnCount;

        /// <summary>When set, every change recalculates the sheet; when not, only Recalculate does.</summary>
        public bool AutoCalculation
        {
            get => _model.AutoCalculation;
            set => _model.AutoCalculation = value;
        }

        /// <summary>Whether circular references are allowed (their cells keep their last value).</summary>
        public bool Iteration
        {
            get => _model.Iteration;
            set => _model.Iteration = value;
        }

        public int MaximumIterations
        {
            get => _model.MaximumIterations;
            set => _model.MaximumIterations = value;
        }

        public Cells Cells { get; }

        public Columns Columns { get; }

        public object GetValue(int row, int column) => _model.GetValue(row, column);

        public void SetValue(int row, int column, object value) => _model.SetValue(row, column, value);

        public void SetFormula(int row, int column, string formula) => _model.SetFormula(row, column, formula);

        public string GetText(int row, int column) => _model.GetText(row, column);

        /// <summary>The parsed formula of the cell, or null when it has none or it does not parse.</summary>
        public Expression GetExpression(int row, int column)
        {
            try
            {
                return _model.GetExpression(row, column);
            }
            catch (NPOI.SS.Formula.FormulaParseException)
            {
                return null;
            }
        }

        public Expression GetCustomName(string name) => _model.GetCustomName(name);
    }
}
