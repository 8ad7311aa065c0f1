using System.Data;

namespace Renlerio.Common
{
	/// <summary>
	/// Reads a text column with the empty-string treatment of <see cref="DataReaderEmptyString"/>.
	/// </summary>
	public static class DataReaderEmptyStringExtensions
	{
		/// <summary>
		/// With AsNull (Null), a DBNull or empty column gives null; with Default, it gives "".
		/// </summary>
		public static string GetString(this IDataReader reader, int i, DataReaderEmptyString emptyString)
		{
			var value = reader.IsDBNull(i) ? string.Empty : reader.GetString(i);
			return emptyString == DataReaderEmptyString.AsNull && value.Length == 0 ? null : value;
		}
	}
}
