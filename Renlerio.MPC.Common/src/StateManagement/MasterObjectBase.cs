namespace Renlerio.MPC.Common.StateManagement
{
	/// <summary>
    /// Immutable base master object. This represents a master object that exists within an MPC Smart Model
    /// as determined by the back-end configurator.
    /// </summary>
    public abstract class MasterObjectBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="id">The ID of the object.</param>
        protected MasterObjectBase(string id)
        {
            // The ID is stored as given; null is not rejected.
            Id = id;
        }
 
        /// <summary>
        /// Gets the ID of the object.
        /// </summary>
        public string Id { get; }
    }
}
