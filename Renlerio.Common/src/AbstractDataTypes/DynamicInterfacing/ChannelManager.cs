/*
 * Adds channel allocation to ChannelEngine and ties it to a composition type, so that
 * CompositionExtensions can restrict which directions a composition may allocate.
 */
using System;
using System.Collections.Generic;

namespace Renlerio.Common.AbstractDataTypes.DynamicInterfacing
{
    public sealed class ChannelManager<TComposition> : ChannelEngine
    {
        /// <summary>
        /// Idempotent: creates the per-type map if it is missing, then an empty delegate map for
        /// the channel if that is missing, and never replaces existing delegates. It returns this,
        /// so calls can be chained.
        /// </summary>
        internal ChannelManager<TComposition> Allocate<TChannelIdentity>(ChannelVector vector, TChannelIdentity channel)
            where TChannelIdentity : struct
        {
            var channelType = typeof(TChannelIdentity);

            switch (vector)
            {
                case ChannelVector.Inbound:
                    if (GetChannels<TChannelIdentity>(vector, channelType) == null)
                        InboundChannels[channelType] = new Dictionary<TChannelIdentity, IDictionary<Type, object>>();

                    if (GetChannelContent(vector, channel, channelType) == null)
                        InboundChannels[channelType][channel] = new Dictionary<Type, object>();

                    break;

                case ChannelVector.Outbound:
                    if (GetChannels<TChannelIdentity>(vector, channelType) == null)
                        OutboundChannels[channelType] = new Dictionary<TChannelIdentity, IDictionary<Type, object>>();

                    if (GetChannelContent(vector, channel, channelType) == null)
                        OutboundChannels[channelType][channel] = new Dictionary<Type, object>();

                    break;

                default:
                    throw new NotImplementedException($"{nameof(Allocate)} is unable to understand vector '{vector}'");
            }

            return this;
        }
    }
}
