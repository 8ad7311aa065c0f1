namespace Renlerio.Common.Utility
{
	/// <summary>
	/// Navigational direction within a log's rows.
	/// </summary>
	public enum LogNavigationType
	{
		/// <summary>
		/// No navigation.
		/// </summary>
		None = 0,
		/// <summary>
		/// Next fragment.
		/// </summary>
		Next = 1,
		/// <summary>
		/// Previous fragment.
		/// </summary>
		Prev = -1
	}
}
