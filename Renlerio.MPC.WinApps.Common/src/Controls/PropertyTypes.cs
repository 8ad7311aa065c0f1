using System;

namespace Renlerio.MPC.WinApps.Common.Controls
{
	/// <summary>
	/// Specified the querying of properties based on their type
	/// </summary>
	[Flags()]
	public enum PropertyTypes
	{
		/// <summary>
		/// Bit flags, so several property types can be queried at once with |. None has no bits
		/// set.
		/// </summary>
		None					= 0,

		NoProperty				= 0x00001,
		Relative				= 0x00002,
		Specific				= 0x00004,
		Inbound					= 0x00008,
		System					= 0x00010,
		GlobalAggregates		= 0x00020,
		LongDescription			= 0x00040,
		TextTemplate			= 0x00080,
		SpecialMapped			= 0x00100,
	}
}
