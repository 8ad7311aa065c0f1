namespace Renlerio.Windows.Wmi;


/// <summary>
/// Numbered to match WMI disk access codes; renumbering breaks value mapping.
/// </summary>
public enum AccessTypes : int
{

	/// <summary>
	/// Unknown
	/// </summary>
	Unknown = 0,

	/// <summary>
	/// Readable
	/// </summary>
	Readable = 1,

	/// <summary>
	/// Writeable
	/// </summary>
	Writeable = 2,

	/// <summary>
	/// Read-Write
	/// </summary>
	ReadWrite = 3,

	/// <summary>
	/// Write-Once
	/// </summary>
	WriteOnce = 4,

}
