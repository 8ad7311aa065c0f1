/*
 * Converts a calc engine CalcError into a SpecialValue by matching the text form of the error.
 */
using System;
using Renlerio.CalcEngine.SpecialValues;

namespace Renlerio.MPC.Common.CalcEngine
{
    using FarPoint.CalcEngine;

    internal static class ExternalFunctionUtility
    {
        public static SpecialValue ToSpecialValue(this CalcError calcError)
        {
            var calcErrorStr = calcError.ToString();

            // Matching relies on ToString returning exactly these error codes; #N/A and #NAME?
            // both map to NotApplicable.
            switch (calcErrorStr)
            {
                case "#DIV/0!":
                    return SpecialValue.DivZero;

                case "#N/A":
                    return SpecialValue.NotApplicable;

                case "#NAME?":
                    return SpecialValue.NotApplicable;

                case "#NULL!":
                    return SpecialValue.Null;

                case "#NUM!":
                    return SpecialValue.NotNumeric;

                case "#REF!":
                    return SpecialValue.NotSatisfied;
                
                case "#VALUE!":
                    return SpecialValue.Invalid;
                
                default:
                    // Any other text throws instead of falling back to a default value.
                    throw new ArgumentOutOfRangeException(nameof(calcError), $"{nameof(calcError)} \"{calcErrorStr}\" is not recognized.");
            }
        }
    }
}
