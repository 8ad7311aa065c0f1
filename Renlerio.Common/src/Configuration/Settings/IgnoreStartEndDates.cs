using System;

namespace Renlerio.Common.Configuration.Settings
{
	[Flags]
	public enum IgnoreStartEndDates
	{
		None	= 0x0000,
		/// <summary>
		/// Option, Unit and PickerData (the picker's option query) are the bits, and None is 0.
		/// </summary>
		Option	= 0x0001,
		Unit	= 0x0002,
		PickerData	= 0x0004,
		IgnoreStartEndDates = Option
	}
}
