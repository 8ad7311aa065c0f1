/*
 * Base for two-argument integer bitwise spreadsheet functions. Evaluate checks the argument count,
 * coerces both arguments through TryGetInt and hands them to the subclass's GetOperationResult. An
 * argument that cannot become an int is logged with the function's name and gives a Value error.
 */
using System;
using FarPoint.CalcEngine;

namespace Renlerio.MPC.Common.CustomFunctions
{
    internal abstract class BitOpBase : CustomFunctionBase
    {
        public override int MaxArgs => 2;
        public override int MinArgs => 2;

        public override object Evaluate(object[] args)
        {
            if (args == null || args.Length < MinArgs)
                return CalcError.Value;

            if (!TryGetInt(args[0], out var value1) || !TryGetInt(args[1], out var value2))
            {
                Renlerio.Common.Utility.Log.WriteError($"Error in {Name} function with values: '{args[0]}', '{args[1]}'");
                return CalcError.Value;
            }

            return GetOperationResult(value1, value2);
        }

        protected abstract int GetOperationResult(int value1, int value2);

        /// <summary>
        /// Accepts anything Convert.ToInt32 handles, plus strings that parse as a double. For
        /// example, "7.6" becomes 7.6 and then 8. Null, blank or unparsable input returns false
        /// with output left at 0.
        /// </summary>
        protected bool TryGetInt(object value, out int output)
        {
            output = 0;

            if (value == null)
            {
                return false;
            }

            // handle string cases where user may have accidentally wrapped a numeric value in quotes.
            if (value is string str)
            {
                if (string.IsNullOrWhiteSpace(str))
                {
                    return false;
                }

                if (!double.TryParse(str, out var d))
                {
                    return false;
                }

                value = d;
            }

            // Convert.ToInt32 rounds half to even, so 2.5 becomes 2 and 3.5 becomes 4; values
            // outside the int range or that cannot be converted are rejected.
            try
            {
                output = Convert.ToInt32(value);
            }
            catch (Exception ex) when (ex is OverflowException || ex is InvalidCastException || ex is FormatException)
            {
                return false;
            }
            return true;
        }
    }
}
