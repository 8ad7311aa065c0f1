/*
 * Delegate shape for middleware that receives the next executor and a ChannelManager and returns
 * the executor that replaces it.
 */
using System;
using Renlerio.Common.AbstractDataTypes.DynamicInterfacing;

namespace Renlerio.Common.AbstractDataTypes.Middleware
{
    public delegate TExecutor DynamicMiddleware<TExecutor, TComposition>(TExecutor next, ChannelManager<TComposition> channelManager) where TExecutor : Delegate;
}
