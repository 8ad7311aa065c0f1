/*
 * Keeps one custom-function cache per name for a single publish set: the first request for a name
 * creates a cache, and later requests get the same instance back. Every lookup, creation and
 * clearing runs under the same lock, so callers on different threads see one consistent
 * dictionary. Keys combine the publish set's GUID with the requested name.
 */
using System;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.Core.Utility.Collections;
using Renlerio.MPC.Common.CustomFunctions;

namespace Renlerio.MPC.Common.StateManagement
{
    internal sealed class FunctionQueryCache
    {
        private readonly CaseInsensitiveDictionary<ICustomFunctionCache> _cache;
        private readonly object _siteCacheLock = new object();

        public FunctionQueryCache(PublishSetIdentifier publishSetId, TimeSpan cacheDuration)
        {
            PublishSetIdentifier = publishSetId;
            CacheDuration = cacheDuration;

            _cache = new CaseInsensitiveDictionary<ICustomFunctionCache>();
        }

        /// <summary>
        /// Getter:  PublishSetIdentifier
        /// </summary>
        public PublishSetIdentifier PublishSetIdentifier { get; }

        /// <summary>
        /// Getter:  CacheDuration
        /// </summary>
        public TimeSpan CacheDuration { get; }

        /// <summary>
        /// Clears all current caches and disposes of any disposable caches.
        /// </summary>
        public void Clear()
        {
            lock (_siteCacheLock) // Lock on class variable
            {
                try
                {
                    foreach (var item in _cache)
                    {
                        if (item.Value is IDisposable disposableItem)
                        {
                            disposableItem.Dispose();
                        }
                    }
                }
                finally
                {
                    // The clear sits in finally so the dictionary is emptied even if a Dispose
                    // call throws, and no disposed cache stays reachable through Alloc or TryGet.
                    _cache.Clear();
                }
            }
        }

        public ICustomFunctionCache Alloc(string cacheName)
        {
            lock (_siteCacheLock)
            {
                // The key is built inside the lock, although it depends only on the immutable
                // publish set and the name.
                var cacheKey = getCacheKey(cacheName);

                if (_cache.TryGetValue(cacheKey, out var cacheItem))
                {
                    return cacheItem;
                }

                // A new cache gets the full prefixed key as its name and the duration shared by
                // every cache of this publish set.
                cacheItem = new CustomFunctionMemoryCache(cacheKey, CacheDuration);
                // Add cannot hit a duplicate here because the lookup and the insert happen under
                // the same lock.
                _cache.Add(cacheKey, cacheItem);

                return cacheItem;
            }
        }

        public bool TryGet(string cacheName, out ICustomFunctionCache cache)
        {
            lock (_siteCacheLock)
            {
                var cacheKey = getCacheKey(cacheName);

                if (_cache.ContainsKey(cacheKey))
                {
                    cache = _cache[cacheKey];

                    return true;
                }

                // The out value is null whenever the method returns false, and nothing is created
                // on a miss.
                cache = null;

                return false;
            }
        }

        private string getCacheKey(string cacheName)
        {
            // For a name "Prices" the key is "<guid>:Prices", so caches of different publish sets
            // never share a key.
            return $"{PublishSetIdentifier.PublishSetGuid}:{cacheName}";
        }
    }
}
