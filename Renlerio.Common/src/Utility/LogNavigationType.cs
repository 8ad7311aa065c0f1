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
		/// <summary> Same as <see cref="None"/>: the entry itself. </summary>
		Exact = None,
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
