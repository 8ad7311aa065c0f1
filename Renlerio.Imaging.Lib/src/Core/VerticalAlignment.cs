/*
 * Four vertical placements, including Stretch, convertible from their names by the enum converter.
 */
using System.ComponentModel;

namespace Renlerio.Imaging.Lib.Core
{
    [TypeConverter(typeof(EnumConverter))]
    public enum VerticalAlignment
    {
        Top,
        Center,
        Bottom,
        Stretch,
    }
}
