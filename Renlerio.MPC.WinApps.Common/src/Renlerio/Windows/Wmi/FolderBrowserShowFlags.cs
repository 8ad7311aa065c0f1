using System;

namespace Renlerio.Windows.Wmi;


/// <summary>
/// Flags for filtering drive directories
/// </summary>
[Flags]
public enum FolderBrowserShowFlags : int
{
	/// <summary>
	/// No filter - Normal items
	/// </summary>
	Normal = 0,

	/// <summary>
	/// Show only hidden folders
	/// </summary>
	Hidden = 1,

	/// <summary>
	/// Show only system folders
	/// </summary>
	System = 2,

	/// <summary>
	/// Show only compressed folders
	/// </summary>
	Compressed = 4,

	/// <summary>
	/// Show all items
	/// </summary>
	All = Normal|Hidden|System|Compressed
}
