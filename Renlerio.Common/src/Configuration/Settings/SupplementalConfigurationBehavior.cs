/*
 * Flags where Forward means no bit set and Hold is 0x0001.
 */
using System;

namespace Renlerio.Common.Configuration.Settings
{
	[Flags]
	public enum SupplementalConfigurationBehavior
	{
		Forward	= 0x0000,
		Hold	= 0x0001,
		ImplicitForward	= Forward,
		HoldNew	= Hold
	}
}
