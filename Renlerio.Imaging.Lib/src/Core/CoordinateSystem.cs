/*
 * Lists four coordinate systems, convertible from their names by the standard enum converter.
 */
using System.ComponentModel;

namespace Renlerio.Imaging.Lib.Core
{
    [TypeConverter(typeof(EnumConverter))]
    public enum CoordinateSystem
    {
        Default,
        System,
        Baseline,
        Cartesian,
    }
}
