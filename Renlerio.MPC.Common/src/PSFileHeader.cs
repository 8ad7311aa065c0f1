/*
 * Header fields of a file: total byte length, versions, and row and column counts.
 */
namespace Renlerio.MPC.Common
{
    internal struct PSFileHeader
    {
        public long TotalByteLength;
        public string Version;
        public string SchemaVersion;
        public int RowCount;
        public short ColCount;
    }
}
