using System;

namespace Renlerio.Common.Configuration.Settings
{
	[Flags]
	public enum FunctionTraceLevel
	{
		None		= 0x0000,
		Errors		= 0x0001,
		Args		= 0x0002,
		Arguments	= Args,
		Timing		= 0x0004,
		Messages	= 0x0008,
		/// <summary>
		/// Verbose is 0x000F, the four flags combined, not a separate bit.
		/// </summary>
		Verbose		= 0x000F,
		CFuncDBReads = 0x0010,
		/// <summary>
		/// Query cache keys keep the values they are built from, so the trace shows them.
		/// </summary>
		CacheValues = 0x0020
	}
}
