using System;
using System.Globalization;

namespace Renlerio.MPC.Common.Utility
{
    /// <summary>
    /// Converts between UTC and a user's time zone. In time-zone-independent mode the user's
    /// wall-clock value is stored as-is with Kind Utc rather than being shifted.
    /// </summary>
    public static class DateTimeUtil
    { 
        /// <summary>
        /// Accepts an OLE Automation number, a TimeSpan, a DateTime or a string. Any other type,
        /// null, an empty string or a failed conversion gives the default for the user's zone and
        /// mode.
        /// </summary>
        internal static DateTime ToUtcDateTime(this object objValue, TimeZoneInfo userTimeZone, bool isTimeZoneIndependent = false)
        {
            DateTime defaultValue = GetUtcDateTimeDefault(userTimeZone, isTimeZoneIndependent);
            DateTime d = defaultValue; // the default value
            try
            {
                if (objValue is double || objValue is decimal || objValue is int)
                {
                    var doubleVal = Convert.ToDouble(objValue);
                    if (doubleVal == 0.0)
                    {
                        // If the value is zero and the DataType was OnlyTime then OAVariant does not really care about what date was set for the CaptureSet property.
                        // Doing some validation to ensure that we keep OAVariant<->MPC consistency
                        d = defaultValue;
                    }
                    else
                    {
                        // An OA date counts days from 1899-12-30, so 1.5 gives 1899-12-31 12:00.
                        // The result is marked Utc without being shifted.
                        d = DateTime.FromOADate(doubleVal);
                        d = DateTime.SpecifyKind(d, DateTimeKind.Utc);
                    }
                }
                else if (objValue is TimeSpan timeSpan)
                {
                    // A bare time of day is placed on the user's current local date before
                    // converting, so the UTC date can fall on the previous or next day.
                    var dtLocalTime = TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, userTimeZone).Date;
                    dtLocalTime = dtLocalTime.Add(timeSpan);
                    d = TimeZoneInfo.ConvertTimeToUtc(dtLocalTime, userTimeZone);
                }
                else if (objValue is DateTime time)
                {
                    d = time;
                    // We aren't enforcing anything to UTC here, these are already supposed to be pass in UTC.
                    if (d.Kind != DateTimeKind.Utc)
                    {
                        var temp = d;
                        Renlerio.Common.Utility.Log.WriteWarningIf(Renlerio.Common.Utility.LogToggle.MessageWarnings, () => "DateTimeUtil.ToUtcDateTime expects the objValue parameter to " +
                            "be in UTC already but was passed a non UTC " +
                            $"DateTime ({temp} with DateTimeKind of {temp.Kind}).");

                        // Local-kind values are reinterpreted as the user's wall clock and shifted
                        // to UTC. Unspecified values, and every value in independent mode, are
                        // only relabelled as Utc.
                        if (!isTimeZoneIndependent && d.Kind != DateTimeKind.Unspecified)
                        {
                            // We don't expect dates that aren't already UTC but in TimeZoneIndependent scenarios we have to handle the possibility of internal (not client provided) date/time values
                            // that use a non-UTC kind, tz independent scenarios.
                            d = DateTime.SpecifyKind(d, DateTimeKind.Unspecified);
                            d = TimeZoneInfo.ConvertTimeToUtc(d, userTimeZone);
                        }
                        else
                        {
                            d = DateTime.SpecifyKind(d, DateTimeKind.Utc);
                        }
                    }
                }
                else if (!String.IsNullOrEmpty(objValue as string))
                {
                    // DateTime.Parse uses the current culture and throws on bad text. The catch
                    // below turns that into the default.
                    d = DateTimeFromString((string)objValue);
                }
            }
            catch (Exception)
            {
                // No need to log an error message here because the most common and likely intended scenario for this to fail
                // is when a document has been copied from one instance of Lanritor to another without having all the same users.
                d = defaultValue;
            }
            return d;
        }

