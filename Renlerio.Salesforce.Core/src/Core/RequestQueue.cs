using System;
using System.Threading;
using System.Threading.Tasks;
using Renlerio.Salesforce.Core.MemoryCache;

namespace Renlerio.Salesforce.Core
{
	/// <summary>
	/// Limits the Salesforce requests of one session that run at once. Each session's queue is
	/// kept in a <see cref="SessionCache{T}"/> and dropped after it has been idle for <see cref="IdleTimeout"/>.
	/// </summary>
	public class RequestQueue
	{
		public static readonly TimeSpan IdleTimeout = TimeSpan.FromMinutes(30);

		private static readonly SessionCache<RequestQueue> _queues = new SessionCache<RequestQueue>("Renlerio.Salesforce.RequestQueues", IdleTimeout);

		private readonly SemaphoreSlim _slots;

		private RequestQueue(Int32 maximumConcurrentRequests)
		{
			_slots = new SemaphoreSlim(maximumConcurrentRequests, maximumConcurrentRequests);
		}

		/// <summary>The queue of the session; the limit applies when the queue is first made.</summary>
		public static RequestQueue Get(String sessionId, Int32 maximumConcurrentRequests)
		{
			if (maximumConcurrentRequests <= 0) throw new ArgumentOutOfRangeException(nameof(maximumConcurrentRequests));
			return _queues.GetOrAdd(sessionId, () => new RequestQueue(maximumConcurrentRequests));
		}

		/// <summary>Drops the queues of every session.</summary>
		public static void ClearAll()
		{
			_queues.Clear();
		}

		/// <summary>Drops the queue of one session.</summary>
		public static void CleanupSession(String sessionId)
		{
			_queues.Remove(sessionId);
		}

		/// <summary>
		/// Waits for a free slot, starts the request and returns its task; the slot is freed when
		/// the task ends.
		/// </summary>
		public Task<T> Execute<T>(Func<Task<T>> taskFunc)
		{
			_slots.Wait();
			Task<T> task;
			try
			{
				task = taskFunc();
			}
			catch
			{
				_slots.Release();
				throw;
			}
			task.ContinueWith(t => _slots.Release(), TaskContinuationOptions.ExecuteSynchronously);
			return task;
		}

		/// <summary>
		/// Runs a request without a result in a free slot and waits for it, so it has finished
		/// (and its failure reached the caller) when this returns.
		/// </summary>
		public Task Execute(Func<Task> taskFunc)
		{
			var task = Execute(() => taskFunc().ContinueWith(t => { t.GetAwaiter().GetResult(); return true; }, TaskContinuationOptions.ExecuteSynchronously));
			task.Wait();
			return task;
		}
	}
}
