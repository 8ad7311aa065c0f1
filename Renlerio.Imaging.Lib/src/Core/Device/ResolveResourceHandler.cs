/*
 * Delegate signature for handlers taking a sender and ResolveResourceArgs event data.
 */
namespace Renlerio.Imaging.Lib.Core.Device
{
    public delegate void ResolveResourceHandler(object sender, ResolveResourceArgs e);
}
