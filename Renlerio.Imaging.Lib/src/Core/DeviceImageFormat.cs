/*
 * Names five image file formats plus Unknown, which is the zero default value.
 */
namespace Renlerio.Imaging.Lib.Core
{
    public enum DeviceImageFormat
    {
        Unknown,
        Png,
        Jpeg,
        Bmp,
        Gif,
        Tiff
    }
}
