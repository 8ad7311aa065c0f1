/*
 * Builds and caches one SeriesInfo per series and language. It uses the same double-checked
 * pattern as the other master cache objects: read without a lock, lock on a miss, read again, then
 * build and add with a dependency on the publish set's config file. AssignIdentifier must run
 * before GetSeriesInfo, which uses the stored identifier both for the key and for the build.
 */
using Renlerio.Common.Configuration;
using Renlerio.Common.Utility;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.MPC.Common.Integration;
using System;
using System.Globalization;
using System.Web;
using System.Web.Caching;
using static System.Web.Caching.Cache;

namespace Renlerio.MPC.Common.StateManagement
{
    /// <summary>
    /// A class designed to manage thread-safe cached versions of MPC series info per language.
    /// </summary>
    internal sealed class MasterCache_SeriesInfoSyncObj : IMasterSyncObj<SeriesIdentifier>
    {
        /// <summary>
        /// Prefix for keys here; language "en-US" gives "MASTERSERIESINFO:" + masterKey + "en-US".
        /// </summary>
        private const string CacheKeyPrefix = "MASTERSERIESINFO:";

        private readonly object _syncObj = new object();

        private SeriesIdentifier _seriesIdentifier;

        public void AssignIdentifier(SeriesIdentifier identifier)
        {
            _seriesIdentifier = identifier;
        }

        /// <summary>
        /// Returns the cached SeriesInfo for the language, building it on the first call. A newly
        /// built SeriesInfo is added to the cache without any null check, so every miss ends with
        /// an add. cacheSource may replace HttpRuntime.Cache.
        /// </summary>
        internal SeriesInfo GetSeriesInfo(CultureInfo language, Cache cacheSource = null)
        {
            var cache = cacheSource ?? HttpRuntime.Cache;
            var masterKey = MasterCache.GetMasterSeriesKey(_seriesIdentifier);
            var seriesCacheKey = CacheKeyPrefix + masterKey + language.Name;
            Func<SeriesInfo> getFromCache = () => cache.Get(seriesCacheKey) as SeriesInfo;
            var result = getFromCache();
            if (result != null)
                return result;

            lock (_syncObj)
            {
                // Second read under the lock, so threads that waited on the same miss reuse the
                // value built by the first thread instead of building their own.
                result = getFromCache();
                if (result != null)
                    return result;

                if (WebConfiguratorSettings.LogMasterCacheActivity)
                    Log.Write($"Initializing series info [{_seriesIdentifier.SeriesId}]\r\nPublish Set: {_seriesIdentifier.PublishSetGuid}");

                result = new SeriesInfo(_seriesIdentifier, language);
                var filePathId = MasterCache.GetCacheFileDependencyName(_seriesIdentifier);
                var globalizationStrings = WebPath.GetPath(WebPathEntry.SiteConfigFolder,
                    filePathId, WebPathType.Physical);

                // Stays cached until the dependency file changes; NotRemovable keeps it through
                // memory pressure, and the callback runs on removal.
                cache.Add(seriesCacheKey, result,
                    new CacheDependency(globalizationStrings),
                    NoAbsoluteExpiration,
                    NoSlidingExpiration,
                    CacheItemPriority.NotRemovable,
                    removeSeriesInfoFromCacheCallback);

                if (WebConfiguratorSettings.LogMasterCacheActivity)
                    Log.Write($"SeriesInfo [{seriesCacheKey}] initialized and added to global cache.\r\nPublish Set: {_seriesIdentifier.PublishSetGuid}");
            }

            return result;
        }

        /// <summary>
        /// Static because it uses only its arguments; the identifier it logs comes from the removed
        /// SeriesInfo itself.
        /// </summary>
        private static void removeSeriesInfoFromCacheCallback(string key, object value, CacheItemRemovedReason reason)
        {
            if (!(value is SeriesInfo s))
            {
                Log.Write($"Unexpected type removed from cache for key '{key}': {value.GetType().FullName}");
            }
            else if (WebConfiguratorSettings.LogMasterCacheActivity)
            {
                var i = s.SeriesIdentifier;
                Log.Write($"Removing SeriesInfo from cache.\r\nKey:         {key}\r\nPublish Set: {i.PublishSetName} ({i.PublishSetGuid})\r\nSeries:      {i.SeriesId}\r\nReason:      {reason}");
            }
        }
    }
}
