/*
 * Static 2D geometry helpers for points on an ellipse, for points and unit normals along a
 * segment, and for the size of a text run measured with WPF FormattedText.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace Renlerio.Imaging.Lib.Core
{
    public static class ImagingUtil
    {
        /// <summary>
        /// The angle is in degrees and is first brought into (-180, 180], so 270 becomes -90. The
        /// result is where a ray from the center at that angle meets the ellipse. Atan only spans
        /// (-90, 90) degrees, so angles behind the vertical axis get pi added or subtracted; 180
        /// gives (centerX - radiusX, centerY).
        /// </summary>
        public static Point GetParametricEllipsePosition(double angle, double centerX, double centerY, double radiusX,
            double radiusY)
        {
            angle %= 360;
            if (angle > 180)
                angle = -(360 - angle);
            else if (angle <= -180)
                angle += 360;

            double x = Math.Atan(radiusX * Math.Tan(angle*Math.PI/180) / radiusY);

            if (angle > 90 && angle <= 180)
                x += Math.PI;
            else if (angle < -90 && angle > -180)
                x -= Math.PI;

            return new Point(centerX + radiusX*Math.Cos(x), centerY + radiusY*Math.Sin(x));
        }

        public static Point GetLineMidPoint(double x1, double y1, double x2, double y2)
        {
            return GetLinePoint(x1, y1, x2, y2, 0.5);
        }

        public static Point GetLinePoint(double x1, double y1, double x2, double y2, double position)
        {
            double pX = x1 + (x2 - x1)*position;
            double pY = y1 + (y2 - y1)*position;

            // Clamps to the segment's bounding box, so position 1.5 from (0,0) to (10,0) yields
            // (10,0).
            pX = x1 > x2 ? Math.Min(x1, Math.Max(pX, x2)) : Math.Min(x2, Math.Max(pX, x1));
            pY = y1 > y2 ? Math.Min(y1, Math.Max(pY, y2)) : Math.Min(y2, Math.Max(pY, y1));

            return new Point(pX, pY);
        }

        public static Vector GetLineNormal(double x1, double y1, double x2, double y2, bool inverse = false)
        {
            double dx = x2 - x1;
            double dy = y2 - y1;

            // From (0,0) to (10,0) this gives (0,-1), or (0,1) when inverse. A zero-length segment
            // returns the zero vector because Normalize is skipped.
            var perp = inverse ? new Vector(-dy, dx) : new Vector(dy, -dx);

            if (perp.Length > 0)
                perp.Normalize();

            return perp;
        }

        public static Point GetLineProjectedNormalPosition(double x1, double y1, double x2, double y2, double position,
            double distance, bool inverse = false)
        {
            Vector perp = GetLineNormal(x1, y1, x2, y2, inverse);
            Point lp = GetLinePoint(x1, y1, x2, y2, position);

            perp *= distance;

            return new Point(lp.X + perp.X, lp.Y + perp.Y);
        }

        public static Extent CalculateTextSize(string text, Typeface typeFace, double fontSize)
        {
            var formattedText = new FormattedText(text, System.Globalization.CultureInfo.CurrentCulture,
                System.Windows.FlowDirection.LeftToRight, typeFace, fontSize, null, null, 1.0)
            { Trimming = TextTrimming.None };

            return new Extent(formattedText.Width, formattedText.Height);
        }
    }

}
