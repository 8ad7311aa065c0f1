using System;
using System.Globalization;

namespace Renlerio.Common.Utility
{
    /// <summary>
    /// A date and time together with the culture it is shown in: ToString formats with that
    /// culture.
    /// </summary>
    public struct CulturedDateTime : IFormattable
    {
        public CulturedDateTime(DateTime value, CultureInfo culture)
        {
            Value = value;
            Culture = culture ?? CultureInfo.CurrentCulture;
        }

        public DateTime Value { get; }
        public CultureInfo Culture { get; }

        public string ToString(string format) => Value.ToString(format, Culture ?? CultureInfo.CurrentCulture);

        public string ToString(string format, IFormatProvider formatProvider) => Value.ToString(format, formatProvider ?? Culture ?? CultureInfo.CurrentCulture);

        /// <summary> The culture's general date and time pattern, e.g. 12/14/2026 1:30:00 PM for en-US. </summary>
        public override string ToString() => Value.ToString(Culture ?? CultureInfo.CurrentCulture);
    }

    public static class CulturedDateTimeExt
    {
        public static CulturedDateTime WithCulture(this DateTime value, CultureInfo culture) => new CulturedDateTime(value, culture);
    }
}
