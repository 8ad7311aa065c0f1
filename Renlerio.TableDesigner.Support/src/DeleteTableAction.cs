/*
 * Flags for the parts of a table to delete; All combines all four bits.
 */
using System;

namespace Renlerio.TableDesigner.Support
{
	[Flags]
	public enum DeleteTableAction
	{
		View = 1,
		Table = 2,
		MasterRecord = 4,
		References = 8,
		All = View | Table | MasterRecord | References
	}
}
