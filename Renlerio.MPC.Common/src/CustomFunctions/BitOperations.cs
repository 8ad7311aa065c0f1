/*
 * Spreadsheet custom functions for bitwise NOT, OR and AND and for arithmetic shifts on 32-bit
 * integers. BitOr and BitAnd supply only a name and GetOperationResult and leave argument handling
 * to BitOpBase. BitNot also overrides Evaluate so it can work on its single operand through the
 * base's TryGetInt. ShiftRight and ShiftLeft derive directly from CustomFunctionBase and parse
 * their own arguments. They report bad input as calc-engine error values rather than exceptions.
 */
using System;

namespace Renlerio.MPC.Common.CustomFunctions
{
    #region /* NOT */
    internal sealed class BitNot : BitOpBase
    {
        public override string Name => _functionName;
        public override int MaxArgs => 1;
        public override int MinArgs => 1;

        public override object Evaluate(object[] args)
        {
            // A null args array, or a first argument that TryGetInt rejects, returns #VALUE!
            // instead of throwing.
            if (!TryGetInt(args?[0], out int val))
                return FarPoint.CalcEngine.CalcError.Value;

            // ~ flips all 32 bits in two's complement, so 5 becomes -6 and 0 becomes -1.
            return ~val;
        }

        // NOT takes one operand; the second is not used.
        protected override int GetOperationResult(int value1, int value2) => ~value1;

        /// <summary>
        /// Name is the class name upper-cased, "BITNOT". It is computed once per type, as is each
        /// _functionName below.
        /// </summary>
        private static readonly string _functionName = nameof( BitNot ).ToUpper();
    }
    #endregion

    #region /* OR */
    internal sealed class BitOr : BitOpBase
    {
        public override string Name => _functionName;

        /// <summary>
        /// For example, 12 | 3 is 1100 | 0011, which gives 15.
        /// </summary>
        protected override int GetOperationResult(int value1, int value2) =>
            (value1 | value2);

        private static readonly string _functionName = nameof( BitOr ).ToUpper();
    }
    #endregion

    #region /* AND */
    internal sealed class BitAnd : BitOpBase
    {
        public override string Name => _functionName;

        /// <summary>
        /// For example, 12 &amp; 10 is 1100 &amp; 1010, which gives 8.
        /// </summary>
        protected override int GetOperationResult(int value1, int value2) =>
            (value1 & value2);

        private static readonly string _functionName = nameof( BitAnd ).ToUpper();
    }
    #endregion

    #region /* SHIFTRIGHT */
    internal sealed class ShiftRight : CustomFunctionBase
    {
        public override string Name => _functionName;
        public override int MaxArgs => 2;
        public override int MinArgs => 1;

        public override object Evaluate(object[] args)
        {
            // A null args array or a null value gives #N/A.
            if (args?[0] == null) return FarPoint.CalcEngine.CalcError.NotAvailable;

            // The shift count defaults to 1 when only the value is given. A second argument whose
            // text is not an integer gives #VALUE!.
            int multiplyDivideCount = 1;
            if (args.Length == 2 && !int.TryParse(args[1]?.ToString(), out multiplyDivideCount))
            {
                return FarPoint.CalcEngine.CalcError.Value;
            }

            try
            {
                // Parsing through decimal accepts fractional text. Convert.ToInt32 rounds to
                // nearest with ties to even, so 2.5 becomes 2 and 3.5 becomes 4. A value outside
                // Int32 range throws OverflowException, which the catch turns into #VALUE!.
                if (decimal.TryParse(args[0].ToString(), out decimal valueDec))
                {
                    var valueInt = Convert.ToInt32(valueDec);
                    // >> on int is arithmetic and keeps the sign, so -8 >> 1 is -4. C# uses only
                    // the low 5 bits of the count, so a count of 33 shifts by 1.
                    return valueInt >> multiplyDivideCount;
                }
                // Text that does not parse as a number gives #N/A, not #VALUE!.
                return FarPoint.CalcEngine.CalcError.NotAvailable;
            }
            catch (Exception ex)
            {
                Renlerio.Common.Utility.Log.Write($"Error in {Name} function: {ex.Message} with value: '{args?[0]}'");
                return FarPoint.CalcEngine.CalcError.Value;
            }
        }

        private static readonly string _functionName = nameof( ShiftRight ).ToUpper();
    }
    #endregion

    #region /* SHIFTLEFT */
    internal sealed class ShiftLeft : CustomFunctionBase
    {
        public override string Name => _functionName;
        public override int MaxArgs => 2;
        public override int MinArgs => 1;

        public override object Evaluate(object[] args)
        {
            object val = args?[0];
            if (val == null) return FarPoint.CalcEngine.CalcError.NotAvailable;

            // Same defaulting and validation of the shift count as ShiftRight.
            int multiplyDivideCount = 1;
            if (args.Length == 2 && !int.TryParse(args[1]?.ToString(), out multiplyDivideCount))
            {
                return FarPoint.CalcEngine.CalcError.Value;
            }

            try
            {
                if (decimal.TryParse(val?.ToString(), out decimal valueDec))
                {
                    var valueInt = Convert.ToInt32(valueDec);
                    // Shifting left by n multiplies by 2^n while the result fits, so 5 << 1 is 10.
                    // Bits pushed past bit 31 are lost, so 1 << 31 is int.MinValue.
                    return valueInt << multiplyDivideCount;
                }
                return FarPoint.CalcEngine.CalcError.NotAvailable;
            }
            catch (Exception ex)
            {
                Renlerio.Common.Utility.Log.Write($"Error in {Name} function: {ex.Message} with value: '{args?[0]}'");
                return FarPoint.CalcEngine.CalcError.Value;
            }
        }

        private static readonly string _functionName = nameof( ShiftLeft ).ToUpper();
    }
    #endregion
}
