namespace Renlerio.Windows.Wmi;

/// <summary>
/// Numbered to match WMI status info codes; Unknown is 2, not the default 0.
/// </summary>
public enum StatusInfoTypes : int
{

	/// <summary>
	/// Invalid
	/// </summary>
	Invalid = 0,

	/// <summary>
	/// Other
	/// </summary>
	Other = 1,

	/// <summary>
	/// Unknown
	/// </summary>
	Unknown = 2,

	/// <summary>
	/// Enabled
	/// </summary>
	Enabled = 3,

	/// <summary>
	/// Disabled
	/// </summary>
	Disabled = 4,

	/// <summary>
	/// Not Applicable
	/// </summary>
	NotApplicable = 5,

}
