/*
 * Lightens or darkens a color by a signed factor and keeps its alpha.
 */
using System.Drawing;

namespace Renlerio.MPC.WinApps.Common.Drawing
{
    public static class MiscExt
    {

        public static Color AlterBrightness(this Color color, float factor)
        {
            // Any system color is replaced before its channels are read.
            if (color.IsSystemColor)
            {
                color = ColorTranslator.FromWin32(SystemColors.Control.ToArgb());
            }
            var r = (float)color.R;
            var g = (float)color.G;
            var b = (float)color.B;

            // A negative factor scales toward black: -0.25 gives 0.75, so R 200 becomes 150.
            if (factor < 0)
            {
                factor = 1 + factor;
                r *= factor;
                g *= factor;
                b *= factor;
            }
            else
            {
                // A positive factor moves toward 255: 0.5 turns R 100 into 177.5, truncated to
                // 177.
                r = (255 - r) * factor + r;
                g = (255 - g) * factor + g;
                b = (255 - b) * factor + b;
            }

            return Color.FromArgb(
                color.A,
                (int)r,
                (int)g,
                (int)b);
        }

    }
}
