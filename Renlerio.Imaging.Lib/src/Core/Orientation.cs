/*
 * Horizontal or vertical orientation, convertible from its name by the enum converter.
 */
using System.ComponentModel;

namespace Renlerio.Imaging.Lib.Core
{
    [TypeConverter(typeof(EnumConverter))]
    public enum Orientation
    {
        Horizontal,
        Vertical,
    }
}
