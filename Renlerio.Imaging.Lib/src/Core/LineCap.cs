/*
 * Three line end styles, convertible from their names by the enum converter.
 */
using System.ComponentModel;

namespace Renlerio.Imaging.Lib.Core
{
    [TypeConverter(typeof(EnumConverter))]
    public enum LineCap
    {
        Default,
        Arrow,
        Point,
    }
}
