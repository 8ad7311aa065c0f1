using System;

namespace Renlerio.Common
{
    public static class MiscUtil
    {
        /// <summary>
        /// The value limited to the range [min, max]: below min gives min, above max gives max.
        /// </summary>
        public static T ToRange<T>(this T value, T min, T max) where T : IComparable<T>
        {
            if (value.CompareTo(min) < 0) return min;
            if (value.CompareTo(max) > 0) return max;
            return value;
        }
    }
}
