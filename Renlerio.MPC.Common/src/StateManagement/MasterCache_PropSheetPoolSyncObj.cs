/*
 * Keeps one PropSheetPool per series in the ASP.NET cache, builds it the first time it is asked
 * for, and lets the cache drop it when the series' dependency file changes. AssignIdentifier must
 * run before the other methods, because every cache key, config path and dependency path is built
 * from the stored series identifier. On a miss, GetPropSheetPool takes a per-instance lock, reads
 * the cache again, and asks MasterCache to resolve the series cache info, handing it initCache as
 * the way to build and register the pool. PreInitPool skips the lookup and calls initCache
 * directly with info the caller already has. When an entry is removed, the static callback dumps
 * the pool's contents and may log the removal.
 */
using System.Linq;
using Renlerio.Common.Configuration;
using Renlerio.Common.Utility;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.MPC.Common.Compiler;
using Renlerio.MPC.Common.Integration;

namespace Renlerio.MPC.Common.StateManagement
{
    internal sealed class MasterCache_PropSheetPoolSyncObj : IMasterSyncObj<SeriesIdentifier>
    {
        public void AssignIdentifier(SeriesIdentifier identifier)
        {
            _seriesIdentifier = identifier;
        }

        /// <summary>
        /// Builds and registers a pool without checking the cache or taking the lock, so the caller
        /// supplies the SeriesCacheInfo and decides when this is needed; a null cacheSource falls
        /// back to HttpRuntime.Cache.
        /// </summary>
        internal PropSheetPool PreInitPool(SeriesCacheInfo cacheInfo, System.Web.Caching.Cache cacheSource = null)
        {
            var cache = cacheSource ?? System.Web.HttpRuntime.Cache;
            var cacheKey = CacheKeyPrefix + MasterCache.GetMasterSeriesKey(_seriesIdentifier);
            return initCache(cacheInfo, cache, cacheKey);
        }

        internal PropSheetPool GetPropSheetPool(System.Web.Caching.Cache cacheSource = null)
        {
            var cache = cacheSource ?? System.Web.HttpRuntime.Cache;
            var seriesCacheKey = CacheKeyPrefix + MasterCache.GetMasterSeriesKey(_seriesIdentifier);
            var p = cache.Get(seriesCacheKey) as PropSheetPool;

            if (p == null)
            {
                // The lookup is checked twice: another thread may have built and cached the pool
                // while this one waited for the lock, so the second read inside the lock keeps the
                // pool from being built twice.
                lock (_syncObj)
                {
                    p = cache.Get(seriesCacheKey) as PropSheetPool;

                    if (p == null)
                    {
                        p = MasterCache.ResolveSeriesCacheInfo(_seriesIdentifier,
                                                               cacheInfo => initCache(cacheInfo, cache, seriesCacheKey));
                    }

                    // Reached only if resolving the series yields no pool; the error is logged and
                    // null is returned to the caller.
                    if (p == null)
                    {
                        Log.WriteError("Unexpected PropSheet pool state.  Unable to resolve cache for series ["
                                       + _seriesIdentifier.SeriesId + "].");
                    }
                }
            }

            return p;
        }

        private PropSheetPool initCache(SeriesCacheInfo cacheInfo, System.Web.Caching.Cache cache, string cacheKey)
        {
            var configFilePath = WebPath.GetPath(WebPathEntry.SiteConfigFolder,
                                                 SeriesCompiler.CreateConfigFileName(_seriesIdentifier),
                                                 WebPathType.Physical);

            var pool = new PropSheetPool(cacheInfo, configFilePath);

            var cacheDependencyFileName = MasterCache.GetCacheFileDependencyName(_seriesIdentifier);
            var cacheDependencyPath = WebPath.GetPath(WebPathEntry.SiteConfigFolder, cacheDependencyFileName, WebPathType.Physical);

            // The file dependency makes the cache evict the pool when that file changes, and
            // NotRemovable keeps it from being evicted under memory pressure; on eviction,
            // removePropSheetFromCacheCallback runs.
            cache.Add(cacheKey,
                      pool,
                      new System.Web.Caching.CacheDependency(cacheDependencyPath),
                      System.Web.Caching.Cache.NoAbsoluteExpiration,
                      System.Web.Caching.Cache.NoSlidingExpiration,
                      System.Web.Caching.CacheItemPriority.NotRemovable,
                      removePropSheetFromCacheCallback);

            if (WebConfiguratorSettings.LogMasterCacheActivity)
            Log.Write(string.Format("PropSheet pool [{0}] initialized and added to global cache."
                                  + "\r\nPublish Set:   {1}\r\nSeries:        {2}\r\nBackfill Size: {3}\r\nAuto Fill:     {4}",
                                    cacheKey,
                                    _seriesIdentifier.PublishSetGuid,
                                    _seriesIdentifier.SeriesId,
                                    cacheInfo.BackfillSize,
                                    cacheInfo.AutoFill));

            return pool;
        }

        /// <summary>
        /// Handles PropSheetPool items being removed from the cache.
        /// </summary>
        private static void removePropSheetFromCacheCallback(string key, object value, System.Web.Caching.CacheItemRemovedReason reason)
        {
            var psp = value as PropSheetPool;

            if (psp == null)
            {
                Log.Write(string.Format("Unexpected type removed from cache for key '{0}': {1}", key, value.GetType().FullName));
                return;
            }

            // dump the contents
            psp.DumpContents(dumpPropSheetContents: true);

            if (WebConfiguratorSettings.LogMasterCacheActivity)
            {
                var s = psp.Series;

                Log.Write(string.Format("Removing PropSheet pool from cache.\r\nKey:         {0}"
                                      + "\r\nPublish Set: {1} ({2})\r\nSeries:      {3}\r\nReason:      {4}",
                                        key, s.PublishSetName, s.PublishSetGuid, s.SeriesId, reason));
            }
        }

        /// <summary>
        /// Keeps pool keys apart from other entries in the shared cache: each key is this prefix
        /// followed by the master series key.
        /// </summary>
        private const string CacheKeyPrefix = "MASTERPROPSHEETPOOL:";

        private SeriesIdentifier _seriesIdentifier;
        private readonly object _syncObj = new object();
    }
}
