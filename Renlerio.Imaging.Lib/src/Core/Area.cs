using System;
using System.ComponentModel;
using System.Globalization;
using System.Xml.Serialization;
using Renlerio.Imaging.Lib.Core.Serialization;

namespace Renlerio.Imaging.Lib.Core
{
	/// <summary>
	/// Represents an area in 2D space.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(AreaConverter))]
	public struct Area : IEquatable<Area>
	{
		/// <summary>
		/// Represents an empty area argument with initialized properties.
		/// </summary>
		public static readonly Area Empty;

		/// <summary>
		/// Initialize a new instance of the <see cref="Area"/> struct.
		/// </summary>
		/// <param name="x">The X value.</param>
		/// <param name="y">The Y value.</param>
		/// <param name="width">The Width value.</param>
		/// <param name="height">The Height value.</param>
		public Area(double x, double y, double width, double height)
		{
			// The fields are set directly with no validation, so negative, NaN or infinite sizes
			// are stored as given; IsEmpty is where such values are later rejected.
			X = x;
			Y = y;
			Width = width;
			Height = height;
		}

		/// <summary>
		/// Initialize a new instance of the <see cref="Area"/> struct.
		/// </summary>
		/// <param name="width">The Width value.</param>
		/// <param name="height">The Height value.</param>
		public Area(double width, double height)
		{
			// Width and height only; the area is anchored at the origin.
			X = 0.0;
			Y = 0.0;
			Width = width;
			Height = height;
		}

		/// <summary>
		/// Initialize a new instance of the <see cref="Area"/> struct.
		/// </summary>
		/// <param name="size">The size of the area.</param>
		public Area(Extent size)
		{
			X = 0.0;
			Y = 0.0;
			Width = size.Width;
			Height = size.Height;
		}

		/// <summary>
		/// Initialize a new instance of the <see cref="Area"/> struct.
		/// </summary>
		/// <param name="position">The X & Y of the area.</param>
		/// <param name="size">The size of the area.</param>
		public Area(Coordinate position, Extent size)
		{
			X = position.X;
			Y = position.Y;
			Width = size.Width;
			Height = size.Height;
		}

		/// <summary>
		/// Compare another object with the current instance to determine if they're equal.
		/// </summary>
		/// <param name="obj">The object to compare with the current instance.</param>
		/// <returns>True if both are equal; else false.</returns>
		public override bool Equals(object obj)
		{
			// A null object can never be a boxed Area, so this returns early before the type test.
			if (obj == null)
			{
				return false;
			}

			if (obj is Area)
			{
				var area = (Area) obj;
				return Equals(area);
			}

			return false;
		}

		/// <summary>
		/// Returns a hash code for this instance.
		/// </summary>
		/// <returns>A hash code for this instance.</returns>
		public override int GetHashCode()
		{
			// Multiplying by 397 before each XOR makes the hash depend on field order, so
			// (1,2,3,4) and (2,1,3,4) usually hash differently.
			var hash = X.GetHashCode();
			hash = (hash*397) ^ Y.GetHashCode();
			hash = (hash*397) ^ Width.GetHashCode();
			hash = (hash*397) ^ Height.GetHashCode();
			return hash;
		}

		/// <summary>
		/// Compare another area with the current instance to determine if they're equal.
		/// </summary>
		/// <param name="other">The other area to compare with the current instance.</param>
		/// <returns>True if both are equal; else false.</returns>
		public bool Equals(Area other)
		{
			// double.Equals treats NaN as equal to NaN, unlike the == operator below. An area
			// holding NaN therefore equals itself here and in hashed collections, but not through
			// ==.
			return X.Equals(other.X) && Y.Equals(other.Y) && Width.Equals(other.Width) && Height.Equals(other.Height);
		}

		/// <summary>
		/// Returns a string that represents the current area.
		/// </summary>
		/// <returns>A string that represents the current area.</returns>
		public override string ToString()
		{
			return string.Format("X={0}, Y={1}, Width={2}, Height={3}", X, Y, Width, Height);
		}

		/// <summary>
		/// Converts the area to a comma delimited string value.
		/// </summary>
		/// <example>
		/// 1,2,3,4
		/// </example>
		/// <returns>The comma delimited string</returns>
		public string ToAreaString()
		{
			// This is the format TryParse reads back. The invariant culture is used for both, so
			// the text splits into exactly four parts whatever the current culture.
			return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", X, Y, Width, Height);
		}

