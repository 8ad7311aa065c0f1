using System;
using System.Data;

namespace Renlerio.Common.Utility
{
    public static class IDataReaderExt
    {
        #region Indexed GET - "DB not supported"

        /// <summary>
        /// Name-based overloads resolve the ordinal on every call, so a missing column throws from
        /// GetOrdinal.
        /// </summary>
        public static bool IsDBNull(this IDataReader reader, string columnName) => reader.IsDBNull(reader.GetOrdinal(columnName));
        public static int GetInt32(this IDataReader reader, string columnName) => reader.GetInt32(reader.GetOrdinal(columnName));

        /// <summary>
        /// Converts the value of the specified column to a Boolean value.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="columnName">Name of the column.</param>
        public static bool GetBoolean(this IDataReader reader, string columnName) => Convert.ToBoolean(reader.GetValue(reader.GetOrdinal(columnName)));

        /// <param name="reader">The reader.</param>
        /// <param name="columnName">Name of the column.</param>
        public static string GetString(this IDataReader reader, string columnName) => reader.GetString(reader.GetOrdinal(columnName));

        /// <param name="reader">The reader.</param>
        /// <param name="columnIndex">Index of the column.</param>
        /// <param name="defaultValue">The default value.</param>
        public static string GetStringOrDefault(this IDataReader reader, int columnIndex, string defaultValue = null) => reader.IsDBNull(columnIndex) ? defaultValue : reader.GetString(columnIndex);

        /// <summary>
        /// Gets the string or default.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="columnName">Name of the column.</param>
        /// <param name="defaultValue">The default value.</param>
        public static string GetStringOrDefault(this IDataReader reader, string columnName, string defaultValue = null) => GetStringOrDefault(reader, reader.GetOrdinal(columnName), defaultValue);

        /// <summary>
        /// Gets the date time or default.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="columnIndex">Index of the column.</param>
        /// <param name="defaultValue">The default value.</param>
        public static DateTime? GetDateTimeOrDefault(this IDataReader reader, int columnIndex, DateTime? defaultValue = default) => reader.IsDBNull(columnIndex) ? defaultValue : reader.GetDateTime(columnIndex);

        /// <summary>
        /// Gets the date time or default.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="columName">Name of the column.</param>
        /// <param name="defaultValue">The default value.</param>
        public static DateTime? GetDateTimeOrDefault(this IDataReader reader, string columName, DateTime? defaultValue = default) => GetDateTimeOrDefault(reader, reader.GetOrdinal(columName), defaultValue);

        #endregion Indexed GET - "DB not supported"
    }
}
