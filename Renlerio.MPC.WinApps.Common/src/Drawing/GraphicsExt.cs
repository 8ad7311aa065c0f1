/*
 * Extension methods on Graphics that draw one-pixel etched separators from a dark and a light
 * system pen, or a single-pen colored separator. Two more overloads pass RectangleF arguments on
 * to existing Graphics calls.
 */
using System.Drawing;
using System.Drawing.Imaging;

namespace Renlerio.MPC.WinApps.Common.Drawing
{
    [System.Diagnostics.DebuggerStepThrough]
    public static class GraphicsExt
    {

        public static void DrawSeparatorLine(this Graphics graphics, Point pt, int width)
        {
            graphics.DrawLine(SystemPens.ControlDark, pt.X, pt.Y, pt.X + width, pt.Y);
            // The highlight line sits one pixel below the shadow line, which gives the pair its
            // etched look.
            graphics.DrawLine(SystemPens.ControlLightLight, pt.X, pt.Y + 1, pt.X + width, pt.Y + 1);
        }

        public static void DrawSeparatorLine(this Graphics graphics, Point pt, int width, int thickness, Color color)
        {
            // A thickness of zero or less is raised to one pixel.
            if (thickness < 1) thickness = 1;
            // This pen is created here and disposed after drawing, unlike the shared SystemPens.
            using (var pen = new Pen(color, thickness))
                graphics.DrawLine(pen, pt.X, pt.Y, pt.X + width, pt.Y);
        }

        public static void DrawVerticalSeparatorLine(this Graphics graphics, Point pt, int height)
        {
            graphics.DrawLine(SystemPens.ControlDark, pt.X, pt.Y, pt.X, pt.Y + height);
            graphics.DrawLine(SystemPens.ControlLightLight, pt.X + 1, pt.Y, pt.X + 1, pt.Y + height);
        }

        public static void DrawRectangle(this Graphics graphics, Pen p, RectangleF rct)
        {
            graphics.DrawRectangle(p, rct.Left, rct.Top, rct.Width, rct.Height);
        }

        public static void DrawImage(this
            Graphics graphics, Image image, RectangleF destRect, RectangleF srcRect, GraphicsUnit srcUnit, ImageAttributes imageAttrs)
        {
            // The destination is rounded to whole pixels, so (1.4, 2.6, 10.2, 5.7) draws into (1,
            // 3, 10, 6).
            graphics.DrawImage(image, Rectangle.Round(destRect), srcRect.X, srcRect.Y, srcRect.Width, srcRect.Height, srcUnit, imageAttrs);
        }

    }
}