        internal static DateTime DateTimeFromString(string value, long flags = 0)
        {
            // Text without an offset is taken as UTC, and text with an offset is converted to UTC.
            DateTime buffer = String.IsNullOrEmpty(value) ? GetUtcDateTimeDefault(TimeZoneInfo.Utc, false) : DateTime.SpecifyKind(DateTime.Parse(value, null, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal), DateTimeKind.Utc);

            if (flags == 0)
                return buffer;

            // See also CoerceToUtcDateValue ...
            if ((flags & (long)FormulaTokenValueType.Date) != 0)
            {
                buffer = DateTime.SpecifyKind(buffer.Date, DateTimeKind.Utc);
            }
            else if ((flags & (long)FormulaTokenValueType.Time) != 0)
            {
                // Passing true with TimeZoneInfo.Utc keeps the time of day and puts it on today's
                // UTC date.
                buffer = GetUtcTime(buffer.TimeOfDay, true, TimeZoneInfo.Utc);
            }

            return buffer;
        }

        /// <summary>
        /// Returns the current instant. In independent mode it returns the user's wall-clock now,
        /// labelled Utc.
        /// </summary>
        internal static DateTime GetUtcDateTimeDefault(TimeZoneInfo userTimeZone, bool isTimeZoneIndependent)
        {
            DateTime result = DateTime.UtcNow;
            if (isTimeZoneIndependent)
            {
                result = TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, userTimeZone);
                result = DateTime.SpecifyKind(result, DateTimeKind.Utc);
            }
            return result;
        }

        internal static DateTime GetUtcDateDefault(TimeZoneInfo userTimeZone, bool isTimeZoneIndependent)
        {
            // Today's date is taken in the user's zone, not in UTC, so near midnight it can differ
            // from the UTC date.
            var clientFormDate = TimeZoneInfo.ConvertTime(DateTime.UtcNow, userTimeZone).Date;
            if (isTimeZoneIndependent)
            {
                return DateTime.SpecifyKind(clientFormDate, DateTimeKind.Utc);
            }
            // Returns the UTC instant of the user's local midnight. For example, midnight in a
            // UTC+2 zone becomes 22:00 UTC on the previous day.
            return TimeZoneInfo.ConvertTimeToUtc(clientFormDate, userTimeZone);
        }

        internal static DateTime GetUtcTimeDefault(TimeZoneInfo userTimeZone, bool isTimeZoneIndependent)
        {
            return GetUtcDateTimeDefault(userTimeZone, isTimeZoneIndependent);
        }

        /// <summary>
        /// Only the Date, Time and DateTime values are accepted. Combined flag values throw.
        /// </summary>
        internal static DateTime GetDefaultForType(long dataType, bool isTimeZoneIndependent, TimeZoneInfo userTimeZoneInfo)
        {
            switch (dataType)
            {
                case (long)FormulaTokenValueType.Date:
                    return GetUtcDateDefault(userTimeZoneInfo, isTimeZoneIndependent);
                case (long)FormulaTokenValueType.Time:
                    return GetUtcTimeDefault(userTimeZoneInfo, isTimeZoneIndependent);
                case (long)FormulaTokenValueType.DateTime:
                    return GetUtcDateTimeDefault(userTimeZoneInfo, isTimeZoneIndependent);
                default:
                    throw new ArgumentException($"Unable to get default DateTime. Invalid dataType provided: {dataType}.");
            }
        }

        /// <summary>
        /// Text without an offset is taken as UTC. Text that fails to parse gives defaultValue if
        /// it is supplied, otherwise the default for the type.
        /// </summary>
        internal static DateTime CoerceToUtcDateValue(string dtoText, long dataType, bool isTimeZoneIndependent, TimeZoneInfo userTzi, bool isValueFromClient, DateTime? defaultValue = null)
        {
            if (!DateTimeOffset.TryParse(dtoText, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out var dtBuffer))
            {
                return defaultValue ?? GetDefaultForType(dataType, isTimeZoneIndependent, userTzi);
            }

            DateTime date;
            if (isTimeZoneIndependent)
            {
                if (isValueFromClient)
                {
                    // Client values are moved onto the user's wall clock first. The offset is then
                    // dropped, so the wall-clock reading is stored labelled Utc.
                    dtBuffer = TimeZoneInfo.ConvertTime(dtBuffer, userTzi);
                }
                date = DateTime.SpecifyKind(dtBuffer.DateTime, DateTimeKind.Utc);
            }
            else
            { // If the time zone is not independent we don't want to change the time so users see exactly what they selected
                date = dtBuffer.UtcDateTime;
            }

            // For Time values only the time of day is kept, and it is placed on today's UTC date.
            if (dataType == (long)FormulaTokenValueType.Time)
            {
                // We set the resulting utc DateTime to today's date in UTC + timeSpan so that we don't loose the time when we make the conversion based on the user's time zone
                var dtNowUtc = DateTime.UtcNow;
                dtNowUtc = dtNowUtc.Date;
                date = dtNowUtc.Add(date.TimeOfDay);
            }

            return date;
        }

        /// <summary>
        /// Truncates to the calendar day. Outside independent mode it then shifts by the zone's
        /// offset for that day, so midnight 3 Jan in a UTC+1 zone becomes 23:00 on 2 Jan.
        /// </summary>
        internal static DateTime GetUtcDate(DateTime dateTime, bool isTimeZoneIndependent, TimeZoneInfo tzi = null)
        {
            if (DateTimeKind.Utc != dateTime.Kind)
                dateTime = dateTime.ToUniversalTime();

            // Drop off the time portion and adjust to the user's local tz to get the apporpriate utc offset for the user's date.
            DateTime date = dateTime.Date;

            // Create a DateTimeOffset based on the calendar day of the local date to get the appropriate offset for that date in the target timezone.
            DateTimeOffset calendarDay = new DateTimeOffset(date.Year, date.Month, date.Day, 0, 0, 0, TimeSpan.Zero);

            // With no zone given, the server's local zone is used.
            if (!isTimeZoneIndependent)
                date = date.Subtract((tzi ?? TimeZoneInfo.Local).GetUtcOffset(calendarDay));

            // If date is no longer Utc-kind here, ToUniversalTime shifts it again by the server's
            // local zone.
            return date.ToUniversalTime();
        }

        internal static DateTime GetUtcDate(int year, int month, int day, bool isTimeZoneIndependent, TimeZoneInfo tzi = null)
        {
            DateTime dt = GetDateFromValues(year, month, day);
            return GetUtcDate(dt, isTimeZoneIndependent, tzi);
        }

        internal static DateTime GetUtcDate(string dateText, bool isTimeZoneIndependent, TimeZoneInfo tzi = null)
        {
            // Offset-less text is taken as UTC, and the result comes back as UTC.
            DateTime dt = DateTime.Parse(dateText, null, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
            return GetUtcDate(dt, isTimeZoneIndependent, tzi);
        }

        /// <summary>
        /// Years 0 to 1899 are read as offsets from 1900, so 95 means 1995. Months and days outside
        /// their normal range roll over, so month 13 of 2020 is January 2021 and day 0 is the last
        /// day of the previous month.
        /// </summary>
        internal static DateTime GetExcelDate(int year, int month, int day)
        {
            // Excel uses a 1 based index to specify dates using 3 parameters. Also, Excel is only accurate from the year 1900 to
            // the year 10000. C# dates are zero based and are inaccurate prior to 1900 and later than 10000. We need to use the daysInMonth
            // accessor's because the other parameters may be unusual. For example, you can pass a day of -5 to subtract 5 days from
            // the first of the month.
            if (year >= 0 && year <= 1899)
                year += 1900;
            else if (year > 10000 || year < 0)
                throw new ArgumentOutOfRangeException(nameof(year), $"Year argument is out of range: {year}. It must be between 0 and 10000, inclusive.");

            // An out-of-range month rolls forward from January, so month 0 is December of the
            // previous year.
            DateTime date = !(month <= 12 && month >= 1) ? new DateTime(year, 1, 1).AddMonths(month - 1) : new DateTime(year, month, 1);

            // In addition, DateTime might get cut off at year 9999 so we need to reverify the month and days validations
            year = date.Year;
            month = date.Month;

            // Days are applied after the month is settled, so day -5 of March gives 24 February.
            date = !(day <= DateTime.DaysInMonth(year, month) && day >= 1) ? new DateTime(year, month, 1, 0, 0, 0, DateTimeKind.Utc).AddDays(day - 1) : new DateTime(year, month, day, 0, 0, 0, DateTimeKind.Utc);

            return date;
        }

        internal static DateTime GetDateFromValues(int year, int month, int day)
        {
            DateTime dt = DateValuesRequireSpecialHandling(year, month, day) ? GetExcelDate(year, month, day) : new DateTime(year, month, day, 0, 0, 0, DateTimeKind.Utc);
            return dt;
        }

        private static bool DateValuesRequireSpecialHandling(int year, int month, int day)
        {
            // Any value that would make the DateTime constructor throw goes through the
            // Excel-style rollover instead. Note that DaysInMonth itself throws when the month is
            // out of range.
            return year < 1900 || (month < 1 || month > 12) || day > DateTime.DaysInMonth(year, month) || day < 1;
        }

        internal static DateTime GetUtcTime(TimeSpan time, bool isTimeZoneIndependent, TimeZoneInfo tzi)
        {
            // The date is the user's local today, so the returned UTC instant may fall on an
            // adjacent UTC date.
            DateTime date = TimeZoneInfo.ConvertTime(DateTime.UtcNow, tzi).Date;
            DateTime local = date.Add(time);
            if (isTimeZoneIndependent)
                return DateTime.SpecifyKind(local, DateTimeKind.Utc);
            return TimeZoneInfo.ConvertTimeToUtc(local, tzi);
        }

        internal static DateTime GetUtcTime(int hours, int minutes, int seconds, bool isTimeZoneIndependent, TimeZoneInfo tzi)
        {
            // Hours, minutes and seconds may overflow into days. For example, 25 hours carries one
            // day forward in the Add below.
            TimeSpan time = new TimeSpan(0, hours, minutes, seconds);
            return GetUtcTime(time, isTimeZoneIndependent, tzi);
        }

        internal static DateTime GetUtcTime(string timeText, bool isTimeZoneIndependent, TimeZoneInfo tzi)
        {
            // Only the time part of the parsed text is used, and any date part is discarded.
            TimeSpan time = DateTime.Parse(timeText).TimeOfDay;
            return GetUtcTime(time, isTimeZoneIndependent, tzi);
        }

        /// <summary>
        /// Returns the user's wall-clock time with Kind Unspecified, or null if the value cannot be
        /// read as a date. A null argument throws at ToString.
        /// </summary>
        public static DateTime? GetUserLocalDateTime(object utcDate, TimeZoneInfo userTimeZoneInfo)
        {
            DateTime? buffer = default(DateTime?);

            // Correct handling is someone supplies a DateTimeKind.Utc (as expected)
            if (utcDate is DateTime cast)
            {
                if (cast.Kind == DateTimeKind.Local)
                {
                    Renlerio.Common.Utility.Log.WriteWarningIf(Renlerio.Common.Utility.LogToggle.Modeling,
                        () => $"GetUserLocalDateTime was passed a DateTime with a Kind of DateTimeKind.Local. " +
                            "The method expects UTC date/times so the result may not be as expected.");
                }
                // Local and Unspecified values are relabelled as Utc without being shifted, so a
                // Local value keeps its clock reading.
                buffer = new DateTime?(DateTime.SpecifyKind(cast, DateTimeKind.Utc));
            }
            else if (DateTime.TryParse(
                    s: utcDate.ToString(),
                    provider: CultureInfo.InvariantCulture,
                    styles: DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal,
                    result: out var ti
                )
            )
            {
                buffer = new DateTime?(ti);
            }

            if (!buffer.HasValue)
                return null;

            var tmp = TimeZoneInfo.ConvertTimeFromUtc(buffer.Value, userTimeZoneInfo);
            // We create a versionless DateTime
            var dr = DateTime.SpecifyKind(tmp, DateTimeKind.Unspecified);
            return new DateTime?(dr);
        }

        public static DateTime GetUserLocalDateTime(DateTime utcDate, TimeZoneInfo userTimeZoneInfo)
        {
            object val = utcDate;
            // An unparseable value cannot occur for a DateTime argument, so GetValueOrDefault
            // never falls back to MinValue here.
            return GetUserLocalDateTime(val, userTimeZoneInfo).GetValueOrDefault();
        }

        public static DateTime TruncateMilliseconds(DateTime dateTime)
        {
            // Removes everything below whole seconds. For example, 12:00:00.750 becomes 12:00:00.
            return dateTime.AddTicks(-(dateTime.Ticks % TimeSpan.TicksPerSecond));
        }

        public static DateTime TruncateMicroseconds(DateTime dateTime)
        {
            // 10,000 ticks is one millisecond, so this keeps whole milliseconds despite the
            // method's name.
            return dateTime.AddTicks(-(dateTime.Ticks % 10_000));
        }
    }
}
