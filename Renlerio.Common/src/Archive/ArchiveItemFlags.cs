using System;

namespace Renlerio.Common.Archive
{
	/// <summary>
	/// [Internal use only]
	/// Flags represents various options appliable to an archive item.
	/// </summary>
	/// <remarks>
	/// Flags are primarily used to influence how an archive item is stored and processed.
	/// </remarks>
	[Flags]
	public enum ArchiveItemFlags : short
	{
		/// <summary>
		/// No options are allowed.
		/// </summary>
		None		= 0x0000,
		/// <summary>
		/// Indicates the item represents metadata.
		/// </summary>
		IsMetadata	= 0x0001,
	}
}
