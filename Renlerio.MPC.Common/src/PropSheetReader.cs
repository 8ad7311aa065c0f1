/*
 * Reads the PropSheet binary layout with UTF-8 strings. The layout is a header (total length,
 * version, schema version, row and column counts), a used-function count, the named ranges, and
 * then cell records until a zero byte. ReadSheetView consumes all of it in order and builds a
 * sheet in one pass. PropSheetRawFile instead calls ReadHeader, ReadUsedFunctions and
 * ReadNamedRanges once, then later calls ReadContents alone from the saved offset. Sections must
 * be read in the order they were written, since nothing marks where one ends.
 */
using FarPoint.CalcEngine;
using FarPoint.Web.Spread;
using FarPoint.Web.Spread.Model;
using System;
using System.IO;

namespace Renlerio.MPC.Common
{
    internal sealed class PropSheetReader : BinaryReader
    {
        public PropSheetReader(Stream input, bool leaveOpen = false) : base(input, PropSheetRawFile.DefaultEncoding, leaveOpen)
        {
        }

        public PropSheet ReadPropSheet(bool forReadOnlyUsage = false)
        {
            var sv = ReadSheetView(forReadOnlyUsage);
            return PropSheet.FromSheetDirect(sv);
        }

        internal SheetView ReadSheetView(bool forReadOnlyUsage = false)
        {
            var ph = ReadHeader();
            var sv = PropSheet.CreateSheet(ph.RowCount, ph.ColCount);
            readUsedFunctions(ref ph, sv); // NOTE: Only skips the used-function count; kept in place to retain the order of file reading.
            readNamedRanges(sv, forReadOnlyUsage);
            ReadContents(ref ph, sv, forReadOnlyUsage);
            return sv;
        }

        /// <summary>
        /// Given a stream positioned at the beginning of a PropSheet (which must have Seek support),
        /// get the length of the PropSheet binary stream data.
        /// </summary>
        /// <returns>The length in bytes of the PropSheet in the current stream.</returns>
        public long PeekPropSheetLength()
        {
            if (!BaseStream.CanSeek) throw new InvalidOperationException("Underlying stream does not support seeking; the PropSheet length cannot be determined without advancing the current position in the stream.");
            // Reads the leading 64-bit total length and steps back eight bytes, so a following
            // ReadHeader still starts at the same place; the length counts the whole PropSheet,
            // including these eight bytes and the final zero byte.
            long len = this.ReadInt64();
            BaseStream.Position = BaseStream.Position - sizeof(long);
            return len;
        }

        internal PSFileHeader ReadHeader()
        {
            // Field order and widths must match PropSheetWriter.writeHeader: an Int64, two
            // length-prefixed strings, Int32 rows and Int16 columns.
            var ph = new PSFileHeader()
            {
                TotalByteLength = this.ReadInt64(),             // PS file total byte count
                Version = this.ReadString(),                    // Version when file was created
                SchemaVersion = this.ReadString(),              // Schema version
                RowCount = this.ReadInt32(),
                ColCount = this.ReadInt16()
            };
            return ph;
        }

        private void readUsedFunctions(ref PSFileHeader header, SheetView sheet)
        {
            // the number of used functions (equates to string collection to be read directly below).
            var count = this.ReadInt32();
        }
        internal PSFileNamedSet<string> ReadUsedFunctions(ref PSFileHeader header)
        {
            // Only the count is consumed; the returned set holds that many empty slots and no
            // names are read. PropSheetWriter always writes zero here, so for its output the set
            // is empty and the next read starts at the named ranges.
            var count = this.ReadInt32();
            var functions = new string[count];
            return new PSFileNamedSet<string>(functions);
        }

        private void readNamedRanges(SheetView sheet, bool forReadOnlyUsage)
        {
            var model = (DefaultSheetDataModel)sheet.DataModel;
            var count = this.ReadInt32();              // number of named ranges in the file
            for (int i = 0; i < count; i++)
            {
                var nm = this.ReadString();              // Name, R, Col 
                var r = this.ReadInt32();
                var c = this.ReadInt16();
                var rr = this.ReadBoolean();
                var cr = this.ReadBoolean();
                // In read-only use all five fields are still read so the stream stays aligned, but
                // the name is not registered on the sheet.
                if (!forReadOnlyUsage)
                {
                    model.AddCustomName(nm, new CellExpression(r, c, rr, cr));
                }
            }
        }
        internal PSFileNamedSet<PSNamedRange> ReadNamedRanges(ref PSFileHeader header)
        {
            var count = this.ReadInt32();              // number of named ranges in the file
            var namedRanges = new PSNamedRange[count];
            for (int i = 0; i < count; i++)
            {
                var nm = this.ReadString();                 // Name, Row, Col, RowRelative, ColRelative 
                var r = this.ReadInt32();
                var c = this.ReadInt16();
                var rr = this.ReadBoolean();
                var cr = this.ReadBoolean();
                var rngItem = new PSNamedRange()
                {
                    Name = nm,
                    Row = r,
                    Col = c,
                    RowRelative = rr,
                    ColRelative = cr,
                };
                namedRanges[i] = rngItem;
            }
            return new PSFileNamedSet<PSNamedRange>(namedRanges);
        }

        /// <summary>
        /// The vfActions position is the value-type byte PropSheetWriter writes: 0 null, 1 string,
        /// 2 bool, 3 date, 4 Int32, 5 Int64, 6 double. An index above 6 throws, which the catch
        /// below logs. Dates are stored as OLE Automation doubles and come back with Kind Utc,
        /// whatever kind they had when written.
        /// </summary>
        internal void ReadContents(ref PSFileHeader header, SheetView sheet, bool forReadOnlyUsage = false)
        {
            // Value readers indexed by the stored value type.
            var vfActions = new Func<object>[]
            {
                () => null,
                () => this.ReadString(),
                () => this.ReadBoolean(),
                () => DateTime.SpecifyKind(DateTime.FromOADate(this.ReadDouble()), DateTimeKind.Utc),
                () => this.ReadInt32(),
                () => this.ReadInt64(),
                () => this.ReadDouble()
            };
            try
            {
                // Enumerate rows until terminator=0
                while (true)
                {
                    // Each record starts with a byte: 0 ends the contents and 1 introduces a cell
                    // record.
                    var terminator = this.ReadByte();
                    if (terminator == 0)
                    {
                        // end of rows
                        break;
                    }
                    else if (1 == terminator)
                    {
                        var r = this.ReadInt32();
                        var c = this.ReadInt16();
                        var ct = (CellContentType)this.ReadByte();
                        var vfindex = this.ReadByte();
                        var val = vfActions[vfindex]();
                        // Type 0 yields null and no SetValue call, which is how a formula cell
                        // saved without a value is restored.
                        if ( val != null) sheet.SetValue(r, c, val);
                        // The formula string follows the value, so it is read even in read-only
                        // use to keep the next record aligned.
                        if (CellContentType.Formula == ct)
                        {
                            if (forReadOnlyUsage)
                            {
                                this.ReadString();// formula
                            }
                            else
                            {
                                var fstr = this.ReadString();
                                sheet.SetFormula(r, c, fstr);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A read error ends parsing without rethrowing; cells already set stay on the
                // sheet, so the caller gets a partial sheet with only the log entry as a signal.
                Renlerio.Common.Utility.Log.WriteException(ex, "Error parsing PropSheet binary content.");
            }
        }
    }
}
