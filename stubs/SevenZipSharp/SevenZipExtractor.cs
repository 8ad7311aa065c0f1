// Stands for SevenZipSharp's SevenZip.SevenZipExtractor: reads the single entry of a BZip2 archive
// with SharpZipLib instead of the native 7z library.
using System;
using System.IO;
using ICSharpCode.SharpZipLib.BZip2;

namespace SevenZip
{
    public sealed class SevenZipExtractor
    {
        private readonly Stream _archiveStream;

        public SevenZipExtractor(Stream archiveStream)
        {
            _archiveStream = archiveStream ?? throw new ArgumentNullException(nameof(archiveStream));
        }

        /// <summary>
        /// Writes entry <paramref name="index"/> to the stream. A BZip2 archive holds one entry, so
        /// only index 0 exists.
        /// </summary>
        public void ExtractFile(int index, Stream stream)
        {
            if (index != 0) throw new ArgumentOutOfRangeException(nameof(index), "A BZip2 archive holds one entry only.");
            using (var bzip = new BZip2InputStream(_archiveStream) { IsStreamOwner = false })
                bzip.CopyTo(stream);
        }
    }
}
