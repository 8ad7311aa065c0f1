/*
 * Builds the publish context for a source that names a publish set only by its GUID, and for a run
 * with no recognized source data. GuidContext resolves the set's target info and stages under a
 * folder named by that GUID. TargetOnlyContext carries only the target site and an unnamed staging
 * subfolder.
 */
using Renlerio.Common.IO;
using System.Collections.Generic;
using System.Linq;
using Renlerio.MPC.Common.Integration;
using Renlerio.Common.DataAccess;
using Renlerio.Common;
using Renlerio.Core.Mpc.DataAccess.Identifiers;

namespace Renlerio.MPC.Utilities.Publish.Support
{
    internal sealed class GuidContext : PublishContextBase 
    {
        internal GuidContext(TargetSite targetSite, GuidDataSource sourceData, DirectoryProvisioner dirProv, List<PublishSetIdentifier> publishedSetIds)
            : base(targetSite, sourceData, publishedSetIds)
        {
            // Publisher-service targets get ID -1 and a null name without touching any database;
            // other targets are matched against the sets already on the target database.
            if (targetSite.UsesPublisherService)
            { this.TargetInfo = CreatePublishSetServiceTargetInfo(sourceData.PublishSetGuid, null, "06.00.0000");  }
            else
            {
                // The set is looked up by its GUID on the target database; a GUID with no row
                // there gives set ID -1 and the name INVALID.
                var pubSetId = GetPublishedSets(targetSite.GetDataConnectionInfo()).FirstOrDefault(p => p.PublishSetGuid == sourceData.PublishSetGuid)
                               ?? new PublishSetIdentifier(PublishSetIdentifier.UnspecifiedId, sourceData.PublishSetGuid, PublishSetIdentifier.InvalidName);

                this.TargetInfo = new PublishSetTargetInfo(pubSetId, "08.00.0038");
            }

            this.RootStagingFolder = dirProv.CreateSubDirectory(sourceData.PublishSetGuid.ToString());
        }
    }

    internal sealed class TargetOnlyContext : PublishContextBase
    {
        internal TargetOnlyContext(TargetSite targetSite, DirectoryProvisioner dirProv)
            : base(targetSite, null, null) 
        {
            // TargetInfo and the published set list are never set here, so both stay null.
            this.RootStagingFolder = dirProv.CreateSubDirectory();
        }
    }
}
