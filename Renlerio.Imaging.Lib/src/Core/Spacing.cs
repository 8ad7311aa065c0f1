using System;
using System.ComponentModel;
using Renlerio.Imaging.Lib.Core.Serialization;

namespace Renlerio.Imaging.Lib.Core
{
	/// <summary>
	/// The thickness of the four sides of a frame: margins, paddings and border thicknesses.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(SpacingConverter))]
	public struct Spacing : IEquatable<Spacing>
	{
		/// <summary>
		/// Represents a spacing of zero on every side.
		/// </summary>
		public static readonly Spacing Empty;

		public Spacing(double uniform) : this(uniform, uniform, uniform, uniform)
		{
		}

		public Spacing(double left, double top, double right, double bottom)
		{
			Left = left;
			Top = top;
			Right = right;
			Bottom = bottom;
		}

		public double Left { get; set; }

		public double Top { get; set; }

		public double Right { get; set; }

		public double Bottom { get; set; }

		/// <summary>
		/// The sum of the left and right sides.
		/// </summary>
		public double Horizontal => Left + Right;

		/// <summary>
		/// The sum of the top and bottom sides.
		/// </summary>
		public double Vertical => Top + Bottom;

		/// <summary>
		/// The format TryParse reads back: "left,top,right,bottom".
		/// </summary>
		public string ToSpacingString()
		{
			return string.Format("{0},{1},{2},{3}", Left, Top, Right, Bottom);
		}

		/// <summary>
		/// Reads "u" (all sides), "h,v" (left/right, top/bottom) or "l,t,r,b". Other text gives
		/// false and <see cref="Empty"/>.
		/// </summary>
		public static bool TryParse(string text, out Spacing spacing)
		{
			spacing = Empty;
			if (!TryParseValues(text, out var v))
			{
				return false;
			}

			switch (v.Length)
			{
				case 1:
					spacing = new Spacing(v[0]);
					return true;
				case 2:
					spacing = new Spacing(v[0], v[1], v[0], v[1]);
					return true;
				case 4:
					spacing = new Spacing(v[0], v[1], v[2], v[3]);
					return true;
			}
			return false;
		}

		/// <summary>
		/// Splits comma (or space) delimited numbers; false if any part is not a number.
		/// </summary>
		internal static bool TryParseValues(string text, out double[] values)
		{
			values = null;
			if (string.IsNullOrWhiteSpace(text))
			{
				return false;
			}

			var parts = text.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
			var result = new double[parts.Length];
			for (int i = 0; i < parts.Length; i++)
			{
				if (!double.TryParse(parts[i], out result[i]))
				{
					return false;
				}
			}
			values = result;
			return true;
		}

		public bool Equals(Spacing other)
		{
			return Left.Equals(other.Left) && Top.Equals(other.Top) && Right.Equals(other.Right) && Bottom.Equals(other.Bottom);
		}

		public override bool Equals(object obj)
		{
			return obj is Spacing && Equals((Spacing)obj);
		}

		public override int GetHashCode()
		{
			unchecked
			{
				var hash = Left.GetHashCode();
				hash = (hash * 397) ^ Top.GetHashCode();
				hash = (hash * 397) ^ Right.GetHashCode();
				return (hash * 397) ^ Bottom.GetHashCode();
			}
		}

		public static bool operator ==(Spacing a, Spacing b)
		{
			return a.Left == b.Left && a.Top == b.Top && a.Right == b.Right && a.Bottom == b.Bottom;
		}

		public static bool operator !=(Spacing a, Spacing b)
		{
			return !(a == b);
		}

		public override string ToString()
		{
			return ToSpacingString();
		}
	}
}
