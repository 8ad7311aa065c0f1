/*
 * Contract for accepting channel-aware middleware; unlike ExecutionPipeline, the caller passes no
 * ChannelManager.
 */
using System;
using Renlerio.Common.AbstractDataTypes.DynamicInterfacing;

namespace Renlerio.Common.AbstractDataTypes.Middleware
{
    public interface IAcceptsDynamicMiddleware<TExecutor, TComposition> where TExecutor:Delegate
    {
        void AddMiddleware(DynamicMiddleware<TExecutor, TComposition> middleware);
    }
}
