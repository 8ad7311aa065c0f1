/*
 * Names a publish source by its publish-set GUID alone; ConnectionString and SourcePath keep the
 * base null values.
 */
using System;

namespace Renlerio.MPC.Utilities.Publish.Support
{
    public sealed class GuidDataSource : DataSourceBase
    {
        public GuidDataSource(Guid publishSetGuid)
        {
            PublishSetGuid = publishSetGuid;
        }

        public Guid PublishSetGuid { get; private set; }
    }
}
