#region Using

using Renlerio.NetSuite.Core.Sdk.Svc;
using Renlerio.NetSuite.Core.Sdk.Svc.Proxy;
using Renlerio.MPC.Common.Integration.NetSuite;

#endregion

namespace Renlerio.NetSuite.Core.Sdk.Repository
{
    /// <summary>
    /// 
    /// </summary>
    internal sealed class DefaultRepository : RepositoryBase
    {
        #region Private Fields

        private static NsMetaDataRecord _nsRecordCustomMetaData = null;

		#endregion

		#region Public Methods

        public override NsRecord Load(ServiceContext context, NsBaseRef baseRef)
        {
            // Loads a record of any type through the generic load call and wraps it with the
            // reference it was asked for.
            var record = context.LoadDefault(baseRef);

            // A missing record yields null instead of a wrapped empty record.
            if (record != null)
            {
                return record.ToNsRecord(baseRef);
            }

            return null;
        }

        #endregion
    }
}
