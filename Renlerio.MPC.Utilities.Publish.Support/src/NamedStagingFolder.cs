/*
 * Names the staging folders, from the root through one folder per content category, plus auth and
 * mappings folders.
 */
using Renlerio.MPC.Utilities.Publish.Support.Publishers;
using Renlerio.MPC.Utilities.Publish.Support.Publishers.StagingHelpers;

namespace Renlerio.MPC.Utilities.Publish.Support {
    internal enum NamedStagingFolder {
        Root,
        Tables,
        Images,
        ImageCompositingFiles,
        Templates,
        Auth,
        Binaries,
        ServerBinaryFiles,
        Mappings
    }
}
