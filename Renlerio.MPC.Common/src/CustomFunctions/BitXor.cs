/*
 * Computes the bitwise exclusive OR of its two integer arguments under the name BITXOR, so
 * BITXOR(5, 3) gives 6.
 */
using System;

namespace Renlerio.MPC.Common.CustomFunctions
{
    internal sealed class BitXor : BitOpBase
    {
        private static readonly string _functionName = nameof(BitXor).ToUpper();

        public override string Name => _functionName;

        protected override int GetOperationResult(int value1, int value2)
        {
            return value1 ^ value2;
        }
    }
}
