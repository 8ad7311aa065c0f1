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
        /// A value read as a flag: booleans as they are, numbers (and numeric text) true when not
        /// zero, text "true"/"false" in any case; null, DBNull and other text give false.
        /// </summary>
        public static bool SafeConvertToBool(this object value)
        {
            switch (value)
            {
                case null: return false;
                case bool b: return b;
                case string s:
                    s = s.Trim();
                    if (bool.TryParse(s, out var parsed)) return parsed;
                    return double.TryParse(s, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out var number) && number != 0;
                case IConvertible c when !(value is DBNull):
                    try { return Convert.ToDouble(c, System.Globalization.CultureInfo.InvariantCulture) != 0; }
                    catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException) { return false; }
                default: return false;
            }
        }

        /// <summary>
        /// Column i of the record as text; null for a database null.
        /// </summary>
        public static string DrGetString(this System.Data.IDataRecord dr, int i)
        {
            return dr.IsDBNull(i) ? null : Convert.ToString(dr.GetValue(i), System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Column i of the record as text; defaultValue for a database null.
        /// </summary>
        public static string DrGetString(this System.Data.IDataRecord dr, int i, string defaultValue)
        {
            return dr.IsDBNull(i) ? defaultValue : Convert.ToString(dr.GetValue(i), System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Column i of the record as a decimal; defaultValue for a database null.
        /// </summary>
        public static decimal DrGetDecimal(this System.Data.IDataRecord dr, int i, decimal defaultValue)
        {
            return dr.IsDBNull(i) ? defaultValue : Convert.ToDecimal(dr.GetValue(i), System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The scheme and authority of an absolute URL ("https://host:port"); the text unchanged when
        /// it is not an absolute URL.
        /// </summary>
        public static string ExtractSchemeAndDomainFromURL(string url)
        {
            return Uri.TryCreate(url, UriKind.Absolute, out var uri) ? uri.GetLeftPart(UriPartial.Authority) : url;
        }

        /// <summary>
        /// True when both absolute URLs name the same web site: same scheme, host (any case) and port.
        /// </summary>
        public static bool UrlsAreInSameSite(string url1, string url2)
        {
            return Uri.TryCreate(url1, UriKind.Absolute, out var u1) && Uri.TryCreate(url2, UriKind.Absolute, out var u2)
                && Uri.Compare(u1, u2, UriComponents.SchemeAndServer, UriFormat.Unescaped, StringComparison.OrdinalIgnoreCase) == 0;
        }
    }
}
