/*
 * Contract for receiving a delegate into a channel, like ChannelEngine.Import with the direction
 * fixed.
 */
using System;

namespace Renlerio.Common.AbstractDataTypes.DynamicInterfacing
{
    public interface IInboundChannel<in TChannelIdentity> : IChannelInterface
        where TChannelIdentity : struct
    {
        void Import<TExpression>(TChannelIdentity channel, Func<TExpression> expressionDelegate);
    }
}
