// Stands for FarPoint.Excel's ExcelOpenFlags and ExcelSaveFlags: the options of FpSpread.OpenExcel
// and FpSpread.SaveExcel (members as 001's callers use them).
using System;

namespace FarPoint.Excel
{
    /// <summary>How a workbook file is read into sheets.</summary>
    [Flags]
    public enum ExcelOpenFlags
    {
        NoFlagsSet = 0,
        /// <summary>Cells keep the formula results stored in the file; nothing is recalculated.</summary>
        DoNotRecalculateAfterLoad = 1,
        /// <summary>Every formula is recalculated after the load, whatever results the file stored.</summary>
        ExcelRecalculateFormula = 2,
    }

    /// <summary>How sheets are written to a workbook file.</summary>
    [Flags]
    public enum ExcelSaveFlags
    {
        NoFlagsSet = 0,
        /// <summary>Column widths set on the sheet are written to the file (sheets of this replacement keep
        /// no widths, so files get the default width).</summary>
        SaveCustomColumnWidth = 1,
        /// <summary>Only the computed values are written, no formulas.</summary>
        SaveValuesOnly = 2,
    }
}
