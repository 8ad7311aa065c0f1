/*
 * Base of everything stored in an archive: holds the name, stored byte position and lengths,
 * checksum bytes, flags and referenced item index. Items built in memory start with zero position
 * and lengths and no reference; items read from an archive take all of these from
 * ArchiveItemParams. Subclasses supply the descriptor and how their own payload is written and
 * read.
 */
using System;
using System.IO;

namespace Renlerio.Common.Archive
{
    public abstract class ArchiveItemBase
    {
        private readonly string _fileName;
        private readonly long _bytePos;
        private readonly int _compressedLen;
        private readonly int _decompressedLen;
        private int _refItemIndex;
        private byte[] _crc;
        private ArchiveItemFlags _flags;

        public abstract string Descriptor { get; set; }
        public abstract void WriteToStream(BinaryWriter writer);
        /// <summary>
        /// byteCount is the payload size the caller reads for this item; a subclass may ignore it.
        /// </summary>
        public abstract void ReadFromStream(BinaryReader reader, int byteCount);

        protected ArchiveItemBase()
        {
            _bytePos = 0;
            _compressedLen = 0;
            _decompressedLen = 0;
            // -1 means the item refers to no other item.
            _refItemIndex = -1;
        }

        protected ArchiveItemBase(string fileName)
            : this()
        {
            _fileName = fileName;
        }

        /// <summary>
        /// Does not chain to the parameterless constructor, so every value, including RefItemIndex,
        /// comes from ctorParams.
        /// </summary>
        protected ArchiveItemBase(ArchiveItemParams ctorParams)
        {
            _fileName = ctorParams.FileName;
            _bytePos = ctorParams.BytePos;
            _compressedLen = ctorParams.CompressedLen;
            _decompressedLen = ctorParams.DecompressedLen;

            _flags = ctorParams.Flags;
            _refItemIndex = ctorParams.RefItemIndex;

            // Stores the reference to the params' array; no copy is made here.
            _crc = ctorParams.GetCRC();
        }

        internal byte[] GetCRC()
        {
            return _crc;
        }

        internal void SetCRC(byte[] crc)
        {
            _crc = crc;
        }

        #region [  Properties  ]

        internal long BytePos => _bytePos;

        internal int CompressedLen => _compressedLen;

        internal int DecompressedLen => _decompressedLen;

        protected internal ArchiveItemFlags Flags { get => _flags; set => _flags = value; }

        protected internal int RefItemIndex { get => _refItemIndex; set => _refItemIndex = value; }

        public string FileName => _fileName;

        #endregion
    }
}
