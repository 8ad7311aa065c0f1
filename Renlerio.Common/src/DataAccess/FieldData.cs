using System.Diagnostics;
using Renlerio.Core.Mpc.DataAccess;

namespace Renlerio.Common.DataAccess
{
	/// <summary>
	/// Information to assist the Sanity Checker create and check SQL parameters.
	/// </summary>
	[DebuggerDisplay("{Name}, {DataType}, {DefaultValue}")]
	public class FieldData
	{
		/// <summary>
		/// Storage for the name of the SQL field..
		/// </summary>
		public string Name;

		/// <summary>
		/// Storage for the data type of the SQL field.
		/// </summary>
		public DataType DataType;

		/// <summary>
		/// Storage for the default value (null is acceptable).
		/// </summary>
		public string DefaultValue;

		/// <summary>
		/// Initializes the structure.
		/// </summary>
		/// <param name="name">Name of the SQL field this element describes.</param>
		/// <param name="dataType">Data type of the SQL field this element describes.</param>
		/// <param name="defaultValue">Default value to be used in INSERT statements if no
		/// value has been provided - <b>DO NOT</b> sanity-check this value OR supply
		/// quote characters - this is appropriate if you have a field with a default
		/// value in T-SQL as defined in the table schema.</param>
		public FieldData(string name, DataType dataType, string defaultValue)
		{
			// The name is allowed to be null; the two-argument constructor relies on that for
			// value-only descriptors.
			this.Name = name;
			this.DataType = dataType;
			this.DefaultValue = defaultValue;
		}

		/// <summary>
		/// Initializes the structure.
		/// </summary>
		/// <param name="dataType">Data type of the SQL field this element describes.</param>
		/// <param name="defaultValue">Default value to be used in INSERT statements if no
		/// value has been provided - <b>DO NOT</b> sanity-check this value OR supply
		/// quote characters - this is appropriate if you have a field with a default
		/// value in T-SQL as defined in the table schema.</param>
		public FieldData(DataType dataType, string defaultValue) : this(null, dataType, defaultValue) { }
	}
}
