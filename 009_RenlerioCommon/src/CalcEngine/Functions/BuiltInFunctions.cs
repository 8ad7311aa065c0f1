using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Renlerio.CalcEngine.SpecialValues;
using Renlerio.CalcEngine.Values;

namespace Renlerio.CalcEngine.Functions
{
    /// <summary>
    /// The spreadsheet functions the engine evaluates itself. IF, IFERROR and CHOOSE evaluate only
    /// the argument they return, so the evaluator runs them; the others get evaluated arguments,
    /// where an aggregate argument (of SUM, MIN, MAX, AVERAGE, COUNT, COUNTA, AND, OR) is an
    /// object[] of all values of a property.
    /// </summary>
    public static class BuiltInFunctions
    {
        private delegate object Function(object[] args);

        private static readonly HashSet<string> _lazy = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "IF", "IFERROR", "CHOOSE" };

        private static readonly HashSet<string> _aggregates = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "SUM", "MIN", "MAX", "AVERAGE", "COUNT", "COUNTA", "AND", "OR" };

        private static readonly Dictionary<string, (int min, int max, Function fn)> _functions = new Dictionary<string, (int, int, Function)>(StringComparer.OrdinalIgnoreCase)
        {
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
        };

        public static bool IsBuiltIn(string name) => name != null && (_functions.ContainsKey(name) || _lazy.Contains(name));

        public static bool IsAggregate(string name) => name != null && _aggregates.Contains(name);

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
            if (!_functions.TryGetValue(name, out var f)) return SpecialValue.NameError;
            if (args.Length < f.min || args.Length > f.max) return SpecialValue.Invalid;
            var result = ValueConverter.Normalize(f.fn(args.Select(ValueConverter.Normalize).ToArray()));
            return result is double d && (double.IsNaN(d) || double.IsInfinity(d)) ? SpecialValue.NotNumeric : result;
        }

        private static IEnumerable<object> flatten(object[] args) => args.SelectMany(a => a is object[] values ? values.Select(ValueConverter.Normalize) : new[] { a });

        // Direct arguments are converted; within a range only numbers count, as in spreadsheets.
        private static List<double> numbers(object[] args, out SpecialValue error)
        {
            var result = new List<double>();
            error = null;
            foreach (var arg in args)
            {
                foreach (var v in arg is object[] values ? values.Select(ValueConverter.Normalize) : new[] { arg })
                {
                    if (arg is object[] && !(v is double) && SpecialValueUtility.AsSpecial(v) == null) continue;
                    if (!ValueConverter.TryToNumber(v, out var d, out error)) return null;
                    result.Add(d);
                }
            }
            return result;
        }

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

        private static object num(object[] args, Func<double[], object> fn)
        {
            var x = new double[args.Length];
            for (int i = 0; i < args.Length; i++)
                if (!ValueConverter.TryToNumber(args[i], out x[i], out var error)) return error;
            return fn(x);
        }

        private static object text(object[] args, Func<string[], object> fn)
        {
            var error = args.Select(SpecialValueUtility.AsSpecial).FirstOrDefault(e => e != null);
            return error ?? fn(args.Select(ValueConverter.ToText).ToArray());
        }

        // text and an optional character count (default 1) as in LEFT/RIGHT, or a required count
        private static object textCount(object[] args, int defaultCount, Func<string, int, object> fn)
        {
            double n = defaultCount;
            if (args.Length > 1 && !ValueConverter.TryToNumber(args[1], out n, out var error)) return error;
            if (n < 0) return SpecialValue.Invalid;
            return text(new[] { args[0] }, x => fn(x[0], (int)n));
        }

        private static object mid(object[] args)
        {
            if (!ValueConverter.TryToNumber(args[1], out var start, out var e1)) return e1;
            if (!ValueConverter.TryToNumber(args[2], out var count, out var e2)) return e2;
            if (start < 1 || count < 0) return SpecialValue.Invalid;
            return text(new[] { args[0] }, x => (int)start > x[0].Length ? string.Empty : x[0].Substring((int)start - 1, Math.Min((int)count, x[0].Length - (int)start + 1)));
        }

        private static object find(object[] args, StringComparison comparison)
        {
            double start = 1;
            if (args.Length > 2 && !ValueConverter.TryToNumber(args[2], out start, out var error)) return error;
            return text(args.Take(2).ToArray(), x =>
            {
                if (start < 1 || start > x[1].Length + 1) return SpecialValue.Invalid;
                int index = x[1].IndexOf(x[0], (int)start - 1, comparison);
                return index < 0 ? (object)SpecialValue.Invalid : (double)(index + 1);
            });
        }

        private static double roundBy(double value, double digits, Func<double, double> round)
        {
            double factor = Math.Pow(10, Math.Truncate(digits));
            // drops binary noise first, so 2.675 rounds to 2.68 as written
            return round(Math.Round(value * factor, 9)) / factor;
        }

        private static object multiple(double value, double significance, Func<double, double> round) =>
            significance == 0 ? 0d : value > 0 && significance < 0 ? (object)SpecialValue.NotNumeric : round(value / significance) * significance;
    }
}
