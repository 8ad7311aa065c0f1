/*
 * Pairs a DateTime with the CultureInfo it should be shown in, so every string form of the value
 * uses that stored culture. Two values are equal only when both the instant and the culture name
 * match.
 */
using System;
using System.Globalization;

namespace Renlerio.Common.AbstractDataTypes
{
    public readonly struct CulturedDateTime : IFormattable
    {
        public readonly DateTime Value;

        public readonly CultureInfo Culture;

        internal CulturedDateTime(DateTime value, CultureInfo culture)
        {
            Value = value;
            Culture = culture ?? throw new ArgumentNullException(nameof(culture), "CulturedDateTime requires a culture.");
        }

        /// <summary>
        /// Any provider passed in through IFormattable, for example by string.Format, is ignored
        /// and Culture is used instead.
        /// </summary>
        string IFormattable.ToString(string format, IFormatProvider _) => ToString(format);

        public string ToString(string format) => string.IsNullOrEmpty(format) ? Value.ToString(Culture) : Value.ToString(format, Culture);

        public override string ToString() => Value.ToString(Culture);

        /// <summary>
        /// Cultures are matched by Name, so two separate CultureInfo objects for the same culture
        /// still compare equal.
        /// </summary>
        public override bool Equals(object obj) => obj is CulturedDateTime && ((CulturedDateTime) obj).Value == Value && ((CulturedDateTime) obj).Culture.Name == Culture.Name;

        public override int GetHashCode() => Value.GetHashCode() ^ Culture.GetHashCode();

        public static bool operator ==(CulturedDateTime left, CulturedDateTime right) => left.Equals(right);

        public static bool operator !=(CulturedDateTime left, CulturedDateTime right) => !(left == right);
    }
}
