/*
 * Adapts the runtime MemoryCache to the custom function cache interface. An entry lives for
 * CacheDuration from the moment it is set, or never expires when the duration is zero. Clear is
 * not supported and throws.
 */
using System;
using System.Linq;
using System.Runtime.Caching;
using Renlerio.MPC.Common.StateManagement;

namespace Renlerio.MPC.Common.CustomFunctions
{
    public sealed class CustomFunctionMemoryCache : MemoryCache, ICustomFunctionCache
    {
        public CustomFunctionMemoryCache(string name, TimeSpan cacheDuration) : base(name)
        {
            this.CacheDuration = cacheDuration;
        }

        public TimeSpan CacheDuration { get; set; }


        public bool TryGetValue(string cacheKey, out object value)
        {
            if (Contains(cacheKey))
            {
                value = this.GetCacheItem(cacheKey)?.Value;
                return true;
            }

            value = null;
            return false;
        }


        public void SetValue(string cacheKey, object value)
        {
            // Expiry is absolute and computed at write time, so rewriting a key restarts its
            // lifetime, and a changed CacheDuration affects only later writes.
            this.Set(cacheKey, value,
                     CacheDuration == TimeSpan.Zero ? DateTimeOffset.MaxValue : DateTime.UtcNow.Add(CacheDuration));
        }


        public bool Contains(string cacheKey)
        {
            return base.Contains(cacheKey);
        }


        public void Clear()
        {
            throw new NotSupportedException();
        }

        public bool Remove(string cacheKey)
        {
            if (Contains(cacheKey))
            {
                base.Remove(cacheKey);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Scans every entry for the first RuntimeListCacheItem the predicate accepts; with no
        /// match, the default pair's null Value is returned.
        /// </summary>
        internal RuntimeListCacheItem FindValue(Func<RuntimeListCacheItem, bool> func) =>
                (RuntimeListCacheItem)
                    this.FirstOrDefault(x => x.Value is RuntimeListCacheItem item && func(item)).Value;
    }
}
