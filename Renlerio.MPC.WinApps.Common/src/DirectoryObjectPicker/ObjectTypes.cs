using System;

namespace Renlerio.MPC.WinApps.Common.DirectoryObjectPicker
{
	/// <summary>
	/// Object types available to the DirectoryObjectPicker control.
	/// </summary>
	[Flags]
	public enum ObjectTypes
	{
		/// <summary>
		/// Bit flags; All is 0x3F, every object type bit combined.
		/// </summary>
		None				= 0,

		Users				= 0x0001,
		Groups				= 0x0002,
		Computers			= 0x0004,
		Contacts			= 0x0008,
		BuiltInGroups		= 0x0010,
		WellKnownPrincipals	= 0x0020,
		
		All					= Users + Groups + Computers + Contacts + BuiltInGroups + WellKnownPrincipals,
	}
}
