using System;
using Renlerio.Common.Utility;

namespace Renlerio.MPC.Common.Picker
{
    /// <summary>
    /// The display format a query column gets when the picker configuration names none.
    /// </summary>
    public static class PickerColumnFormat
    {
        /// <summary>
        /// Date and time columns, which PickerColumnDataType reports as Number, get NumberFormatter's
        /// date/time formats so that the column is read and filtered as a date; every other type
        /// gets no format ("").
        /// </summary>
        public static string ResolveFromSqlFieldType(Type columnType)
        {
            switch (columnType.Name.ToLowerInvariant())
            {
                case "datetime":
                case "datetimeoffset":
                    return NumberFormatter.FormatDateTime;
                case "timespan":
                    return NumberFormatter.FormatTimeOnly;
                default:
                    return string.Empty;
            }
        }
    }
}
