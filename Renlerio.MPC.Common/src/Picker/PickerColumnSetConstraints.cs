using System.Collections.Generic;
using System.Linq;

namespace Renlerio.MPC.Common.Picker
{
	/// <summary>
	/// In a <see cref="PickerColumnSet"/>, a set of configured <see cref="PickerColumnProperty"/> has a mode which will apply constraints on search actions such as
	/// <see cref="PickerColumnProperty.IsExportable"/> and <see cref="IPicker.Mappings"/>. I.e., the "properties" belonging to this container must be fulfilled by
	/// applicable objects, depending on the picker - e.g. product, option.
	/// </summary>
	public class PickerColumnSetConstraints
	{
		/// <summary>
		/// Null when the displayProperties element gives no mode attribute; the reader supplies
		/// "intersect" in that case, and "ignore" never reaches this constructor.
		/// </summary>
		private readonly string _mode;
		/// <summary>
		/// Holds the property names in document order; the reader never builds an instance with an
		/// empty array.
		/// </summary>
		private readonly string[] _properties;

		internal PickerColumnSetConstraints(string mode, string[] properties)
		{
			_mode = mode;
			_properties = properties;
		}

		/// <summary>
		/// All product picker columns have this value for the constraint mode of exportable. Options may define new constraints.
		/// The value of this property is "ignore" when constraints should not be applied or missing from xml.
		/// </summary>
		public string Mode { get { return _mode; } }

		/// <summary>
		/// Gets the configured properties for a mode indicating constraints.
		/// </summary>
		public IEnumerable<string> Properties { get { return _properties; } }
	}
}
