using System;

namespace Renlerio.Core.Utility
{
    /// <summary>
    /// Base-36 numbers (digits 0-9 then A-Z) as used for client ids: fixed width, so that ids
    /// compare as strings in numeric order.
    /// </summary>
    public static class MathUtil
    {
        private const string Base36Digits = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";

        /// <summary> The value in base 36, left-padded with zeros to at least the given width. </summary>
        public static string ToBase36(this int value, int width)
        {
            if (value < 0) throw new ArgumentOutOfRangeException(nameof(value), value, "Base-36 ids are not negative.");
            var digits = new char[Math.Max(width, 7)];
            int i = digits.Length;
            do
            {
                digits[--i] = Base36Digits[value % 36];
                value /= 36;
            } while (value > 0);
            while (digits.Length - i < width) digits[--i] = '0';
            return new string(digits, i, digits.Length - i);
        }

        /// <summary> The number a base-36 text stands for (letters in either case). </summary>
        public static int FromBase36(string value)
        {
            if (string.IsNullOrEmpty(value)) throw new ArgumentException("A base-36 number needs at least one digit.", nameof(value));
            int result = 0;
            foreach (char c in value)
            {
                int digit = Base36Digits.IndexOf(char.ToUpperInvariant(c));
                if (digit < 0) throw new FormatException($"'{value}' is not a base-36 number.");
                result = checked(result * 36 + digit);
            }
            return result;
        }
    }
}
