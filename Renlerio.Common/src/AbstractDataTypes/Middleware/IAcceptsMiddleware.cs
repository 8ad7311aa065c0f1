/*
 * Contract for accepting plain Middleware for an executor type.
 */
using System;

namespace Renlerio.Common.AbstractDataTypes.Middleware
{
    public interface IAcceptsMiddleware<TExecutor> where TExecutor : Delegate
    {
        void AddMiddleware(Middleware<TExecutor> middleware);
    }
}
