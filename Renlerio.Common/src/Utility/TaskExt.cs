using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Renlerio.Common.Utility {
	public static class TaskExt {
		/// <summary>
		/// Creates a new set of tasks that complete in the order that the provided Tasks complete.
		/// </summary>
		/// <typeparam name="T">Type parameter for the returned tasks</typeparam>
		/// <param name="tasks">Tasks to sort in order of completion.</param>
		public static Task<T>[] Interleaved<T>(this IEnumerable<Task<T>> tasks) {
			// The input is enumerated once here, so a lazy sequence is not re-run when the
			// continuations are attached.
			var taskArray = tasks.ToArray();
			var retval = new TaskCompletionSource<T>[taskArray.Length];
			Task<T>[] retvalTasks = new Task<T>[retval.Length];

			// Pre-create the resulting tasks
			for (int i = 0; i < retval.Length; i++) {
				retval[i] = new TaskCompletionSource<T>();
				retvalTasks[i] = retval[i].Task;
			}

			// Starts at -1 so the first Interlocked.Increment yields slot 0; each completion
			// claims the next free slot.
			int nextTaskIndex = -1;
			// Attach each task in the task array to append to the list when completed.
			foreach (var task in taskArray) {
				task.ContinueWith(
					(completed) => {
						// The slot goes to whichever task finishes next, not to this task's own
						// position. Result i is therefore the i-th task to complete.
						var nextTask = retval[Interlocked.Increment(ref nextTaskIndex)];

						if (completed.IsFaulted) {
							if (completed.Exception?.InnerExceptions != null)
								nextTask.TrySetException(completed.Exception.InnerExceptions);
							else
								nextTask.TrySetException(new TaskCanceledException("Unknown fault condition."));
						} else if (completed.IsCanceled) {
							nextTask.TrySetCanceled();
						} else {
							// Continuations run only after completion, so Result does not block
							// here.
							nextTask.TrySetResult(completed.Result);
						}
					}, CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
			}

			return retvalTasks;
		}

		/// <summary>
		/// Creates a new set of tasks that complete in the order that the provided Tasks complete.
		/// </summary>
		/// <param name="tasks">Tasks to sort in order of completion.</param>
		public static Task[] Interleaved(this IEnumerable<Task> tasks) {
			var taskArray = tasks.ToArray();
			var retval = new TaskCompletionSource<bool>[taskArray.Length];
			Task[] retvalTasks = new Task[retval.Length];

			// Pre-create the resulting tasks
			for (int i = 0; i < retval.Length; i++) {
				retval[i] = new TaskCompletionSource<bool>();
				retvalTasks[i] = retval[i].Task;
			}

			int nextTaskIndex = -1;
			// Attach each task in the task array to append to the list when completed.
			foreach (var task in taskArray) {
				task.ContinueWith(
					(completed) => {
						// The slot is claimed by completion order, as in the generic overload. The
						// bool result carries no data.
						var nextTask = retval[Interlocked.Increment(ref nextTaskIndex)];

						if (completed.IsFaulted && completed.Exception != null) {
							if (completed.Exception?.InnerExceptions != null)
								nextTask.TrySetException(completed.Exception.InnerExceptions);
							else
								nextTask.TrySetException(new TaskCanceledException("Unknown fault condition."));
						} else if (completed.IsCanceled) {
							nextTask.TrySetCanceled();
						} else {
							nextTask.TrySetResult(true);
						}
					}, CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
			}

			return retvalTasks;
		}
	}
}
