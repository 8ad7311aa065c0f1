/*
 * Supports reading and writing PropSheet spreadsheets built on the FarPoint Spread model.
 * PropSheetRowInfo describes a sheet row by category and property, and CellCalcReference adapts a
 * local or external reference expression so the calc engine reads cell values from a
 * DefaultSheetDataModel. PropSheetUtil builds A1-style references from zero-based row and column
 * indexes. It loads and saves a PropSheet either as Excel through a short-lived FpSpread workbook,
 * or as a zip archive holding one ".bin" entry named after the file. It also reformats formula
 * text and converts property values to double, with the caller supplying the error test.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Resources;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.UI.WebControls;
using FarPoint.CalcEngine;
using FarPoint.Excel;
using FarPoint.Web.Spread;
using FarPoint.Web.Spread.Model;
using Renlerio.Common.Utility;
using Renlerio.MPC.Common.Utility;
using Newtonsoft.Json;

namespace Renlerio.MPC.Common
{
    [DebuggerDisplay("{CatId}.{PropId} [{OtherInfo}]")]
    public sealed class PropSheetRowInfo
    {
        public string CatId { get; set; }
        public string PropId { get; set; }
        public int Row { get; set; }
        public string OtherInfo { get; set; }
        public bool IsActualCalcRow { get; set; }

        public string ToDisplayString()
        {
            // PropId null gives "A.[x]" for CatId "A" and OtherInfo "x"; OtherInfo null gives
            // "A.P"; both set gives "A.P [x]".
            return CatId + "." + (PropId == null ? "[" + OtherInfo + "]" : (OtherInfo == null ? PropId : PropId + " [" + OtherInfo + "]"));
        }
    }

    [DebuggerDisplay("({Row}+{RowCount}, {Column}+{ColumnCount})")]
    internal class CellCalcReference : CalcReference, PropSheetAbstractions.ICalcReference
    {
        readonly DefaultSheetDataModel _dataModel;
        readonly ReferenceExpression _refExpression;
        readonly ExternalReferenceExpression _extRefExpression;

        /// <summary>
        /// Each constructor sets exactly one of the two expressions, so these dimensions forward to
        /// whichever is non-null, checking the local expression first.
        /// </summary>
        public override int Column => _refExpression?.Column ?? _extRefExpression.Column;
        public override int ColumnCount => _refExpression?.ColumnCount ?? _extRefExpression.ColumnCount;
        public override int Row => _refExpression?.Row ?? _extRefExpression.Row;
        public override int RowCount => _refExpression?.RowCount ?? _extRefExpression.RowCount;

        /// <summary>
        /// Neither constructor sets this, so it does not follow from which expression type was
        /// supplied.
        /// </summary>
        public bool IsExternal { get; set; }
        public ICalcReferenceInfo Info { get; set; }

        public CellCalcReference(DefaultSheetDataModel model, ReferenceExpression refExpression)
        {
            _dataModel = model;
            _refExpression = refExpression;
        }
        public CellCalcReference(DefaultSheetDataModel model, ExternalReferenceExpression extRefExpression)
        {
            _dataModel = model;
            _extRefExpression = extRefExpression;
        }
        /// <summary>
        /// Reads the requested row and column directly from the data model, without offsetting by
        /// this reference's Row or Column.
        /// </summary>
        public override object GetValue(int row, int column) => _dataModel.GetValue(row, column);
        public override CalcReference GetSource() => throw new NotSupportedException();
        public override bool IsSubtotal(int row, int column) => false;
    }

    internal sealed class ExternalCalcReferenceInfo : ICalcReferenceInfo
    {
        public int ParentSalesCodeRow { get; set; }
    }

    internal static class PropSheetUtil
    {
        /// <summary>
        /// Rows are zero-based and rendered one higher, so r=0, c=2 with absolute set gives "$C$1".
        /// </summary>
        public static string MakeCellRef(int r, int c, bool absolute)
        {
            string sc = MakeColRef(c);
            return MakeCellRef(r, sc, absolute);
        }

        public static string MakeCellRef(int r, int c, bool colAbsolute, bool rowAbsolute)
        {
            string sc = MakeColRef(c);
            return MakeCellRef(r, sc, colAbsolute, rowAbsolute);
        }

        public static string MakeCellRef(int r, char c, bool absolute)
        {
            return MakeCellRef(r, c.ToString(CultureInfo.InvariantCulture), absolute);
        }

        public static string MakeCellRef(int r, string sc, bool absolute)
        {
            return absolute ?
                "$" + sc + "$" + (r + 1).ToString(CultureInfo.InvariantCulture) :
                sc + (r + 1);
        }

        public static string MakeCellRef(int r, string sc, bool colAbsolute, bool rowAbsolute)
        {
            return (colAbsolute ? "$" : string.Empty) + sc +
                (rowAbsolute ? "$" : string.Empty) + (r + 1).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Converts a zero-based column index to letters: below 26 a single letter, below 702 (26
        /// single plus 676 double letters) two letters. For example c=26 gives floor(26/26)+64='A'
        /// and 0+65='A', so "AA"; c=701 gives "ZZ".
        /// </summary>
        public static string MakeColRef(int c)
        {
            if (c < 26)
                return ((char)(c + 65)).ToString(CultureInfo.InvariantCulture);

            if (c < 702)
                return ((char)((ushort)Math.Floor(c / 26d) + 64)).ToString(CultureInfo.InvariantCulture) +
                       ((char)(c % 26 + 65)).ToString(CultureInfo.InvariantCulture);

            return makeColRefExt(c);
        }

        /// <summary>
        /// Bijective base-26 loop: each pass prepends the letter for c%26, then moves to
        /// floor(c/26)-1. For c=702: 'A', c=26; 'A', c=0; final 'A', giving "AAA".
        /// </summary>
        static string makeColRefExt(int c)
        {
            string s = string.Empty;
            for (; c > 25; c = (int)Math.Floor(c / 26d) - 1)
            {
                s = ((char)(c % 26 + 65)) + s;
            }
            s = ((char)(c + 65)) + s;
            return s;
        }

        /// <summary>
        /// Builds a single-row absolute range, so r=4 with "B" and "D" gives "$B$5:$D$5"; a null
        /// sc2 yields just the first cell.
        /// </summary>
        public static string MakeCellRef(int r, string sc1, string sc2)
        {
            return sc2 != null
                       ? MakeCellRef(r, sc1, true) + ":" + MakeCellRef(r, sc2, true)
                       : MakeCellRef(r, sc1, true);
        }

        /// <summary>
        /// Produces a relative equality test against 1, e.g. r=0, c=1 gives "B1=1".
        /// </summary>
        public static string MakeIsPropHiddenFormulaExpr(int r, int c)
        {
            return string.Format("{0}={1}",
                MakeCellRef(r, c, false),
                1);
        }

        internal static PropSheet OpenExcel(string fileName)
        {
            SheetView sv;

            using (FpSpread workbook = new FpSpread())
            {
                // Be sure to open the ExcelRecalculateFormula flag to help insure that external references work
                workbook.OpenExcel(fileName, ExcelOpenFlags.ExcelRecalculateFormula);
                // The first sheet is detached from the workbook before the workbook is disposed; a
                // failure while removing it is rethrown with the original exception as the inner
                // exception.
                sv = workbook.Sheets[0];
                try
                {
                    workbook.Sheets.RemoveAt(0);
                }
                catch (Exception e)
                {
                    throw new Exception($"Unable to open {nameof(PropSheet)}", e);
                }
            }

            return PropSheet.FromSheetDirect(sv);
        }

        internal static bool SaveExcel(PropSheet propSheet, string fileName, bool emitFormulas = true)
        {
            var sv = propSheet.GetSheetDirect();

            bool success;
            using (FpSpread workbook = new FpSpread(0)) // don't add initial sheet
            {
                // This setting is left false on the caller's sheet after saving.
                sv.AutoCalculation = false; // We deal with recalculations through our own event handling
                
                // The sheet is only lent to the temporary workbook and is removed again before
                // disposal.
                workbook.Sheets.Add(sv);
                var excelSaveFlags = ExcelSaveFlags.SaveCustomColumnWidth;
                // Without formulas, SaveValuesOnly writes the computed cell values instead.
                if (!emitFormulas) excelSaveFlags |= ExcelSaveFlags.SaveValuesOnly;
                success = workbook.SaveExcel(fileName, excelSaveFlags);
                workbook.Sheets.Remove(sv);
            }
            return success;
        }

        internal static PropSheet Open(string fileName)
        {
            PropSheet ps;

            using (FileStream fs = new FileStream(fileName, FileMode.Open))
            {
                using (ZipArchive ar = new ZipArchive(fs, ZipArchiveMode.Read))
                {
                    // The entry name mirrors Save, so "model.fps" reads "model.bin"; if no such
                    // entry exists, GetEntry returns null and the Open call on it throws.
                    ZipArchiveEntry ze = ar.GetEntry(Path.GetFileNameWithoutExtension(fileName) + ".bin");

                    using (Stream s = ze.Open())
                    {
                        ps = openNativeImpl(s, false);
                    }
                }
            }

            return ps;
        }
        /// <summary>
        /// leaveOpen decides whether the reader closes the caller's stream when it is disposed.
        /// </summary>
        internal static PropSheet Open(Stream input, bool leaveOpen = false)
        {
            return openNativeImpl(input, leaveOpen);
        }
        static PropSheet openNativeImpl(Stream input, bool leaveOpen)
        {
            PropSheet ps;
            using (PropSheetReader br = new PropSheetReader(input, leaveOpen))
            {
                ps = br.ReadPropSheet(false);
            }
            return ps;
        }

        internal static bool Save(PropSheet propSheet, string fileName)
        {
            // Returns false without touching the file system for a null sheet or empty name;
            // otherwise FileMode.Create overwrites any existing file.
            if (propSheet == null || string.IsNullOrEmpty(fileName)) return false;

            bool success;

            using (FileStream fs = new FileStream(fileName, FileMode.Create))
            {
                using (ZipArchive ar = new ZipArchive(fs, ZipArchiveMode.Create))
                {
                    ZipArchiveEntry ze = ar.CreateEntry(Path.GetFileNameWithoutExtension(fileName) + ".bin");

                    using (Stream s = ze.Open())
                    {
                        success = saveNativeImpl(s, propSheet, false);
                    }
                }
            }
            return success;
        }
        internal static bool Save(PropSheet propSheet, Stream output, bool leaveOpen = false)
        {
            // Unlike the file overload, a null stream throws here, and a null sheet is passed on
            // to the writer unchecked.
            if (output == null) throw new ArgumentNullException(nameof(output), "Output stream may not be NULL.");

            bool success = saveNativeImpl(output, propSheet, leaveOpen);
            return success;
        }
        static bool saveNativeImpl(Stream output, PropSheet fps, bool leaveOpen)
        {
            using (PropSheetWriter bin = new PropSheetWriter(output, leaveOpen))
            {
                bin.Write(fps);
                bin.Flush();
            }
            // Returns true whenever writing completes; failures surface only as exceptions from
            // the writer.
            return true;
        }


        /// <summary>
        /// Single pass tracking quote state: outside quotes, brackets become underscores and '('
        /// and ',' are padded with spaces. "SUM(A1,B1)" becomes "SUM ( A1 , B1)", and "[a-b]"
        /// becomes "_a_b_ ". A '(' or ',' as the last character makes f[p+1] throw.
        /// </summary>
        public static string ConvertFormula(string f)
        {
            // Convert reference tokens into PropSheet representations
            StringBuilder sb = new StringBuilder();

            char c;
            char quote = 'x';
            char prevC = ' ';
            bool inQuote = false;
            bool inBracket = false;
            for (int p = 0; p < f.Length; p++)
            {
                c = f[p];
                string sc = c.ToString(CultureInfo.InvariantCulture);
                bool skip = false;

                if (c == '"' || c == '\'') // Toggle Quotes
                {
                    if (!inQuote)
                    {
                        inQuote = true;
                        // Remembers which quote opened, so an apostrophe inside double quotes, or
                        // the reverse, does not end the quoted run.
                        quote = c;
                    }
                    else if (c == quote) // only close it if the closing quote is the same
                    {
                        inQuote = false;
                    }
                }
                if (!inQuote)
                {
                    if (c == '[')
                    {
                        inBracket = true;
                        sc = prevC != ' ' ? " _" : "_";
                    }
                    if (c == ']')
                    {
                        inBracket = false;
                        sc = "_ ";
                    }
                    if (c == '(' || c == ',')
                    {
                        if (' ' != prevC) sc = " " + sc;
                        if (f[p + 1] != ' ') sc += " ";
                    }
                    // Skip repeated spaces outside quotes
                    if (c == ' ' && prevC == ' ') { skip = true; }
                }
                // Applies whenever inBracket is set, even inside quotes, because bracket state is
                // not reset by quoting.
                if (c == '-' & inBracket) sc = "_"; // Replace any negs inside brackets

                // prevC holds the source character, not the padded text, so spacing and
                // duplicate-space decisions look at the input.
                prevC = c;
                if (!skip) sb.Append(sc);
            }
            return sb.ToString();
        }

        public static string ConvertFormulaTokens(string f)
        {
            // Matches a "[@...]" or "[&...]" token that follows '(' or ',' and optional
            // whitespace; "SUM(  [@abc])" matches "(  [@abc]".
            return Regex.Replace(f, @"[,(]\s*(?'TOKEN'[[][@&][^]]+[]])", convertFormulaTokensReplacer, RegexOptions.Singleline);
        }
        /// <summary>
        /// Leaves the match unchanged when the token cannot be parsed, parses to null, or has the
        /// default token type.
        /// </summary>
        static string convertFormulaTokensReplacer(Match match)
        {
            string replacementText = null;

            // generate a replacement formula, if possible
            Group tokenGroup = match.Groups["TOKEN"];
            string tokenRef = tokenGroup.Value;
            if (!string.IsNullOrEmpty(tokenRef))
            {
                FormulaTokenBase token = FormulaTokenBase.Parse(tokenRef);
                if (token != null)
                {
                    if (token.Type != default(FormulaTokenType))
                        replacementText = token.GetPropSheetText();
                }
            }

            // if replacement formula was generated, do it
            if (replacementText != null)
            {
                string origMatchText = match.ToString();
                // Group indexes are absolute in the input, so they are made relative to the match:
                // a match at 10 with its token at 12 and length 4 splices positions 2 to 6.
                int tokenInMatchStart = tokenGroup.Index - match.Index;
                int tokenInMatchEnd = tokenInMatchStart + tokenGroup.Length;

                return origMatchText.Substring(0, tokenInMatchStart) +
                    replacementText +
                    origMatchText.Substring(tokenInMatchEnd);
            }
            else
                return match.ToString();
        }

        /// <summary>
        /// The three entry points differ only in which predicate recognises a sheet error value.
        /// </summary>
        public static bool TryConvPropValueToDouble(object value, out double result, IPropSheetCalc propSheet) =>
            tryConvPropValueToDouble(value, out result, propSheet.IsPropSheetError);
        public static bool TryConvPropValueToDouble_FarPoint(object value, out double result) =>
            tryConvPropValueToDouble(value, out result, PropSheetFarPoint.IsPropSheetErrorImpl);
        public static bool TryConvPropValueToDouble_CalcEngine(object value, out double result) =>
            tryConvPropValueToDouble(value, out result, PropSheetCalcEngine.IsPropSheetErrorImpl);

        private static bool tryConvPropValueToDouble(object value, out double result, Func<object, bool> isPropSheetErrorFunc)
        {
            bool success;
            // Null and error values report failure with result 0.
            if (value == null || isPropSheetErrorFunc(value))
            {
                result = 0;
                success = false;
            }
            else if (value is double valueRealD)
            {
                result = valueRealD;
                success = true;
            }
            else
            {
                try
                {
                    // Going through decimal means strings parse in the current culture and
                    // booleans become 1 or 0; values outside decimal range, such as a float of
                    // 1e30, throw and are reported as failure.
                    result = (double)Convert.ToDecimal(value);
                    success = true;
                }
                catch (Exception)
                {
                    result = 0;
                    success = false;
                }
            }
            return success;
        }
    }
}
