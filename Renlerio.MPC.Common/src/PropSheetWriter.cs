/*
 * Serializes a Spread SheetView into the binary layout PropSheetReader reads. writePropSheetImpl
 * writes the header, the used-function count, the named cell references, the cell records and a
 * closing zero byte into a temporary memory stream. writePropSheet then patches the total length
 * into the first eight bytes and copies the buffer to this writer's own stream. Cell values are
 * typed through a dictionary keyed by exact runtime type, and types outside it are converted to
 * double or string.
 */
using FarPoint.Web.Spread.Model;
using FarPoint.Web.Spread;
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using Newtonsoft.Json.Linq;
using FarPoint.CalcEngine;
using System.Globalization;

namespace Renlerio.MPC.Common
{
    internal sealed class PropSheetWriter : BinaryWriter
    {
        public PropSheetWriter(Stream output, bool leaveOpen = false) : base(output, PropSheetRawFile.DefaultEncoding, leaveOpen)
        {
        }
        public void Write(PropSheet propSheet)
        {
            var sv = (SheetView)propSheet.GetSheetDirect();
            writePropSheet(sv);
        }
        internal void Write(SheetView sheet)
        {
            writePropSheet(sheet);
        }
        private void writePropSheet(SheetView sheet)
        {
            // The inner BinaryWriter uses its default UTF-8 encoding, the same encoding
            // PropSheetReader reads strings with.
            using (var ms = new MemoryStream())
            using (var bw = new BinaryWriter(ms))
            {
                writePropSheetImpl(bw, sheet);
                //  Write the total length at position 0 of the stream, then copy the buffer to this
                var len = ms.Position;
                ms.Position = 0;
                bw.Write(ms.Length);
                Write(ms.GetBuffer(), 0, (int)len);
            }
        }
        private void writePropSheetImpl(BinaryWriter bw, SheetView sheet)
        {
            writeHeader(bw, sheet);
            writeUsedFunctions(bw, sheet);
            writeCustomNames(bw, sheet);
            writeContents(bw, sheet);
            // This zero ends the reader's record loop; without it ReadContents would reach the end
            // of the stream and log an error.
            bw.Write((byte)0);
            // END
        }

        /// <summary>
        /// Writes a zero length placeholder that writePropSheet later overwrites, then the
        /// revision, the schema version and the non-empty row and column counts. The reader sizes
        /// the new sheet from these counts, and writeContents iterates the same bounds.
        /// </summary>
        private void writeHeader(BinaryWriter bw, SheetView sheet)
        {
            // Write placeholder for file total length
            bw.Write((long)0);
            // Revision at time of save
            bw.Write("9.4.0");
            // Schema version.
            bw.Write(PropSheetRawFile.SchemaVersion);
            // number of valid rows
            bw.Write(sheet.NonEmptyRowCount);
            // number of valid columns
            bw.Write((short)sheet.NonEmptyColumnCount);
        }
        /// <summary>
        /// Writes a used-function count of zero, which PropSheetReader consumes as the whole
        /// section.
        /// </summary>
        private void writeUsedFunctions(BinaryWriter bw, SheetView sheet)
        {
            var functions = getNames(((DefaultSheetDataModel)sheet.DataModel).GetCustomFunctionEnumerator());
            // Write number of used functions
            bw.Write((int)0);
        }
        private void writeCustomNames(BinaryWriter bw, SheetView sheet)
        {
            // Only names bound to a single CellExpression or ExternalCellExpression are kept, so
            // the count written next equals the number of full records that follow; other kinds of
            // custom name are left out of the file.
            var customNames = getNames(((DefaultSheetDataModel)sheet.DataModel).GetCustomNameEnumerator())
                .FindAll(n => { var e = sheet.GetCustomName(n); return e is CellExpression || e is ExternalCellExpression; });

            // number of named cells  
            bw.Write(customNames.Count);
            foreach (var nm in customNames)
            {
                // The filter above lets only the two handled kinds through, so every name written
                // is followed by its row, Int16 column and two relative flags.
                bw.Write(nm);
                // Ignore compound expressions for now; 
                // Not worrying about other names outside of CellExpressions for now
                switch (sheet.GetCustomName(nm))
                {
                    case CellExpression cx:
                        bw.Write(cx.Row);
                        bw.Write((short)cx.Column);
                        bw.Write(cx.RowRelative);
                        bw.Write(cx.ColumnRelative);
                        break;
                    case ExternalCellExpression eCx:
                        bw.Write(eCx.Row);
                        bw.Write((short)eCx.Column);
                        bw.Write(eCx.RowRelative);
                        bw.Write(eCx.ColumnRelative);
                        break;
                    default: // There are many other possible expressions (read-only, compund/functional, external etc).
                        continue;
                }
            }
        }
        private List<string> getNames(IEnumerator enumerator)
        {
            var allNames = new List<string>();
            while (enumerator.MoveNext())
            {
                var nm = (string)enumerator.Current;
                allNames.Add(nm);
            }
            return allNames;
        }

