/*
 * Delegate shape for middleware: given the next executor, it returns the one that replaces it.
 */
using System;

namespace Renlerio.Common.AbstractDataTypes.Middleware
{
    public delegate TExecutor Middleware<TExecutor>(TExecutor next) where TExecutor : Delegate;
}
