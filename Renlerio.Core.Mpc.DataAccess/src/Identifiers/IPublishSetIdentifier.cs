using System;

namespace Renlerio.Core.Mpc.DataAccess.Identifiers
{
    /// <summary>
    /// This object is used to reference a specific published set and should be safely passed between all layers of the architecture.
    /// </summary>
    public interface IPublishSetIdentifier
    {
        /// <summary>
        /// Whether or not a specific PublishSet was selected at creation time.
        /// Only possible in scenarios where history and/or early publish sets is available.
        /// </summary>
        bool Unresolved { get;}

        /// <summary>
        /// PublishSetId
        /// </summary>
        int PublishSetId { get;}

        /// <summary>
        /// PublishSetGuid
        /// </summary>
        Guid PublishSetGuid { get;}

        /// <summary>
        /// PublishSetName
        /// </summary>
        string PublishSetName { get;}

        /// <summary>
        /// Returns either 0 (if the PublishSetId is unresolved) or the actual value that PublishSetId holds.
        /// </summary>
        /// <returns>0 or the actual PublishSetId</returns>
        int GetEarlyPublishSetId();
    }
}
