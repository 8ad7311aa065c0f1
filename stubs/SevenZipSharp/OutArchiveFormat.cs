// Stands for SevenZipSharp's SevenZip.OutArchiveFormat (only the format Renlerio code writes).
namespace SevenZip
{
    /// <summary> The archive format a <see cref="SevenZipCompressor"/> writes. </summary>
    public enum OutArchiveFormat
    {
        /// <summary> A BZip2 stream holding one entry. </summary>
        BZip2 = 3
    }
}
