/*
 * Holds two groups of format helpers. The first tells whether a format string describes a date, a
 * time or both: it checks an exact table first and falls back to a letter test. The second
 * converts doubles to fraction text. FormatFraction picks either a continued-fraction search
 * bounded by denominator digits or rounding to a fixed denominator; both produce a FractionValue,
 * which stores the sign apart from absolute parts and renders plain or mixed text, optionally
 * reduced. UnformatFraction parses that text back to a double with a regex.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Renlerio.Common.Utility
{
    public static class NumberFormatter
    {
        public const string FormatDateTime = "DateTime";
        public const string FormatDateOnly = "DateOnly";
        public const string FormatTimeOnly = "TimeOnly";

        class DateTimeFormatInfo
        {
            public readonly string Format;
            public readonly bool HasDateFormat;
            public readonly bool HasTimeFormat;

            public DateTimeFormatInfo(string format, bool hasDateFormat, bool hasTimeFormat)
            {
                Format = format;
                HasDateFormat = hasDateFormat;
                HasTimeFormat = hasTimeFormat;
            }
        }

        /// <summary>
        /// This is the exact-match table for IsDateTimeFormat. The first three entries are named
        /// tokens rather than patterns, and the two flags say whether a format shows a date, a
        /// time, or both.
        /// </summary>
        private static readonly DateTimeFormatInfo[] _predefDateTimeFormats = new[]
        {
            new DateTimeFormatInfo(FormatDateTime, true, true),
            new DateTimeFormatInfo(FormatDateOnly, true, false),
            new DateTimeFormatInfo(FormatTimeOnly, false, true),
            new DateTimeFormatInfo("M/d/yy h:mm", true, true),
            new DateTimeFormatInfo("M/d/yy", true, false),
            new DateTimeFormatInfo("d-MM-yyyy", true, false),
            new DateTimeFormatInfo("MMM-yyyy", true, false),
            new DateTimeFormatInfo("yyyy-MM-dd", true, false),
            new DateTimeFormatInfo("yyyy-MM-dd hh:mm:ss", true, true),
            new DateTimeFormatInfo("hh:mm", false, true),
            new DateTimeFormatInfo("hh:mm:ss", false, true),
        };

        public static IEnumerable<string> GetDateTimeFormats()
        {
            // Returns the format strings lazily, in table order.
            return _predefDateTimeFormats.Select(f => f.Format);
        }

        public static bool IsDateTimeFormat(this string format)
        {
            bool isDate, isTime;
            return IsDateTimeFormat(format, out isDate, out isTime);
        }

        public static bool IsDateTimeFormat(string format, out bool isDate, out bool isTime)
        {
            isDate = isTime = false;
            // Empty input and text wrapped in braces, such as "{0}", are never treated as
            // date/time formats.
            if (string.IsNullOrEmpty(format) || (format[0] == '{' && format[format.Length - 1] == '}'))
                return false;
            // The lookup is an exact, case-sensitive comparison, so "YYYY-MM-DD" falls through to
            // the letter test below.
            var predefInfo = _predefDateTimeFormats.FirstOrDefault(f => f.Format == format);
            if (null != predefInfo)
            {
                isDate = predefInfo.HasDateFormat;
                isTime = predefInfo.HasTimeFormat;
                return true;
            }
            // checking for 'm' is a bit of a hack, but won't work for 'h' because some number formats use
            // 'h' for 'hundred', so this is the best option. Will update this pattern if any conflicts arise.
            if (format.IndexOf("m", StringComparison.InvariantCultureIgnoreCase) > -1)
            {
                // Examples: "dd-MMM" sets isDate, and "h:mm" sets isTime. "mm:ss" returns true
                // with both flags false, while "#,##0.00" has no m and returns false.
                if(format.IndexOf("d", StringComparison.InvariantCultureIgnoreCase) > -1)
                    isDate = true;
                if(format.IndexOf("h", StringComparison.InvariantCultureIgnoreCase) > -1)
                    isTime = true;
                return true;
            }
            return false;
        }


        /// <summary>
        /// Accepts an optional leading minus and then either a whole number, a whole number
        /// followed by whitespace and a fraction, or a bare fraction. Nothing else may come before
        /// or after, so a plus sign, decimals or spaces around the slash all fail to match.
        /// </summary>
        private static readonly Regex FractionRegex = new Regex(@"
^
(?'SIGN' [-]? )
(   (?'WHOLE' \d+)
  | (?'WHOLE' \d+) \s+ (?'NUMER' \d+) / (?'DENOM' \d+)
  |                    (?'NUMER' \d+) / (?'DENOM' \d+)
)
$
", RegexOptions.ExplicitCapture | RegexOptions.IgnorePatternWhitespace);
        /// <summary>
        /// For GivenPrecision, arg is the most digits the denominator may have (1 to 8). For
        /// GivenDenominator, arg is the exact denominator. Any other mode throws.
        /// </summary>
        public static string FormatFraction(double inputNumber, FractionFormatMode mode, int arg,
                                            ImproperFractionNotation notation, bool reduce)
        {
            FractionValue fraction;
            switch (mode)
            {
                case FractionFormatMode.GivenPrecision:
                    fraction = findRationalApprox(inputNumber, arg, reduce);
                    break;
                case FractionFormatMode.GivenDenominator:
                    fraction = decomposeByDenominator(inputNumber, arg, reduce);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(mode), mode, "Unsupported format mode");
            }
            return fraction.Format(notation);
        }

        public static double UnformatFraction(string formattedFraction)
        {
            double number = 0d;
            // Null is read as empty, which fails the match; any input that does not match returns
            // 0.
            Match m = FractionRegex.Match(formattedFraction ?? String.Empty);
            if (m.Success)
            {
                string sign    = m.Groups["SIGN" ].Value;
                string wholeParts = m.Groups["WHOLE"].Value;
                string numerS  = m.Groups["NUMER"].Value;
                string denomS  = m.Groups["DENOM"].Value;
                if (!(string.IsNullOrEmpty(wholeParts))) number += double.Parse(wholeParts);
                if (!(string.IsNullOrEmpty(numerS) || string.IsNullOrEmpty(denomS)))
                {
                    // A denominator too large for int throws OverflowException. A zero denominator
                    // drops the fractional part, so "2 3/0" gives 2.
                    int denomV = int.Parse(denomS);
                    if (0 != denomV) number += double.Parse(numerS)/ denomV;
                }
                // The sign applies to the whole sum; for example, "-1 3/4" gives -(1 + 0.75) =
                // -1.75.
                if ("-" == sign) number = (-1d) * number;

            }
            return number;
        }

        sealed class FractionValue
        {
            readonly int _sign;
            readonly int _p;
            readonly int _q;
            readonly bool _reduce;

            public FractionValue(int numerator, int denominator, bool reduce)
            {
                // The sign is kept apart and both parts are stored as absolute values, so -3 over
                // 4 and 3 over -4 both become sign -1 with 3 and 4. A zero numerator gives sign 0.
                _sign   = Math.Sign(numerator) * Math.Sign(denominator);
                _p   = Math.Abs(numerator);
                _q   = Math.Abs(denominator);
                _reduce = reduce;
            }
            /// <summary>
            /// Both parts are rounded with Math.Round's default midpoint rule, which rounds halves
            /// to the even integer.
            /// </summary>
            public FractionValue(double numerator, double denominator, bool reduce) : this((int)Math.Round(numerator), (int)Math.Round(denominator), reduce) { }

            public string Format(ImproperFractionNotation notation)
            {
                int numr = _p;
                int denom = _q;
                string result;
                // Whole-number form is used when the denominator is 1, or in Mixed notation when
                // the value is at least one; otherwise a plain fraction is written.
                if (1 == denom || (numr >= denom && ImproperFractionNotation.Mixed == notation))
                {
                    // Example: with sign -1, 7 and 4 in Mixed notation, -7 / 4 truncates to -1 and
                    // 7 % 4 is 3, giving "-1 3/4". With reduce, 10 over 4 gives 2 with remainder
                    // 2, which reduces to "2 1/2".
                    int wholeVal       = (_sign * numr / denom);
                    int remainder      = numr % denom;
                    if (0 == remainder) result = string.Format("{0:0}", wholeVal);
                    else
                    {
                        if (_reduce) reduceResult(ref remainder, ref denom);
                        result = string.Format("{0:0} {1:0}/{2:0}", wholeVal, remainder, denom);
                    }
                }
                else if (0 == numr) result = "0";
                else
                {
                    // Only this branch reduces the full fraction; for example, 6 over 8 becomes
                    // "3/4". The sign goes on the numerator.
                    if (_reduce) reduceResult(ref numr, ref denom);
                    result = string.Format("{0:0}/{1:0}", (_sign * numr), denom);
                }
                return result;
            }

            void reduceResult(ref int num, ref int denom)
            {
                int gcd = calcGCD(num, denom);
                if (1 == gcd) return;
                num   = num   / gcd;
                denom = denom / gcd;
            }
            /// <summary>
            /// Subtractive Euclid: the larger value is reduced by the smaller until the two meet.
            /// For example, (6, 8) → (6, 2) → (4, 2) → (2, 2) gives 2.
            /// </summary>
            int calcGCD(int a, int b)
            {
                a = Math.Abs(a);
                b = Math.Abs(b);
                while (a != b) {
                    if (a > b) a = a - b;
                    else       b = b - a;
                }
                return a;
            }
        }
        /// <summary>
        /// Builds continued-fraction convergents h/kk of x and returns the last one whose
        /// denominator has no more digits than decimalPlaces.
        /// </summary>
        private static FractionValue findRationalApprox(double x, int decimalPlaces, bool reduce)
        {
            if (decimalPlaces < 1 || decimalPlaces > 8) throw new ArgumentOutOfRangeException("decimalPlaces",decimalPlaces,"Value must be between 1 and 8, inclusive.");
            int k;
            int n = 12;
            double[] x2  = new double[n];
            double[] a  = new double[n];
            double[] h  = new double[n];
            double[] kk = new double[n];
            k      = 0;
            // Seeds for the recurrence: slots 0 and 1 hold the two terms before the first
            // convergent, 0/1 and 1/0.
            h[k]  = 0.0;
            kk[k] = 1.0;
            k      = 1;
            h[k]  = 1.0;
            kk[k] = 0.0;
            k     = 2;
            x2[k] = x;
            bool firstTime = true;
            bool done;
             do {
                if (!firstTime) {
                    double diff = x2[k-1] - a[k-1];
                    // Stops when the leftover fractional part is zero, which means the previous
                    // convergent already equals x. double.Epsilon is the smallest positive double,
                    // so this is in effect an exact-zero test.
                    done = (Math.Abs(diff) <= double.Epsilon);
                    if (!done) x2[k] = 1.0 / diff;
                } else {
                    x2[k] = x;
                    firstTime = false;
                    done = false;
                }
                if (!done) {
                    a[k]  = Math.Floor(x2[k]); // decrease to next whole number
                    h[k]  = a[k] * h[k-1] + h[k-2];
                    kk[k] = a[k] * kk[k-1] + kk[k-2]; // accumulate denominator over and over again
                    // This is the digit count of the denominator; for example, 12 gives
                    // floor(1.079 + 1) = 2. When the count exceeds decimalPlaces, the loop ends
                    // and the convergent at k-1 is returned instead.
                    int decimalPlacesCount = (int)Math.Floor(Math.Log10(kk[k]) + 1d);
                    done = decimalPlacesCount > decimalPlaces;
                    if (!done) {
                        ++k;
                        // When k reaches the end of the arrays, the last three entries of each are
                        // copied to the front and k is set to 2. This keeps the arrays at twelve
                        // slots however long the loop runs.
                        if (k >= n) {
                            x2[0] = x2[n - 3];
                            x2[1] = x2[n - 2];
                            x2[2] = x2[n - 1];
                            a[0] = a[n - 3];
                            a[1] = a[n - 2];
                            a[2] = a[n - 1];
                            h[0] = h[n - 3];
                            h[1] = h[n - 2];
                            h[2] = h[n - 1];
                            kk[0] = kk[n - 3];
                            kk[1] = kk[n - 2];
                            kk[2] = kk[n - 1];
                            k = 2;
                        }
                    }
                }
            } while (!done);
            // Trace for x = 0.5 with one place: k=2 gives a=0 and 0/1, and k=3 gives x2=2, a=2 and
            // 1/2. At k=4 the remainder 2 - 2 is zero, so 1/2 at k-1 is returned.
            return new FractionValue( h[k-1],kk[k-1], reduce);
        }

        private static FractionValue decomposeByDenominator(double inputNumber, int denominator, bool reduce)
        {
            // Example: 0.3 with denominator 8 gives round(2.4) = 2, so 2/8, or 1/4 with reduce. An
            // input of 0.3125 gives 2.5, which rounds to even, 2.
            int numerator = (int)Math.Round(inputNumber * denominator);
            return new FractionValue(numerator, denominator, reduce);
        }
    }
}
