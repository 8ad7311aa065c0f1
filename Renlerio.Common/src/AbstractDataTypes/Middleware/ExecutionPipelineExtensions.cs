/*
 * Lets any delegate start a pipeline fluently; a null delegate throws ArgumentNullException.
 */
using System;

namespace Renlerio.Common.AbstractDataTypes.Middleware
{
	public static class ExecutionPipelineExtensions
	{
		public static ExecutionPipeline<TExecutor> ToPipeline<TExecutor>(this TExecutor first) where TExecutor : Delegate => new ExecutionPipeline<TExecutor>(first);
	}
}
