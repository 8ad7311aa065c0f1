/*
 * Formatting and rounding helpers for DateTime: an ISO 8601 UTC string, an invariant-culture SQL
 * timestamp with milliseconds, and rounding to a time interval.
 */
using System;
using System.Diagnostics;

namespace Renlerio.Common.Utility {
    /// <summary>
    /// Extensions for the C# DateTime class
    /// </summary>
    [DebuggerStepThrough]
    public static class DateTimeExt {
        
        /// <summary>
        /// Converts the DateTimeValue to an ISO 8601 string value.
        /// </summary>
        public static string ToIso8601(this DateTime value) {
            // Only Local values are converted. Utc and Unspecified values are used as they are and
            // still get the Z suffix. The "s" format has no fraction, so 14:05:07.9 ends in
            // T14:05:07Z.
            DateTime justTime = (value.Kind == DateTimeKind.Local ? value.ToUniversalTime() : value);
            return justTime.ToString("s") + "Z";
        }

        /// <summary>
        /// Returns the DateTime in a SQL string format "yyyy-MM-ddTHH:mm:ss.fff"
        /// </summary>
        public static string ToSafeSqlFormat(this DateTime value) {
            return value.ToString("yyyy-MM-ddTHH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Rounds the value to the nearest multiple of the interval (ticks counted from
        /// DateTime.MinValue; halves round up), keeping its Kind.
        /// </summary>
        public static DateTime Round(this DateTime value, TimeSpan interval) {
            // A zero or negative interval returns the value unchanged rather than dividing by
            // zero.
            if (interval.Ticks <= 0) return value;
            // Adding half an interval before the truncating division rounds to the nearest
            // multiple. With a 15-minute interval, 10:07:30 becomes 10:15:00 and 10:07:29 becomes
            // 10:00:00.
            long ticks = (value.Ticks + interval.Ticks / 2) / interval.Ticks * interval.Ticks;
            return new DateTime(ticks, value.Kind);
        }

    }

}
