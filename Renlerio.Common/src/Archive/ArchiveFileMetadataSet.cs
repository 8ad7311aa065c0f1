/*
 * Groups archive metadata entries by the Index of the item they describe, with -1 for entries
 * about the whole archive. Entries are added at once in ArchiveFile and loaded lazily through the
 * archive's reader the first time they are requested. SetArchiveFile must run before any unloaded
 * entry is fetched, which openImpl does right after it builds the archive.
 */
using System;
using System.Collections.Generic;

namespace Renlerio.Common.Archive
{
    public sealed class ArchiveFileMetadataSet
    {
        /// <summary>
        /// Created on the first add; null means no metadata yet, and the lookups treat that as
        /// empty.
        /// </summary>
        private Dictionary<int, List<ArchiveMetadataItemBase>> _data;
        private ArchiveFile _archiveFile;

        internal ArchiveFileMetadataSet()
        {
        }

        internal void SetArchiveFile(ArchiveFile archiveFile)
        {
            _archiveFile = archiveFile;
        }

        #region [  Internal API : Create & Add Metadata  ]

        internal void AddMetadata(ArchiveMetadataItemBase metadata)
        {
            this.addImpl(ArchiveMetadataItemBase.ArchiveRef, metadata);
        }

        internal void AddMetadata(ArchiveFileItem refItem, ArchiveMetadataItemBase metadata)
        {
            // Rejects -1 here because that key is reserved for archive-level metadata.
            if (refItem == null || (-1 == refItem.Index))
            {
                throw new ArgumentException(@"Archive metadata cannot be associated with a NULL or non-indexed archive item.");
            }

            this.addImpl(refItem.Index, metadata);
        }

        private void addImpl(int index, ArchiveMetadataItemBase metadata)
        {
            if (metadata == null)
            {
                throw new ArgumentNullException(@"metadata", @"Archive metadata cannot be NULL.");
            }

            if (_data == null)
            {
                _data = new Dictionary<int, List<ArchiveMetadataItemBase>>();
            }

            // Lists keep insertion order, so metadata index 0 is the first entry added for that
            // item.
            if (!_data.ContainsKey(index))
            {
                _data.Add(index, new List<ArchiveMetadataItemBase>());
            }

            _data[index].Add(metadata);
        }

        #endregion

        #region [  Public API : Enum Metadata  ]

        public ArchiveMetadataItemBase GetMetadata(int index)
        {
            return this.getMetadataImpl(ArchiveMetadataItemBase.ArchiveRef, index);
        }

        public ArchiveMetadataItemBase GetMetadata(ArchiveFileItem item, int index)
        {
            return this.getMetadataImpl(item.Index, index);
        }

        private ArchiveMetadataItemBase getMetadataImpl(int itemIndex, int metadataIndex)
        {
            ArchiveMetadataItemBase metadata = null;
            var list = this.getItemMetadataList(itemIndex);

            // Any missing list or out-of-range index leaves metadata null, which raises the
            // exception below.
            if (list != null && metadataIndex >= 0 && metadataIndex < list.Count)
            {
                metadata = list[metadataIndex];

                // Comments built in memory are already populated; those from a stored archive are
                // read once and then marked.
                if (!metadata.IsPopulated)
                {
                    _archiveFile.GetReader().ReadItem(metadata);
                    metadata.IsPopulated = true;
                }
            }

            if (metadata == null)
            {
                throw new ArgumentException(@"Invalid archive metadata index.");
            }

            return metadata;
        }

        public int GetMetadataCount()
        {
            return this.getMetadataCountImpl(ArchiveMetadataItemBase.ArchiveRef);
        }

        public int GetMetadataCount(ArchiveFileItem item)
        {
            return this.getMetadataCountImpl(item.Index);
        }

        private int getMetadataCountImpl(int itemIndex)
        {
            var list = this.getItemMetadataList(itemIndex);

            // An item with no entries, or an empty set, counts as 0 instead of throwing.
            return (list == null) ? 0 : list.Count;
        }

        private List<ArchiveMetadataItemBase> getItemMetadataList(int index)
        {
            if (_data == null || !_data.ContainsKey(index))
            {
                return null;
            }

            return _data[index];
        }

        #endregion
    }
}
