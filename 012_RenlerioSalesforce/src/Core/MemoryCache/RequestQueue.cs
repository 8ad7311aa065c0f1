using System;
using System.Runtime.Caching;
using System.Threading;
using System.Threading.Tasks;

namespace Renlerio.Salesforce.Core.MemoryCache
{
	/// <summary>
	/// Limits the Salesforce requests of one session that run at once. Each session's queue is
	/// kept in a memory cache and dropped after it has been idle for <see cref="IdleTimeout"/>.
	/// </summary>
	public class RequestQueue
	{
		public static readonly TimeSpan IdleTimeout = TimeSpan.FromMinutes(30);

		private static System.Runtime.Caching.MemoryCache _queues = new System.Runtime.Caching.MemoryCache("Renlerio.Salesforce.RequestQueues");
		private static readonly Object _queuesLock = new Object();

		private readonly SemaphoreSlim _slots;

		private RequestQueue(String sessionId, Int32 maximumConcurrentRequests)
		{
			SessionId = sessionId;
			MaximumConcurrentRequests = maximumConcurrentRequests;
			_slots = new SemaphoreSlim(maximumConcurrentRequests, maximumConcurrentRequests);
		}

		public String SessionId { get; }

		public Int32 MaximumConcurrentRequests { get; }

		/// <summary>The number of requests of this session running now.</summary>
		public Int32 RunningCount => MaximumConcurrentRequests - _slots.CurrentCount;

		/// <summary>The queue of the session; the limit applies when the queue is first made.</summary>
		public static RequestQueue Get(String sessionId, Int32 maximumConcurrentRequests)
		{
			if (maximumConcurrentRequests <= 0) throw new ArgumentOutOfRangeException(nameof(maximumConcurrentRequests));
			var key = sessionId ?? String.Empty;
			lock (_queuesLock)
			{
				var queue = _queues.Get(key) as RequestQueue;
				if (queue == null)
				{
					queue = new RequestQueue(key, maximumConcurrentRequests);
					_queues.Set(key, queue, new CacheItemPolicy { SlidingExpiration = IdleTimeout });
				}
				return queue;
			}
		}

		/// <summary>Drops the queues of every session.</summary>
		public static void ClearAll()
		{
			lock (_queuesLock)
			{
				var old = _queues;
				_queues = new System.Runtime.Caching.MemoryCache("Renlerio.Salesforce.RequestQueues");
				old.Dispose();
			}
		}

		/// <summary>Drops the queue of one session.</summary>
		public static void CleanupSession(String sessionId)
		{
			lock (_queuesLock)
			{
				_queues.Remove(sessionId ?? String.Empty);
			}
		}

		/// <summary>
		/// Waits for a free slot, starts the request and returns its task; the slot is freed when
		/// the task ends.
		/// </summary>
		public Task<T> Execute<T>(Func<Task<T>> taskFunc)
		{
			return (Task<T>)Execute((Func<Task>)taskFunc);
		}

		public Task Execute(Func<Task> taskFunc)
		{
			_slots.Wait();
			Task task;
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
	}
}
