using System;
using System.Security.Permissions;

namespace Renlerio.MPC.Common.Picker
{
	/// <summary>
	/// Controls when excluded options are shown in a picker; Default defers to the surrounding
	/// setting.
	/// </summary>
	public enum ExcludedOptionsBehavior
	{
		Default,
		Never,
		Always
	}

	/// <summary>
	/// Defines the data type of a list filter that is applied to a field/property.
	/// </summary>
	enum ListFilterDataType
	{
		/// <summary>
		/// The field is of a text/string data type.
		/// </summary>
		Text,

		/// <summary>
		/// The field is of a number data type.
		/// </summary>
		Number,

		/// <summary>
		/// The field is of a boolean data type.
		/// </summary>
		Boolean,

		/// <summary>
		/// The field is of a date/time data type.
		/// </summary>
		DateTime
	}
}
