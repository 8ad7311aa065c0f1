/*
 * Five tiling and flipping modes, convertible from their names by the enum converter.
 */
using System.ComponentModel;

namespace Renlerio.Imaging.Lib.Core
{
    [TypeConverter(typeof(EnumConverter))]
    public enum TileMode
    {
        None,
        FlipX,
        FlipY,
        FlipXY,
        Tile,
    }
}
