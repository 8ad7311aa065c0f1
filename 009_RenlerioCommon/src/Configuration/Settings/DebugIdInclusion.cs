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
		/// All is 0x0003, both flags together. None (0) sets neither.
		/// </summary>
		All			= PageSection | Option,
		Options		= Option,
		Models		= PageSection,
		PublishSets	= PageSection,
		Category	= PageSection
	}
}
