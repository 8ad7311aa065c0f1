/*
 * Pairs a custom function with a deferred action that returns a bool; both are fixed at
 * construction and exposed read-only.
 */
using System;

namespace Renlerio.MPC.Common.CustomFunctions
{
  internal sealed class CustomFunctionDeferredAction
  {
    public CustomFunctionDeferredAction(CustomFunctionBase function, Func<bool> action)
    {
      Function = function;
      Action = action;
    }

    public CustomFunctionBase Function { get; }

    public Func<bool> Action { get; }
  }
}
