/*
 * Result types for formulas, using the same character codes as the matching ConfigDataType
 * members.
 */
using Renlerio.Common;
using Renlerio.Core.Utility;

namespace Renlerio.TableDesigner.Support
{
	public enum FormulaType
	{
		[EnumDisplay("Boolean", 2)]
		Boolean = 'B',

		[EnumDisplay("Text", 0)]
		Text = 'T',

		[EnumDisplay("Number", 1)]
		Number = 'N'
	}
}
