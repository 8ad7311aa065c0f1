/*
 * Implements a MID-style substring with a one-based start position, clipping the length at the end
 * of the string.
 */
using System;
using Renlerio.Common.Utility;
using FarPoint.CalcEngine;

namespace Renlerio.MPC.Common.CustomFunctions
{
    internal class InternalMid: CustomFunctionBase
    {
        /// <summary>
        /// Returns a string that represents a subset of another string.
        /// <code>Mid(string str, int startIndex, int length)</code>
        /// </summary>
        /// <param name="args">Input Args</param>
        /// <returns>object</returns>
        public override int MinArgs => 3;
        public override int MaxArgs => 3;
        public override string Name => "INTERNALMID";
        public override object Evaluate(object[] args)
        {
            string s = args[0] as string ?? Convert.ToString(args[0]);
            int startIndex = args[1] is int ? (int) args[1] : Convert.ToInt32(args[1]);
            int length = args[2] is int? (int)args[2] : Convert.ToInt32(args[2]);

            // A negative length or a start below 1 is a Value error, while an empty string or a
            // zero length gives an empty result.
            if (length<0 || startIndex <= 0)
                return CalcError.Value;
            if (string.IsNullOrEmpty(s) || length == 0) return string.Empty;

            // convert to zero-based
            startIndex -= 1;

            if (startIndex > s.Length)
                return string.Empty;

            // Comparing against s.Length - length keeps a very large length from overflowing. For
            // example, "abcdef" from 5 for 10 becomes index 4 with length 2, giving "ef", and a
            // start one past the end gives length 0.
            if (startIndex > s.Length - length)
                length = s.Length - startIndex;

            if (startIndex == 0 && length == s.Length)
                return s;

            return s.Substring(startIndex, length);
        }

    }
}
