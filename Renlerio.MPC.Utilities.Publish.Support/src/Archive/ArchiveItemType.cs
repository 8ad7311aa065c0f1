/*
 * Lists the kinds of item a staged publish archive holds. Each value is stored as its integer
 * position, so reordering or inserting members changes how archives that were already written are
 * read back.
 */
using Renlerio.MPC.Utilities.Publish.Support.Publishers;
using Renlerio.MPC.Utilities.Publish.Support.Publishers.StagingHelpers;

namespace Renlerio.MPC.Utilities.Publish.Support.Archive {
    internal enum ArchiveItemType {
        Manifest,
        Table,
        Image,
        Composition,
        Template,
        Binary,
        ServerBinaryFile
    }
}
