using System;

namespace Renlerio.Common.Configuration.Settings
{
	[Flags]
	public enum DebugIdInclusion
	{
		None		= 0x0000,
		PageSection	= 0x0001,
		Option		= 0x0002,
		/// <summary>
		/// Property ids in the property grids (grid, flow table and preview).
		/// </summary>
		Property	= 0x0004,
		/// <summary>
		/// All is 0x0007, every flag together. None (0) sets none.
		/// </summary>
		All			= PageSection | Option | Property,
		Options		= Option,
		Models		= PageSection,
		PublishSets	= PageSection,
		Category	= PageSection
	}
}
