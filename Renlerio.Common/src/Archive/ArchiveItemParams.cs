/*
 * Carries an item's stored attributes from a read header into the item constructors. Setters are
 * internal, so callers outside the assembly can only read it. RefItemIndex starts at -1, meaning
 * no referenced item.
 */
namespace Renlerio.Common.Archive
{
    public sealed class ArchiveItemParams
    {
        /// <summary>
        /// Defaults to -1 so params that never set it give an item with no reference.
        /// </summary>
        private int _refItemIndex = -1;

        private string _fileName;
        private string _descriptor;
        private string _typeName;

        private long _bytePos;
        private int _compressedLen;
        private int _decompressedLen;
        private byte[] _crc;

        private ArchiveItemFlags _flags;

        #region [  Properties  ]

        public string FileName { get => _fileName; internal set => _fileName = value; }

        public string TypeName { internal set => _typeName = value; get => _typeName; }

        public string Descriptor { get => _descriptor; internal set => _descriptor = value; }

        public long BytePos { get => _bytePos; internal set => _bytePos = value; }

        public ArchiveItemFlags Flags { get => _flags; internal set => _flags = value; }

        public int RefItemIndex { get => _refItemIndex; internal set => _refItemIndex = value; }

        public int CompressedLen { get => _compressedLen; internal set => _compressedLen = value; }

        public int DecompressedLen { get => _decompressedLen; internal set => _decompressedLen = value; }


        /// <summary>
        /// Returns the stored array itself; ArchiveItemBase keeps this same reference.
        /// </summary>
        public byte[] GetCRC()
        {
            return _crc;
        }

        internal void SetCRC(byte[] crc)
        {
            _crc = crc;
        }

        #endregion
    }
}
