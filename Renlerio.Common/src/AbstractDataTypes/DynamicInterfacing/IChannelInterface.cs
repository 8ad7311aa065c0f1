/*
 * Exposes the ChannelEngine that backs an implementer's channels.
 */
namespace Renlerio.Common.AbstractDataTypes.DynamicInterfacing
{
    public interface IChannelInterface
    {
        ChannelEngine GetChannelEngine();
    }
}
