/*
 * Contract for exporting a channel's delegates, which TryExport wraps.
 */
namespace Renlerio.Common.AbstractDataTypes.DynamicInterfacing
{
    public interface IOutboundChannel<in TChannelIdentity> : IChannelInterface
        where TChannelIdentity : struct
    {
        ChannelExport Export(TChannelIdentity channel);
    }
}
