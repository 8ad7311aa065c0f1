/*
 * Left, centre or right text alignment, convertible from names by the enum converter.
 */
using System.ComponentModel;

namespace Renlerio.Imaging.Lib.Core
{
    [TypeConverter(typeof(EnumConverter))]
    public enum TextAlignment
    {
        Left,
        Center,
        Right,
    }
}
