/*
 * Holds one PropSheet binary image in memory, loaded from a zip entry, and turns it into a Spread
 * SheetView on demand. The constructor parses the header, the used-function count and the named
 * ranges once and records the offset where cell records begin. Each later GetSheet call opens a
 * fresh read-only stream over the same bytes, jumps to that offset and reads only the cell
 * contents. Every stream handed out by GetStream shares the one raw byte array.
 */
using Renlerio.Core.Utility;
using FarPoint.CalcEngine;
using FarPoint.Web.Spread;
using FarPoint.Web.Spread.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace Renlerio.MPC.Common
{
    internal sealed class PropSheetRawFile
    {
        private readonly byte[] _rawData;
        private PSFileHeader _header;
        private readonly PSFileNamedSet<string> _usedFunctions;
        private readonly PSFileNamedSet<PSNamedRange> _namedRanges;
        /// <summary>
        /// Offset of the first cell record, just past the named ranges; GetSheet jumps here to skip
        /// the prefix the constructor already parsed.
        /// </summary>
        private readonly long _posDataStart;

        public static readonly string SchemaVersion = "1.0";
        public static readonly Encoding DefaultEncoding = Encoding.UTF8;

        private PropSheetRawFile(string fileName, byte[] data)
        {
            _rawData = data ?? throw new ArgumentNullException("data", "Invalid PropSheetFile; data cannot be NULL.");
            FileName = fileName;

            //--- Read up to start of cell contents
            using (var ms = GetStream())
            using (var rdr = new PropSheetReader(ms))
            {
                _header = rdr.ReadHeader();
                _usedFunctions = rdr.ReadUsedFunctions(ref _header);
                _namedRanges = rdr.ReadNamedRanges(ref _header);
                _posDataStart = ms.Position;
            }
        }

        internal static PropSheetRawFile LoadFromFile(string fileName)
        {
            var perfMeasure = PerfMeasure.MeasureWrap.StartNew($"{nameof(PropSheetRawFile)}.{nameof(LoadFromFile)}", Renlerio.Common.Configuration.WebConfiguratorSettings.PerfMeasureForceGarbageCollection);
            try
            {
                using (var fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                using (var arch = new ZipArchive(fs, ZipArchiveMode.Read))
                {
                    string entryName = $"{Path.GetFileNameWithoutExtension(fileName)}.bin";
                    var ze = arch.Entries.FirstOrDefault(e => e.Name.AreEqual(entryName));
                    if (ze == null)
                    {
                        // Check for "_pre" version
                        var modifiedEntryName = entryName.IndexOf('_');
                        if (modifiedEntryName > 0)
                        {
                            // Inserts the marker before the first underscore, so template_12.bin
                            // becomes template_pre_12.bin; a name with no underscore, or one that
                            // starts with it, gets no second lookup.
                            var preEntryName = entryName.Insert(modifiedEntryName, "_pre");
                            ze = arch.Entries.FirstOrDefault(e => e.Name.AreEqual(preEntryName));
                        }
                    }
                    if (ze == null)
                    {
                        throw new Exception($"Entry not found: {entryName}");
                    }
                    using (var sr = ze.Open())
                    using (var br = new BinaryReader(sr, DefaultEncoding))              // <-- from template_<ver>.psp, there must exist an entry named 'template_<ver>'

                    {
                        // ZipArchiveEntry.Length is the uncompressed size, so the whole entry is
                        // read into one array; the cast to int limits an entry to int.MaxValue
                        // bytes.
                        var data = br.ReadBytes((int)ze.Length); // ze.Length <- length of {template_<ver>}.bin
                        var pf = new PropSheetRawFile(fileName, data);
                        perfMeasure?.End();
                        return pf;
                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure is rethrown wrapped in this message, with the cause as the inner
                // exception: a missing file, a bad archive, a missing entry or a malformed header.
                throw new Exception("Unable to open PropSheet file.", ex);
            }
        }

        public string FileName { get; }

        /// <summary>
        /// With forReadOnlyUsage true, named ranges are not registered and ReadContents skips
        /// formulas, leaving only the stored values.
        /// </summary>
        internal SheetView GetSheet(bool forReadOnlyUsage = false)
        {
            var perfMeasure = PerfMeasure.MeasureWrap.StartNew($"{nameof(PropSheetRawFile)}.{nameof(GetSheet)}", Renlerio.Common.Configuration.WebConfiguratorSettings.PerfMeasureForceGarbageCollection);
            using (var rawStream = GetStream())
            using (var rdr = new PropSheetReader(rawStream))
            {
                var sheet = PropSheet.CreateSheet(_header.RowCount, _header.ColCount);
                var sheetmodel = (DefaultSheetDataModel)sheet.DataModel;
                if (!forReadOnlyUsage)
                {
                    foreach (var nr in _namedRanges.Items)
                    {
                        sheetmodel.AddCustomName(nr.Name, nr.CreateCellExpression());
                    }
                }
                // This reader has not consumed the header; setting the position to the saved
                // offset goes straight to the cell records.
                rawStream.Position = _posDataStart;
                rdr.ReadContents(ref _header, sheet, forReadOnlyUsage);
                perfMeasure?.End();
                return sheet;
            }
        }

        public MemoryStream GetStream()
        {
            // The stream wraps _rawData without copying and is not writable, so each caller gets
            // an independent position over the same bytes.
            var ms = new MemoryStream(_rawData, false);
            return ms;
        }

        internal byte[] GetRawData(bool clone)
        {
            byte[] data;
            // With clone false the caller receives the array this instance reads from, so any
            // change to it alters what later GetStream and GetSheet calls see.
            if (clone)
            {
                data = new byte[_rawData.Length];
                Array.Copy(_rawData, data, _rawData.Length);
            }
            else
            {
                data = _rawData;
            }
            return data;
        }

        public IEnumerable<string> EnumFunctions()
        {
            yield break;
        }
    }
}
