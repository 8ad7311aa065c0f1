/*
 * Runs a set of callbacks on several threads in lockstep. ExecuteParallel starts threadCount
 * threads, and each thread runs every callback in order. After each callback, the threads meet at
 * a reusable sense-reversing barrier. A latch created with threadCount gets one SignalSuccess per
 * thread and lets the caller block until all threads are done. The first callback exception is
 * kept and rethrown to the caller, wrapped, once the latch is released; later ones are only
 * logged.
 */
using System;
using System.Threading;
using Renlerio.Common.Utility;

namespace Renlerio.Common.Threading {
	public delegate void ExecuteParallelCallback(int threadId);

	public class Barrier {
		private int _threadCount;
		private readonly int _origThreadCount;
		private readonly ManualResetEvent _odd = new ManualResetEvent(false);
		private readonly ManualResetEvent _even = new ManualResetEvent(false);
		private Sense _sense = Sense.Even;

		public Barrier(int count) {
			_threadCount = count;
			_origThreadCount = count;
		}

		public static void ExecuteParallel(int threadCount, ExecuteParallelCallback callback) {
			ExecuteParallel(threadCount, new[] {callback});
		}

		public static void ExecuteParallel(int threadCount, ExecuteParallelCallback[] callbacks) {
			try {
				CountdownLatch latch = new CountdownLatch(threadCount);
				Barrier barrier = new Barrier(threadCount);
				TaskWorker taskWorker = new TaskWorker(latch, barrier, callbacks);

				// create working threads
				for (int i = 0; i < threadCount; i++) {
					var thread = new Thread(taskWorker.Execute);
					thread.Start();
				}

				// wait for them to complete
				latch.Wait();
				if (taskWorker.Error != null) {
					throw new InvalidOperationException("A parallel operation failed.", taskWorker.Error);
				}
			} catch (System.Exception ex) {
				Log.WriteException(ex, "An error occurred while performing parallel operations.");
				throw;
			}
		}

		/// <summary>
		/// Each arrival captures the current phase before counting down. The last of the count to
		/// arrive restores the count, flips the phase, resets the event for the next round and sets
		/// the event this phase's waiters block on. Example with 3 threads in the Even phase: two
		/// decrement to 2 and 1 and block on _odd. The third reaches 0, sets the count back to 3,
		/// flips to Odd, resets _even and sets _odd, releasing both.
		/// </summary>
		public void Wait() {
			Sense currentSense = _sense;

			if (_threadCount == 1 || Interlocked.Decrement(ref _threadCount) == 0) {
				_threadCount = _origThreadCount;
				_sense = Sense.Even == currentSense ? Sense.Odd : Sense.Even;
				if (Sense.Even == currentSense) {
					_even.Reset();
					_odd.Set();
				} else {
					_odd.Reset();
					_even.Set();
				}
			} else {
				(Sense.Even == currentSense ? _odd : _even).WaitOne();
			}
		}

		private enum Sense {
			Odd = 0,
			Even = 1,
		}

		private class TaskWorker {
			private readonly CountdownLatch _latch;
			private readonly Barrier _barrier;
			private readonly ExecuteParallelCallback[] _callbacks;

			[ThreadStatic] private static int _threadIndex;
			/// <summary>
			/// The counter is static, so it is shared by the workers of every call. Incrementing
			/// from -1 gives the first thread ever started id 0, and later threads, in this call or
			/// later ones, count up from there.
			/// </summary>
			private static int _threadIndexCounter = -1;
			private System.Exception _error;

			public System.Exception Error {
				get { return _error; }
			}

			public TaskWorker(CountdownLatch latch, Barrier barrier, ExecuteParallelCallback[] callbacks) {
				_latch = latch;
				_barrier = barrier;
				_callbacks = callbacks;
			}

			public void Execute() {
				_threadIndex = Interlocked.Increment(ref _threadIndexCounter);
				foreach (var callback in _callbacks) {
					try {
						callback(_threadIndex);
					} catch (System.Exception ex) {
						Log.WriteException(ex, "An error occurred while performing parallel operations.");
						// Only the first exception is stored; later ones are logged but not kept.
						Interlocked.CompareExchange(ref _error, ex, null);
					}
					// Every thread must finish a callback before any thread starts the next. A
					// thread whose callback throws still arrives here.
					_barrier.Wait();
				}

				_latch.SignalSuccess();
			}
		}
	}
}
