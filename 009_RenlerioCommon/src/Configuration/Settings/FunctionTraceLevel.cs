using System;

namespace Renlerio.Common.Configuration.Settings
{
	[Flags]
	public enum FunctionTraceLevel
	{
		None		= 0x0000,
		Errors		= 0x0001,
		Args		= 0x0002,
		Timing		= 0x0004,
		Messages	= 0x0008,
		/// <summary>
		/// Verbose is 0x000F, the four flags combined, not a separate bit.
		/// </summary>
		Verbose		= 0x000F,
		CFuncDBReads = 0x0010
	}
}
