using System;

namespace Renlerio.Imaging.Lib.Core
{
	/// <summary>
	/// Represents a point in 2D space.
	/// </summary>
	[Serializable]
	public struct Coordinate : IEquatable<Coordinate>
	{
		public static readonly Coordinate Empty;

		public Coordinate(double x, double y)
		{
			X = x;
			Y = y;
		}

		public double X { get; set; }

		public double Y { get; set; }

		public bool Equals(Coordinate other)
		{
			return X.Equals(other.X) && Y.Equals(other.Y);
		}

		public override bool Equals(object obj)
		{
			return obj is Coordinate && Equals((Coordinate)obj);
		}

		public override int GetHashCode()
		{
			unchecked
			{
				return (X.GetHashCode() * 397) ^ Y.GetHashCode();
			}
		}

		public static bool operator ==(Coordinate a, Coordinate b)
		{
			return a.X == b.X && a.Y == b.Y;
		}

		public static bool operator !=(Coordinate a, Coordinate b)
		{
			return !(a == b);
		}

		public override string ToString()
		{
			return string.Format("X = {0}, Y = {1}", X, Y);
		}
	}
}
