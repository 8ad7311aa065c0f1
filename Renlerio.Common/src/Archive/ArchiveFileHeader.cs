/*
 * Holds an archive's version, compression, identifier and flags, plus a live view of its file
 * list. ArchiveFile passes its own list in, so FileCount and GetFileList always reflect items
 * added since the header was built. Flags can only be added, and IsLocked also treats any version
 * other than ArchiveFile.ArchiveVersion as locked.
 */
using System;
using System.Collections.Generic;

namespace Renlerio.Common.Archive
{
    public sealed class ArchiveFileHeader
    {
        internal ArchiveFileHeader(int version, ArchiveCompression compression, Guid identifier, List<ArchiveFileItem> files, HeaderFlags flags)
        {
            this._version = version;
            this.Compression = compression;
            this.Identifier = identifier;
            this.Flags = flags;
            _files = files;
        }

        internal void SetHeaderFlag(HeaderFlags flag)
        {
            this.setFlag(flag);
        }

        internal const int HeaderSize = 128;


        [Flags]
        public enum HeaderFlags : short
        {
            None = 0,
            Locked = 1
        }


        /// <summary>
        /// Not copied; it is the caller's list, and changes to it show here.
        /// </summary>
        private readonly List<ArchiveFileItem> _files;

        #region [  Exposed External  ]

        public string[] GetFileList()
        {
            // Returns a new array of names in list order; changing it does not affect the archive.
            var fileList = new string[_files.Count];

            for (var k = 0; k < _files.Count; k++)
            {
                fileList[k] = _files[k].FileName;
            }

            return fileList;
        }

        #endregion

        #region [  Exposed Internal  ]

        internal ArchiveItemBase this[int index] => _files[index];

        internal List<ArchiveFileItem> Files => _files;

        #endregion

        #region [  Properties  ]

        public int Version => this._version;

        public ArchiveCompression Compression { get; }

        public Guid Identifier { get; }

        public HeaderFlags Flags { get; private set; }

        public int FileCount => _files.Count;

        /// <summary>
        /// True when the Locked bit is set or the version differs; a version 1 header reads as
        /// locked even with no flags.
        /// </summary>
        public bool IsLocked => this.isFlagSet(HeaderFlags.Locked) || !(ArchiveFile.ArchiveVersion == this._version);

        #endregion

        #region [  Flags  ]

        private bool isFlagSet(HeaderFlags flag)
        {
            // True only when every bit of flag is set; with Flags = 1, Locked gives 1 & 1 == 1,
            // and None always gives true.
            return ((short)flag == ((short)this.Flags & (short)flag));
        }

        private void setFlag(HeaderFlags flag)
        {
            // OR only adds bits; this class offers no way to clear a flag.
            this.Flags |= flag;
        }

        #endregion

        #region [  Private Props  ]

        private readonly int _version;

        #endregion
    }
}
