/*
 * Excel file format versions, split into 97-2003 and 2007-or-newer workbooks.
 */
using Renlerio.Common;
using Renlerio.Core.Utility;

namespace Renlerio.TableDesigner.Support.Importing
{
	public enum ExcelVersion
	{
		[EnumDisplay("Excel 97-2003", 0)]
		Excel972003 = 0,

		[EnumDisplay("Excel 2007 or newer", 1)]
		Excel2007 = 1
	}
}