        /// <summary>
        /// Lookup is by exact runtime type, so values of types not keyed there, such as float,
        /// decimal or short, miss the dictionary and take the fallback below. The type bytes 0 to 6
        /// are the indexes of the reader's vfActions array.
        /// </summary>
        private void writeContents(BinaryWriter bw, SheetView sheet)
        {
            // Dates are stored as OLE Automation values written as double
            var vfWrite = new Dictionary<Type, Action<BinaryWriter, object>>() 
                                            { {typeof(object), (w, v) => w.Write((byte)0) }, 
                                              {typeof(string), (w, v) => { w.Write((byte)1); w.Write((string)v); } },
                                              {typeof(bool), (w, v) => { w.Write((byte)2); w.Write((bool)v); } },
                                              {typeof(DateTime), (w, v) =>  {w.Write((byte)3); w.Write(((DateTime)v).ToOADate()); } },
                                              {typeof(int), (w, v) => {w.Write((byte)4); w.Write((int)v); } },
                                              {typeof(Int64), (w, v) => {w.Write((byte)5); w.Write((Int64)v); } },
                                              {typeof(double), (w, v) => {w.Write((byte)6); w.Write((double)v); } }
                                            };
            for (int r = 0; r < sheet.NonEmptyRowCount; r++)
            {
                for (int c = 0; c < sheet.NonEmptyColumnCount; c++)
                {
                    var cl = sheet.Cells[r, c];
                    var val = cl.Value;
                    var fml = cl.Formula;
                    // Cells with neither a value nor a formula produce no record; a formula cell
                    // with a null value still gets one, with type byte 0.
                    if (null == val && string.IsNullOrEmpty(fml))
                    {
                        continue;
                    }
                    // Write cell contents:
                    //      Cell terminator, R, C,  formula exists  (T/F), Value Type (integrer),  Value (depends on Value Type) , Formula (string)
                    bw.Write((byte)1);
                    bw.Write(r);
                    bw.Write((short)c);
                    // Has a formula
                    if (string.IsNullOrEmpty(fml))
                    {
                        bw.Write((byte)CellContentType.ValueOnly);
                    }
                    else
                    {  //--- Formulas are always stored as string
                        bw.Write((byte)CellContentType.Formula);
                    }
                    // Value
                    if (!writeByteFrom(vfWrite, val, bw))
                    {
                        // Release builds skip this check; the value is then stored as a double or as
                        // its text so the record still has a type byte.
                        System.Diagnostics.Debug.Assert(false, $"Unexpected data in r,c [{r},{c}]: {val} ({val?.GetType().FullName ?? "NULL"})");
                        // The fallback keys on TypeCode, where SByte through Decimal are numeric.
                        // A decimal 2.5m or a uint 7 is stored as double 2.5 or 7.0 and reads back
                        // as double. A char 'A' or a Guid is stored as the string "A" or its text.
                        var tc = Convert.GetTypeCode(val);
                        if (tc >= TypeCode.SByte && tc <= TypeCode.Decimal)
                            vfWrite[typeof(double)](bw, Convert.ToDouble(val, CultureInfo.InvariantCulture));
                        else
                            vfWrite[typeof(string)](bw, Convert.ToString(val, CultureInfo.InvariantCulture));
                    }
                    // Formula
                    if (!string.IsNullOrEmpty(fml))
                    {
                        // The formula follows the value, in the order ReadContents reads it when
                        // the content type is Formula.
                        bw.Write(fml);
                    }
                }
            }
        }
        /// <summary>
        /// Returns false only for a non-null value whose exact type has no entry; null always
        /// writes type byte 0 and returns true.
        /// </summary>
        private static bool writeByteFrom(Dictionary<Type, Action<BinaryWriter, object>> dict, object v, BinaryWriter bw)
        {
            if (null == v)
            {
                dict[typeof(object)](bw, null);
            }
            else
            {
                if (dict.TryGetValue(v.GetType(), out Action<BinaryWriter, object> writeAction))
                {
                    writeAction(bw, v);
                }
                else
                {
                    return false;
                }
            }
            return true;
        }
    }
}
