namespace Renlerio.Common.AbstractDataTypes.DynamicInterfacing
{
    /// <summary>
    /// Direction of a channel; Sync and Allocate reject any other value.
    /// </summary>
    public enum ChannelVector
    {
        Outbound,
        Inbound
    }
}
