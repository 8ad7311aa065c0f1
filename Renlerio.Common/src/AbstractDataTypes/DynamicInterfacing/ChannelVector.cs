namespace Renlerio.Common.AbstractDataTypes.DynamicInterfacing
{
    /// <summary>
    /// Direction of a channel; Sync and Allocate reject any other value.
    /// </summary>
    public enum ChannelVector
    {
        Outbound,
        Inbound,

        /// <summary> The older names of the two directions: a hard vector exports, a soft one imports. </summary>
        Hard = Outbound,
        Soft = Inbound
    }
}
