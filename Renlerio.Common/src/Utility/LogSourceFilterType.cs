using System;

namespace Renlerio.Common.Utility
{
	/// <summary>
	/// Describes filtering options for a log.
	/// </summary>
	[Flags]
	public enum LogSourceFilterType
	{
		/// <summary>
		/// No filter.
		/// </summary>
		None		= 0x0000,
		
		/// <summary>
		/// Filter informational entries.
		/// </summary>
        Information = 0x0001,
		
		/// <summary>
		/// Filter warning entries.
		/// </summary>
        Warning		= 0x0002,
		
		/// <summary>
		/// Filter error entries.
		/// </summary>
        Error		= 0x0004,

		/// <summary>
		/// Filter diagnostic entries.
		/// </summary>
		Diagnostic	= 0x0008,

		/// <summary>
		/// Filter all entries.
		/// </summary>
        All			= 0x000F
    }

}
