/*
 * Holds a RangeKey together with a NumericRange of a comparable value type, both fixed at
 * construction, and prints them as the key, a space, then the range.
 */
using Renlerio.Core.Utility;
using System;

namespace Renlerio.MPC.Common.StateManagement
{
    public class NumericRangeKeyPair<T> where T : struct, IComparable<T>
    {
        public NumericRangeKeyPair(RangeKey key, NumericRange<T> range)
        {
            Key = key;
            Range = range;
        }

        public RangeKey Key { get; }

        public NumericRange<T> Range { get; }

        public override string ToString()
        {
            return string.Format("{0} {1}", Key, Range);
        }
    }
}
