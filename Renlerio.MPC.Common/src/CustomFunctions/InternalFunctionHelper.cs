/*
 * Holds the tolerances and the present-value evaluation used by the IRR solver, plus a lenient
 * conversion to double.
 */
using System;

namespace Renlerio.MPC.Common.CustomFunctions
{
    static class InternalFunctionHelper
    {
        #region Constants
        public const double IT_EPSILON = 1e-7;
        public const double IT_STEP = 1e-5;
        #endregion
        /// <summary>
        /// Skips leading flows smaller than IT_EPSILON, then evaluates by Horner's rule from the
        /// last flow back, discounting to the first remaining flow. For [-100, 110] at 0.1 this
        /// gives 110 / 1.1 - 100 = 0.
        /// </summary>
        internal static double InternalPV2(ref double[] valueArray, double guess = 0.10)
        {
            int flowStart = 0;
            int flowEnd = valueArray.GetUpperBound(0);
            double result = 0;
            double step = 1 + guess;

            while (flowStart <= flowEnd && Math.Abs(valueArray[flowStart]) < IT_EPSILON)
            {
                flowStart++;
            }

            for (int i = flowEnd; i >= flowStart; i--)
            {
                result = result / step + valueArray[i];
            }
            return result;
        }
        internal static bool TrySafeDouble(this object arg, out double result)
        {
            if (arg is double @double)
            {
                result = @double;
                return true;
            }
            return double.TryParse(arg?.ToString(), out result);
        }
    }
}
