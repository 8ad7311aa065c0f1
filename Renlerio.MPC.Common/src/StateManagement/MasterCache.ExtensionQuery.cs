/*
 * Keeps per-category extension query results for one price-list model in the ASP.NET runtime
 * cache, with one MasterCategoryExtensionQueryCache container per model key and category. The
 * store and read paths build the same key, create the container on first use under a
 * double-checked lock, and register it with a file dependency so that a change to that file evicts
 * it. Each path then hands the storing or lookup to the container. AssignIdentifier must run
 * first, because every key and log line reads _plModelId, and errors are logged rather than
 * thrown.
 */
using Renlerio.Common;
using Renlerio.Common.Configuration;
using Renlerio.Common.Utility;
using Renlerio.MPC.Common.Integration;
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.Caching;

namespace Renlerio.MPC.Common.StateManagement
{
    internal sealed class MasterCache_ExtensionQuerySyncObj : IMasterSyncObj<PriceListModelIdentifier>
    {
        /// <summary>
        /// Full key is this prefix, the master model key, a colon and the category id, so category
        /// 7 of a model yields a key ending in ":7".
        /// </summary>
        private const string CacheKeyPrefix = "MASTEREXTENSIONQUERY:";
        private PriceListModelIdentifier _plModelId;
        /// <summary>
        /// Shared by both methods so that a store and a read racing on the same missing key still
        /// create only one container per instance.
        /// </summary>
        private readonly object _syncObj = new object();

        public void AssignIdentifier(PriceListModelIdentifier modelIdentifier)
            => _plModelId = modelIdentifier;

        internal void StoreMasterCategoryExtensionQueryResults(MasterCategoryExtensionQuery query, IEnumerable<UserOption> opts)
        {
            // A null query stores nothing and writes no log entry.
            if (query == null)
                return;
            var cache = HttpRuntime.Cache;

            try
            {
                var cacheKey = $"{CacheKeyPrefix}{MasterCache.GetMasterModelKey(_plModelId)}:{query.CatId}";

                // The unlocked lookup serves the common case where the container exists; the
                // repeated lookup inside the lock stops a second thread that also missed from
                // adding another container.
                var queryCache = GetQueryCache(cacheKey);
                if (queryCache == null)
                {
                    lock (_syncObj)
                    {
                        queryCache = GetQueryCache(cacheKey);
                        if (queryCache == null)
                        {
                            if (WebConfiguratorSettings.LogMasterCacheActivity)
                                Log.Write($"Initializing extension query [{_plModelId.SeriesId}.{_plModelId.ModelId}.{_plModelId.PriceList.Id}]\r\nCategory: {query.CatId}\r\nPublish Set: {_plModelId.PublishSetGuid}");

                            queryCache = new MasterCategoryExtensionQueryCache();
                            var cacheDependencyFileName = MasterCache.GetCacheFileDependencyName(_plModelId);
                            var cacheDependencyFilePath = WebPath.GetPath(WebPathEntry.SiteConfigFolder, cacheDependencyFileName, WebPathType.Physical);
                            // NotRemovable with no absolute or sliding expiration keeps the entry
                            // out of memory-pressure eviction, so it leaves only when the
                            // dependency file changes or it is removed explicitly, and the
                            // callback logs that removal.
                            cache.Add(
                                cacheKey,
                                queryCache,
                                new CacheDependency(cacheDependencyFilePath),
                                Cache.NoAbsoluteExpiration,
                                Cache.NoSlidingExpiration,
                                CacheItemPriority.NotRemovable,
                                removeQueryResultsFromCacheCallback);

                            if (WebConfiguratorSettings.LogMasterCacheActivity)
                                Log.Write($"Extension query cache initialized and added to global cache.\r\nPublish Set: {_plModelId.PublishSetGuid}\r\nCategory: {query.CatId}\r\nKey: {cacheKey}");
                        }
                    }
                }

                // Runs outside the lock, so concurrent callers for the same category reach the
                // container at the same time.
                queryCache.StoreQueryResults(_plModelId, query, opts);
            }
            catch (Exception ex)
            {
                // Any failure in building the key, touching the cache or storing is logged with
                // the query id and swallowed, so the caller cannot tell that nothing was stored.
                Log.WriteException(ex, $"Category Extension Query Error - {query.QueryId}");
            }

            // The "as" cast makes an entry of another type under this key count as missing, which
            // sends the caller into the create path.
            MasterCategoryExtensionQueryCache GetQueryCache(string key) => cache.Get(key) as MasterCategoryExtensionQueryCache;
        }

