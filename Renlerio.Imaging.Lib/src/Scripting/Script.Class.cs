/*
 * Gives scripts three helper objects, String, Math and System, each deriving from the nested
 * abstract Class and exposing Scriptable methods that pass through to .NET string operations,
 * System.Math, Random and Environment. Numbers cross the boundary as double, so integer arguments
 * are truncated by casts and integer results are widened on return. Math holds one Random per
 * instance, which every random method shares and creates on first use. System reaches outward
 * through the internally set Composition property, and its composition-based calls return null or
 * do nothing while that property is null.
 */
namespace Renlerio.Imaging.Lib.Scripting
{
    using Core;
    using Model;
    using System;

    public partial class Script
    {
        /// <summary>
        /// Base for the built-in helper objects; the owning composition and engine are set
        /// internally.
        /// </summary>
        public abstract class Class : ImagingObject
        {
            /// <summary>
            /// Evaluate, GetVariable and SetVariable in System use Composition.ScriptEngine, not
            /// this property.
            /// </summary>
            internal ScriptEngine ScriptEngine { get; set; }
            /// <summary>
            /// Public to read but writable only inside the assembly; every System method that uses
            /// it tests it for null first.
            /// </summary>
            public Composition Composition { get; internal set; }

            public sealed class String : Class
            {
                /// <summary>
                /// This one-argument overload sits beside Object.ToString and leaves the
                /// parameterless form unchanged.
                /// </summary>
                [Scriptable]
                public string ToString(object input)
                {
                    // Null input returns null instead of throwing.
                    return input?.ToString();
                }

                /// <summary>
                /// A null input throws here, unlike ToString, and the same holds for every other
                /// method in this class.
                /// </summary>
                [Scriptable]
                public string ToUpper(string input)
                {
                    // Uses the current culture's casing rules.
                    return input.ToUpper();
                }

                /// <summary>
                /// Follows the current culture too, so results can differ between machines, for
                /// example with the Turkish dotted and dotless i.
                /// </summary>
                [Scriptable]
                public string ToLower(string input)
                {
                    return input.ToLower();
                }

                /// <summary>
                /// Removes leading and trailing white space as char.IsWhiteSpace defines it, not
                /// only spaces; TrimStart and TrimEnd below do the same for one side each.
                /// </summary>
                [Scriptable]
                public string Trim(string input)
                {
                    return input.Trim();
                }

                [Scriptable]
                public string TrimStart(string input)
                {
                    return input.TrimStart();
                }

                [Scriptable]
                public string TrimEnd(string input)
                {
                    return input.TrimEnd();
                }

                /// <summary>
                /// The length counts characters from startIndex, so Substring("image", 1, 3) gives
                /// "mag".
                /// </summary>
                [Scriptable]
                public string Substring(string input, double startIndex, double length)
                {
                    // Doubles are truncated toward zero, so 1.9 becomes 1; out-of-range values
                    // throw.
                    return input.Substring((int)startIndex, (int)length);
                }

                /// <summary>
                /// Replaces every occurrence using ordinal matching; an empty oldValue throws, and
                /// a null newValue removes the matches.
                /// </summary>
                [Scriptable]
                public string Replace(string input, string oldValue, string newValue)
                {
                    return input.Replace(oldValue, newValue);
                }

                /// <summary>
                /// Counts UTF-16 code units, so a character outside the Basic Multilingual Plane
                /// counts as 2.
                /// </summary>
                [Scriptable]
                public double Length(string input)
                {
                    return input.Length;
                }

                /// <summary>
                /// The search uses the current culture's comparison, and an empty value gives 0.
                /// </summary>
                [Scriptable]
                public double IndexOf(string input, string value)
                {
                    // -1 when value is not found.
                    return input.IndexOf(value);
                }
            }

            /// <summary>
            /// Within this class, the name Math means the class itself and System means the sibling
            /// helper class, so framework calls must go through global::System.Math.
            /// </summary>
            public sealed class Math : Class
            {
                /// <summary>
                /// One generator is created lazily and reused, so only the first seed passed has
                /// effect until SetRandomSeed or NewRandom replaces it.
                /// </summary>
                Random _rnd;

                /// <summary>
                /// Truncates the seed to int; the same seed followed by the same calls reproduces
                /// the same results from both the Random and RandomReal families, because both draw
                /// from this one generator.
                /// </summary>
                [Scriptable]
                public void SetRandomSeed(double seed)
                {
                    _rnd = new Random((int)seed);
                }

                /// <summary>
                /// Replaces the generator with one seeded by the framework default, so later
                /// results no longer follow any seed set earlier.
                /// </summary>
                [Scriptable]
                public void NewRandom()
                {
                    _rnd = new Random();
                }

