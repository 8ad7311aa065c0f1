using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace Renlerio.Common.Web.Controls
{
    /// <summary>
    /// Space around an element in pixels, one value for each side, as the layout designer stores a
    /// grid's margin.
    /// </summary>
    public struct Padding : IEquatable<Padding>
    {
        public static readonly Padding Empty = new Padding(0);

        public Padding(int all) : this(all, all, all, all) { }

        public Padding(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public int Left { get; }
        public int Top { get; }
        public int Right { get; }
        public int Bottom { get; }

        /// <summary>
        /// The value of every side when all four are equal, otherwise -1.
        /// </summary>
        public int All => Left == Top && Top == Right && Right == Bottom ? Left : -1;

        public bool Equals(Padding other) => Left == other.Left && Top == other.Top && Right == other.Right && Bottom == other.Bottom;
        public override bool Equals(object obj) => obj is Padding other && Equals(other);
        public override int GetHashCode() => Left ^ (Top << 8) ^ (Right << 16) ^ (Bottom << 24);
        public static bool operator ==(Padding a, Padding b) => a.Equals(b);
        public static bool operator !=(Padding a, Padding b) => !a.Equals(b);

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{0}, {1}, {2}, {3}", Left, Top, Right, Bottom);
    }

    /// <summary>
    /// Reads a padding from its text: one number for all sides, or four in the order left, top,
    /// right, bottom, separated by the culture's list separator (a comma in the invariant culture).
    /// </summary>
    public class PaddingConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (!(value is string text)) { return base.ConvertFrom(context, culture, value); }

            text = text.Trim();
            if (text.Length == 0) { return Padding.Empty; }

            culture = culture ?? CultureInfo.InvariantCulture;
            int[] sides = text.Split(culture.TextInfo.ListSeparator[0])
                .Select(s => int.Parse(s.Trim(), NumberStyles.Integer, culture))
                .ToArray();
            switch (sides.Length)
            {
                case 1: return new Padding(sides[0]);
                case 4: return new Padding(sides[0], sides[1], sides[2], sides[3]);
                default: throw new FormatException("A padding takes one value or four (left, top, right, bottom): \"" + text + "\".");
            }
        }
    }
}
