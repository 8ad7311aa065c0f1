using System;
using System.Xml.Serialization;

namespace Renlerio.Imaging.Lib.Core
{
    /// <summary>
    /// Dimensions of width and height
    /// </summary>
    [Serializable]
    public struct Extent : IEquatable<Extent>
    {
        /// <summary>
        /// Represents an Empty set of dimensions.
        /// </summary>
        public static readonly Extent Empty;

        /// <summary>
        /// Initialize a new instance of the <see cref="Extent"/> struct.
        /// </summary>
        /// <param name="width">The width of the extent.</param>
        /// <param name="height">The height of the extent.</param>
        public Extent(double width, double height)
        {
            // No check is made here; zero, negative, NaN or infinite values are accepted and only
            // IsEmpty reports them.
            Width = width;
            Height = height;
        }

        /// <summary>
        /// Returns a <c>System.Windows.Size</c> instance that represents these dimensions
        /// </summary>
        /// <returns></returns>
        public System.Windows.Size ToSize()
        {
            return new System.Windows.Size(Width, Height);
        }

        /// <summary>
        /// Constructs an <see cref="Extent"/> instance given a <c>System.Windows.Size</c> instance
        /// </summary>
        /// <param name="size">the <c>System.Windows.Size</c> instance used to construct the result.</param>
        /// <returns></returns>
        public static Extent FromSize(System.Windows.Size size)
        {
            return new Extent(size.Width, size.Height);
        }


        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            return obj is Extent && Equals((Extent) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Multiplying by 397 keeps (2,3) and (3,2) from hashing alike; unchecked lets the
                // product wrap.
                return (Width.GetHashCode()*397) ^ Height.GetHashCode();
            }
        }

        public bool Equals(Extent other)
        {
            return Width.Equals(other.Width) && Height.Equals(other.Height);
        }


        /// <summary>
        /// Formats Width and Height into a string representation. 
        /// "Width = n, Height = m"
        /// </summary>
        /// <returns>The string representation</returns>
        public override string ToString()
        {
            return string.Format("Width = {0}, Height = {1}", Width, Height);
        }

        /// <summary>
        /// Performs arithmetic equality against the passed Extent
        /// </summary>
        /// <param name="a">Left side of the operator</param>
        /// <param name="b">Right side of the operator</param>
        /// <returns>the equality</returns>
        public static bool operator ==(Extent a, Extent b)
        {
            // Uses ==, so NaN never equals NaN here, while Equals(Extent) treats two NaN widths as
            // equal.
            return a.Width == b.Width && a.Height == b.Height;
        }

        /// <summary>
        /// Performs arithmetic inequality against the passed Extent
        /// </summary>
        /// <param name="a">Left side of the operator</param>
        /// <param name="b">Right side of the operator</param>
        /// <returns>the inequality</returns>
        public static bool operator !=(Extent a, Extent b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Returns a deep copy of this <c>Extent</c> instance.
        /// </summary>
        /// <returns>A deep copy of this instance.</returns>
        public Extent Copy() => Copy(this);

        /// <summary>
        /// Returns a deep copy of the specified <c>Extent</c> instance.
        /// </summary>
        /// <param name="extent">The extent to copy.</param>
        /// <returns>A deep copy of the specified extent.</returns>
        public static Extent Copy(Extent extent)
        {
            return new Extent(extent.Width, extent.Height);
        }

        /// <summary>
        /// Inflates this extent by a specified horizontal and vertical amount.
        /// </summary>
        /// <param name="width">The amount to inflate this extent horizontally.</param>
        /// <param name="height">The amount to inflate this extent vertically.</param>
        /// <returns>The inflated extent.</returns>
        public Extent Inflate(double width, double height)
        {
            // Changes this value in place and also returns it; on a copy held in a readonly field
            // or property the change is lost.
            Inflate(ref this, width, height);
            return this;
        }

        /// <summary>
        /// Inflates the specified extent by a specified horizontal and vertical amount.
        /// </summary>
        /// <param name="extent">The extent to inflate. This is an in-out parameter.</param>
        /// <param name="width">The amount to inflate the extent horizontally.</param>
        /// <param name="height">The amount to inflate the extent vertically.</param>
        public static void Inflate(ref Extent extent, double width, double height)
        {
            // The amount is added on both sides. Example: width 10 inflated by 3 becomes 16.
            extent.Width += width * 2d;
            extent.Height += height * 2d;
        }

        /// <summary>
        /// Determines if the specified extent is larger in either dimension than
        /// this extent.
        /// </summary>
        /// <param name="extent">The extent to test for its size.</param>
        /// <returns>
        /// True if either the width or height of the provided extent is greater than
        /// that of this extent, false otherwise.
        /// </returns>
        public bool Exceeds(Extent extent)
        {
            // True when either dimension of this extent is larger than the argument's, despite the
            // parameter's name.
            return (Width > extent.Width || Height > extent.Height);
        }

        /// <summary>
        /// Rounds this extent to the specified number of decimals with the specified
        /// rounding mode and stores the results as whole numbers.
        /// </summary>
        /// <param name="decimals">The number of decimals to round to; 0 by default.</param>
        /// <param name="mode">The rounding mode to use; ToEven by default.</param>
        public void Round(
            int decimals = 0,
            MidpointRounding mode = MidpointRounding.ToEven)
        {
            // The cast to int drops any decimals kept by Math.Round, so decimals above 0 has no
            // effect. Example: 2.5 becomes 2 with ToEven.
            Width = (int)Math.Round(Width, decimals, mode);
            Height = (int)Math.Round(Height, decimals, mode);
        }

        /// <summary>
        /// Gets or sets the width dimension
        /// </summary>
        public double Width { get; set; }

        /// <summary>
        /// Gets or sets the height dimension
        /// </summary>
        public double Height { get; set; }

        /// <summary>
        /// Checks if the extent contains garbage values
        /// </summary>
        [XmlIgnore]
        public bool IsEmpty
        {
            get
            {
                // Zero or negative sizes also count as empty, so Empty (0,0) is already covered by
                // the size checks.
                bool isEmpty = double.IsNaN(Width) || double.IsNaN(Height) ||
                double.IsInfinity(Width) || double.IsInfinity(Height) ||
                Width <= 0.0d || Height <= 0.0d || this == Empty;
                return isEmpty;
            }
        }
    }
}
