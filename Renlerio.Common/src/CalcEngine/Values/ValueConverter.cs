using System;
using System.Globalization;
using Renlerio.CalcEngine.SpecialValues;

namespace Renlerio.CalcEngine.Values
{
    /// <summary>
    /// Conversions of calculation values as spreadsheets make them: null is 0, "" or FALSE, TRUE
    /// is 1, numbers are doubles (dates as OLE automation dates), error values pass through.
    /// </summary>
    public static class ValueConverter
    {
        /// <summary>
        /// Numeric CLR values become double; other values are kept.
        /// </summary>
        public static object Normalize(object value)
        {
            switch (value)
            {
                case double _: return value;
                case int _: case long _: case short _: case byte _: case float _: case decimal _: case uint _: case ulong _: case ushort _: case sbyte _:
                    return Convert.ToDouble(value, CultureInfo.InvariantCulture);
                case IOptional optional: return optional.HasValue ? Normalize(optional.ValueAsObject) : null;
                default: return value;
            }
        }

        public static bool IsNumber(object value) => Normalize(value) is double;

        /// <summary>
        /// The value as a number; false with the error (#VALUE! for text that is no number) otherwise.
        /// </summary>
        public static bool TryToNumber(object value, out double number, out SpecialValue error)
        {
            number = 0;
            error = null;
            value = Normalize(value);
            switch (value)
            {
                case null: return true;
                case double d: number = d; return true;
                case bool b: number = b ? 1 : 0; return true;
                case DateTime dt: number = dt.ToOADate(); return true;
                case SpecialValue sv: error = sv; return false;
                case string s:
                    if ((error = SpecialValue.FromText(s)) != null) return false;
                    if (s.Trim().Length == 0) return true;
                    if (double.TryParse(s, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out number)
                        || double.TryParse(s, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out number))
                        return true;
                    break;
            }
            error = SpecialValue.Invalid;
            return false;
        }

        public static bool TryToBoolean(object value, out bool result, out SpecialValue error)
        {
            result = false;
            error = null;
            value = Normalize(value);
            switch (value)
            {
                case null: return true;
                case bool b: result = b; return true;
                case double d: result = d != 0; return true;
                case SpecialValue sv: error = sv; return false;
                case string s:
                    if ((error = SpecialValue.FromText(s)) != null) return false;
                    if (bool.TryParse(s.Trim(), out result)) return true;
                    if (s.Trim().Length == 0) return true;
                    break;
            }
            error = SpecialValue.Invalid;
            return false;
        }

        /// <summary>
        /// The value as text: numbers in invariant form with at most 15 significant digits, booleans
        /// as TRUE/FALSE, null as "".
        /// </summary>
        public static string ToText(object value)
        {
            value = Normalize(value);
            switch (value)
            {
                case null: return string.Empty;
                case string s: return s;
                case bool b: return b ? "TRUE" : "FALSE";
                case double d: return d.ToString("G15", CultureInfo.InvariantCulture);
                case DateTime dt: return dt.ToString(CultureInfo.InvariantCulture);
                default: return value.ToString();
            }
        }

        /// <summary>
        /// Compares as spreadsheets do: numbers by value, text ignoring case, booleans FALSE before
        /// TRUE; across types numbers sort before text and text before booleans. Null takes the type
        /// of the other value.
        /// </summary>
        public static int Compare(object left, object right)
        {
            left = comparable(Normalize(left), Normalize(right));
            right = comparable(Normalize(right), left);
            int lr = rank(left), rr = rank(right);
            if (lr != rr) return lr.CompareTo(rr);
            switch (left)
            {
                case double d: return d.CompareTo((double)right);
                case bool b: return b.CompareTo((bool)right);
                default: return string.Compare((string)left, (string)right, StringComparison.OrdinalIgnoreCase);
            }
        }

        private static object comparable(object value, object other)
        {
            if (value is DateTime dt) return dt.ToOADate();
            if (value != null) return value is double || value is bool || value is string ? value : value.ToString();
            other = other is DateTime ? 0d : other;
            return other is double ? 0d : other is bool ? (object)false : string.Empty;
        }

        private static int rank(object value) => value is double ? 0 : value is string ? 1 : 2;

        /// <summary>
        /// Converts a calculated value to the type a property is stored as (double, int, string,
        /// bool or DateTime); false when it cannot be.
        /// </summary>
        public static bool TryConvert(object value, Type type, out object result)
        {
            result = Normalize(value);
            if (type == null || result == null || type == typeof(object) || type.IsInstanceOfType(result)) return true;
            if (type == typeof(string)) { result = ToText(result); return true; }
            if (type == typeof(bool)) { var ok = TryToBoolean(result, out var b, out _); result = b; return ok; }
            if (!TryToNumber(result, out var d, out _)) return false;
            if (type == typeof(double)) result = d;
            else if (type == typeof(int)) result = (int)Math.Round(d, MidpointRounding.AwayFromZero);
            else if (type == typeof(long)) result = (long)Math.Round(d, MidpointRounding.AwayFromZero);
            else if (type == typeof(decimal)) result = (decimal)d;
            else if (type == typeof(DateTime)) result = DateTime.FromOADate(d);
            else return false;
            return true;
        }
    }
}
