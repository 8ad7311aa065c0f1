// Stands for FarPoint.Web.Spread.FpSpread: the Spread workbook with its sheets, as the product uses it
// on the server: a holder of SheetViews that opens and saves Excel files (through NPOI, see ExcelFile).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FarPoint.Excel;

namespace FarPoint.Web.Spread
{
    public class FpSpread : IDisposable
    {
        /// <summary>A workbook with one empty sheet.</summary>
        public FpSpread() : this(1) { }

        /// <summary>A workbook with sheetCount empty sheets named Sheet1, Sheet2…</summary>
        public FpSpread(int sheetCount)
        {
            Sheets = new SheetViewCollection();
            for (int i = 0; i < sheetCount; i++)
                Sheets.Add(new SheetView { SheetName = "Sheet" + (i + 1) });
        }

        public SheetViewCollection Sheets { get; }

        public int ActiveSheetViewIndex { get; set; }

        public SheetView ActiveSheetView => Sheets.Count == 0 ? null : Sheets[Math.Max(0, Math.Min(ActiveSheetViewIndex, Sheets.Count - 1))];

        /// <summary>Replaces the sheets by those of an .xls or .xlsx file.</summary>
        public bool OpenExcel(string fileName, ExcelOpenFlags flags)
        {
            using (var fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                return OpenExcel(fs, flags);
        }

        /// <summary>Replaces the sheets by those of an .xls or .xlsx workbook read from the stream.</summary>
        public bool OpenExcel(Stream stream, ExcelOpenFlags flags)
        {
            var (sheets, active) = ExcelFile.Read(stream, flags);
            Sheets.Clear();
            foreach (var s in sheets) Sheets.Add(s);
            ActiveSheetViewIndex = active;
            return true;
        }

        /// <summary>Writes the sheets to a workbook file: .xlsx/.xlsm as Office Open XML, else as .xls.</summary>
        public bool SaveExcel(string fileName, ExcelSaveFlags flags)
        {
            ExcelFile.Write(Sheets.ToList(), ActiveSheetViewIndex, fileName, flags);
            return true;
        }

        /// <summary>Releases the NPOI copies the sheets still in the workbook hold, and empties it.</summary>
        public void Dispose()
        {
            foreach (var s in Sheets) s.Model.ReleaseCalc();
            Sheets.Clear();
        }
    }

    public class SheetViewCollection : IEnumerable<SheetView>
    {
        private readonly List<SheetView> _sheets = new List<SheetView>();

        public int Count => _sheets.Count;

        public SheetView this[int index] => _sheets[index];

        /// <summary>The sheet of that name (ignoring case), or null.</summary>
        public SheetView this[string name] => _sheets.FirstOrDefault(s => string.Equals(s.SheetName, name, StringComparison.OrdinalIgnoreCase));

        public void Add(SheetView sheet) => _sheets.Add(sheet ?? throw new ArgumentNullException(nameof(sheet)));

        public void Remove(SheetView sheet) => _sheets.Remove(sheet);

        public void RemoveAt(int index) => _sheets.RemoveAt(index);

        public void Clear() => _sheets.Clear();

        public IEnumerator<SheetView> GetEnumerator() => _sheets.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
