/*
 * Two crop modes, each with an alias sharing its value: Normal equals Default, and Smart equals
 * SmartCrop.
 */
namespace Renlerio.Imaging.Lib.Core
{
    public enum RenderCropMode
    {
        Default,
        SmartCrop,
        Normal = Default,
        Smart = SmartCrop,
    }
}
