/*
 * Adds name-based versions of IDataReader accessors. Each one looks up the column with GetOrdinal
 * and calls the matching index-based accessor. GetStringOrDefault returns a caller-supplied
 * default instead of reading a NULL column.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace Renlerio.MPC.Common.StateManagement
{
	internal static class DataReaderExtensions
	{
		public static bool IsDBNull(this IDataReader reader, string columnName)
		{
			return reader.IsDBNull(reader.GetOrdinal(columnName));
		}

		public static int GetInt32(this IDataReader reader, string columnName)
		{
			return reader.GetInt32(reader.GetOrdinal(columnName));
		}

		public static bool GetBoolean(this IDataReader reader, string columnName)
		{
			// Converts whatever value the column holds, so non-zero numbers and "True"/"False"
			// strings also work; a NULL column throws.
			return Convert.ToBoolean(reader.GetValue(reader.GetOrdinal(columnName)));
		}

		public static string GetString(this IDataReader reader, string columnName)
		{
			return reader.GetString(reader.GetOrdinal(columnName));
		}

		public static string GetStringOrDefault(this IDataReader reader, int columnIndex, string defaultValue = null)
		{
			// Checks for NULL first because GetString throws on a NULL column.
			if (!reader.IsDBNull(columnIndex))
			{
				return reader.GetString(columnIndex);
			}
			return defaultValue;
		}

		public static string GetStringOrDefault(this IDataReader reader, string columnName, string defaultValue = null)
		{
			return reader.GetStringOrDefault(reader.GetOrdinal(columnName), defaultValue);
		}
	}
}
