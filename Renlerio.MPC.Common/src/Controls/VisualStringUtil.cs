using System;

namespace Renlerio.MPC.Common.Controls
{
    /// <summary>
    /// Reads the cell of a list's visual column, which holds "color(x)" or "image(x)": the prefix is
    /// matched without case and the value is inside the parentheses, as the picker's text filters and
    /// SqlPickerUtil.PrepColumnName read it.
    /// </summary>
    public static class VisualStringUtil
    {
        /// <summary>
        /// Color for "color(...)", Image for "image(...)", None for any other text.
        /// </summary>
        public static VisualType GetType(string visual)
        {
            if (visual != null)
            {
                if (visual.StartsWith("color(", StringComparison.OrdinalIgnoreCase))
                    return VisualType.Color;
                if (visual.StartsWith("image(", StringComparison.OrdinalIgnoreCase))
                    return VisualType.Image;
            }
            return VisualType.None;
        }

        /// <summary>
        /// The value inside the parentheses, e.g. "red.png" for "Image(red.png)"; any other text as it is.
        /// </summary>
        public static string GetVisual(string visual)
        {
            if (GetType(visual) == VisualType.None)
                return visual;

            // Both prefixes are six characters long.
            string value = visual.Substring(6);
            return value.EndsWith(")") ? value.Substring(0, value.Length - 1) : value;
        }
    }
}
