/*
 * Delegate signature for handlers taking a sender and UnavailableResourceArgs event data.
 */
namespace Renlerio.Imaging.Lib.Core.Device
{
    public delegate void UnavailableResourceHandler(object sender, UnavailableResourceArgs e);
}
