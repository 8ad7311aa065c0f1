namespace Renlerio.Windows.Wmi;


/// <summary>
/// Values follow the WMI drive type codes, so casting the raw number works; keep numbering
/// unchanged.
/// </summary>
public enum DriveTypes : int
{

	/// <summary>
	/// Unknown
	/// </summary>
	Unknown = 0,

	/// <summary>
	/// No Root Directory
	/// </summary>
	NoRootDirectory = 1,

	/// <summary>
	/// Removable
	/// </summary>
	Removable = 2,

	/// <summary>
	/// Local Disk
	/// </summary>
	Local = 3,

	/// <summary>
	/// Network Drive
	/// </summary>
	Network = 4,

	/// <summary>
	/// Compact Disc / DVD
	/// </summary>
	CDDVD = 5,

	/// <summary>
	/// RAM Disk
	/// </summary>
	RAM = 6,

}
