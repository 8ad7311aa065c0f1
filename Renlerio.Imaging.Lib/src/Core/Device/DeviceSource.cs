/*
 * Two plain data holders: DeviceSaveResult is an immutable struct whose integer X, Y, Width and
 * Height are fixed by its constructor, and DeviceSaveOptions is a mutable class carrying a crop
 * mode, a crop area and a smart-crop threshold.
 */
#region Using Directives

using Renlerio.Imaging.Lib.Core.Device;

#endregion

namespace Renlerio.Imaging.Lib.Core.Device
{
    public struct DeviceSaveResult
    {
        public DeviceSaveResult(int x, int y, int width, int height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public int X { get; }
        public int Y { get; }
        public int Width { get; }
        public int Height { get; }
    }

    public sealed class DeviceSaveOptions
    {
        public RenderCropMode CropMode { get; set; }
        public Area CropArea { get; set; }
        public double SmartCropThreshold { get; set; }
    }
}
