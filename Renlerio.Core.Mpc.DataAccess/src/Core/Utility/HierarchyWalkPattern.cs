namespace Renlerio.Core.Utility
{
	/// <summary>
	/// Walking a given hierarchy of parented nodes, particularly items derived from DesignTreeNode.
	/// </summary>
	public enum HierarchyWalkPattern
	{

		/// <summary> 
		/// Walk pattern proceeds depth first, then breadth (left-to-right order).
		/// <br></br> Walk Sequence:  [root].DepthFirst[0].DepthFirst[0]...
		/// </summary>
		DepthFirst,

		/// <summary> 
		/// Walk pattern proceeds breadth first, then depth (left-to-right order).
		/// <br></br> Walk Sequence:  [root].BreadthFirst[0].BreadthFirst[1]...
		/// </summary>
		BreadthFirst
	}
}
