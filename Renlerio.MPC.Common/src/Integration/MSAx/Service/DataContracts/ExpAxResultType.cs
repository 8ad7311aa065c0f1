using System.ServiceModel;

namespace Renlerio.MPC.Common.Integration.MSAx.Service.DataContracts
{
    /// <summary>
    /// The specific type of result for a given object transaction against MS Dynamics AX.
    /// </summary>
    public enum ExpAxResultType
    {
        /// <summary>
        /// Create is 0, so it is the value when none is set.
        /// </summary>
        Create,
        Update,
        AlreadyExists,
        Failed,
        BomVersion,
        Created = Create
    }
}
