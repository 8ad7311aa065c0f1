/*
 * Flags for how a dependent list picks its value; RetainPreviousValue occupies only the sign bit.
 */
using System;
using Renlerio.Common;
using Renlerio.Core.Utility;

namespace Renlerio.TableDesigner.Support
{
	[Flags]
	public enum ListDependencyBehavior
	{
		[EnumDisplay("Auto-select first item", 0)]
		AutoSelect = 0,

		[EnumDisplay("Select no item", 1)]
		Blank = 1,

		RetainPreviousValue = int.MinValue
	}
}