        /// <summary>
        /// cacheSource lets a caller read from another Cache instance; the store method always
        /// writes to HttpRuntime.Cache.
        /// </summary>
        internal DataTable GetMasterCategoryExtensionQueryResults(MasterCategoryExtensionQuery query, string optionId, Cache cacheSource = null)
        {
            if (query == null)
                return null;
            var cache = cacheSource ?? HttpRuntime.Cache;

            DataTable results;
            try
            {
                var cacheKey = $"{CacheKeyPrefix}{MasterCache.GetMasterModelKey(_plModelId)}:{query.CatId}";

                var queryCache = GetQueryCache(cacheKey);
                if (queryCache == null)
                {
                    lock (_syncObj)
                    {
                        queryCache = GetQueryCache(cacheKey);
                        if (queryCache == null)
                        {
                            if (WebConfiguratorSettings.LogMasterCacheActivity)
                                Log.Write($"Initializing extension query [{_plModelId.SeriesId}.{_plModelId.ModelId}.{_plModelId.PriceList.Id}]\r\nCategory: {query.CatId}\r\nPublish Set: {_plModelId.PublishSetGuid}");

                            queryCache = new MasterCategoryExtensionQueryCache();
                            var cacheDependencyFileName = MasterCache.GetCacheFileDependencyName(_plModelId);
                            var cacheDependencyFilePath = WebPath.GetPath(WebPathEntry.SiteConfigFolder, cacheDependencyFileName, WebPathType.Physical);
                            cache.Add(
                                cacheKey,
                                queryCache,
                                new CacheDependency(cacheDependencyFilePath),
                                Cache.NoAbsoluteExpiration,
                                Cache.NoSlidingExpiration,
                                CacheItemPriority.NotRemovable,
                                removeQueryResultsFromCacheCallback);

                            if (WebConfiguratorSettings.LogMasterCacheActivity)
                                Log.Write($"Extension query cache initialized and added to global cache.\r\nPublish Set: {_plModelId.PublishSetGuid}\r\nCategory: {query.CatId}\r\nKey: {cacheKey}");
                        }
                    }
                }

                // Lookup within the container is narrowed by optionId as well as the model and
                // query.
                results = queryCache.GetQueryResults(_plModelId, query, optionId);
            }
            catch (Exception ex)
            {
                Log.WriteException(ex, $"Category Extension Query Error - {query.QueryId}");
                // Failure returns null, the same as a null query, so callers see both as no
                // results.
                results = null;
            }

            return results;

            MasterCategoryExtensionQueryCache GetQueryCache(string key) => cache.Get(key) as MasterCategoryExtensionQueryCache;
        }

        /// <summary>
        /// Called by the cache when an entry is removed; it only logs and does not rebuild the
        /// container, so the next store or read creates a fresh one.
        /// </summary>
        private void removeQueryResultsFromCacheCallback(string key, object value, CacheItemRemovedReason reason)
        {
            if (!(value is MasterCategoryExtensionQueryCache))
            {
                // Logged whatever LogMasterCacheActivity says, unlike normal removals.
                Log.Write($"Unexpected type removed from cache for key '{key}': {value.GetType().FullName}");
            }
            else if (WebConfiguratorSettings.LogMasterCacheActivity)
            {
                Log.Write($"Removing category extension query results from cache.\r\nKey:         {key}\r\nReason:      {reason}");
            }
        }
    }
}
