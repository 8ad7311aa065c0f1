// Stands for SevenZipSharp's SevenZip.SevenZipCompressor: compresses a stream to BZip2 with
// SharpZipLib instead of the native 7z library.
using System.IO;
using ICSharpCode.SharpZipLib.BZip2;

namespace SevenZip
{
    public class SevenZipCompressor
    {
        public OutArchiveFormat ArchiveFormat { get; set; } = OutArchiveFormat.BZip2;

        /// <summary> Compresses the rest of inStream into outStream, which is left open. </summary>
        public void CompressStream(Stream inStream, Stream outStream)
        {
            using (var bzip = new BZip2OutputStream(outStream) { IsStreamOwner = false })
                inStream.CopyTo(bzip);
        }
    }
}
