/*
 * Represents one archived file: its name inside the archive, the source path its bytes are read
 * from on write, and the contents loaded on extraction. Index is -1 until ArchiveFile.Add assigns
 * the item's list position.
 */
using System.IO;

namespace Renlerio.Common.Archive
{
    public class ArchiveFileItem : ArchiveItemBase
    {
        public const int NonIndexed = -1;

        /// <summary>
        /// Stays NonIndexed until ArchiveFile.Add sets it, and AddComment rejects items still at
        /// this value.
        /// </summary>
        private int _index = ArchiveFileItem.NonIndexed;
        private readonly string _fullFileName;
        private byte[] _contents;

        public ArchiveFileItem(string fileName, string fullFileName)
            : base(fileName)
        {
            _fullFileName = fullFileName;
        }

        protected internal ArchiveFileItem(ArchiveItemParams ctorParams)
            : base(ctorParams)
        {
        }

        public override string Descriptor { get { return "Archived File"; } set { } }

        public override void WriteToStream(BinaryWriter writer)
        {
            // Reads the whole source file when the item is written, so that file must still exist
            // at that time.
            writer.Write(File.ReadAllBytes(this.FullFileName));
        }

        public override void ReadFromStream(BinaryReader reader, int byteCount)
        {
            // BinaryReader.ReadBytes returns fewer than byteCount bytes if the stream ends first.
            _contents = reader.ReadBytes(byteCount);
        }

        protected internal string FullFileName => _fullFileName;

        public void ClearContents()
        {
            // Null is the "not loaded" state that ArchiveFile checks before extracting to disk.
            _contents = null;
        }

        #region [  Properties  ]

        public byte[] Contents { get => _contents; protected set => _contents = value; }

        public int Index { get => _index; internal set => _index = value; }

        #endregion
    }
}
