// Part of the FarPoint.Web.Spread replacement: reading and writing Excel workbooks for
// FpSpread.OpenExcel/SaveExcel through NPOI (HSSF for .xls, XSSF for .xlsx), with values, formulas,
// cached formula results and the sheets' custom names.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FarPoint.CalcEngine;
using FarPoint.Excel;
using FarPoint.Web.Spread.Model;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace FarPoint.Web.Spread
{
    internal static class ExcelFile
    {
        public static (List<SheetView> Sheets, int Active) Read(Stream stream, ExcelOpenFlags flags)
        {
            var book = WorkbookFactory.Create(stream);
            var sheets = new List<SheetView>();
            for (int i = 0; i < book.NumberOfSheets; i++)
            {
                var src = book.GetSheetAt(i);
                var sv = new SheetView { SheetName = src.SheetName };
                var model = sv.Model;
                model.AutoCalculation = false;
                int rows = src.LastRowNum + 1, cols = 0;
                for (int r = src.FirstRowNum; r <= src.LastRowNum; r++)
                {
                    var row = src.GetRow(r);
                    if (row == null) continue;
                    cols = Math.Max(cols, row.LastCellNum);
                    foreach (var cell in row.Cells)
                    {
                        if (cell.CellType == CellType.Formula)
                        {
                            var cached = readValue(cell, cell.CachedFormulaResultType);
                            if (cached != null) model.SetValue(cell.RowIndex, cell.ColumnIndex, cached);
                            model.SetFormula(cell.RowIndex, cell.ColumnIndex, cell.CellFormula);
                        }
                        else
                        {
                            var v = readValue(cell, cell.CellType);
                            if (v != null) model.SetValue(cell.RowIndex, cell.ColumnIndex, v);
                        }
                    }
                }
                model.RowCount = Math.Max(model.RowCount, rows);
                model.ColumnCount = Math.Max(model.ColumnCount, cols);
                // Names of the whole workbook and those of this sheet.
                foreach (var name in book.GetAllNames().Where(n => n.SheetIndex < 0 || n.SheetIndex == i))
                {
                    try { model.AddCustomName(name.NameName, name.RefersToFormula, 0, 0); }
                    catch (Exception) { /* a name whose formula does not parse is left out */ }
                }
                sheets.Add(sv);
            }
            bool recalc = (flags & ExcelOpenFlags.ExcelRecalculateFormula) != 0 || (flags & ExcelOpenFlags.DoNotRecalculateAfterLoad) == 0;
            if (recalc)
                foreach (var s in sheets) s.Model.Recalculate();
            foreach (var s in sheets) s.Model.AutoCalculation = true;
            return (sheets, book.NumberOfSheets == 0 ? 0 : book.ActiveSheetIndex);
        }

        private static object readValue(ICell cell, CellType type)
        {
            switch (type)
            {
                case CellType.Numeric:
                    return DateUtil.IsCellDateFormatted(cell) ? (object)DateTime.FromOADate(cell.NumericCellValue) : cell.NumericCellValue;
                case CellType.String: return cell.StringCellValue;
                case CellType.Boolean: return cell.BooleanCellValue;
                case CellType.Error: return CalcError.FromExcelCode(cell.ErrorCellValue);
                default: return null;
            }
        }

        public static void Write(List<SheetView> sheets, int active, string fileName, ExcelSaveFlags flags)
        {
            var ext = Path.GetExtension(fileName);
            IWorkbook book = string.Equals(ext, ".xlsx", StringComparison.OrdinalIgnoreCase) || string.Equals(ext, ".xlsm", StringComparison.OrdinalIgnoreCase)
                ? (IWorkbook)new XSSFWorkbook()
                : new HSSFWorkbook();
            // Of the save flags, this stub reads only SaveValuesOnly and ignores
            // SaveCustomColumnWidth, so files it writes get the default column width even with
            // that flag set; FarPoint's SaveExcel writes the sheet's custom column widths under
            // that flag.
            bool valuesOnly = (flags & ExcelSaveFlags.SaveValuesOnly) != 0;
            // Formulas may call the sheets' custom functions; the parser has to know their names.
            foreach (var s in sheets) book.AddToolPack(s.Model.Calc.UdfFinder);
            var dateStyle = book.CreateCellStyle();
            dateStyle.DataFormat = book.CreateDataFormat().GetFormat("yyyy-mm-dd hh:mm:ss");

            for (int i = 0; i < sheets.Count; i++)
            {
                var sv = sheets[i];
                var dst = book.CreateSheet(sv.SheetName);
                if (!valuesOnly)
                    foreach (var kv in sv.Model.Names)
                    {
                        try
                        {
                            var n = book.CreateName();
                            n.NameName = kv.Key;
                            n.SheetIndex = i;
                            n.RefersToFormula = kv.Value is ReferenceExpression
                                ? "'" + sv.SheetName.Replace("'", "''") + "'!" + kv.Value.ToFormula(0, 0)
                                : kv.Value.ToFormula(0, 0);
                        }
                        catch (Exception)
                        {
                            // Names Excel does not accept are not written.
                        }
                    }
                foreach (var (r, c, d) in sv.Model.EnumCells())
                {
                    var row = dst.GetRow(r) ?? dst.CreateRow(r);
                    var cell = row.CreateCell(c);
                    if (d.Formula != null && !valuesOnly)
                    {
                        try
                        {
                            cell.SetCellFormula(d.Formula);
                        }
                        catch (Exception)
                        {
                            // A formula NPOI cannot parse is written as its value.
                            row.RemoveCell(cell);
                            cell = row.CreateCell(c);
                        }
                    }
                    NpoiCalc.WriteValue(cell, d.Value);
                    if (d.Value is DateTime) cell.CellStyle = dateStyle;
                }
            }
            if (sheets.Count > 0) book.SetActiveSheet(Math.Max(0, Math.Min(active, sheets.Count - 1)));
            using (var fs = new FileStream(fileName, FileMode.Create, FileAccess.Write))
                book.Write(fs, false);
        }
    }
}
