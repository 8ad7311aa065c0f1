/*
 * Exposes a ChannelManager whose composition type is the TSelf parameter.
 */
namespace Renlerio.Common.AbstractDataTypes.DynamicInterfacing
{
    public interface IChannelBoundary<TSelf>
    {
        ChannelManager<TSelf> GetChannelManager();
    }
}
