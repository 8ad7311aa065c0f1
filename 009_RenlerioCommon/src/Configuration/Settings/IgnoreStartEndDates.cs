using System;

namespace Renlerio.Common.Configuration.Settings
{
	[Flags]
	public enum IgnoreStartEndDates
	{
		None	= 0x0000,
		/// <summary>
		/// Option is the only bit, and None is 0.
		/// </summary>
		Option	= 0x0001,
		IgnoreStartEndDates = Option
	}
}
