/*
 * Defers running the factory on the thread pool until the first await or Start call. Every later
 * await shares that one task and its result.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Renlerio.Common.Threading {
	public sealed class AsyncLazy<T> {
		readonly Lazy<Task<T>> instance;

		public AsyncLazy(Func<T> factory) {
			instance = new Lazy<Task<T>>(() => Task.Run(factory));
		}

		public AsyncLazy(Func<Task<T>> factory) {
			instance = new Lazy<Task<T>>(() => Task.Run(factory));
		}

		public TaskAwaiter<T> GetAwaiter() {
			return instance.Value.GetAwaiter();
		}

		public void Start() {
			var _ = instance.Value;
		}
	}
}
