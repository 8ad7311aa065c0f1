/*
 * Adapts a FarPoint Spread sheet to the PropSheet contract. Property values sit in column 3 (D) of
 * rows whose behaviour is set by flag bits. Reads and writes go through _cells or the data model
 * _fpd, and custom names map property codes to cells. Data-model change events mark cells as
 * modified, while recalculation, formula rewriting and selection deletion update cells in place. A
 * dependency graph of cell references can be built from the sheet's expressions. The
 * _isBuildingConfigData flag is toggled while config data is dumped for debugging, and it mutes
 * per-cell logging.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Renlerio.Common.AbstractDataTypes.Graphs;
using Renlerio.Common.Utility;
using Renlerio.MPC.Common.CalcEngine;
using Renlerio.MPC.Common.CustomFunctions;
using Renlerio.MPC.Common.PropSheetAbstractions;
using Renlerio.MPC.Common.StateManagement;
using FarPoint.CalcEngine;
using FarPoint.Web.Spread;
using FarPoint.Web.Spread.Model;

namespace Renlerio.MPC.Common
{
    public class PropSheetFarPoint : PropSheet
    {
        private readonly SheetView     _sheet;
        private readonly Cells         _cells;
        /// <summary>
        /// Not readonly because InitSheetEvents assigns it again from the sheet's current data
        /// model before subscribing to its Changed event.
        /// </summary>
        private          DefaultSheetDataModel _fpd;

        /// <summary>
        /// Set through the callback passed to PropSheetUtil2.GetAsConfigData; while true, the cell
        /// accessors skip their per-cell Spew logging.
        /// </summary>
        private bool _isBuildingConfigData = false;

        internal PropSheetFarPoint(SheetView sheet, TimeZoneInfo userTimeZone, CompatEngine compatEngine = null, bool isTemporary = false) : base(userTimeZone, compatEngine, isTemporary)
        {
            // A null sheet aborts construction. _sheet must be set before initSheet runs, since
            // initSheet hands it to PropSheet.InitSheetImpl.
            _sheet = sheet ?? throw new System.Exception("The PropSheet failed to initialize property.");
            initSheet();
            // The cast yields null when the data model is some other type.
            _fpd   = sheet.DataModel as DefaultSheetDataModel;
            _cells = _sheet.Cells;
        }

        public override void InitRuntimeCategoryProps()
        {
        }

        public override void InitRuleFlagProps()
        {
        }

        public override void InitRuleFlagInitPropVals()
        {
        }

        internal override SheetView GetSheetDirect() => _sheet;

        /// <summary>
        /// Brackets the recalculation with debug dumps of the config data taken before and after.
        /// The callback toggles _isBuildingConfigData, so the reads made while building each dump
        /// are not logged cell by cell.
        /// </summary>
        protected override void OnRecalculate_wrapped()
        {
            Spew.WriteLine(() =>
            {
                return new[]
                       {
                           $"vvv=== OnRecalculate ===vvv [{SSeriesId}]",
                           "configData from propsheet:",
                           PropSheetUtil2.GetAsConfigData(this, this.CompatEngineProt.CategoryOptionInfo, f => _isBuildingConfigData = f).ToDebugString()
                       };
            });
            // The recalculation itself is delegated to the data model; the two Spew calls around
            // it only log.
            _fpd.Recalculate();
            Spew.WriteLine(() =>
            {
                return new[]
                       {
                           "new configData from propsheet:",
                           PropSheetUtil2.GetAsConfigData(this, this.CompatEngineProt.CategoryOptionInfo, f => _isBuildingConfigData = f).ToDebugString(),
                           $"^^^=== OnRecalculate ===^^^ [{SSeriesId}]"
                       };
            });
        }

        public override object[,] GetArray(int row, int column, int rowCount, int columnCount) => _fpd.GetArray(row, column,
            rowCount, columnCount);

        public Cells Cells => _cells;

        public override int RecalcMaximumIterations
        {
            get => _sheet.MaximumIterations;
            set => _sheet.MaximumIterations = value;
        }

        #region PropertyInit

        /// <summary>
        /// Registers a system property on row r. It records the id, maps the custom name
        /// "_MPC.{propId}_" to column D of that row and stores the flags. Column 3 is then seeded
        /// by the first of bits 1, 2 and 4 that is set: bit 1 gives an empty string, bit 2 the
        /// string "0" and bit 4 a false boolean expression. With none of them set, the cell is left
        /// as is.
        /// </summary>
        public override void CreateSystemProperty(int r, string propId, long flags)
        {
            SetPropId(r, propId);
            AddPropRef($"_MPC.{propId}_", PropSheetUtil.MakeCellRef(r, "D", true));
            AddFlag(r, flags);
            // Keeps CategoryTopProt below every system property row and mirrors it into cell
            // (0,2). For example, a top of 10 with r = 10 makes it 11, while r = 7 leaves it
            // unchanged.
            if (r >= CategoryTopProt)
            {
                CategoryTopProt = r + 1;
                _cells[0, 2].Value = CategoryTopProt;
            }
            if ((flags & 1) == 1)
                SetProperty(string.Empty, r, 3);
            else if ((flags & 2) == 2)
                SetProperty("0", r, 3);
            else if ((flags & 4) == 4)
                _fpd.SetExpression(r, 3, new BooleanExpression(false));

        }

        private void initSheet()
        {
            PropSheet.InitSheetImpl(_sheet);
        }

        #endregion

        #region CustomValversions of acess class

        /// <summary>
        /// For every unassigned category, blanks column 3 over rows TopRow..LastPropRow. Property
        /// rows get the empty value of their data type, and other rows get an empty string.
        /// </summary>
        internal override void CullUnused(MasterCategoryOptionInfo mcoi)
        {
            foreach (var (categoryId, cpsi) in mcoi.EnumUnassignedCategories())
            {
                Debug.WriteLine($"Clearing PropSheet Info for {categoryId} (rows {cpsi.TopRow} to {cpsi.LastPropRow})");
                for (int r = cpsi.TopRow; r <= cpsi.LastPropRow; r++)
                {
                    if (IsProperty(r))
                    {
                        long ct = RowDataType(r);
                        updateCellDirectly(r, 3, () => GetEmptyValue(ct, false), null);
                    }
                    else
                    {
                        updateCellDirectly(r, 3, () => string.Empty, null);
                    }
                }
            }
        }

        #endregion

        protected override void InitSheetEvents()
        {

            // Re-reading the model here keeps _fpd pointing at the same model whose Changed event
            // is observed.
            _fpd = _sheet.DataModel as DefaultSheetDataModel;
            _fpd.Changed += fpdChanged;
        }

        private protected override void AddCustomFunction(CustomFunction customFunction)
        {
            _fpd.AddCustomFunction(customFunction);
        }

        /// <summary>
        /// Marks the changed cell as a modified property. Only the three event types accepted by
        /// isDataChangeEvent count; every other event type is ignored.
        /// </summary>
        private void fpdChanged(
                   object sender
                 , SheetDataModelEventArgs e
        )
        {
            if (isDataChangeEvent(e))
            {
                AddModifiedProp(e.Row, e.Column, false);
            }
        }

        private static bool isDataChangeEvent(SheetDataModelEventArgs e)
        {
            return (e.Type == SheetDataModelEventType.CellsUpdated
                || e.Type == SheetDataModelEventType.ModelChanged
                || e.Type == SheetDataModelEventType.DataModelChanged);
        }

        /// <summary>
        /// Throws ArgumentException when the name is unknown or maps to something other than a
        /// CustomFunction; otherwise returns the function that it wraps.
        /// </summary>
        public override CustomFunctionBase GetCustomFunctionByName(string name)
        {
            var cf = _fpd.GetCustomFunction(name) as CustomFunction;
            if (cf == null) throw new System.ArgumentException("Unable to retrieve custom function by name: " + name);
            return cf.WrappedFunction;
        }

        #region CustomPropertyName Access Overrids

        /// <summary>
        /// The two zeros are the base row and column that the reference text is resolved against.
        /// </summary>
        public override void AddPropRef(string propCode, string propRef) => _fpd.AddCustomName(propCode, propRef, 0, 0);

        protected override void OnDeleteSelection(string categoryId, CategoryPropSheetInfo cpsi, int col, int selCount)
        {
            Spew.WriteLine(() => $"## [{SSeriesId}] OnDeleteSelection(categoryId:{categoryId}, col:{col}, selCount:{selCount})");
            int fp = cpsi.FirstPropRow;
            int lp = cpsi.LastPropRow;
            // A single selection is reset in place rather than shifted. Each property row in
            // FirstPropRow..LastPropRow, except rows with flag 524288, gets an empty string if it
            // has flag 1 and 0 otherwise, always in column 3. The write goes through the
            // flag-aware update, so an IF-wrapped formula may only have its tail replaced.
            if (selCount == 1)
            {
                for (int r = fp; r <= lp; r++)
                {
                    if (!IsProperty(r) || HasFlag(r, 524288L))
                    {
                        continue;
                    }
                    if (HasFlag(r, 1L))
                        updateCellAccordingToFlags(r,
                            3,
                            () => string.Empty,
                            () => string.Empty);

                    else
                        updateCellAccordingToFlags(r,
                            3,
                            () => 0,
                            () => 0);
                }
            }
            else
            {
                // Collected before Move, so the keys still describe the positions the properties
                // held before the shift.
                var movedProps = GetModifiedPropsPastColumn(cpsi, col);
                // The columns right of col shift left by one over all property rows of the
                // category. For example, col 4 and selCount 3 give a range of 2, so columns 5 and
                // 6 move to 4 and 5.
                var range      = 3 + selCount - col;
                _fpd.Move(fp, col + 1, fp, col, lp - fp + 1, range);
                // Each moved modified-property key is dropped at its old position and registered
                // again one column to the left, matching the shift.
                foreach (var (newRow, newCol, oldKey) in movedProps)
                {
                    RemoveModifiedProp((long) oldKey, true);
                    AddModifiedProp(newRow, newCol - 1, true);
                }
            }
        }

        public override ICalcReference GetPropReference(int r, int c)
        {
            return new CellCalcReference(_fpd, new CellExpression(r, c));
        }

        /// <summary>
        /// Returns null when the code resolves to a name that is neither a plain nor an external
        /// cell reference.
        /// </summary>
        public override ICalcReference GetPropReference(string propCode)
        {
            var cx = getCellExpression(propCode);
            if (cx is ReferenceExpression rx) return new CellCalcReference(_fpd, rx);
            if (cx is ExternalCellExpression ecx) return new CellCalcReference(_fpd, ecx);
            return null;
        }

        public override bool IsPropSheetError(object val) => IsPropSheetErrorImpl(val);

        internal static bool IsPropSheetErrorImpl(object val)
        {
            if (val == null) return false;
            return val is PropSheetCalcError || val is CalcError;
        }

        /// <summary>
        /// Reports whether the formula in (r, c) differs as text from the default formula built
        /// here. Rows without flag 34359738368 never count as overridden. The default is a
        /// reference to the cell one row below. For rows with flag 8657043456 it is IF(hidden test,
        /// hidden value, that reference). The comparison is exact string equality, so any textual
        /// difference counts as an override.
        /// </summary>
        protected override bool HasOverrideValue_wrapped(int r, int c)
        {
            if (!HasFlag(r, 34359738368L)) return false;
            string formula = GetCellFormula(r, c);
            string defaultFormula;
            if (HasFlag(r, 8657043456L))
            {
                // The hidden test reads from 3 rows below when flag 33554432 is set, and from 2
                // rows below otherwise.
                int vr = HasFlag(r, 33554432L) ? 3 : 2;
                long dt = RowDataType(r);
                // The hidden branch yields NULL() with flag 1099511627776, and otherwise the data
                // type's empty value as text.
                string caseHidden = HasFlag(r, 1099511627776L)
                    ? "NULL()"
                    : GetEmptyValue(dt, true).ToString();
                string isSuppressedFormula = PropSheetUtil.MakeIsPropHiddenFormulaExpr(r + vr, c);
                string propValFormula = PropSheetUtil.MakeCellRef(r + 1, c, false, true);

                defaultFormula = "IF(" + string.Join(",", isSuppressedFormula, caseHidden, propValFormula) + ")";
            }
            else
            {
                defaultFormula = PropSheetUtil.MakeCellRef(r + 1, c, false, true);
            }
            return formula != defaultFormula;
        }

        /// <summary>
        /// Codes starting with '[' are converted by PropSheetUtil.ConvertFormula before the lookup.
        /// The result is 0 when the name resolves to no cell reference, so that case looks the same
        /// as a property on row 0. Any exception, including the indexer failing on an empty code,
        /// is logged and rethrown.
        /// </summary>
        public override int GetCellRow(string propCode)
        {
            int retVal = 0;
            try
            {
                if (propCode[0] == '[')
                    propCode =
                        PropSheetUtil.ConvertFormula(propCode)
                                     .Trim();
                var cn = _fpd.GetCustomName(propCode);
                if (cn is ExternalCellExpression ecx) retVal = ecx.Row;
                else if (cn is ReferenceExpression rx) retVal = rx.Row;
            }
            catch(Exception ex)
            {
                Renlerio.Common.Utility.Log.WriteException(ex, $"Unable to read property {propCode}.\n\n{ex.Message}");
                throw;
            }
            return retVal;
        }

        /// <summary>
        /// Same lookup as GetCellRow, but returns the expression itself. The as-cast gives null for
        /// names that are not references.
        /// </summary>
        private FarPoint.CalcEngine.Expression getCellExpression(string propCode)
        {
            try
            {
                if (propCode[0] == '[')
                    propCode =
                        PropSheetUtil.ConvertFormula(propCode)
                                     .Trim();
                var cn = _fpd.GetCustomName(propCode);
                FarPoint.CalcEngine.Expression cex;
                if (cn is ExternalCellExpression ecx)
                    cex = ecx;
                else
                {
                    cex = cn as ReferenceExpression;
                }
                return cex;
            }
            catch (Exception ex)
            {
                Renlerio.Common.Utility.Log.WriteException(ex, $"Unable to read property {propCode}.\n\n{ex.Message}");
                throw;
            }
        }
        #endregion

        /// <summary>
        /// Strips one leading '=' if present; an empty formula comes back empty.
        /// </summary>
        public string GetFormula(int r, int c = 3)
        {
            string formula = GetCellFormula(r, c);
            return (formula.Length > 0 && formula[0] == '=') ? formula.Substring(1) : formula;
        }

        public void SetFormula(int r, string formula)
        {
            SetFormula(r, 3, formula);
        }

        public void SetFormula(int r, int c, string formula)
        {
            SetCellFormula(r, c, formula);
        }

        #region fp wrappers ...

        /// <summary>
        /// Writes an empty formula first, so that the final write sets the formula anew rather than
        /// repeating the current text.
        /// </summary>
        protected override void TriggerFormula_wrapped(int r, int c = 3)
        {
            string formula = GetFormula(r, c);
            SetFormula(r, c, string.Empty);
            SetFormula(r, c, formula);
        }

        #endregion

        /// <summary>
        /// For columns beyond 3, makes sure the sheet has c + 1 columns. If cell (r1, c) is empty,
        /// it seeds rows r1..r2 of column c by copying column c - 1. Column 3 itself is never
        /// seeded. Afterwards, every cell in that row range that holds a formula has its text and
        /// value reset.
        /// </summary>
        public override void InitCol(int c, int r1, int r2)
        {
            if (c > 3)
            {
                AllocateColumn(c + 1);
                if (_cells[r1, c].Value == null)
                {
                    _fpd.Copy(r1, c - 1, r1, c, r2 - r1 + 1, 1);
                }
            }

            for (int r = r1; r <= r2; r++)
            {
                if (!string.IsNullOrEmpty(_cells[r, c].Formula))
                {
                    _cells[r, c].ResetText();
                    _cells[r, c].ResetValue();
                }
            }
        }

        /// <summary>
        /// Clears columns 0..c-1 of row r.
        /// </summary>
        public override void ClearRow(int r, int c)
        {
            _fpd.Clear(r, 0, 1, c);
        }

        /// <summary>
        /// Copies nRows cells of column 3, starting at row r, into column cf starting at row rf,
        /// after making sure column cf exists.
        /// </summary>
        public override void InitRuleFlagCol(int r, int rf, int cf, int nRows)
        {
            AllocateColumn(cf);
            _fpd.Copy(r, 3, rf, cf, nRows, 1);
        }

        public override void LoadCalculatedRuleFlagProps(UserCategory cat)
        {
        }

        /// <summary>
        /// Walks rows 0..CategoryBottom across every column. Each cell with an expression gets a
        /// vertex and an edge to each cell that its expression references. isSameCell matches
        /// vertices by row and column index, so a cell reached several times maps to a single
        /// vertex.
        /// </summary>
        internal override Graph<Cell> BuildDependencyGraph()
        {
            Graph<Cell> graph = new Graph<Cell>(isSameCell);

            for (int r = 0; r <= CategoryBottom; r++)
            {
                for (int c = 0; c < _sheet.Columns.Count; c++)
                {
                    var expression = _sheet.GetExpression(r, c);
                    if (expression != null)
                    {
                        Cell                activeCell   = _sheet.Cells[r, c];
                        GraphVertex<Cell>   activeVertex = graph.FindOrAddVertex(activeCell);

                        var referencedCells = getReferencedCells(r, c, expression);

                        foreach(var reference in referencedCells)
                        {
                            Cell                refCell   = reference.GetCell(_sheet);
                            GraphVertex<Cell>   refVertex = graph.FindOrAddVertex(refCell);
                            graph.AddEdge(activeVertex, refVertex);
                        }
                    }
                }
            }
            return graph;
        }

        internal static bool isSameCell(Cell cell1, Cell cell2) => cell1.Row.Index == cell2.Row.Index && cell1.Column.Index == cell2.Column.Index;

        protected override object GetCellValue_wrapped(int row, int column)
        {
            // While _isBuildingConfigData is set, the read is not logged, so the reads made for a
            // config dump do not appear one by one.
            if (!_isBuildingConfigData) Spew.WriteLine(()=>$"() [{SSeriesId}] GetCellValue({row,2},{column,2}) -> {PropSheet.DebugValueStr(_cells[row, column].Value)}");
            return _cells[row, column].Value;
        }

        protected override void SetCellValue_wrapped(int row, int column, object value, bool isInitializing)
        {
            _cells[row, column].Value = value;
            if (!_isBuildingConfigData) Spew.WriteLine(() => $"() [{SSeriesId}] {(isInitializing ? "[init] " : "")}SetCellValue({row,2},{column,2}) <- {PropSheet.DebugValueStr(value)}");
        }

        /// <summary>
        /// Returns the sheet's display text, not the stored value.
        /// </summary>
        protected override string GetCellText_wrapped(int row, int column)
        {
            if (!_isBuildingConfigData) Spew.WriteLine(() => $"() [{SSeriesId}] GetCellValue({row,2},{column,2}) - Text -> {_sheet.GetText(row, column)}");
            return _sheet.GetText(row, column);
        }

        private string GetCellFormula(int row, int column)
        {
            if (!_isBuildingConfigData) Spew.WriteLine(() => $"() [{SSeriesId}] GetCellValue({row,2},{column,2}) - Formula -> {_cells[row, column].Formula}");
            return _cells[row, column].Formula;
        }

        private void SetCellFormula(int row, int column, string formula)
        {
            _cells[row, column].Formula = formula;
            if (!_isBuildingConfigData) Spew.WriteLine(() => $"() [{SSeriesId}] SetCellValue({row,2},{column,2}) - Formula <- {formula}");
        }

        public override int ColumnCount
        {
            get => _sheet.ColumnCount;
            protected set => _sheet.ColumnCount = value;
        }

        internal int GetColumnCount() => ColumnCount;

        protected override void updateCellAccordingToFlags_wrapped(
              int                               r
            , int                               c
            , System.Func<object>               rawValueFunc
            , System.Func<object>               formulaValueFunc
            , (bool clearOnHide, bool notifyEval, bool overridable) flags
        )
        {
            // For overridable rows, clear-on-hide rows get their IF tail rewritten, and all other rows
            // are overwritten directly. Without it, only rows that are neither cleared nor
            // notified on hide get a direct write.
            if (flags.overridable)
            {
                if (flags.clearOnHide)
                {
                    // With clearOnHide, the rewrite keeps everything up to the second comma and
                    // replaces the rest, which is the last IF argument.
                    SetCellFormula(r, c, RewriteFormula(GetCellFormula(r, c), formulaValueFunc, true, false));
                }
                else
                {
                    updateCellDirectly(r, c, rawValueFunc, formulaValueFunc);
                }
            }
            else
            {
                if (!(flags.clearOnHide || flags.notifyEval))
                {
                    updateCellDirectly(r, c, rawValueFunc, formulaValueFunc);
                }
                else
                {
                    // When both flags are set, RewriteFormula returns the formula unchanged, so
                    // the same text is written back.
                    SetCellFormula(r, c, RewriteFormula(GetCellFormula(r, c), formulaValueFunc, flags.clearOnHide, flags.notifyEval));
                }
            }
        }

        /// <summary>
        /// Restores a bound property to its default link to the cell one row below; unbound rows
        /// are left alone. Rows with flag 8589934592 keep their IF wrapper, and only the part after
        /// its second comma is replaced. Other rows get the bare reference as their whole formula.
        /// </summary>
        public override void ResetCalculatedProperty(int r, int c = 3)
        {
            bool isPropBound = HasFlag(r, 34359738368L);
            if (!isPropBound) return;
            bool isExpanded = HasFlag(r, 8589934592L);
            string actualRef = PropSheetUtil.MakeCellRef(r + 1, c, false, true);
            if (isExpanded)
            {
                SetCellFormula(r, c, RewriteFormula(GetCellFormula(r, c), () => actualRef, true, false));
            }
            else
            {
                SetFormula(r, c, actualRef);
            }
        }

        protected override void updateCellDirectly_wrapped(
              int                               r
            , int                               c
            , object                            val
            , System.Func<object>               formulaValue
        )
        {
            // Each branch clears the formula before writing, so no earlier formula stays on the
            // cell. An expression is attached through the data model after a placeholder value is
            // set: a boolean expression's own value, or an empty string otherwise.
            if (!(val is Expression expr))
            {
                if (!_isBuildingConfigData) Spew.WriteLine(() => $"() [{SSeriesId}] SetCellValue({r,2},{c,2}) - Direct <- {val}");
                _cells[r, c].Formula = string.Empty;
                _cells[r, c].Value = val;
            }
            else
            {
                if (!_isBuildingConfigData) Spew.WriteLine(() => $"() [{SSeriesId}] SetCellValue({r,2},{c,2}) - Direct-Expr <- {expr}");
                _cells[r, c].Formula = string.Empty;
                _cells[r, c].Value = (expr as FarPoint.CalcEngine.BooleanExpression)?.Value ?? (object)string.Empty;
                _fpd.SetExpression(r, c, expr);
            }
        }

        /// <summary>
        /// Keeps the formula up to and including its second comma (clearOnHide) or its third comma
        /// (otherwise), then appends fnValue's result and ')'. For example, IF(a,b,c) with
        /// clearOnHide has commas at 4 and 6, so "IF(a,b," plus X gives IF(a,b,X). The formula is
        /// returned unchanged when both flags are set or when the needed comma is missing and
        /// IndexOf gives -1.
        /// </summary>
        private string RewriteFormula(
              string                            formula
            , Func<object>                      fnValue
            , bool                              clearOnHide
            , bool                              notifyEval
        )
        {
            if (clearOnHide & notifyEval)
            {
                return formula;
            }
            int index = clearOnHide
                ? formula.IndexOf(',', formula.IndexOf(',') + 1)
                : formula.IndexOf(',', formula.IndexOf(',', formula.IndexOf(',') + 1) + 1);
            return index > 0 ? formula.Substring(0, index + 1) + fnValue.Invoke() + ")" : formula;
        }

        protected override IEnumerable<PositionReference> getReferencedCellsExternalReference(
              int                               baseRow
            , int                               baseCol
            , ExternalReferenceExpression       expression
        )
        {
            // Only references into this same sheet are expanded, and references to other sheets
            // yield nothing. Every cell of the referenced block is yielded relative to baseRow and
            // baseCol, so a 2-by-3 block yields 6 positions.
            if (expression.Source == _sheet)
            {
                for (int i = 0; i < expression.RowCount; i++)
                {
                    for (int j = 0; j < expression.ColumnCount; j++)
                    {
                        yield return new PositionReference(baseRow, baseCol, expression, i, j);
                    }
                }
            }
        }

        protected override IEnumerable<PositionReference> getReferencedCellsName(
              int                               baseRow
            , int                               baseCol
            , NameExpression                    expression
        )
        {
            // Resolves the name to its expression on this sheet and recurses into
            // getReferencedCells, so a named reference contributes the cells it stands for.
            return getReferencedCells(baseRow, baseCol, _sheet.GetCustomName(expression.Name));
        }

    }
}
