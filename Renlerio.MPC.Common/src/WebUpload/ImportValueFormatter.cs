using System;
using Renlerio.MPC.Common.StateManagement;

namespace Renlerio.MPC.Common.WebUpload
{
	/// <summary>
	/// Takes a converted value and formats it in different ways for (1) understanding by the Configurator (not necessarily displayable) and (2) display to the humans.
	/// </summary>
	internal sealed class ImportValueFormatter
	{
		private readonly TargetCatPropInfo _property;
		private readonly MasterProperty _masterProp;

		public ImportValueFormatter(TargetCatPropInfo property)
		{
			if (null == property)	 throw new ArgumentNullException("property");
			_property = property;
			_masterProp = _property.MasterProp;
		}

		/// <summary>
		/// Formats value so it is understandable string to the Configurator for later import.
		/// </summary>
		/// <param name="value"> Object to convert to string, may be null</param>
		/// <returns> String equivalent of value or null if value is null</returns>
		public string FormatForImport(object value)
		{
			return (null == value) ? null : System.Convert.ToString(value);
		}

		/// <summary>
		/// Formats value with the appropriate visual format for a human.
		/// </summary>
		/// <param name="value"> Object to convert to string, may be null</param>
		/// <returns> String equivalent of value or null if value is null or _masterProp is null</returns>
		public string FormatForDisplay(object value)
		{
			// Display formatting needs the master property; without one, null is returned even
			// when the value is not null.
			if (null == value || null == _masterProp)
				return null;

			// Price-formatted properties use the engine's price format, and all others use the
			// property's own format.
			return _masterProp.HasPriceFormat
				? _property.MasterProp.ApplyFormat(value, UserState.Util.GetEngineDirect().PriceFormat, null)
				: _property.MasterProp.ApplyFormat(value);
		}
	}
}
