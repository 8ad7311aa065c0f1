/*
 * Creates and caches one shared object per global cache key in the ASP.NET cache, using
 * double-checked locking so concurrent callers of this instance build each object once. Entries
 * are stored under a prefixed key with a file dependency. Changing the dependency file evicts the
 * entry, and the next Get rebuilds it from scratch.
 */
using Renlerio.Common.Configuration;
using Renlerio.MPC.Common.Integration;
using Renlerio.Core.Utility;
using Renlerio.Common.Utility;
using System;
using System.Web;
using System.Web.Caching;

namespace Renlerio.MPC.Common.StateManagement
{
    internal sealed class MasterGlobalSyncDict
    {
        private const string CacheKeyPrefix = "MASTERGLOBAL:";
        /// <summary>
        /// One lock covers all keys, so building any global object blocks the first-time
        /// construction of every other key on this instance.
        /// </summary>
        private readonly object _syncObj = new object();

        /// <summary>
        /// Defaults to HttpRuntime.Cache; the cast throws if the stored object is not of type T.
        /// </summary>
        internal T Get<T>(GlobalCacheKey key, Cache cacheSource = null) where T : MasterGlobalSyncObjBase
            => (T)getGlobalObject(key, cacheSource ?? HttpRuntime.Cache);

        private MasterGlobalSyncObjBase getGlobalObject(GlobalCacheKey key, Cache cacheSource)
        {
            // The cache key is MASTERGLOBAL: followed by key.ToStringValue().
            var globalCacheKey = CacheKeyPrefix + key.ToStringValue();
            Func<MasterGlobalSyncObjBase> fnRetrieve = () => cacheSource.Get(globalCacheKey) as MasterGlobalSyncObjBase;

            // The first read takes no lock, so the common case where the object is already cached
            // skips locking.
            var globalObject = fnRetrieve();

            if (globalObject == null)
            {
                lock (_syncObj)
                {
                    // the object may have been initialized by another thread while we were waiting for the lock
                    globalObject = fnRetrieve();

                    if (globalObject == null)
                    {
                        if (WebConfiguratorSettings.LogMasterCacheActivity)
                            Log.Write(string.Format("Initializing master global cache object.\r\nKey: {0}", globalCacheKey));

                        // Each supported key maps to one concrete type; any other key throws and
                        // nothing is cached.
                        switch (key)
                        {
                            case GlobalCacheKey.Formats:
                                globalObject = new GlobalFormats();
                                break;
                            case GlobalCacheKey.PublishSets:
                                globalObject = new GlobalPublishSets();
                                break;
                            case GlobalCacheKey.DatabaseCollation:
                                globalObject = new GlobalDatabaseCollation();
                                break;
                            case GlobalCacheKey.ConfigurableEntities:
                                globalObject = new ConfigurableEntityMetadataCache();
                                break;
                            default:
                                throw new Exception("Unable to resolve global cache key: " + key.ToString());
                        }

                        // An object without its own dependency file shares the global one, and the
                        // name is resolved as a physical path in the site config folder.
                        var cacheDepFilename = globalObject.CacheDependencyFile ?? MasterCache.GetGlobalCacheFileDependencyName(); 
                        var cacheDepPath = WebPath.GetPath(WebPathEntry.SiteConfigFolder, cacheDepFilename, WebPathType.Physical);
                        // NotRemovable keeps the entry from being dropped under memory pressure,
                        // so it is refreshed through dependency changes rather than memory
                        // trimming.
                        cacheSource.Add(globalCacheKey, globalObject,
                            new CacheDependency(cacheDepPath),
                             Cache.NoAbsoluteExpiration,
                             Cache.NoSlidingExpiration,
                             CacheItemPriority.NotRemovable,
                             removeGlobalObjectFromCacheCallback);

                        if (WebConfiguratorSettings.LogMasterCacheActivity)
                            Log.Write(string.Format("Master global cache object initialized and added to cache.\r\nKey: {0}", globalCacheKey));
                    }
                }
            }

            return globalObject;
        }

        /// <summary>
        /// Called by the cache when an entry leaves it; values that are not global sync objects are
        /// logged and ignored.
        /// </summary>
        private static void removeGlobalObjectFromCacheCallback(string key, object value, CacheItemRemovedReason reason)
        {
            var typedValue = value as MasterGlobalSyncObjBase;
            if (typedValue == null)
            {
                Log.Write(string.Format("Unexpected type removed from cache for key '{0}': {1}", key, value?.GetType().FullName ?? "NULL"));
                return;
            }

            if (WebConfiguratorSettings.LogMasterCacheActivity)
            {
                Log.Write(string.Format("Removing master global object from cache.\r\nKey:         {0}\r\nReason:      {1}",
                                        key, reason));

                (value as IDisposable)?.Dispose();
            }
        }
    }
}
