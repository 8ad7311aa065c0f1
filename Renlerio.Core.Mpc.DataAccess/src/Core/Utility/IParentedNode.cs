namespace Renlerio.Core.Utility
{
	/// <summary>
	/// Describes the properties of a parented node.
	/// </summary>
	public interface IParentedNode
	{
        // ReSharper disable once UnusedMemberInSuper.Global
        /// <summary>
        /// Gets the node's parent.
        /// </summary>
        IParentedNode Parent { get; }
	}

}
