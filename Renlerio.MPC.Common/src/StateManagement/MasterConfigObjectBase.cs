using Renlerio.Core.Mpc.DataAccess.Identifiers;

namespace  Renlerio.MPC.Common.StateManagement
{
	/// <summary>
    /// Immutable base master configuration object. This represents a master object that exists within an
    /// MPC Smart Model as determined by the back-end configurator. Configuration objects are objects which
    /// are part of the configuration, or are close to it, such as configurable categories and options.
    /// </summary>
    public abstract class MasterConfigObjectBase : MasterObjectBase, IConfigObject
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="id">The ID of the object.</param>
        /// <param name="clientId">The client-facing ID. Not the same as the object ID (e.g., the row ID).</param>
        protected MasterConfigObjectBase(string id, string clientId)
            : base(id)
        {
            // The client ID is kept apart from Id so lookups by row ID and the client-facing
            // display can differ; neither is validated.
            ClientId = clientId;
        }
 
        /// <summary>
        /// Gets the client-facing ID. Not the same as the object ID (e.g., the row ID).
        /// </summary>
        public string ClientId { get; }
    }
}
