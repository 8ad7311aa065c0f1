/*
 * Evaluates spreadsheet functions by name. A table maps each name to its allowed argument counts
 * and a delegate. Invoke checks the count, normalizes every argument, runs the delegate and turns
 * a NaN or infinite result into NotNumeric. The delegates share small helpers that convert
 * arguments and pass on the first special value they meet: numbers and booleans for aggregates,
 * num and text for fixed argument lists, date for serial numbers, and range, match and criterion
 * for the lookup and conditional functions. IsBuiltIn, IsLazy and IsAggregateArgument tell a
 * caller which names exist, which it must evaluate itself, and which arguments arrive as object[]
 * ranges.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Renlerio.CalcEngine.SpecialValues;
using Renlerio.CalcEngine.Values;

namespace Renlerio.CalcEngine.Functions
{
    /// <summary>
    /// The spreadsheet functions the engine evaluates itself. IF, IFERROR and CHOOSE evaluate only
    /// the argument they return, so the evaluator runs them; the others get evaluated arguments,
    /// where an aggregate argument (of SUM, MIN, MAX, AVERAGE, COUNT, COUNTA, AND, OR, PRODUCT,
    /// SUMSQ, STDEV, STDEVP, VAR, VARP, and the ranges of the lookup functions) is an object[] of
    /// all values of a property: a range one row high, a column for each selection, as on the sheet.
    /// </summary>
    public static class BuiltInFunctions
    {
        /// <summary>
        /// Receives arguments Invoke has already normalized and returns a value or a SpecialValue;
        /// the lazy names have no delegate.
        /// </summary>
        private delegate object Function(object[] args);

        /// <summary>
        /// These names are only recognised here, never run: they have no entry in _functions, so
        /// Invoke on them returns NameError while IsBuiltIn still reports them.
        /// </summary>
        private static readonly HashSet<string> _lazy = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "IF", "IFERROR", "CHOOSE" };

        /// <summary>
        /// Every argument of these is an aggregate argument; other names get range arguments only
        /// through _ranges.
        /// </summary>
        private static readonly HashSet<string> _aggregates = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "SUM", "MIN", "MAX", "AVERAGE", "COUNT", "COUNTA", "AND", "OR", "PRODUCT", "SUMSQ", "STDEV", "STDEVP", "VAR", "VARP" };

        // the range arguments of the lookup functions; their other arguments are single values
        private static readonly Dictionary<string, int[]> _ranges = new Dictionary<string, int[]>(StringComparer.OrdinalIgnoreCase)
        {
            ["VLOOKUP"] = new[] { 1 }, ["MATCH"] = new[] { 1 }, ["INDEX"] = new[] { 0 }, ["LOOKUP"] = new[] { 1, 2 }, ["COUNTIF"] = new[] { 0 }, ["SUMIF"] = new[] { 0, 2 },
        };

        /// <summary>
        /// Single-byte code page that CHAR and CODE use to map between a character and its byte
        /// value.
        /// </summary>
        private static readonly Encoding _ansi = Encoding.GetEncoding(1252);

        /// <summary>
        /// Each entry holds the minimum and maximum argument counts Invoke enforces, then the
        /// delegate; lookups ignore case, so sum and SUM are the same entry.
        /// </summary>
        private static readonly Dictionary<string, (int min, int max, Function fn)> _functions = new Dictionary<string, (int, int, Function)>(StringComparer.OrdinalIgnoreCase)
        {
            // numbers returns null and sets e when a value cannot be read as a number, so the
            // pattern either aggregates the list or returns that error; an empty list sums to 0,
            // MIN, MAX and PRODUCT of nothing give 0, and AVERAGE of nothing gives DivZero.
            ["SUM"] = (1, 255, a => numbers(a, out var e) is List<double> l ? (object)l.Sum() : e),
            ["MIN"] = (1, 255, a => numbers(a, out var e) is List<double> l ? (object)(l.Count == 0 ? 0 : l.Min()) : e),
            ["MAX"] = (1, 255, a => numbers(a, out var e) is List<double> l ? (object)(l.Count == 0 ? 0 : l.Max()) : e),
            ["AVERAGE"] = (1, 255, a => numbers(a, out var e) is List<double> l ? (l.Count == 0 ? SpecialValue.DivZero : (object)l.Average()) : e),
            ["COUNT"] = (1, 255, a => (double)flatten(a).Count(v => ValueConverter.IsNumber(v))),
            ["COUNTA"] = (1, 255, a => (double)flatten(a).Count(v => v != null && !(v is string s && s.Length == 0))),
            ["AND"] = (1, 255, a => booleans(a, out var e) is List<bool> l ? (object)l.All(b => b) : e),
            ["OR"] = (1, 255, a => booleans(a, out var e) is List<bool> l ? (object)l.Any(b => b) : e),
            ["NOT"] = (1, 1, a => ValueConverter.TryToBoolean(a[0], out var b, out var e) ? (object)!b : e),
            ["TRUE"] = (0, 0, a => true),
            ["FALSE"] = (0, 0, a => false),
            ["NA"] = (0, 0, a => SpecialValue.NotApplicable),
            ["ABS"] = (1, 1, a => num(a, x => Math.Abs(x[0]))),
            ["INT"] = (1, 1, a => num(a, x => Math.Floor(x[0]))),
            ["TRUNC"] = (1, 2, a => num(a, x => roundBy(x[0], x.Length > 1 ? x[1] : 0, Math.Truncate))),
            ["ROUND"] = (2, 2, a => num(a, x => roundBy(x[0], x[1], v => Math.Round(v, MidpointRounding.AwayFromZero)))),
            ["ROUNDUP"] = (2, 2, a => num(a, x => roundBy(x[0], x[1], v => v < 0 ? Math.Floor(v) : Math.Ceiling(v)))),
            ["ROUNDDOWN"] = (2, 2, a => num(a, x => roundBy(x[0], x[1], Math.Truncate))),
            ["MOD"] = (2, 2, a => num(a, x => x[1] == 0 ? (object)SpecialValue.DivZero : x[0] - x[1] * Math.Floor(x[0] / x[1]))),
            ["POWER"] = (2, 2, a => num(a, x => Math.Pow(x[0], x[1]))),
            ["SQRT"] = (1, 1, a => num(a, x => x[0] < 0 ? (object)SpecialValue.NotNumeric : Math.Sqrt(x[0]))),
            ["CEILING"] = (1, 2, a => num(a, x => multiple(x[0], x.Length > 1 ? x[1] : 1, Math.Ceiling))),
            ["FLOOR"] = (1, 2, a => num(a, x => multiple(x[0], x.Length > 1 ? x[1] : 1, Math.Floor))),
            ["CONCATENATE"] = (1, 255, a => text(a, x => string.Concat(x))),
            ["LEN"] = (1, 1, a => text(a, x => (double)x[0].Length)),
            ["UPPER"] = (1, 1, a => text(a, x => x[0].ToUpper(CultureInfo.CurrentCulture))),
            ["LOWER"] = (1, 1, a => text(a, x => x[0].ToLower(CultureInfo.CurrentCulture))),
            ["TRIM"] = (1, 1, a => text(a, x => string.Join(" ", x[0].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)))),
            ["LEFT"] = (1, 2, a => textCount(a, 1, (s, n) => s.Substring(0, Math.Min(n, s.Length)))),
            ["RIGHT"] = (1, 2, a => textCount(a, 1, (s, n) => s.Substring(s.Length - Math.Min(n, s.Length)))),
            ["MID"] = (3, 3, a => mid(a)),
            ["FIND"] = (2, 3, a => find(a, StringComparison.Ordinal)),
            ["SEARCH"] = (2, 3, a => find(a, StringComparison.OrdinalIgnoreCase)),
            ["SUBSTITUTE"] = (3, 3, a => text(a, x => x[1].Length == 0 ? x[0] : x[0].Replace(x[1], x[2]))),
            ["REPT"] = (2, 2, a => textCount(a, 0, (s, n) => string.Concat(Enumerable.Repeat(s, n)))),
            ["EXACT"] = (2, 2, a => text(a, x => string.Equals(x[0], x[1], StringComparison.Ordinal))),
            ["VALUE"] = (1, 1, a => ValueConverter.TryToNumber(a[0] is string ? a[0] : ValueConverter.ToText(a[0]), out var d, out var e) ? (object)d : e),
            ["ISBLANK"] = (1, 1, a => a[0] == null),
            ["ISERROR"] = (1, 1, a => SpecialValueUtility.IsSpecial(a[0])),
            ["ISNA"] = (1, 1, a => SpecialValueUtility.AsSpecial(a[0]) == SpecialValue.NotApplicable),
            ["ISNUMBER"] = (1, 1, a => ValueConverter.IsNumber(a[0])),
            ["ISTEXT"] = (1, 1, a => a[0] is string s && !SpecialValueUtility.IsSpecial(s)),
            ["ISLOGICAL"] = (1, 1, a => a[0] is bool),
            ["PRODUCT"] = (1, 255, a => numbers(a, out var e) is List<double> l ? (object)(l.Count == 0 ? 0 : l.Aggregate(1d, (p, x) => p * x)) : e),
            ["SUMSQ"] = (1, 255, a => numbers(a, out var e) is List<double> l ? (object)l.Sum(x => x * x) : e),
            ["STDEV"] = (1, 255, a => variance(a, 1, Math.Sqrt)),
            ["STDEVP"] = (1, 255, a => variance(a, 0, Math.Sqrt)),
            ["VAR"] = (1, 255, a => variance(a, 1, v => v)),
            ["VARP"] = (1, 255, a => variance(a, 0, v => v)),
            ["EXP"] = (1, 1, a => num(a, x => Math.Exp(x[0]))),
            ["LN"] = (1, 1, a => num(a, x => x[0] <= 0 ? (object)SpecialValue.NotNumeric : Math.Log(x[0]))),
            ["LOG10"] = (1, 1, a => num(a, x => x[0] <= 0 ? (object)SpecialValue.NotNumeric : Math.Log10(x[0]))),
            ["LOG"] = (1, 2, a => num(a, x => x[0] <= 0 || (x.Length > 1 && x[1] <= 0) ? SpecialValue.NotNumeric : x.Length > 1 && x[1] == 1 ? (object)SpecialValue.DivZero : x.Length > 1 ? Math.Log(x[0], x[1]) : Math.Log10(x[0]))),
            ["PI"] = (0, 0, a => Math.PI),
            ["SIGN"] = (1, 1, a => num(a, x => (double)Math.Sign(x[0]))),
            ["YEAR"] = (1, 1, a => date(a[0], d => d.Year)),
            ["MONTH"] = (1, 1, a => date(a[0], d => d.Month)),
            ["DAY"] = (1, 1, a => date(a[0], d => d.Day)),
            ["HOUR"] = (1, 1, a => date(a[0], d => d.Hour)),
            ["MINUTE"] = (1, 1, a => date(a[0], d => d.Minute)),
            ["SECOND"] = (1, 1, a => date(a[0], d => d.Second)),
            ["WEEKDAY"] = (1, 2, a => num(a.Skip(1).ToArray(), x => weekday(a[0], x.Length > 0 ? (int)x[0] : 1))),
            ["PROPER"] = (1, 1, a => text(a, x => new string(x[0].Select((c, i) => i > 0 && char.IsLetter(x[0][i - 1]) ? char.ToLower(c, CultureInfo.CurrentCulture) : char.ToUpper(c, CultureInfo.CurrentCulture)).ToArray()))),
            ["REPLACE"] = (4, 4, a => num(new[] { a[1], a[2] }, n => n[0] < 1 || n[1] < 0 ? SpecialValue.Invalid : text(new[] { a[0], a[3] }, x =>
            {
                // n[0] is the 1-based start and n[1] the count of characters removed, both checked
                // before the texts; a start past the end is clamped to the length, so the new text
                // is appended. Example: REPLACE("abcdef", 3, 2, "X") has start 2, keeps "ab", adds
                // "X", skips to index 4 and keeps "ef", giving "abXef".
                int start = (int)Math.Min(n[0] - 1, x[0].Length);
                // The removed count is clamped to what is left after start, so a count larger than
                // the rest removes up to the end instead of throwing.
                return x[0].Substring(0, start) + x[1] + x[0].Substring(start + (int)Math.Min(n[1], x[0].Length - start));
            }))),
            ["CHAR"] = (1, 1, a => num(a, x => x[0] < 1 || x[0] >= 256 ? (object)SpecialValue.Invalid : _ansi.GetString(new[] { (byte)x[0] }))),
            ["CODE"] = (1, 1, a => text(a, x => x[0].Length == 0 ? (object)SpecialValue.Invalid : (double)_ansi.GetBytes(x[0].Substring(0, 1))[0])),
            ["FIXED"] = (1, 3, a => num(a.Take(2).ToArray(), x => ValueConverter.TryToBoolean(a.Length > 2 ? a[2] : null, out var noCommas, out var e)
                ? fixedText(x[0], x.Length > 1 ? Math.Truncate(x[1]) : 2, noCommas) : (object)e)),
            ["TEXT"] = (2, 2, a => format(a[0], a[1])),
            ["VLOOKUP"] = (3, 4, a => vlookup(a)),
            ["MATCH"] = (2, 3, a => num(a.Skip(2).ToArray(), x => match(a[0], a[1], x.Length > 0 ? Math.Sign(x[0]) : 1))),
            ["INDEX"] = (2, 3, a => num(a.Skip(1).ToArray(), x => index(range(a[0]), x))),
            ["LOOKUP"] = (2, 3, a => lookup(a)),
            ["COUNTIF"] = (2, 2, a => SpecialValueUtility.AsSpecial(a[1]) ?? (object)(double)range(a[0]).Count(criterion(a[1]))),
            ["SUMIF"] = (2, 3, a => sumIf(range(a[0]), a[1], range(a.Length > 2 ? a[2] : a[0]))),
        };

        /// <summary>
        /// Counts the lazy names too, although Invoke cannot run them; a null name gives false.
        /// </summary>
        public static bool IsBuiltIn(string name) => name != null && (_functions.ContainsKey(name) || _lazy.Contains(name));

        /// <summary>
        /// Only the fourteen names in _aggregates; the lookup functions take ranges but are not
        /// aggregates.
        /// </summary>
        public static bool IsAggregate(string name) => name != null && _aggregates.Contains(name);

        /// <summary>
        /// True for the arguments that take all values of a property: every argument of an
        /// aggregate, the ranges of the lookup functions.
        /// </summary>
        public static bool IsAggregateArgument(string name, int index) => IsAggregate(name) || (name != null && _ranges.TryGetValue(name, out var ranges) && ranges.Contains(index));

        /// <summary>
        /// True for the functions whose arguments the evaluator evaluates on demand.
        /// </summary>
        public static bool IsLazy(string name) => name != null && _lazy.Contains(name);

        /// <summary>
        /// Runs a function on evaluated arguments; a wrong argument count gives #VALUE!, an unknown
        /// name #NAME?.
        /// </summary>
        public static object Invoke(string name, object[] args)
        {
            // A lazy or unknown name ends here with NameError; name must not be null, since
            // Dictionary.TryGetValue throws on a null key.
            if (!_functions.TryGetValue(name, out var f)) return SpecialValue.NameError;
            // The count is checked before any delegate runs because the delegates index a[0], a[1]
            // and so on without bounds checks; ROUND with one argument gives Invalid instead of an
            // exception.
            if (args.Length < f.min || args.Length > f.max) return SpecialValue.Invalid;
            // Each top-level argument passes through Normalize before the delegate sees it, and
            // the helpers normalize the elements of object[] ranges themselves; the delegate's
            // result is normalized too.
            var result = ValueConverter.Normalize(f.fn(args.Select(ValueConverter.Normalize).ToArray()));
            // A NaN or infinite double, such as POWER(0, -1) or an overflowing EXP, becomes
            // NotNumeric, so no delegate needs its own overflow check.
            return result is double d && (double.IsNaN(d) || double.IsInfinity(d)) ? SpecialValue.NotNumeric : result;
        }

        /// <summary>
        /// Spreads range arguments into their normalized elements and keeps direct arguments as
        /// they are; COUNT, COUNTA and booleans look at every element, unlike numbers, which skips
        /// non-numbers inside ranges.
        /// </summary>
        private static IEnumerable<object> flatten(object[] args) => args.SelectMany(a => a is object[] values ? values.Select(ValueConverter.Normalize) : new[] { a });

        // Direct arguments are converted; within a range only numbers count, as in spreadsheets.
        private static List<double> numbers(object[] args, out SpecialValue error)
        {
            var result = new List<double>();
            // error stays null on success, so callers that match the returned list never read it.
            error = null;
            foreach (var arg in args)
            {
                // A range yields its normalized elements and a direct argument yields itself; arg
                // stays at hand to tell the two cases apart below.
                foreach (var v in arg is object[] values ? values.Select(ValueConverter.Normalize) : new[] { arg })
                {
                    // Inside a range anything that is neither a double nor a special value is
                    // skipped: text, booleans and empty cells. A special value goes on to
                    // TryToNumber. The same values passed directly are each given to TryToNumber.
                    if (arg is object[] && !(v is double) && SpecialValueUtility.AsSpecial(v) == null) continue;
                    // The first value that fails stops the scan: error carries the reason and null
                    // is returned, so later arguments are never looked at.
                    if (!ValueConverter.TryToNumber(v, out var d, out error)) return null;
                    result.Add(d);
                }
            }
            return result;
        }

        /// <summary>
        /// Unlike numbers, every flattened element, including text and empty cells inside ranges,
        /// must convert to a boolean, and the first failure returns null with error set; an empty
        /// list makes AND true and OR false.
        /// </summary>
        private static List<bool> booleans(object[] args, out SpecialValue error)
        {
            var result = new List<bool>();
            error = null;
            foreach (var v in flatten(args))
            {
                if (!ValueConverter.TryToBoolean(v, out var b, out error)) return null;
                result.Add(b);
            }
            return result;
        }

        /// <summary>
        /// Converts every argument to a double in order and returns the first conversion error; fn
        /// runs only when all succeed. WEEKDAY, MATCH, INDEX and FIXED pass a slice so only their
        /// numeric arguments are converted.
        /// </summary>
        private static object num(object[] args, Func<double[], object> fn)
        {
            var x = new double[args.Length];
            for (int i = 0; i < args.Length; i++)
                if (!ValueConverter.TryToNumber(args[i], out x[i], out var error)) return error;
            return fn(x);
        }

        /// <summary>
        /// The first special value among the arguments wins before any is turned into text;
        /// otherwise fn receives every argument as text through ToText.
        /// </summary>
        private static object text(object[] args, Func<string[], object> fn)
        {
            var error = args.Select(SpecialValueUtility.AsSpecial).FirstOrDefault(e => e != null);
            return error ?? fn(args.Select(ValueConverter.ToText).ToArray());
        }

        // text and an optional character count (default 1) as in LEFT/RIGHT, or a required count
        private static object textCount(object[] args, int defaultCount, Func<string, int, object> fn)
        {
            // Without a count argument n is defaultCount; REPT passes 0, but its minimum of two
            // arguments means the count is always present.
            double n = defaultCount;
            if (args.Length > 1 && !ValueConverter.TryToNumber(args[1], out n, out var error)) return error;
            // The count is checked before the text, so a negative count gives Invalid even when
            // the text is an error; fractions are truncated by the cast below, so LEFT("abc", 1.9)
            // gives "a".
            if (n < 0) return SpecialValue.Invalid;
            return text(new[] { args[0] }, x => fn(x[0], (int)n));
        }

        /// <summary>
        /// Start and count are converted and checked before the text, so their errors win.
        /// MID("hello", 2, 3) takes Substring(1, min(3, 5 - 2 + 1 = 4)), giving "ell"; a start past
        /// the end gives empty text, and a count beyond the end is clamped.
        /// </summary>
        private static object mid(object[] args)
        {
            if (!ValueConverter.TryToNumber(args[1], out var start, out var e1)) return e1;
            if (!ValueConverter.TryToNumber(args[2], out var count, out var e2)) return e2;
            if (start < 1 || count < 0) return SpecialValue.Invalid;
            return text(new[] { args[0] }, x => (int)start > x[0].Length ? string.Empty : x[0].Substring((int)start - 1, Math.Min((int)count, x[0].Length - (int)start + 1)));
        }

        private static object find(object[] args, StringComparison comparison)
        {
            // start defaults to 1 and is read before the two texts, so its conversion error comes
            // first.
            double start = 1;
            if (args.Length > 2 && !ValueConverter.TryToNumber(args[2], out start, out var error)) return error;
            return text(args.Take(2).ToArray(), x =>
            {
                // A start one past the end is allowed, so an empty search text there finds that
                // position, e.g. FIND("", "abc", 4) gives 4; a larger start, like a miss, gives
                // Invalid.
                if (start < 1 || start > x[1].Length + 1) return SpecialValue.Invalid;
                // IndexOf takes the 0-based start and the result is turned back to a 1-based
                // position.
                int index = x[1].IndexOf(x[0], (int)start - 1, comparison);
                return index < 0 ? (object)SpecialValue.Invalid : (double)(index + 1);
            });
        }

        /// <summary>
        /// Scales by ten to the power of the truncated digit count, rounds with the given function
        /// and scales back; negative digits round left of the point. Example: ROUND(1234.5, -2) has
        /// factor 0.01, and 12.345 rounds to 12, giving 1200.
        /// </summary>
        private static double roundBy(double value, double digits, Func<double, double> round)
        {
            double factor = Math.Pow(10, Math.Truncate(digits));
            // drops binary noise first, so 2.675 rounds to 2.68 as written
            return round(Math.Round(value * factor, 9)) / factor;
        }

        /// <summary>
        /// Rounds to a multiple of significance: CEILING(7, 3) is ceiling(7/3) = 3 times 3 = 9, and
        /// FLOOR(7, 3) is 6. A zero significance gives 0, a positive value with a negative
        /// significance gives NotNumeric, and a negative value with a negative significance divides
        /// to a positive quotient.
        /// </summary>
        private static object multiple(double value, double significance, Func<double, double> round) =>
            significance == 0 ? 0d : value > 0 && significance < 0 ? (object)SpecialValue.NotNumeric : round(value / significance) * significance;

        /// <summary>
        /// sample is 1 for STDEV and VAR (divide by n - 1) and 0 for STDEVP and VARP (divide by n);
        /// result is Math.Sqrt for the deviations and identity for the variances.
        /// </summary>
        private static object variance(object[] args, int sample, Func<double, double> result)
        {
            if (!(numbers(args, out var error) is List<double> l)) return error;
            // Too few values for the divisor give DivZero: one value for a sample statistic, none
            // for a population one. Example: VAR(2, 4) has mean 3 and squares 1 + 1 = 2, divided
            // by 1 gives 2, while VARP gives 1.
            if (l.Count == 0 || l.Count <= sample) return SpecialValue.DivZero;
            double mean = l.Average();
            return result(l.Sum(x => (x - mean) * (x - mean)) / (l.Count - sample));
        }

        // a date serial number (OLE automation date) or date text, to the nearest second as
        // spreadsheets show times
        private static object date(object value, Func<DateTime, int> part)
        {
            // A value is first read as a serial number; only when that fails is text parsed as a
            // date in the current culture, and if both fail the number conversion's error is
            // returned.
            if (!ValueConverter.TryToNumber(value, out var serial, out var error))
            {
                if (!(value is string s && DateTime.TryParse(s, CultureInfo.CurrentCulture, DateTimeStyles.None, out var parsed))) return error;
                serial = parsed.ToOADate();
            }
            if (serial < 0 || serial >= 2958466) return SpecialValue.NotNumeric;
            // The serial becomes whole seconds added to FromOADate(0), rounded to the nearest
            // second: serial 1.5 is 129600 seconds, so HOUR gives 12, and a time a fraction of a
            // second before a minute rounds into that minute.
            return (double)part(DateTime.FromOADate(0).AddSeconds(Math.Round(serial * 86400)));
        }

        // return type 1: Sunday is 1; 2: Monday is 1; 3: Monday is 0; 11-17: Monday…Sunday is 1
        private static object weekday(object value, int type)
        {
            // first is the DayOfWeek value (Sunday is 0) that counts as day 1, or day 0 for type
            // 3; any other type gives -1 and so NotNumeric. Example: type 2 on a Wednesday gives
            // (3 - 1 + 7) % 7 + 1 = 3; type 12 makes Tuesday 1 and type 17 makes Sunday 1.
            int first = type == 1 ? 0 : type == 2 || type == 3 ? 1 : type >= 11 && type <= 17 ? (type - 10) % 7 : -1;
            return first < 0 ? SpecialValue.NotNumeric : date(value, d => ((int)d.DayOfWeek - first + 7) % 7 + (type == 3 ? 0 : 1));
        }

        private static object fixedText(double value, double decimals, bool noCommas)
        {
            // Rounds away from zero first, so the format prints the rounded value; negative
            // decimals round left of the point, e.g. FIXED(1234.5, -2) rounds to 1200 and prints
            // with no decimals.
            if (decimals < 15) value = roundBy(value, decimals, v => Math.Round(v, MidpointRounding.AwayFromZero));
            // decimals arrives truncated from FIXED and is clamped to 0 through 99, so the format
            // string reads e.g. "N2"; "N" adds group separators and "F" leaves them out.
            return value.ToString((noCommas ? "F" : "N") + Math.Max(0, Math.Min(decimals, 99)), CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Splits a format into tokens in order: quoted text, backslash escapes, bracketed
        /// sections, AM/PM and A/P markers, runs of y, m, d, h or s, and otherwise one character;
        /// Singleline lets "." match a newline, so every character lands in a token.
        /// </summary>
        private static readonly Regex _dateFormatParts = new Regex(@"""[^""]*""|\\.|\[[^\]]*\]|AM/PM|A/P|y+|m+|d+|h+|s+|.", RegexOptions.IgnoreCase | RegexOptions.Singleline);

        // TEXT: a number in a spreadsheet number or date format; text that is no number, and
        // booleans, stay as they are
        private static object format(object value, object formatText)
        {
            // A special value in either argument is returned, the value's first.
            var error = SpecialValueUtility.AsSpecial(value) ?? SpecialValueUtility.AsSpecial(formatText);
            if (error != null) return error;
            string f = ValueConverter.ToText(formatText);
            // An empty format gives empty text whatever the value is.
            if (f.Length == 0) return f;
            // Booleans, blank text and text that does not read as a number come back as text
            // unchanged; numeric text such as "12" goes on to be formatted as a number.
            if (value is bool || (value is string s && (s.Trim().Length == 0 || !ValueConverter.TryToNumber(s, out _, out _)))) return ValueConverter.ToText(value);
            ValueConverter.TryToNumber(value, out var number, out _);
            // General prints the number as ToText does.
            if (f.Equals("General", StringComparison.OrdinalIgnoreCase)) return ValueConverter.ToText(number);
            var parts = _dateFormatParts.Matches(f).Cast<Match>().Select(m => m.Value).ToList();
            bool twelveHours = parts.Any(p => p.Equals("AM/PM", StringComparison.OrdinalIgnoreCase) || p.Equals("A/P", StringComparison.OrdinalIgnoreCase));
            // Without an AM/PM marker or any y, d, h or s token the format is numeric: bracketed
            // sections are removed and the rest is used as a .NET custom number format, so "0.00"
            // on 3.14159 gives "3.14"; m alone does not make a date format.
            if (!twelveHours && !parts.Any(p => "ydhs".IndexOf(char.ToLowerInvariant(p[0])) >= 0))
                return number.ToString(Regex.Replace(f, @"\[[^\]]*\]", string.Empty), CultureInfo.CurrentCulture);
            if (number < 0 || number >= 2958466) return SpecialValue.Invalid;

            // m is the month but after an hour or before seconds the minute; h counts to 12 with AM/PM
            var dotNet = new StringBuilder();
            // last is the kind of the previous date-part token, used to tell minutes from months.
            char last = ' ';
            for (int i = 0; i < parts.Count; i++)
            {
                // Lowercased for the tests; parts[i] keeps the original case for literals copied
                // through.
                string p = parts[i].ToLowerInvariant();
                char kind = "ymdhs".IndexOf(p[0]) >= 0 ? p[0] : ' ';
                // next is the first y, m, d, h or s letter after this token, or '\0' when none
                // follows.
                char next = parts.Skip(i + 1).Select(n => char.ToLowerInvariant(n[0])).FirstOrDefault(c => "ymdhs".IndexOf(c) >= 0);
                // AM/PM becomes tt and A/P becomes t, and bracketed sections are dropped. m or mm
                // after an hour or before seconds stays lowercase (minutes); otherwise it, like
                // mmm and longer, becomes uppercase (months). h becomes H unless a marker is
                // present. y, d and s pass through lowercased. A single letter, % or ' gets a
                // backslash so .NET shows it literally. Example: "h:mm AM/PM" becomes "h:mm tt"
                // and "yyyy-mm-dd" becomes "yyyy-MM-dd".
                dotNet.Append(p == "am/pm" ? "tt" : p == "a/p" ? "t" : p[0] == '[' ? string.Empty
                    : kind == 'm' ? (p.Length <= 2 && (last == 'h' || next == 's') ? p : p.ToUpperInvariant())
                    : kind == 'h' ? (twelveHours ? p : p.ToUpperInvariant())
                    : kind != ' ' ? p
                    : parts[i].Length == 1 && (char.IsLetter(p[0]) || "%'".IndexOf(p[0]) >= 0) ? "\\" + parts[i] : parts[i]);
                // Only date-part tokens update last, so literals between an hour and m, such as
                // ':', keep the minute reading.
                if (kind != ' ') last = kind;
            }
            // one letter alone would be a standard format
            return DateTime.FromOADate(0).AddSeconds(Math.Round(number * 86400)).ToString((dotNet.Length == 1 ? "%" : "") + dotNet, CultureInfo.CurrentCulture);
        }

        // the values of a range argument (a single value is a range of one); dates as numbers
        private static object[] range(object arg) =>
            (arg is object[] values ? values : new[] { arg }).Select(ValueConverter.Normalize).Select(v => v is DateTime dt ? dt.ToOADate() : v).ToArray();

        /// <summary>
        /// Values of different kinds are never equal or ordered in lookups and criteria: 1 and "1"
        /// differ.
        /// </summary>
        private static bool sameKind(object a, object b) => (a is double && b is double) || (a is string && b is string) || (a is bool && b is bool);

        // text matches ignoring case, with the wildcards * and ? (~ escapes them)
        private static bool equal(object cell, object value) => value is string pattern
            ? cell is string text && Regex.IsMatch(text, "^" + Regex.Replace(pattern, @"~(.)|([*?])|([^~*?]+)", m => m.Groups[2].Success ? (m.Value == "*" ? ".*" : ".") : Regex.Escape(m.Groups[1].Success ? m.Groups[1].Value : m.Value)) + "$", RegexOptions.IgnoreCase | RegexOptions.Singleline)
            : sameKind(cell, value) && ValueConverter.Compare(cell, value) == 0;

        // the position of the value: type 0 the first equal cell; 1 the last cell not above it and
        // -1 the last not below it, the range sorted up (down)
        private static object match(object value, object cells, int type)
        {
            // An error as the lookup value is returned at once, before the range is read.
            if (SpecialValueUtility.AsSpecial(value) is SpecialValue error) return error;
            // A range given as the lookup value is reduced to its first element; a single value
            // stays itself.
            value = range(value)[0];
            var values = range(cells);
            // found keeps the last qualifying 0-based index for approximate matching, or the first
            // for type 0.
            int found = -1;
            for (int i = 0; i < values.Length; i++)
            {
                // For type 1 a cell qualifies when it is not above the value; multiplying by -1
                // reverses the test for type -1. Cells of another kind neither qualify nor stop
                // the scan. Example: MATCH(25, {10, 20, 30}, 1) accepts 10 and 20, stops at 30 and
                // returns 2.
                if (type == 0 ? equal(values[i], value) : sameKind(values[i], value) && ValueConverter.Compare(values[i], value) * type <= 0)
                {
                    found = i;
                    if (type == 0) break;
                }
                else if (type != 0 && sameKind(values[i], value)) break;
            }
            // Positions are 1-based; no qualifying cell gives NotApplicable.
            return found < 0 ? SpecialValue.NotApplicable : (object)(double)(found + 1);
        }

        private static object vlookup(object[] args)
        {
            // An error lookup value returns before the column or the table is read.
            if (SpecialValueUtility.AsSpecial(args[0]) is SpecialValue error) return error;
            if (!ValueConverter.TryToNumber(args[2], out var column, out error)) return error;
            bool approximate = true;
            if (args.Length > 3 && !ValueConverter.TryToBoolean(args[3], out approximate, out error)) return error;
            // The table is the one-row range; each of its cells is one column of the table.
            var table = range(args[1]);
            // Column 0 or below is Invalid and a column past the last cell is NotSatisfied; with 3
            // cells column 3 is table[2] and column 4 fails.
            if (column < 1) return SpecialValue.Invalid;
            if (column >= table.Length + 1) return SpecialValue.NotSatisfied;
            // the table's first column is its first cell
            return match(args[0], table[0], approximate ? 1 : 0) is double ? table[(int)column - 1] : SpecialValue.NotApplicable;
        }

        // the vector form: the approximate match's position in the result range (or the lookup range)
        private static object lookup(object[] args)
        {
            // The lookup range is always matched approximately, as MATCH type 1.
            var found = match(args[0], args[1], 1);
            // Without a result range the found cell itself is returned.
            var results = range(args.Length > 2 ? args[2] : args[1]);
            // An error or NotApplicable from match is passed on; a position beyond a shorter
            // result range gives NotApplicable.
            return !(found is double i) ? found : i <= results.Length ? results[(int)i - 1] : SpecialValue.NotApplicable;
        }

        // in a range one row high, row 1 (or 0) and a column, or a single position along it
        private static object index(object[] cells, double[] position)
        {
            // With both row and column the row must be 0 or 1 (a fraction below 2 passes), since
            // the range is one row high; otherwise NotSatisfied.
            if (position.Length > 1 && (position[0] < 0 || position[0] >= 2)) return SpecialValue.NotSatisfied;
            // The last number is the position along the row in either form: INDEX(r, 3) and
            // INDEX(r, 1, 3) both take the third cell.
            double i = position[position.Length - 1];
            return i < 1 ? SpecialValue.Invalid : i >= cells.Length + 1 ? SpecialValue.NotSatisfied : cells[(int)i - 1];
        }

        // COUNTIF/SUMIF criteria: a value, or text with a comparison (=, <>, <, >, <=, >=) before
        // it; numbers also match numeric text, "" matches empty cells, <> every cell not equal
        private static Func<object, bool> criterion(object criteria)
        {
            // A criterion that is not text compares with "=" directly; a null criterion becomes
            // empty text and so matches only empty cells.
            string op = "=";
            object value = criteria ?? string.Empty;
            if (criteria is string s)
            {
                // Splits an optional leading operator from the operand, trying two-character
                // operators first so "<=" is not read as "<"; ">=10" gives op ">=" and operand
                // "10".
                var m = Regex.Match(s, "^(<=|>=|<>|<|>|=)?(.*)$", RegexOptions.Singleline);
                op = m.Groups[1].Success ? m.Groups[1].Value : "=";
                string operand = m.Groups[2].Value;
                // A non-blank operand that reads as a number becomes a double, then true or false
                // text becomes a bool (bool.TryParse ignores case); anything else stays text and
                // is matched with wildcards.
                value = operand.Trim().Length > 0 && ValueConverter.TryToNumber(operand, out var d, out _) ? d : bool.TryParse(operand, out var b) ? (object)b : operand;
            }
            return cell =>
            {
                // With a numeric criterion, numeric text in a cell counts as its number, so a cell
                // "5" matches both 5 and ">3".
                if (value is double && cell is string text && text.Trim().Length > 0 && ValueConverter.TryToNumber(text, out var d, out _)) cell = d;
                // An empty criterion value matches only null or empty cells; otherwise equal
                // applies, with wildcards for text and same kind plus Compare for the rest.
                bool isEqual = "".Equals(value) ? cell == null || "".Equals(cell) : equal(cell, value);
                // <> is the exact negation of =, so "<>" with an empty operand matches every
                // non-empty cell and "<>a" also matches numbers and empty cells.
                if (op == "=" || op == "<>") return isEqual == (op == "=");
                int order = sameKind(cell, value) ? ValueConverter.Compare(cell, value) : 0;
                // Ordering needs the same kind: ">3" never matches text or empty cells, and "<b"
                // compares only with text.
                return sameKind(cell, value) && (op == "<" ? order < 0 : op == ">" ? order > 0 : op == "<=" ? order <= 0 : order >= 0);
            };
        }

        private static object sumIf(object[] cells, object criteria, object[] sums)
        {
            // An error criterion returns at once.
            if (SpecialValueUtility.AsSpecial(criteria) is SpecialValue error) return error;
            var test = criterion(criteria);
            double sum = 0;
            // Cells and sums pair by position; the shorter range bounds the loop, so extra cells
            // in either are ignored.
            for (int i = 0; i < cells.Length && i < sums.Length; i++)
            {
                if (!test(cells[i])) continue;
                // An error in a sum cell fails the result only when its row matches; errors in
                // unmatched rows are never seen.
                if (SpecialValueUtility.AsSpecial(sums[i]) is SpecialValue e) return e;
                // Only doubles are added, so text, booleans and empty cells in matching rows add
                // nothing.
                if (sums[i] is double d) sum += d;
            }
            return sum;
        }
    }
}
