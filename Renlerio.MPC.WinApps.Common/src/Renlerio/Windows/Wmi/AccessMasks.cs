using System;

namespace Renlerio.Windows.Wmi;

/// <summary>
/// Possible access rights for folders/files(/registry etc)
/// </summary>
[Flags]
public enum AccessMasks : int
{

	/// <summary>
	/// No access
	/// </summary>
	None = 0,

	/// <summary>
	/// Read
	/// </summary>
	ReadData = 1,

	/// <summary>
	/// List
	/// </summary>
	ListDirectory = 1,

	/// <summary>
	/// Write
	/// </summary>
	WriteData = 2,

	/// <summary>
	/// Add File(s)
	/// </summary>
	AddFile = 2,

	/// <summary>
	/// AppendData
	/// </summary>
	AppendData = 4,

	/// <summary>
	/// Add Subdirectory
	/// </summary>
	AddSubDirectory = 4,

	/// <summary>
	/// ReadExtendedAttributes
	/// </summary>
	ReadExtendedAttributes = 8,

	/// <summary>
	/// WriteExtendedAttributes
	/// </summary>
	WriteExtendedAttributes = 16,

	/// <summary>
	/// Execute
	/// </summary>
	Execute = 32,

	/// <summary>
	/// Traverse
	/// </summary>
	Traverse = 32,

	/// <summary>
	/// Delete Child
	/// </summary>
	DeleteChild = 64,

	/// <summary>
	/// Read Attributes
	/// </summary>
	ReadAttributes = 128,

	/// <summary>
	/// Write Attributes
	/// </summary>
	WriteAttributes = 256,

	/// <summary>
	/// Delete
	/// </summary>
	Delete = 65536,

	/// <summary>
	/// Read Control
	/// </summary>
	ReadControl = 131072,

	/// <summary>
	/// Write DAC
	/// </summary>
	WriteDAC = 262144,

	/// <summary>
	/// Write Owner
	/// </summary>
	WriteOwner = 524288,

	/// <summary>
	/// Synchronize
	/// </summary>
	Synchronize = 1048576,
}
