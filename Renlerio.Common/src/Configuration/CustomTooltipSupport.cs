/*
 * Flag set of tooltip support kinds; All (0x000F) joins the four bits.
 */
using System;

namespace Renlerio.Common.Configuration
{
	[Flags]
	public enum CustomTooltipSupport
	{
		None		= 0,
		
		Data		= 0x0001,
		
		Template	= 0x0002,
		
		UI		    = 0x0004,
		
		Custom		= 0x0008,
		
		All			= 0x000F
	}
}
