using System;
using System.Runtime.Caching;

namespace Renlerio.Salesforce.Core.MemoryCache
{
	/// <summary>
	/// One value per user session, kept in a memory cache and dropped once its session has not
	/// asked for it for the idle timeout.
	/// </summary>
	public class SessionCache<T> where T : class
	{
		private readonly String _name;
		private readonly TimeSpan _idleTimeout;
		private readonly Object _lock = new Object();
		private System.Runtime.Caching.MemoryCache _cache;

		public SessionCache(String name, TimeSpan idleTimeout)
		{
			_name = name;
			_idleTimeout = idleTimeout;
			_cache = new System.Runtime.Caching.MemoryCache(name);
		}

		/// <summary>The session's value, made by <paramref name="create"/> when it has none.</summary>
		public T GetOrAdd(String sessionId, Func<T> create)
		{
			var key = sessionId ?? String.Empty;
			lock (_lock)
			{
				var value = _cache.Get(key) as T;
				if (value == null)
				{
					value = create();
					_cache.Set(key, value, new CacheItemPolicy { SlidingExpiration = _idleTimeout });
				}
				return value;
			}
		}

		public void Remove(String sessionId)
		{
			lock (_lock)
			{
				_cache.Remove(sessionId ?? String.Empty);
			}
		}

		public void Clear()
		{
			lock (_lock)
			{
				var old = _cache;
				_cache = new System.Runtime.Caching.MemoryCache(_name);
				old.Dispose();
			}
		}
	}
}
