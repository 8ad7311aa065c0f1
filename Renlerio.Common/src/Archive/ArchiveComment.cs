/*
 * Holds a text comment kept as archive metadata, tied either to one archived file by its index or
 * to the whole archive, with its author and UTC creation time. ArchiveFile.AddComment builds it in
 * memory; a stored one is built from parameters and filled later by ReadFromStream.
 */
using System;
using System.IO;
using System.Security.Principal;

namespace Renlerio.Common.Archive
{
    public sealed class ArchiveComment : ArchiveMetadataItemBase
    {
        private string _createdBy;
        private string _comment;
        private DateTime _createdDate;

        internal ArchiveComment(int referencedItemIndex, string comment, CommentAuthor author)
            : base(referencedItemIndex)
        {
            // System comments get an empty author; any other author value records the current
            // Windows account name.
            _createdBy = (author == CommentAuthor.System) ? string.Empty : WindowsIdentity.GetCurrent().Name;
            _createdDate = DateTime.UtcNow;
            _comment = comment;

            // The text is already in memory, so the metadata set must not try to read it from the
            // archive.
            IsPopulated = true;
        }

        /// <summary>
        /// IsPopulated stays false here, so the first GetMetadata call on this comment reads it
        /// through the archive reader.
        /// </summary>
        internal ArchiveComment(ArchiveItemParams ctorParams)
            : base(ctorParams)
        {
        }

        public string CreatedBy
        {
            get { return _createdBy; }
            internal set { _createdBy = value; }
        }

        public DateTime CreatedDate
        {
            get { return _createdDate; }
            internal set { _createdDate = value; }
        }

        public string Comment
        {
            get { return _comment; }
            internal set { _comment = value; }
        }

        /// <summary>
        /// Assignments are discarded; the value is always "Comment".
        /// </summary>
        public override string Descriptor { get { return "Comment"; } set { } }

        public override void WriteToStream(BinaryWriter writer)
        {
            // Field order is date, author, text, and ReadFromStream must use the same order; a
            // null author or text makes BinaryWriter throw.
            writer.Write(_createdDate.ToBinary());
            writer.Write(_createdBy);
            writer.Write(_comment);
        }

        public override void ReadFromStream(BinaryReader reader, int byteCount)
        {
            // byteCount is not used because each string carries its own length prefix.
            _createdDate = DateTime.FromBinary(reader.ReadInt64());
            _createdBy = reader.ReadString();
            _comment = reader.ReadString();
        }
    }
}
