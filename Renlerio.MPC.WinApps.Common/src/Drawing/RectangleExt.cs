/*
 * Offsets, inflates and corner lookups for Rectangle and RectangleF that return new values. Both
 * types are structs, so each method works on a local copy and leaves the caller's rectangle
 * unchanged.
 */
using System.Drawing;

namespace Renlerio.MPC.WinApps.Common.Drawing
{
    public static class RectangleExt
    {

        public static Rectangle CopyOffset(this Rectangle rct, Point pos)
        {
            // Offset and Inflate change the struct in place, so they are called on this copy and
            // not on the argument.
            var _rct = rct;
            _rct.Offset(pos.X, pos.Y);
            return _rct;
        }
        public static Rectangle CopyOffset(this Rectangle rct, int x, int y)
        {
            var _rct = rct;
            _rct.Offset(x, y);
            return _rct;
        }
        /// <summary>
        /// The integer Point is widened to float for the RectangleF offset.
        /// </summary>
        public static RectangleF CopyOffset(this RectangleF rct, Point pos)
        {
            var _rct = rct;
            _rct.Offset(pos.X, pos.Y);
            return _rct;
        }
        public static RectangleF CopyOffset(this RectangleF rct, float x, float y)
        {
            var _rct = rct;
            _rct.Offset(x, y);
            return _rct;
        }

        public static Rectangle CopyInflate(this Rectangle rct, Size size)
        {
            var _rct = rct;
            // Inflate grows each side by the given amounts, so (10, 10, 20, 20) inflated by (2, 3)
            // becomes (8, 7, 24, 26).
            _rct.Inflate(size.Width, size.Height);
            return _rct;
        }
        public static Rectangle CopyInflate(this Rectangle rct, int width, int height)
        {
            var _rct = rct;
            _rct.Inflate(width, height);
            return _rct;
        }
        public static RectangleF CopyInflate(this RectangleF rct, SizeF size)
        {
            var _rct = rct;
            _rct.Inflate(size.Width, size.Height);
            return _rct;
        }
        public static RectangleF CopyInflate(this RectangleF rct, float width, float height)
        {
            var _rct = rct;
            _rct.Inflate(width, height);
            return _rct;
        }

        /// <summary>
        /// Right is X + Width and Bottom is Y + Height, so for (0, 0, 10, 5) LR returns (10, 5),
        /// one past the last pixel.
        /// </summary>
        public static Point UL(this Rectangle rct) { return rct.Location; }
        public static Point UR(this Rectangle rct) { return new Point(rct.Right, rct.Top); }
        public static Point LL(this Rectangle rct) { return new Point(rct.Left, rct.Bottom); }
        public static Point LR(this Rectangle rct) { return new Point(rct.Right, rct.Bottom); }
        public static PointF UL(this RectangleF rct) { return rct.Location; }
        public static PointF UR(this RectangleF rct) { return new PointF(rct.Right, rct.Top); }
        public static PointF LL(this RectangleF rct) { return new PointF(rct.Left, rct.Bottom); }
        public static PointF LR(this RectangleF rct) { return new PointF(rct.Right, rct.Bottom); }

    }
}
