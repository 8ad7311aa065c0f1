namespace Renlerio.Common.Utility
{
	/// <summary>
	/// Display query type selection for grid displays.
	/// </summary>
	public enum GridQueryType
	{
		/// <summary> All messages. </summary>
		All = 0,
		/// <summary> Today's messages. </summary>
		Today = -1,
		/// <summary> Last 2 day's messages. </summary>
		Last2Days = -2,
		/// <summary> Last week's messages. </summary>
		LastWeek = -7
	}
}
