using System;

namespace Renlerio.Common
{
    public static class MiscUtil
    {
        /// <summary>
        /// The value limited to the range [min, max]: below min gives min, above max gives max.
        /// </summary>
        public static T ToRange<T>(this T value, T min, T max) where T : IComparable<T>
        {
            if (value.CompareTo(min) < 0) return min;
            if (value.CompareTo(max) > 0) return max;
            return value;
        }

        /// <summary>
        /// Column i of the record as text; null for a database null.
        /// </summary>
        public static string DrGetString(this System.Data.IDataRecord dr, int i)
        {
            return dr.IsDBNull(i) ? null : Convert.ToString(dr.GetValue(i), System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Column i of the record as a decimal; defaultValue for a database null.
        /// </summary>
        public static decimal DrGetDecimal(this System.Data.IDataRecord dr, int i, decimal defaultValue)
        {
            return dr.IsDBNull(i) ? defaultValue : Convert.ToDecimal(dr.GetValue(i), System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
