/*
 * Wraps an archive file entry with an ArchiveItemType. The type is written as a leading int ahead
 * of the base entry data, and the Descriptor text is derived from that type.
 */
using System;
using System.IO;
using Renlerio.Common.Archive;

namespace Renlerio.MPC.Utilities.Publish.Support.Archive {
    internal sealed class ArchiveStagedItem : ArchiveFileItem {
        private ArchiveItemType _itemType;

        internal ArchiveStagedItem(ArchiveItemType itemType, string fileName, string fullFilePath) :
            base(fileName,fullFilePath) {
            _itemType=itemType;
        }

        /// <summary>
        /// Leaves _itemType at its default, Manifest (0), until ReadFromStream overwrites it from
        /// the stream.
        /// </summary>
        internal ArchiveStagedItem(ArchiveItemParams ctorParams) : base(ctorParams) {}

        public override string Descriptor {
            get {
                switch(_itemType) {
                    case ArchiveItemType.Image:
                        return "Staged Image";
                    case ArchiveItemType.Composition:
                        return "Staged Composition File";
                    case ArchiveItemType.Table:
                        return "Staged Table";
                    case ArchiveItemType.Template:
                        return "Staged Template";
                    case ArchiveItemType.Binary:
                        return "Staged Binary";
                    case ArchiveItemType.ServerBinaryFile:
                        return "Staged Server Binary File";
                    case ArchiveItemType.Manifest:
                        return "Staged Manifest";
                    default:
                        // Reached only for an integer that matches no member, for example one read
                        // from a stream that holds an unknown type code.
                        throw new System.Exception(String.Format("Unrecognized archive item type for descriptor: {0}",_itemType));
                }
            }
            // Assignments are discarded, so the descriptor always follows the current item type.
            set {}
        }

        public ArchiveItemType ItemType {
            get { return _itemType; }
            set { _itemType=value; }
        }

        public override void WriteToStream(BinaryWriter writer) {
            // The type code goes first, so ReadFromStream must read it first to stay aligned with
            // the base data.
            writer.Write((int)_itemType);
            base.WriteToStream(writer);
        }

        public override void ReadFromStream(BinaryReader reader, int byteCount) {
            _itemType=(ArchiveItemType)reader.ReadInt32();
            // The base data is the entry's byteCount minus the 4 bytes of the type code; a
            // 100-byte entry leaves 96 bytes for the base.
            base.ReadFromStream(reader,byteCount-sizeof(int));
        }
    }
}
