/*
 * Four ways of stretching content, convertible from their names by the enum converter.
 */
using System.ComponentModel;

namespace Renlerio.Imaging.Lib.Core
{
    [TypeConverter(typeof(EnumConverter))]
    public enum StretchMode
    {
        None,
        Fill,
        Uniform,
        UniformToFill,
    }
}
