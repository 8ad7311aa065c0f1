namespace Renlerio.Windows.Wmi;


/// <summary>
/// Values follow WMI media type codes and are cast from the raw number, so each member must keep
/// its exact value.
/// </summary>
public enum MediaTypes : int
{

	/// <summary>
	/// Unknown Media Type
	/// </summary>
	Unknown = 0,

	/// <summary>
	/// 5.25" Floppy Disk - 1.2 MB (unspecified)
	/// </summary>
	Floppy_5In = 1,

	/// <summary>
	/// 3.5" Floppy Disk - 1.44 MB (unspecified)
	/// </summary>
	Floppy_3In = 2,

	/// <summary>
	/// 3.5" Floppy Disk - 1.44 MB and 2.88 MB
	/// </summary>
	Floppy_3In_Disk0 = 3,

	/// <summary>
	/// 3.5" Floppy Disk - 2.88 MB
	/// </summary>
	Floppy_3In_Disk1 = 4,

	/// <summary>
	/// 3.5" Floppy Disk - 20.8 MB
	/// </summary>
	Floppy_3In_Disk2 = 5,

	/// <summary>
	/// 5.25" Floppy Disk - 1.2 MB
	/// </summary>
	Floppy_5In_Disk0 = 6,

	/// <summary>
	/// Names alone do not show capacity; the value is what matters.
	/// </summary>
	Floppy_5In_Disk1 = 7,

	Floppy_5In_Disk2 = 8,

	Floppy_5In_Disk3 = 9,

	/// <summary>
	/// 5.25" Floppy Disk - 360 KB
	/// </summary>
	Floppy_5In_Disk4 = 10,

	/// <summary>
	/// Removable
	/// </summary>
	Removable = 11,

	/// <summary>
	/// Fixed
	/// </summary>
	Fixed = 12,

	/// <summary>
	/// 3.5" Floppy Disk - 2.88 MB
	/// </summary>
	Floppy_3In_Disk3 = 13,

	/// <summary>
	/// 3.5" Floppy Disk - 20.8 MB
	/// </summary>
	Floppy_3In_Disk4 = 14,

	/// <summary>
	/// 5.25" Floppy Disk - 1.2 MB
	/// </summary>
	Floppy_5In_Disk5 = 15,

	/// <summary>
	/// Gaps or reordering would misread every later code.
	/// </summary>
	Floppy_5In_Disk6 = 16,

	/// <summary>
	/// 3.5" Floppy Disk - 720 KB
	/// </summary>
	Floppy_3In_Disk5 = 17,

	/// <summary>
	/// 3.5" Floppy Disk - 1.76 MB
	/// </summary>
	Floppy_3In_Disk6 = 18,

	/// <summary>
	/// 5.25" Floppy Disk - 360 KB
	/// </summary>
	Floppy_5In_Disk7 = 19,

	/// <summary>
	/// 3.5" Floppy Disk - 1.2 MB
	/// </summary>
	Floppy_3In_Disk7 = 20,

	/// <summary>
	/// The last members also keep their fixed codes.
	/// </summary>
	Floppy_3In_Disk8 = 21,

	Floppy_8In_Disk = 22,

}
