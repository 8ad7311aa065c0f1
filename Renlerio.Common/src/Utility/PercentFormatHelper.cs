using System.Globalization;
using System.Text.RegularExpressions;

namespace Renlerio.Common.Utility
{
    public static class PercentFormatHelper
    {
        /// <summary>
        /// In the case of values that come from the UI, we will see values that
        /// 10 percent will be 10 and we want it to be .1.
        /// </summary>
        public static bool TryGetPctValue(string input, bool isUserInput, out decimal result)
        {
            // Takes the first number found anywhere in the input, so "abc 12.5% x" reads as 12.5.
            var numberMatch = new Regex(@"-?(\d+(\.\d+)?|(\.?)\d+)", RegexOptions.ExplicitCapture);
            var decString = numberMatch.Match(input);
            if(decString.Success && decimal.TryParse(decString.Captures[0].Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out result)) {
                // A percent sign always divides by 100. User input divides only at an absolute
                // value of 1 or more, so 10 becomes 0.1 while 0.5 stays 0.5, and in the same way 1
                // becomes 0.01.
                if (input.Contains("%") || (isUserInput && (result <= -1.0m || result >= 1.0m)))
                {
                    result /= 100.0m;
                }
                return true;
            }
            result = 0.0m;
            return false;
        }
    }
}