		/// <summary>
		/// Populates an instance of area from a comma delimited string.
		/// </summary>
		/// <example>
		/// 1,2,3,4
		/// </example>
		/// <param name="text">The text to be parsed.</param>
		/// <param name="area">The output area</param>
		/// <returns>Returns false if the text provided does not contain 4 comma delimited values.</returns>
		public static bool TryParse(string text, out Area area)
		{
			// Check if the text value is null or empty.
			if (string.IsNullOrWhiteSpace(text))
			{
				// Empty is the all-default value, so callers get a defined area even on failure.
				area = Empty;
				return false;
			}

			// Break up the text value with threshold values.
			// #, #, #, #
			var value = text.Replace(" ", string.Empty).Split(',');
			// Spaces are removed before splitting, so "1, 2, 3, 4" is accepted. Any count other
			// than four, including a trailing comma, fails.
			if (value.Length != 4)
			{
				area = Empty;
				return false;
			}

			// Populate our area value from the text provided.
			area = new Area();
			// Every value is attempted even after one fails. Fields that did parse stay set in the
			// output, but the method still returns false.
			var success = true;
			double number;
			if (double.TryParse(value[0], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out number))
			{
				area.X = number;
			}
			else
			{
				success = false;
			}

			if (double.TryParse(value[1], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out number))
			{
				area.Y = number;
			}
			else
			{
				success = false;
			}

			if (double.TryParse(value[2], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out number))
			{
				area.Width = number;
			}
			else
			{
				success = false;
			}

			if (double.TryParse(value[3], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out number))
			{
				area.Height = number;
			}
			else
			{
				success = false;
			}

			// Return if there was an exception while parsing the string.
			return success;
		}

		/// <summary>
		/// Populates an instance of area from a comma delimited string.
		/// </summary>
		/// <example>
		/// 1,2,3,4
		/// </example>
		/// <param name="text">The text to be parsed.</param>
		/// <returns>Returns an instance of the area with the populated members from the text.</returns>
		/// <exception cref="ArgumentNullException">text is null</exception>
		/// <exception cref="ArgumentException">text is an empty string (&quot;&quot;).-or-text contains only white space. -or-text does not contain 4 comma delimited values.</exception>
		/// <exception cref="FormatException">text does not represent an Area value.</exception>
		public static Area Parse(string text)
		{
			if (text == null)
			{
				throw new ArgumentNullException("text");
			}

			// The null case is checked first so that null raises ArgumentNullException, while
			// empty or whitespace text raises ArgumentException.
			if (string.IsNullOrWhiteSpace(text))
			{
				throw new ArgumentException("text");
			}

			Area area;
			if (!TryParse(text, out area))
			{
				// Reached only when there are not four parts or a part is not a number.
				throw new FormatException();
			}

			return area;
		}

		/// <summary>
		/// Check if two instances of Area are equal.
		/// </summary>
		/// <param name="a">The first area for comparison.</param>
		/// <param name="b">The second area for comparison.</param>
		/// <returns>True if both are equal; else false.</returns>
		public static bool operator ==(Area a, Area b)
		{
			// Uses IEEE comparison, so an area containing NaN is never == to anything, including
			// itself.
			return a.X == b.X && a.Y == b.Y && a.Width == b.Width && a.Height == b.Height;
		}

		/// <summary>
		/// Check if two instances of Area are not equal.
		/// </summary>
		/// <param name="a">The first area for comparison.</param>
		/// <param name="b">The second area for comparison.</param>
		/// <returns>True if both are not equal; else false.</returns>
		public static bool operator !=(Area a, Area b)
		{
			return !(a == b);
		}

		/// <summary>
		/// Creates a copy of the current instance of area.
		/// </summary>
		/// <returns>A copy of the instance.</returns>
		public Area Copy()
		{
			return Copy(this);
		}

		/// <summary>
		/// Creates a copy of the current instance of area.
		/// </summary>
		/// <param name="area">The area value to be copied.</param>
		/// <returns>A copy of the instance.</returns>
		public static Area Copy(Area area)
		{
			return new Area(area.X, area.Y, area.Width, area.Height);
		}

		/// <summary>
		/// Creates a System.Windows.Rect for using WPF member of the area.
		/// </summary>
		/// <returns>The WPF rect.</returns>
		public System.Windows.Rect ToRect()
		{
			return new System.Windows.Rect(X, Y, Width, Height);
		}

		/// <summary>
		/// Creates a new area from a System.Windows.Rect.
		/// </summary>
		/// <param name="rect">The rectangle.</param>
		/// <returns></returns>
		public static Area FromRect(System.Windows.Rect rect)
		{
			return new Area(rect.X, rect.Y, rect.Width, rect.Height);
		}

