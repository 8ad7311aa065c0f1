/*
 * Typed entry points over ChannelEngine and ChannelExport. Allocation direction is checked at
 * compile time against the channel interfaces the composition implements. The Try variants turn
 * missing channels and missing expressions into failure values instead of exceptions.
 */
using System;

namespace Renlerio.Common.AbstractDataTypes.DynamicInterfacing
{
    public static class CompositionExtensions
    {
        /// <summary>
        /// Compiles only when TComposition implements IInboundChannel for this identity type; the
        /// outbound twin below requires IOutboundChannel.
        /// </summary>
        public static ChannelManager<TComposition> AllocateInboundChannel<TChannelIdentity, TComposition>(this ChannelManager<TComposition> channelManager, TChannelIdentity channel)
            where TChannelIdentity : struct
            where TComposition : IInboundChannel<TChannelIdentity> => channelManager.Allocate(ChannelVector.Inbound, channel);

        public static ChannelManager<TComposition> AllocateOutboundChannel<TChannelIdentity, TComposition>(this ChannelManager<TComposition> channelManager, TChannelIdentity channel)
            where TChannelIdentity : struct
            where TComposition : IOutboundChannel<TChannelIdentity> => channelManager.Allocate(ChannelVector.Outbound, channel);

        /// <summary>
        /// Only MissingChannelException becomes ChannelExport.Error; any other exception from the
        /// implementer's Export propagates.
        /// </summary>
        public static ChannelExport TryExport<TChannelIdentity>(this IOutboundChannel<TChannelIdentity> channelImplementer, TChannelIdentity channel)
            where TChannelIdentity : struct
        {
            try
            {
                return channelImplementer.Export(channel);
            }
            catch (MissingChannelException)
            {
                return ChannelExport.Error;
            }
        }

        public static ChannelExport TryExport<TChannelIdentity>(this ChannelEngine channelEngine, ChannelVector vector, TChannelIdentity channel)
            where TChannelIdentity : struct
        {
            try
            {
                return channelEngine.Export(vector, channel);
            }
            catch (MissingChannelException)
            {
                return ChannelExport.Error;
            }
        }
        
        /// <summary>
        /// The delegate is invoked only on success, so its own exceptions propagate; on failure the
        /// content is default.
        /// </summary>
        public static (bool success, TExpression content) TrySelect<TExpression>(this ChannelExport export)
        {
            var (success, deleg) = TrySelectDelegate<TExpression>(export);

            return (success, success ? deleg() : default(TExpression));
        }

        public static (bool, Func<TExpression>) TrySelectDelegate<TExpression>(this ChannelExport export)
        {
            try
            {
                var deleg = export.SelectDelegate<TExpression>();
                // A null delegate means the export holds no map, as with Empty or Error, and
                // counts as failure.
                return (deleg == null ? (false, null) : (true, deleg));
            }
            catch (MissingExpressionException)
            {
                return (false, null);
            }
        }
    }
}
