/*
 * Keeps channels per direction in a two-level map: the channel identity's type leads to a
 * dictionary of channel values, and each channel holds delegates keyed by the result type they
 * produce. The derived ChannelManager allocates channels. This base class reads them, writes
 * delegates through Import, wraps a channel for reading through Export, and copies delegates
 * between two engines through Sync. An unallocated channel counts as absent: lookups return null,
 * Import does nothing and Export throws MissingChannelException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Renlerio.Common.AbstractDataTypes.DynamicInterfacing
{
    public abstract class ChannelEngine
    {
        /// <summary>
        /// Each value is expected to be a Dictionary&lt;TChannelIdentity, IDictionary&lt;Type,
        /// object&gt;&gt; for its key type, as Allocate creates it; GetChannels casts to exactly
        /// that type.
        /// </summary>
        protected readonly Dictionary<Type, IDictionary> OutboundChannels = new Dictionary<Type, IDictionary>();
        protected readonly Dictionary<Type, IDictionary> InboundChannels = new Dictionary<Type, IDictionary>();

        /// <summary>
        /// SyncInboundTo copies this engine's inbound delegates into the other engine.
        /// SyncOutboundFrom copies the other engine's outbound delegates into this one.
        /// </summary>
        public void SyncInboundTo<TChannelIdentity>(ChannelEngine otherChannelManager)
            where TChannelIdentity : struct => Sync<TChannelIdentity>(ChannelVector.Inbound, otherChannelManager);

        public void SyncOutboundFrom<TChannelIdentity>(ChannelEngine otherChannelManager)
            where TChannelIdentity : struct => Sync<TChannelIdentity>(ChannelVector.Outbound, otherChannelManager);

        /// <summary>
        /// Returns null when this engine is not a ChannelManager of exactly this composition type.
        /// </summary>
        public ChannelManager<TComposition> ForType<TComposition>() => this as ChannelManager<TComposition>;

        /// <summary>
        /// Returns null when no channel of this identity type has been allocated in the given
        /// direction.
        /// </summary>
        internal Dictionary<TChannelIdentity, IDictionary<Type, object>> GetChannels<TChannelIdentity>(ChannelVector vector, Type channelType)
        {
            switch (vector)
            {
                case ChannelVector.Inbound:
                    return InboundChannels.ContainsKey(channelType) ? (Dictionary<TChannelIdentity, IDictionary<Type, object>>)InboundChannels[channelType] : null;

                case ChannelVector.Outbound:
                    return OutboundChannels.ContainsKey(channelType) ? (Dictionary<TChannelIdentity, IDictionary<Type, object>>)OutboundChannels[channelType] : null;

                default:
                    // Reached only by values outside the declared members, such as a cast integer;
                    // Hard and Soft are aliases that land in the named cases.
                    throw new NotImplementedException($"The genetics of this application do not recognize {vector} as a valid vector.");
            }
        }

        internal IDictionary<Type, object> GetChannelContent<TChannelIdentity>(ChannelVector vector, TChannelIdentity channel, Type channelType)
            where TChannelIdentity : struct
        {
            var channelExpressions = GetChannels<TChannelIdentity>(vector, channelType);

            // Null when either the identity type or this particular channel value is unallocated.
            return (channelExpressions?.ContainsKey(channel) == true ? (Dictionary<Type, object>)channelExpressions[channel] : null);
        }

        /// <summary>
        /// Example: this engine's inbound channel A holds int and string delegates, and the other
        /// engine's inbound A holds only string and it has no B. An inbound sync writes both
        /// delegates into the other's A, replacing its string entry, and skips B.
        /// </summary>
        private void Sync<TChannelIdentity>(ChannelVector vector, ChannelEngine otherChannelManager)
            where TChannelIdentity : struct
        {
            if (otherChannelManager == null)
                throw new ArgumentNullException(nameof(otherChannelManager));

            // Source and destination would be the same maps, so there is nothing to copy.
            if (otherChannelManager == this)
                return;

            ChannelEngine sourceImplementation;
            ChannelEngine destinationImplementation;

            switch (vector)
            {
                case ChannelVector.Inbound:
                    sourceImplementation = this;
                    destinationImplementation = otherChannelManager;
                    break;

                case ChannelVector.Outbound:
                    sourceImplementation = otherChannelManager;
                    destinationImplementation = this;
                    break;

                default:
                    throw new NotImplementedException($"{nameof(Sync)} is unable to understand vector '{vector}'");
            }

            var channelType = typeof(TChannelIdentity);
            var channels = sourceImplementation.GetChannels<TChannelIdentity>(vector, channelType);

            // every source
            if (channels != null)
            {
                // Destination channels that were never allocated are skipped, not created, so Sync
                // fills only channels both sides already have.
                foreach (var (expression, destinationExpressions) in
                    from channel in channels.Keys
                    let sourceChannelExpressions = sourceImplementation.GetChannelContent(vector, channel, channelType)
                    from expression in sourceChannelExpressions
                    let destinationChannelExpressions = destinationImplementation.GetChannelContent(vector, channel, channelType)
                    where destinationChannelExpressions != null
                    select (expression, destinationChannelExpressions))
                {
                    destinationExpressions[expression.Key] = expression.Value;
                }
            }
        }
        public ChannelExport Export<TChannelIdentity>(ChannelVector vector, TChannelIdentity channel)
            where TChannelIdentity : struct
        {
            var channelType = typeof(TChannelIdentity);
            var channelExpressions = GetChannelContent(vector, channel, channelType);

            if (channelExpressions == null)
                throw new MissingChannelException($"The channel {channel} was not allocated, no expressions can exist.");

            // The export wraps this same dictionary, so delegates imported later are visible
            // through it.
            return new ChannelExport(channelExpressions, true);
        }

        public void Import<TChannelIdentity, TExpression>(ChannelVector vector, TChannelIdentity channel, Func<TExpression> expressionDelegate)
            where TChannelIdentity : struct
        {
            var channelType = typeof(TChannelIdentity);
            var channelDictionary = GetChannelContent(vector, channel, channelType);

            // An unallocated channel silently drops the delegate, so allocate the channel first.
            if (channelDictionary == null)
                return;

            // A later import of the same TExpression replaces the earlier delegate.
            channelDictionary[typeof(TExpression)] = expressionDelegate;
        }

        /// <summary>
        /// True once any identity type is allocated in either direction, even if no delegates were
        /// imported.
        /// </summary>
        public bool HasChannels() => OutboundChannels.Any() || InboundChannels.Any();

        public bool HasChannels<TChannelIdentity>() where TChannelIdentity : struct
        {
            var channelType = typeof(TChannelIdentity);

            return OutboundChannels.ContainsKey(channelType) || InboundChannels.ContainsKey(channelType);
        }

        /// <summary>
        /// Lazily yields outbound channels first, then inbound ones; a channel value allocated in
        /// both directions is yielded twice.
        /// </summary>
        public IEnumerable<TChannelIdentity> GetAllChannels<TChannelIdentity>() where TChannelIdentity : struct
        {
            var channelType = typeof(TChannelIdentity);

            var outboundChannels = GetChannels<TChannelIdentity>(ChannelVector.Outbound, channelType)?.Keys;

            if (outboundChannels != null)
            {
                foreach (var channel in outboundChannels)
                    yield return channel;
            }

            var inboundChannels = GetChannels<TChannelIdentity>(ChannelVector.Inbound, channelType)?.Keys;

            if (inboundChannels != null)
            {
                foreach (var channel in inboundChannels)
                    yield return channel;
            }
        }

        /// <summary>
        /// Pairs each channel with an array of the expression types it holds, which is empty for an
        /// unfilled channel; order and duplicates match GetAllChannels.
        /// </summary>
        public IEnumerable<(TChannelIdentity, ICollection<Type>)> GetFilledChannels<TChannelIdentity>() where TChannelIdentity : struct
        {
            var channelType = typeof(TChannelIdentity);

            var outboundChannels = GetChannels<TChannelIdentity>(ChannelVector.Outbound, channelType);
            if (outboundChannels != null)
            {
                foreach (var channel in outboundChannels)
                    yield return (channel.Key, channel.Value?.Select(kvp => kvp.Key).ToArray());
            }

            var inboundChannels = GetChannels<TChannelIdentity>(ChannelVector.Inbound, channelType);
            if (inboundChannels != null)
            {
                foreach (var channel in inboundChannels)
                    yield return (channel.Key, channel.Value?.Select(kvp => kvp.Key).ToArray());
            }
        }
    }
}
