/*
 * Holds the current executor and replaces it each time middleware is added, passing the previous
 * executor in as next. The last middleware added therefore wraps all earlier ones, and Execute
 * returns the latest composition. A null first executor, middleware or channel manager throws
 * ArgumentNullException.
 */
using System;

namespace Renlerio.Common.AbstractDataTypes.Middleware
{
	public sealed class ExecutionPipeline<TExecutor> where TExecutor : Delegate
	{
        public TExecutor Execute { get; private set; }

		public ExecutionPipeline(TExecutor first)
		{
			var e = first ?? throw new ArgumentNullException(nameof(first));
			Execute = e;
		}

        public void AddMiddleware(Middleware<TExecutor> middleware)
	    {
	        if (middleware == null)
                throw new ArgumentNullException(nameof(middleware));

            Execute = middleware(Execute);
	    }

        public void AddMiddleware<TComposition>(DynamicMiddleware<TExecutor, TComposition> middleware, DynamicInterfacing.ChannelManager<TComposition> channelInterface)
        {
            if (middleware == null)
                throw new ArgumentNullException(nameof(middleware));

            if (channelInterface == null)
                throw new ArgumentNullException(nameof(channelInterface));

            Execute = middleware(Execute, channelInterface);
        }
	}
}
