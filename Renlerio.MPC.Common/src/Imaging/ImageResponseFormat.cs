/*
 * Chooses whether an image request is answered with image data or with JSON.
 */
namespace Renlerio.MPC.Common.Imaging
{
    public enum ImageResponseFormat
    {
        Image,
        Json
    }
}
