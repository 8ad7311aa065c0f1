/*
 * Spreadsheet functions that compute the internal rate of return of a comma-separated list of cash
 * flows. InternalIRR takes the list, an optional guess and an optional fallback. InternalIRRIF
 * adds a leading condition and returns its last argument when that condition is false. Both parse
 * the list and the guess, then call IrrUtil.Impl, which solves by the secant method. Any exception
 * there is logged and becomes a Value error.
 */
using System;
using System.Linq;
using FarPoint.CalcEngine;

namespace Renlerio.MPC.Common.CustomFunctions
{
    internal class InternalIRRIF : InternalIRR
    {
        private const string FunctionName = nameof(InternalIRRIF);

        public override int MinArgs => 3;
        public override int MaxArgs => 5;
        public override string Name => FunctionName;
        public override object Evaluate(object[] args)
        {
            CustomFunctionHelper.TryLogArguments(this);
            // The condition argument has to arrive as a bool, since it is cast directly.
            var condition = (bool)args[0];
            // With the condition false, the last supplied argument is returned as is, whatever its
            // position.
            if (!condition) return args[args.Length - 1];
            var the_args = (args[1]?.ToString());

            if (string.IsNullOrWhiteSpace(the_args))
            {
                // A blank list returns args[3] only when all five arguments are supplied; with
                // fewer it is a Value error.
                return args.Length > 4 ? args[3] : PropSheetCalcError.Value;
            }

            try
            {
                var values = the_args.Split(',').Select(double.Parse).ToArray();
                var guess = 0.1;
                // The guess is read from args[2] only when at least four arguments are supplied;
                // otherwise 0.1 is used.
                if (args.Length > 3 && !args[2].TrySafeDouble(out guess))
                {
                    throw new ArgumentException(IrrUtil.ErrInvalidGuessNonNumber);
                }
                return IrrUtil.Impl(ref values, guess);
            }
            catch (Exception ex)
            {
                CustomFunctionHelper.TryLogError(this, ex);
                return PropSheetCalcError.Value;
            }
        }
    }
    internal class InternalIRR : CustomFunctionBase
    {
        private const string FunctionName = nameof(InternalIRR);

        public override int MinArgs => 1;
        public override int MaxArgs => 3;
        public override string Name => FunctionName;
        public override object Evaluate(object[] args)
        {
            CustomFunctionHelper.TryLogArguments(this);
            var the_args = (args[0]?.ToString());

            if (string.IsNullOrWhiteSpace(the_args))
            {
                // A blank list returns the third argument when all three are supplied, otherwise a
                // Value error.
                return args.Length >= this.MaxArgs ? args[MaxArgs - 1] : PropSheetCalcError.Value;
            }

            try
            {
                var values = the_args.Split(',').Select(double.Parse).ToArray();
                var guess = 0.1;
                // The guess comes from the second argument whenever at least two are supplied; a
                // non-numeric guess is raised and ends as a Value error.
                if (args.Length >= MaxArgs - 1 && !args[1].TrySafeDouble(out guess))
                {
                    throw new ArgumentException(IrrUtil.ErrInvalidGuessNonNumber);
                }
                return IrrUtil.Impl(ref values, guess);
            }
            catch (Exception ex)
            {
                CustomFunctionHelper.TryLogError(this, ex);
                return PropSheetCalcError.Value;
            }
        }
    }
    internal static class IrrUtil
    {
        internal const string ErrInvalidGuessNonNumber = "Invalid guess value; must be a numeric value.";
        internal const string ErrInvalidGuessTooLow = "Invalid guess value, must be >= -1.0.";
        internal const string ErrInvalidValueList = "Invalid value list; must be more than a single value.";
        internal const string ErrInvalidValue = "Arguments are not valid";

        /// <summary>
        /// Requires a guess above -1 and at least two flows.
        /// </summary>
        internal static double Impl(ref double[] values, double guess = 0.1)
        {
            if (guess <= -1.0) throw new ArgumentException(ErrInvalidGuessTooLow, nameof(guess));

            var valueCount = values.GetUpperBound(0) + 1;
            if (valueCount <= 1) throw new ArgumentException(ErrInvalidValueList, nameof(values));

            // The tolerance on the present value scales with the largest absolute flow. For
            // example, with a largest flow of 1000, epsilon1 is 1e-7 × 1000 × 0.01 = 1e-6.
            var globalEpsilon = (values[0] > 0.0 ? values[0] : -values[0]);
            for (int i = 0; i < valueCount; i++)
            {
                if (values[i] > globalEpsilon)
                {
                    globalEpsilon = values[i];
                }
                else if (-values[i] > globalEpsilon)
                {
                    globalEpsilon = -values[i];
                }
            }

            var epsilon1 = InternalFunctionHelper.IT_EPSILON * globalEpsilon * 1e-2;
            var g0 = guess;
            var frSum0 = InternalFunctionHelper.InternalPV2(ref values, g0);
            // The second starting point steps 1e-5 up when the present value at the guess is
            // positive and down otherwise.
            var g1 = g0 + (frSum0 > 0.0 ? InternalFunctionHelper.IT_STEP : -InternalFunctionHelper.IT_STEP);
            if (g1 <= -1.0)
            {
                throw new ArgumentException(ErrInvalidValue);
            }
            else
            {
                var frSum1 = InternalFunctionHelper.InternalPV2(ref values, g1);

                for (int i = 0; i < 40; i++)
                {
                    // Equal present values would divide by zero in the secant step, so g0 is
                    // nudged one step away from g1; if they still match, the solver gives up.
                    if (frSum1 == frSum0)
                    {
                        g0 += g1 > g0 ? -InternalFunctionHelper.IT_STEP : InternalFunctionHelper.IT_STEP;
                        frSum0 = InternalFunctionHelper.InternalPV2(ref values, g0);
                        if (frSum1 == frSum0)
                        {
                            throw new ArgumentException(ErrInvalidValue);
                        }
                    }

                    // Secant step; a rate at or below -1 is replaced by the midpoint between g1
                    // and -1, so that 1 + rate stays positive.
                    g0 = g1 - (g1 - g0) * frSum1 / (frSum1 - frSum0);
                    if (g0 <= -1.0) { g0 = (g1 - 1.0) * 0.5; }
                    frSum0 = InternalFunctionHelper.InternalPV2(ref values, g0);
                    var epsilon = g0 > g1 ? g0 - g1 : g1 - g0;
                    var fabsFx = frSum0 > 0.0 ? frSum0 : -frSum0;

                    // Converges only when the present value is within epsilon1 of zero and the
                    // rate also moved by less than IT_EPSILON.
                    if ((fabsFx < epsilon1) && (epsilon < InternalFunctionHelper.IT_EPSILON))
                    {
                        return g0;
                    }

                    // Rotates the points so that g1 and frSum1 hold the newest one and g0 and
                    // frSum0 the previous one, with epsilon as the temporary.
                    epsilon = frSum0;
                    frSum0 = frSum1;
                    frSum1 = epsilon;
                    epsilon = g0;
                    g0 = g1;
                    g1 = epsilon;
                }
            }
            // Reached after 40 iterations without convergence.
            throw new ArgumentException(ErrInvalidValue);
        }
    }
}