                /// <summary>
                /// Passes 0 through RandomMin and RandomMinMax, so the result lies in [0,
                /// double.MaxValue).
                /// </summary>
                [Scriptable]
                public double Random()
                {
                    return RandomMin(0);
                }

                [Scriptable]
                public double RandomMin(double min)
                {
                    // With max at double.MaxValue, max - min can overflow to infinity for negative
                    // min.
                    return RandomMinMax(min, double.MaxValue);
                }

                [Scriptable]
                public double RandomMinMax(double min, double max)
                {
                    // The tick count seeds only when no generator exists yet.
                    return RandomMinMaxSeed(min, max, Environment.TickCount);
                }

                /// <summary>
                /// Once a generator exists, the seed argument is ignored, so calling this twice
                /// with seed 7 does not repeat the first value.
                /// </summary>
                [Scriptable]
                public double RandomMinMaxSeed(double min, double max, double seed)
                {
                    if (_rnd is null)
                        _rnd = new Random((int)seed);
                    // Scales NextDouble from [0, 1) to [min, max); min 2, max 4, sample 0.5 gives
                    // 3.
                    return _rnd.NextDouble() * (max - min) + min;
                }

                /// <summary>
                /// Returns a whole number held in a double, from 0 through int.MaxValue - 1,
                /// because the call chain ends in Next(0, int.MaxValue).
                /// </summary>
                [Scriptable]
                public double RandomReal()
                {
                    return RandomRealMin(0);
                }

                [Scriptable]
                public double RandomRealMin(double min)
                {
                    // The upper bound is int.MaxValue - 1 so the +1 below stays within int range.
                    return RandomRealMinMax(min, int.MaxValue - 1);
                }

                [Scriptable]
                public double RandomRealMinMax(double min, double max)
                {
                    return RandomRealMinMaxSeed(min, max, Environment.TickCount);
                }

                /// <summary>
                /// Fractional bounds are truncated toward zero first, so min 1.7 and max 3.9 become
                /// 1 and 3 and give 1, 2 or 3; min 3 with max 3 gives Next(3, 4), which is always
                /// 3.
                /// </summary>
                [Scriptable]
                public double RandomRealMinMaxSeed(double min, double max, double seed)
                {
                    if (_rnd is null)
                        _rnd = new Random((int)seed);
                    // Bounds are truncated to int and max is made inclusive; min 1, max 6 gives 1
                    // through 6.
                    return _rnd.Next((int)min, (int)max + 1);
                }

                #region Dependency Properties

                /// <summary>
                /// Read-only property whose default is the framework's pi.
                /// </summary>
                private static readonly ImagingPropertyKey PIPropertyKey = ImagingProperty.RegisterReadOnly("PI", typeof(double), typeof(Math), global::System.Math.PI, null);
                /// <summary>The DependencyProperty for the PI property.</summary>
                /// <remarks>Archimedes' constant.</remarks>
                public static readonly ImagingProperty PIProperty = Math.PIPropertyKey.Property;

                /// <summary>
                /// Gets the PI property.
                /// </summary>
                /// <remarks>
                /// Archimedes' constant.
                /// </remarks>
                public double PI
                {
                    // Reads through the key's Property, the same member PIProperty was initialised
                    // from, and unboxes the stored object back to double.
                    get
                    {
                        return (double)(this.GetValue(PIPropertyKey.Property));
                    }
                }
                #endregion

                /// <summary>
                /// Acos and Asin give NaN for inputs outside [-1, 1]; all trigonometric results and
                /// arguments here are in radians.
                /// </summary>
                [Scriptable]
                public double Acos(double d)
                {
                    return global::System.Math.Acos(d);
                }

                [Scriptable]
                public double Asin(double d)
                {
                    return global::System.Math.Asin(d);
                }

                [Scriptable]
                public double Atan(double d)
                {
                    return global::System.Math.Atan(d);
                }

                /// <summary>
                /// Takes y first, then x; Atan2(1, -1) gives 3π/4, about 2.356, keeping the
                /// quadrant that Atan(1 / -1), which is -π/4, loses.
                /// </summary>
                [Scriptable]
                public double Atan2(double y, double x)
                {
                    return global::System.Math.Atan2(y, x);
                }

                [Scriptable]
                public double Ceiling(double a)
                {
                    return global::System.Math.Ceiling(a);
                }

                /// <summary>
                /// Angles are in radians, so Cos(PI) gives -1.
                /// </summary>
                [Scriptable]
                public double Cos(double d)
                {
                    return global::System.Math.Cos(d);
                }

                [Scriptable]
                public double Cosh(double value)
                {
                    return global::System.Math.Cosh(value);
                }

                [Scriptable]
                public double Floor(double d)
                {
                    return global::System.Math.Floor(d);
                }

