using System;
using System.ComponentModel;
using Renlerio.Imaging.Lib.Core.Serialization;

namespace Renlerio.Imaging.Lib.Core
{
	/// <summary>
	/// The radii of the four corners of a rectangle.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(CornerRadiusConverter))]
	public struct CornerRadius : IEquatable<CornerRadius>
	{
		/// <summary>
		/// Represents square corners.
		/// </summary>
		public static readonly CornerRadius Empty;

		public CornerRadius(double uniform) : this(uniform, uniform, uniform, uniform)
		{
		}

		public CornerRadius(double topLeft, double topRight, double bottomRight, double bottomLeft)
		{
			TopLeft = topLeft;
			TopRight = topRight;
			BottomRight = bottomRight;
			BottomLeft = bottomLeft;
		}

		public double TopLeft { get; set; }

		public double TopRight { get; set; }

		public double BottomRight { get; set; }

		public double BottomLeft { get; set; }

		/// <summary>
		/// True when every corner is square.
		/// </summary>
		public bool IsEmpty => TopLeft <= 0 && TopRight <= 0 && BottomRight <= 0 && BottomLeft <= 0;

		/// <summary>
		/// The format TryParse reads back: "topLeft,topRight,bottomRight,bottomLeft".
		/// </summary>
		public string ToCornerRadiusString()
		{
			return string.Format("{0},{1},{2},{3}", TopLeft, TopRight, BottomRight, BottomLeft);
		}

		/// <summary>
		/// Reads "r" (all corners) or "tl,tr,br,bl". Other text gives false and <see cref="Empty"/>.
		/// </summary>
		public static bool TryParse(string text, out CornerRadius cornerRadius)
		{
			cornerRadius = Empty;
			if (!Spacing.TryParseValues(text, out var v))
			{
				return false;
			}

			switch (v.Length)
			{
				case 1:
					cornerRadius = new CornerRadius(v[0]);
					return true;
				case 4:
					cornerRadius = new CornerRadius(v[0], v[1], v[2], v[3]);
					return true;
			}
			return false;
		}

		public bool Equals(CornerRadius other)
		{
			return TopLeft.Equals(other.TopLeft) && TopRight.Equals(other.TopRight) && BottomRight.Equals(other.BottomRight) && BottomLeft.Equals(other.BottomLeft);
		}

		public override bool Equals(object obj)
		{
			return obj is CornerRadius && Equals((CornerRadius)obj);
		}

		public override int GetHashCode()
		{
			unchecked
			{
				var hash = TopLeft.GetHashCode();
				hash = (hash * 397) ^ TopRight.GetHashCode();
				hash = (hash * 397) ^ BottomRight.GetHashCode();
				return (hash * 397) ^ BottomLeft.GetHashCode();
			}
		}

		public static bool operator ==(CornerRadius a, CornerRadius b)
		{
			return a.Equals(b);
		}

		public static bool operator !=(CornerRadius a, CornerRadius b)
		{
			return !a.Equals(b);
		}

		public override string ToString()
		{
			return ToCornerRadiusString();
		}
	}
}
