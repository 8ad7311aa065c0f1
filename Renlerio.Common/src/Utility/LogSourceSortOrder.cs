namespace Renlerio.Common.Utility
{
	/// <summary>
	/// Sort ordering for a log by date.
	/// </summary>
	public enum LogSourceSortOrder
	{
		/// <summary>
		/// No sorting requested.
		/// </summary>
		None = 0,
		/// <summary>
		/// Oldest entries at the top selected.
		/// </summary>
		OldestToNewest = 1,
		/// <summary>
		/// Newest entries at the top selected.
		/// </summary>
		NewestToOldest = 2
	}
}
