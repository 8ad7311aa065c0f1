using System;
using System.Collections.Generic;

namespace Renlerio.Core.Utility
{
	/// <summary>
	/// The outcome of calling a delegate on one item of a sequence: its result, or the exception it threw.
	/// </summary>
	public sealed class IterableDelegateResult<T>
	{
		public IterableDelegateResult(T result)
		{
			Result = result;
			HasResult = true;
		}

		public IterableDelegateResult(Exception exception)
		{
			Exception = exception;
		}

		public bool HasResult { get; }

		public T Result { get; }

		public Exception Exception { get; }
	}

	public static class IterableDelegateExt
	{
		/// <summary>
		/// Calls the delegate on each item in turn, lazily, handing each call the state that the last
		/// successful call returned (the seed at first). A call that throws yields its exception and
		/// leaves the state as it was.
		/// </summary>
		public static IEnumerable<IterableDelegateResult<TResult>> DelegateWithCascadingState<TItem, TResult, TState>(
			this IEnumerable<TItem> source, Func<TItem, TState, (TResult result, TState state)> action, TState seed)
		{
			var state = seed;
			foreach (var item in source)
			{
				IterableDelegateResult<TResult> delegateResult;
				try
				{
					var (result, nextState) = action(item, state);
					state = nextState;
					delegateResult = new IterableDelegateResult<TResult>(result);
				}
				catch (Exception ex)
				{
					delegateResult = new IterableDelegateResult<TResult>(ex);
				}
				yield return delegateResult;
			}
		}
	}
}
