/*
 * Bit flags choosing where the directory object picker may look; combine them with |, and None
 * selects nothing.
 */
using System;

namespace Renlerio.MPC.WinApps.Common.DirectoryObjectPicker
{
	/// <summary>
	/// Locations available to DirectoryObjectPicker control.
	/// </summary>
	[Flags]
	public enum Locations
	{
		None = 0,

		LocalComputer = 0x0001,

		JoinedDomain = 0x0002,

		EnterpriseDomain = 0x0004,

		GlobalCatalog = 0x0008,

		ExternalDomain = 0x0010,

		Workgroup = 0x0020,

		UserEntered = 0x0040,

		/// <summary>
		/// Adding distinct single bits gives the same result as OR-ing them, so All is 0x7F.
		/// </summary>
		All = LocalComputer + JoinedDomain + EnterpriseDomain + GlobalCatalog + ExternalDomain + Workgroup + UserEntered,
	}
}
