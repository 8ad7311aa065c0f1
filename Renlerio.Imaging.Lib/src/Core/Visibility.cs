/*
 * Three visibility states whose string conversion goes through the library's own
 * VisibilityConverter instead of EnumConverter.
 */
using System.ComponentModel;
using Renlerio.Imaging.Lib.Core.Serialization;

namespace Renlerio.Imaging.Lib.Core
{
    [TypeConverter(typeof(VisibilityConverter))]
    public enum Visibility
    {
        Visible,
        Hidden,
        Collapsed
    }
}