		/// <summary>
		/// Converts the area instance to a rectangle.
		/// </summary>
		/// <returns>The new rectangle.</returns>
		public System.Drawing.Rectangle ToRectangle()
		{
			return new System.Drawing.Rectangle((int)Math.Round(X), (int)Math.Round(Y), (int)Math.Round(Width), (int)Math.Round(Height));
		}

		/// <summary>
		/// Converts a rectangle instance to an area.
		/// </summary>
		/// <param name="rectangle">The rectangle to convert.</param>
		/// <returns>The new area instance.</returns>
		public static Area FromRectangle(System.Drawing.Rectangle rectangle)
		{
			return new Area(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
		}

		/// <summary>
		/// Converts a rectangle instance to an area.
		/// </summary>
		/// <param name="rectangle">The rectangle to convert.</param>
		/// <returns>The new area instance.</returns>
		public static Area FromRectangle(System.Drawing.RectangleF rectangle)
		{
			return new Area(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
		}

		/// <summary>
		/// Inflates the size of the area by a specified amount.
		/// </summary>
		/// <param name="width">The amount to inflate this area horizontally.</param>
		/// <param name="height">The amount to inflate this height.</param>
		/// <returns>The inflated area instance.</returns>
		/// <remarks> The inflate method does not change the position of the upper-left corner, but it does change the size of the area.</remarks>
		public Area Inflate(double width, double height)
		{
			// Mutates this instance in place and also returns the changed copy.
			Inflate(ref this, width, height);
			return this;
		}

		/// <summary>
		/// Inflates the size of the area by a specified amount.
		/// </summary>
		/// <param name="area">The area instance.</param>
		/// <param name="width">The amount to inflate this area horizontally.</param>
		/// <param name="height">The amount to inflate this height.</param>
		/// <remarks> The inflate method does not change the position of the upper-left corner, but it does change the size of the area.</remarks>
		public static void Inflate(ref Area area, double width, double height)
		{
			// The area grows by the amount on every side. For example, (10,10,20,20) inflated by
			// (2,3) becomes (8,7,24,26). Negative amounts shrink it.
			area.X -= width;
			area.Width += (width*2);
			area.Y -= height;
			area.Height += (height*2);
		}

		/// <summary>
		/// Combines the area to include the provided x/y.
		/// </summary>
		/// <param name="x">The X value.</param>
		/// <param name="y">The Y value.</param>
		public void Union(double x, double y)
		{
			// Growing to the right or bottom keeps X and Y. Growing to the left or top moves X and
			// Y and keeps the far edge fixed. For example, (10,10,5,5) with the point (2,20)
			// becomes (2,10,13,10).
			if (x > (X + Width))
			{
				Width = x - X;
			}
			else if (x < X)
			{
				Width = (X + Width) - x;
				X = x;
			}

			if (y > (Y + Height))
			{
				Height = y - Y;
			}
			else if (y < Y)
			{
				Height = (Y + Height) - y;
				Y = y;
			}
		}

		/// <summary>
		/// Combines the area to include the provided area.
		/// </summary>
		/// <param name="area">The area to combine.</param>
		public void Union(Area area)
		{
			// Moving X or Y keeps the far edge fixed, so the later Right and Bottom tests compare
			// against the original far edges.
			if (area.X < X)
			{
				Width = Right - area.X;
				X = area.X;
			}

			if (area.Y < Y)
			{
				Height = Bottom - area.Y;
				Y = area.Y;
			}

			if (area.Right > Right)
			{
				Width = area.Right - X;
			}

			if (area.Bottom > Bottom)
			{
				Height = area.Bottom - Y;
			}
		}

		/// <summary>
		/// Combines two areas to include the entirety of both.
		/// </summary>
		/// <param name="a">The first area.</param>
		/// <param name="b">The second area.</param>
		/// <returns></returns>
		public static Area Union(Area a, Area b)
		{
			// Copying keeps both inputs unchanged, since Union mutates the instance it is called
			// on.
			var union = a.Copy();
			union.Union(b);
			return union;
		}

		/// <summary>
		/// Changes the X and Y values of the current instance by the provided amounts.
		/// </summary>
		/// <param name="offsetX">The amount to adjust X.</param>
		/// <param name="offsetY">The amount to adjust Y.</param>
		public void Offset(double offsetX, double offsetY)
		{
			X += offsetX;
			Y += offsetY;
		}

		/// <summary>
		/// Clamps the current instance to adhere to the bounds provided.
		/// </summary>
		/// <param name="bounds">The bounds to clamp the area against.</param>
		/// <returns>The clamped area.</returns>
		public Area Clamp(Area bounds)
		{
			var area = Copy();
			area.X = Math.Min(bounds.Width, Math.Max(area.X, bounds.X));
			area.Y = Math.Min(bounds.Height, Math.Max(area.Y, bounds.Y));
			area.Width = Math.Min(bounds.Width - area.X, Math.Max(area.Width, bounds.X));
			area.Height = Math.Min(bounds.Height - area.Y, Math.Max(area.Height, bounds.Y));
			if (area.IsEmpty)
			{
				area = bounds;
			}
			return area;
		}

		/// <summary>
		/// Determines if the current instance has values that exceed the provided area.
		/// </summary>
		/// <param name="area">The area to compare.</param>
		/// <returns>True if the current instance exceeds the provided area; else false.</returns>
		public bool Exceeds(Area area)
		{
			// Touching an edge does not count as exceeding. Only a strictly smaller start or a
			// strictly larger end does.
			if (X < area.X || X + Width > area.X + area.Width)
			{
				return true;
			}

			if (Y < area.Y || Y + Height > area.Y + area.Height)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Will round the values using a specified or provided rounding method.
		/// </summary>
		/// <param name="decimals">The decimals to round the value by.</param>
		/// <param name="mode">The method to round the value by.</param>
		public void Round(int decimals = 0, MidpointRounding mode = MidpointRounding.ToEven)
		{
			// Each value is rounded to the given number of decimals.
			X = Math.Round(X, decimals, mode);
			Y = Math.Round(Y, decimals, mode);
			Width = Math.Round(Width, decimals, mode);
			Height = Math.Round(Height, decimals, mode);
		}

		/// <summary>
		/// Gets the X value.
		/// </summary>
		public double X { get; set; }

		/// <summary>
		/// Gets the Y value.
		/// </summary>
		public double Y { get; set; }

		/// <summary>
		/// Gets the width value.
		/// </summary>
		public double Width { get; set; }

		/// <summary>
		/// Gets the height value.
		/// </summary>
		public double Height { get; set; }

		/// <summary>
		/// Gets the left value.
		/// </summary>
		[XmlIgnore]
		public double Left
		{
			get
			{
				return X;
			}
		}

		/// <summary>
		/// Gets the right value.
		/// </summary>
		[XmlIgnore]
		public double Right
		{
			get
			{
				return X + Width;
			}
		}

		/// <summary>
		/// Gets the top value.
		/// </summary>
		[XmlIgnore]
		public double Top
		{
			get
			{
				return Y;
			}
		}

		/// <summary>
		/// Gets the bottom value.
		/// </summary>
		[XmlIgnore]
		public double Bottom
		{
			get
			{
				return Y + Height;
			}
		}

		/// <summary>
		/// Gets the center value of the area.
		/// </summary>
		[XmlIgnore]
		public Coordinate Center
		{
			get
			{
				// Halves the size rather than dividing by 2. For (10,20,30,40) the center is
				// (25,40).
				return new Coordinate(X + Width * 0.5, Y + Height * 0.5);
			}
		}

		/// <summary>
		/// Gets the top left coordinate.
		/// </summary>
		[XmlIgnore]
		public Coordinate TopLeft
		{
			get { return new Coordinate(Left, Top); }
		}

		/// <summary>
		/// Gets the top right coordinate.
		/// </summary>
		[XmlIgnore]
		public Coordinate TopRight
		{
			get { return new Coordinate(Right, Top); }
		}

		/// <summary>
		/// Gets the bottom left coordinate.
		/// </summary>
		[XmlIgnore]
		public Coordinate BottomLeft
		{
			get { return new Coordinate(Left, Bottom); }
		}

		/// <summary>
		/// Gets the bottom right coordinate.
		/// </summary>
		[XmlIgnore]
		public Coordinate BottomRight
		{
			get { return new Coordinate(Right, Bottom); }
		}

		/// <summary>
		/// Gets the dimensions of the area.
		/// </summary>
		[XmlIgnore]
		public Extent Extent
		{
			get
			{
				return new Extent(Width, Height);
			}
		}
		
		/// <summary>
		/// Gets a value that indicates whether the area is empty.
		/// </summary>
		[XmlIgnore]
		public bool IsEmpty
		{
			get
			{
				// Any non-positive, NaN or infinite dimension counts as empty. The Empty test also
				// catches the default all-zero value.
				if (Double.IsNaN(Width) || Double.IsNaN(Height) || double.IsInfinity(Width) || double.IsInfinity(Height) || Width <= 0 || Height <= 0 || this == Empty)
				{
					return true;
				}

				return false;
			}
		}
	}
}
