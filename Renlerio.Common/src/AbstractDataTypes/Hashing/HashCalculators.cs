/*
 * Folds hash codes into one int: it starts from a fixed offset and, for each value in order,
 * multiplies by a fixed prime and then adds the value. The object overloads call GetHashCode on
 * each element first, so a null element throws.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Renlerio.Common.AbstractDataTypes.Hashing
{
	public static class HashCalculators
	{
        private const int FNV1a_offsetBias = unchecked((int)2166136261);
        private const int FNV1a_prime = unchecked(16777619);

        public static int FNV1a(params object[] values) => FNV1a_Combine(values.Select((v => v.GetHashCode())));

        public static int FNV1a(IEnumerable values) => FNV1a_Combine(values.Cast<object>().Select((obj => obj.GetHashCode())));

        /// <summary>
        /// Empty input returns the offset; [1, 2] gives (offset * prime + 1) * prime + 2.
        /// </summary>
        public static int FNV1a_Combine(IEnumerable<int> hashValues) => hashValues.Aggregate(FNV1a_offsetBias, FNV1a_Crank);

        public static int FNV1a_Combine(params int[] hashValues) => FNV1a_Combine((IEnumerable<int>)hashValues);

        private static int FNV1a_Crank(int start, int addendum)
        {
            start *= FNV1a_prime;
            start += addendum;
            return start;
        }
    }
}
