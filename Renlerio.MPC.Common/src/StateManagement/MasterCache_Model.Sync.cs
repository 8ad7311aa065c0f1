/*
 * Caches, per language, a list of MasterCategoryOptionInfo objects for one price-list model, each
 * valid for a range of configuration dates. GetMasterCategoryOptionInfo picks the entry whose
 * range covers the requested date. On a miss it builds one under the instance lock and then either
 * creates the list in the cache or appends to it. Readers and the writer lock the list object
 * itself, while _syncObj serializes building. AssignIdentifier must run first, since the cache key
 * and every build use the stored model.
 */
using Renlerio.Common;
using Renlerio.Common.Configuration;
using Renlerio.Common.Utility;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.MPC.Common.Integration;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.Caching;
using static System.Web.Caching.Cache;

namespace Renlerio.MPC.Common.StateManagement
{
    /// <summary>
    /// A class designed to manage thread-safe cached versions of MPC model info, including categories, 
    /// options and related property data per language.
    /// </summary>
    internal sealed class MasterCache_ModelSyncObj : IMasterSyncObj<PriceListModelIdentifier>
    {
        /// <summary>
        /// Leading part of every key here; the full key is this prefix, the master model key and
        /// the language name, such as "MASTERMODEL:" + seriesModelKey + "fr-CA".
        /// </summary>
        private const string CacheKeyPrefix = "MASTERMODEL:";

        private readonly object _syncObj = new object();

        private PriceListModelIdentifier _model;
        /// <summary>
        /// Derived from _model in AssignIdentifier and set under the same lock, so the two fields
        /// describe the same model.
        /// </summary>
        private string _seriesModelKey;

        public void AssignIdentifier(PriceListModelIdentifier modelIdentifier)
        {
            lock (_syncObj)
            {
                _model = modelIdentifier;
                _seriesModelKey = MasterCache.GetMasterModelKey(modelIdentifier);
            }
        }

        /// <summary>
        /// True only when the list for this language exists and holds at least one entry; no date
        /// is checked. cacheSource lets a caller use a cache other than HttpRuntime.Cache.
        /// </summary>
        internal bool IsCached(CultureInfo language, Cache cacheSource = null)
        {
            Debug.Assert(_model != null);
            
            var cache = cacheSource ?? HttpRuntime.Cache;
            var modelCacheKey = CacheKeyPrefix + _seriesModelKey + language.Name;
            Func<List<MasterCategoryOptionInfo>> getFromCache = () => cache.Get(modelCacheKey) as List<MasterCategoryOptionInfo>;
            var result = getFromCache();
            if (result == null)
                return false;

            lock (result)
            {
                return result.Any();
            }
        }

        /// <summary>
        /// Returns the entry covering configDate in this language. With initModel false, a miss
        /// returns null and nothing is built.
        /// </summary>
        internal MasterCategoryOptionInfo GetMasterCategoryOptionInfo(DateTime configDate, CultureInfo language, Cache cacheSource = null, bool initModel = true)
        {
            Debug.Assert(_model != null);

            var cache = cacheSource ?? HttpRuntime.Cache;

            var modelCacheKey = CacheKeyPrefix + _seriesModelKey + language.Name;
            Func<List<MasterCategoryOptionInfo>> getCollFromCache = () => cache.Get(modelCacheKey) as List<MasterCategoryOptionInfo>;

            Func<MasterCategoryOptionInfo> getFromCache = () =>
            {
                var modelInfoColl = getCollFromCache();
                if (modelInfoColl == null)
                    return null;

                lock (modelInfoColl)
                {
                    // Both bounds are inclusive, and the first match in insertion order wins. If
                    // entries cover days 1 to 10 and 11 to 20, a configDate on day 10 matches the
                    // first one.
                    return modelInfoColl
                        .FirstOrDefault(mcoi => configDate >= mcoi.EarliestValidDate && configDate <= mcoi.LatestValidDate);
                }
            };

            var result = getFromCache();
            
            if (result == null && initModel)
            {
                lock (_syncObj)
                {
                    // Checked again under the lock, since another thread may have built an entry
                    // for this date while this one waited.
                    result = getFromCache();
                    if (result == null)
                    {
                        if (WebConfiguratorSettings.LogMasterCacheActivity)
                            Log.Write($"Initializing model [{_model.SeriesId}.{_model.ModelId}.{_model.PriceList.Id}]\r\nPublish Set: {_model.PublishSetGuid}");

                        // The dependency path takes effect only when this call creates the list.
                        // An appended entry lives under the existing list's dependency, so a
                        // change to that file drops every date range for the language at once.
                        var filePathId = MasterCache.GetCacheFileDependencyName(_model);
                        var globalizationStrings = WebPath.GetPath(WebPathEntry.SiteConfigFolder, 
                            filePathId, WebPathType.Physical);

                        // Built from the model, its property set in this language and the
                        // requested date. Its valid range is whatever the constructor derives, and
                        // that range decides which later dates reuse it.
                        result = new MasterCategoryOptionInfo(_model, MasterCache.GetPropertySet(_model, language), language, configDate);

                        var modelInfoColl = getCollFromCache();
                        if (modelInfoColl == null)
                        {
                            modelInfoColl = new List<MasterCategoryOptionInfo> { result };
                            cache.Add(modelCacheKey, modelInfoColl,
                                new CacheDependency(globalizationStrings),
                                NoAbsoluteExpiration,
                                NoSlidingExpiration,
                                CacheItemPriority.NotRemovable,
                                removeModelFromCacheCallback);
                        }
                        else
                        {
                            // This append and every read of the list lock on the list itself,
                            // so a read cannot overlap the write.
                            lock (modelInfoColl)
                            {
                                modelInfoColl.Add(result);
                            }
                        }

                        if (WebConfiguratorSettings.LogMasterCacheActivity)
                            Log.Write($"Model [{modelCacheKey}] initialized and added to global cache.\r\nPublish Set: {_model.PublishSetName} ({_model.PublishSetGuid})\r\nPrice List:  {_model.PriceList.Id} ({_model.PriceList.Name})\r\nConfig Date: {configDate}\r\n{result.CategoryCount} categories loaded\r\n{result.StartupOptionCount} of the total {result.TotalOptionCount} options loaded");
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// When the list leaves the cache, writes one message per cached date range. The lock keeps
        /// this enumeration from overlapping an append.
        /// </summary>
        private void removeModelFromCacheCallback(string key, object value, CacheItemRemovedReason reason)
        {
            if (!(value is List<MasterCategoryOptionInfo> modelInfoColl))
            {
                Log.Write($"Unexpected type removed from cache for key '{key}': {value.GetType().FullName}");
            }
            else if (WebConfiguratorSettings.LogMasterCacheActivity)
            {
                lock (modelInfoColl)
                {
                    foreach (var mcoi in modelInfoColl)
                    {
                        var m = mcoi.Model;
                        Log.Write($"Removing model from cache.\r\nKey:         {key}\r\nPublish Set: {m.PublishSetName} ({m.PublishSetGuid})\r\nSeries:      {m.SeriesId}\r\nModel:       {m.ModelId} ({mcoi.ModelInfo.StartDate:yyyy-MM-dd} to {mcoi.ModelInfo.EndDate:yyyy-MM-dd})\r\nPrice List:  {m.PriceList.Id} ({m.PriceList.Name})\r\nReason:      {reason}");
                    }
                }
            }
        }
    }
}
