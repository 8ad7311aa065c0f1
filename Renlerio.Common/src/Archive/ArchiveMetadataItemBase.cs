/*
 * Base for metadata entries: marks them with the IsMetadata flag and records which item they refer
 * to, with -1 for the whole archive.
 */
using System;

namespace Renlerio.Common.Archive
{
    public abstract class ArchiveMetadataItemBase : ArchiveItemBase
    {
        internal const int ArchiveRef = -1;

        protected ArchiveMetadataItemBase(int referencedItemIndex)
        {
            // Adds the flag to any flags already set; RefItemIndex then replaces the -1 set by the
            // base constructor.
            Flags |= ArchiveItemFlags.IsMetadata;
            RefItemIndex = referencedItemIndex;
        }

        protected ArchiveMetadataItemBase(ArchiveItemParams ctorParams)
            : base(ctorParams)
        {
        }

        /// <summary>
        /// Tracks whether the payload is in memory; ArchiveFileMetadataSet reads entries that are
        /// still false.
        /// </summary>
        internal bool IsPopulated { get; set; }
    }
}
