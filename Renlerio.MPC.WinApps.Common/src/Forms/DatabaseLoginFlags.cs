/*
 * Bit flags that disable the server field, the database field, or both.
 */
using System;

namespace Renlerio.MPC.WinApps.Common.Forms
{
	[Flags]
	public enum DatabaseLoginFlags
	{
		None				= 0x0000,
		ServerDisabled		= 0x0001,
		DatabaseDisabled	= 0x0002,
	}
}
