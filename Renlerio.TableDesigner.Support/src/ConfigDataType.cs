/*
 * Boolean, Text, Number, DateTime and LongText carry character-code values and EnumDisplay labels;
 * Reserved is the zero default.
 */
using Renlerio.Common;
using Renlerio.Core.Utility;

namespace Renlerio.TableDesigner.Support
{
	public enum ConfigDataType
	{
		Reserved = 0,

		[EnumDisplay("Boolean", 4)]
		Boolean = 'B',

		[EnumDisplay("Text", 0)]
		Text = 'T',

		[EnumDisplay("Number", 2)]
		Number = 'N',

		[EnumDisplay("Date / Time", 3)]
		DateTime = 'D',

		[EnumDisplay("Long Text", 1)]
		LongText = 'L',

		/// <summary>
		/// YesNo is an alias with the same value as Boolean.
		/// </summary>
		YesNo = Boolean
	}
}