                [Scriptable]
                public double Sin(double a)
                {
                    return global::System.Math.Sin(a);
                }

                [Scriptable]
                public double Tan(double a)
                {
                    return global::System.Math.Tan(a);
                }

                [Scriptable]
                public double Sinh(double value)
                {
                    return global::System.Math.Sinh(value);
                }

                [Scriptable]
                public double Tanh(double value)
                {
                    return global::System.Math.Tanh(value);
                }


                /// <summary>
                /// Halves round to the nearest even number, so 2.5 gives 2 and 3.5 gives 4.
                /// </summary>
                [Scriptable]
                public double Round(double a)
                {
                    return global::System.Math.Round(a);
                }

                /// <summary>
                /// Drops the fraction toward zero, so -2.7 gives -2, where Floor gives -3.
                /// </summary>
                [Scriptable]
                public double Truncate(double d)
                {
                    return global::System.Math.Truncate(d);
                }

                /// <summary>
                /// A negative input gives NaN rather than throwing.
                /// </summary>
                [Scriptable]
                public double Sqrt(double d)
                {
                    return global::System.Math.Sqrt(d);
                }

                /// <summary>
                /// Natural logarithm; 0 gives negative infinity and negative inputs give NaN.
                /// </summary>
                [Scriptable]
                public double Log(double d)
                {
                    return global::System.Math.Log(d);
                }

                [Scriptable]
                public double Log10(double d)
                {
                    return global::System.Math.Log10(d);
                }

                [Scriptable]
                public double Exp(double d)
                {
                    return global::System.Math.Exp(d);
                }

                [Scriptable]
                public double Pow(double x, double y)
                {
                    return global::System.Math.Pow(x, y);
                }

                [Scriptable]
                public double Abs(double value)
                {
                    return global::System.Math.Abs(value);
                }

                [Scriptable]
                public double Max(double a, double b)
                {
                    return global::System.Math.Max(a, b);
                }

                [Scriptable]
                public double Min(double a, double b)
                {
                    return global::System.Math.Min(a, b);
                }

                [Scriptable]
                public double Sign(double value)
                {
                    // Returns -1, 0 or 1 as double; NaN throws.
                    return global::System.Math.Sign(value);
                }
            }

            /// <summary>
            /// Tick, ParseDouble and RandomColor work without a composition; the other methods
            /// depend on the inherited Composition property.
            /// </summary>
            public sealed class System : Class
            {
                [Scriptable]
                public double Tick()
                {
                    // Milliseconds since system start as reported by Environment.TickCount; it can
                    // wrap negative.
                    return Environment.TickCount;
                }

                [Scriptable]
                public Composition GetComposition()
                {
                    return this.Composition;
                }

                /// <summary>
                /// Looks the name up through the composition's FindVisualByName.
                /// </summary>
                [Scriptable]
                public ImagingObject GetElement(string name)
                {
                    // Returns null when no composition is attached.
                    return this.Composition?.FindVisualByName(name);
                }

                /// <summary>
                /// Runs the text on the composition's engine and returns whatever that evaluation
                /// produces.
                /// </summary>
                [Scriptable]
                public object Evaluate(string script)
                {
                    return this.Composition?.ScriptEngine.Evaluate(script);
                }

                /// <summary>
                /// Reads from the composition's engine, the same one SetVariable defines variables
                /// on.
                /// </summary>
                [Scriptable]
                public object GetVariable(string variableName)
                {
                    return this.Composition?.ScriptEngine.GetVariable(variableName);
                }

                /// <summary>
                /// With no composition attached, the value is dropped without any error.
                /// </summary>
                [Scriptable]
                public void SetVariable(string variableName, object value)
                {
                    // Defines the variable on the composition's engine, shared with other scripts
                    // there.
                    this.Composition?.ScriptEngine.DefineVariable(variableName, value);
                }

                [Scriptable]
                public double ParseDouble(string input)
                {
                    // Parses with the current culture; unparseable or null input gives NaN rather
                    // than an error.
                    if (double.TryParse(input, out var result))
                    {
                        return result;
                    }
                    else
                    {
                        return double.NaN;
                    }
                }

                /// <summary>
                /// Uses its own generator rather than a Math helper's shared one, so SetRandomSeed
                /// has no effect on colours.
                /// </summary>
                [Scriptable]
                public Color RandomColor()
                {
                    // A fresh generator seeded by tick count returns the same colour for calls
                    // within one tick.
                    var rnd = new Random(Environment.TickCount);
                    // Next(0, 256) excludes 256, so each channel is 0 through 255 and the byte
                    // cast never wraps.
                    return new Color((byte)rnd.Next(0, 256), (byte)rnd.Next(0, 256), (byte)rnd.Next(0, 256));
                }
            }
        }
    }
}
