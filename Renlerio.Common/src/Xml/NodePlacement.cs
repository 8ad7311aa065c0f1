namespace Renlerio.Common.Xml
{
	/// <summary>
	/// Indicates how to treat placement during XML manipulation.
	/// </summary>
	public enum NodePlacement
	{
		/// <summary>
		/// Before a specified node or at the beginning if no specified node.
		/// </summary>
		Before, 
		
		/// <summary>
		/// After a specified node or at the end if no specified node.
		/// </summary>
		After
	}
}
