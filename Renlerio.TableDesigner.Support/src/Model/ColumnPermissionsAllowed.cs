/*
 * Internal flags for the column changes users may make; All sets every bit.
 */
using System;

namespace Renlerio.TableDesigner.Support.Model
{
	[Flags]
	internal enum ColumnPermissionsAllowed : uint
	{
		None = 0x0,
		UserCreate = 0x1,
		UserDelete = 0x2,
		UserRename = 0x4,
		UserTypeChange = 0x8,
		All = uint.MaxValue
	}
}
