namespace Renlerio.Common.Network
{
	/// <summary>
	/// Represents a network interface's operational status.
	/// </summary>
	/// <remarks>
	/// Most values represent not present, presence of a physical problem,
	/// network boundary, etc. that affect actual connectivity.  Others
	/// represent semi-permanent states that must be negotiated externally.
	/// </remarks>
	public enum OperationalStatus
	{
		/// <summary> Network interface is functional. </summary>
		Up = 1,

		/// <summary> Network interface is non-functional. </summary>
		Down = 2,

		/// <summary> Network interface is in a testing mode. </summary>
		Testing = 3,

		/// <summary> Network interface is in a state that is not recognized. </summary>
		Unknown = 4,

		/// <summary> Network interface is dormant. </summary>
		Dormant = 5,

		/// <summary> Network interface is not present, such as a wireless card being removed. </summary>
		NotPresent = 6,

		/// <summary> Network interface is down due to lower-level connectivity issues, such as being on the wrong side of a network boundary and unable to access resources. </summary>
		LowerLayerDown = 7
	}
}
