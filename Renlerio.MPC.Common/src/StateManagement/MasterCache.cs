using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Polly;
using Renlerio.CalcEngine;
using Renlerio.Common;
using Renlerio.Common.Configurator;
using Renlerio.Common.Configuration;
using Renlerio.Common.Security;
using Renlerio.Common.Utility;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common.CalcEngine;
using Renlerio.MPC.Common.Imaging;
using Renlerio.MPC.Common.RuntimeExtensibility;

namespace Renlerio.MPC.Common.StateManagement
{
    /// <summary>
    /// Cache repository for information shareable within the application across multiple users.
    /// </summary>
    internal static class MasterCache
    {
        /// <summary>
        /// Get a value indicating whether the web cache is in scope.
        /// </summary>
        internal static bool IsAvailable
        {
            // This is true only once at least one item is in the HttpRuntime cache. An empty cache
            // reports false.
            get { return System.Web.HttpRuntime.Cache.Count > 0; }
        }

        /// <summary>
        /// Populates caches based on the configuration of Series attribute caching settings.
        /// </summary>
        internal static void BackfillPropSheetCaches(bool dumpExistingCaches)
        {
            #region Process series that exist in the cache

            // Iterating this key array allows Remove inside the loop.
            string[] propSheetSeriesKeys = _propSheetPools.Keys;
            foreach (string seriesKey in propSheetSeriesKeys)
            {
                MasterCache_PropSheetPoolSyncObj seriesSyncObj;
                // TryGet is used because an entry listed in the keys may be gone by the time it is
                // read. In that case it is skipped.
                if (_propSheetPools.TryGet(seriesKey, out seriesSyncObj))
                {
                    PropSheetPool seriesPool = seriesSyncObj.GetPropSheetPool();
                    if (seriesPool.FileExists)
                    {
                        // dumpExistingCaches is passed through to AutoFill unchanged.
                        seriesPool.AutoFill(dumpExistingCaches);
                    }
                    else
                    {
                        // A pool whose backing file no longer exists is dropped from the cache
                        // instead of being refilled.
                        _propSheetPools.Remove(seriesKey);
                    }
                }
            }

            #endregion Process series that exist in the cache
        }

        /// <summary>
        /// Preloads model pool caches based on the configuration of Series attribute caching settings.
        /// </summary>
        internal static void PreloadModelCaches(CancellationToken token, System.Web.Caching.Cache cacheSource = null)
        {
            // When caching is disabled, nothing is preloaded and the token is never observed.
            if (SeriesCacheSettings.IsCacheDisabled)
                return;

            // The cache is injectable. By default it is the process-wide HttpRuntime cache, and it
            // is only used for IsCached checks.
            System.Web.Caching.Cache cache = cacheSource ?? System.Web.HttpRuntime.Cache;
            // A single context, with no host XML, default UserAccess and empty constraints, is
            // shared by every ConfigVsrManager preload started by this call.
            WebConfiguratorContext context = new WebConfiguratorContext(WebConfiguratorInteractionMode.Standard)
            {
                HostXmlContext = null,
                UserAccess = new UserAccess(),
                Constraints = new SeriesModelConstraints()
            };

            // The token is passed to Task.Run. A preload that has not started when cancellation is
            // requested ends as cancelled instead of running.
            Func<PriceListModelIdentifier, CultureInfo, Task> preloadModelFn = (priceListModelIdentifier, language) =>
                Task.Run(() => preloadPriceListModel(priceListModelIdentifier, language, cache, context), token);

            Func<ModelIdentifier, IEnumerable<CultureInfo>, PriceListInfo, IEnumerable<Task>> getTasks = (modelIdentifier, languages, priceList) =>
            {
                // Cancellation is checked before each model and price list is expanded, so a long
                // series stops between combinations.
                token.ThrowIfCancellationRequested();
                PriceListModelIdentifier priceListModelIdentifier = new PriceListModelIdentifier(modelIdentifier, priceList);
                MasterCache_ModelSyncObj modelSyncObj = _models.Get(priceListModelIdentifier);
                // This query is deferred. IsCached is checked, and the policy calls are started,
                // only when the caller enumerates the result. Here that happens in tasks.AddRange.
                // A language cached between building and enumerating the query is skipped.
                return
                    from language in languages
                    where !modelSyncObj.IsCached(language, cache)
                    select _preloadModelPolicy.ExecuteAsync(() => preloadModelFn(priceListModelIdentifier, language));
            };

            Func<IPublishSetIdentifier, SeriesIdentifier, PriceListInfoCache, Task<bool>> cacheModels = async (identifier, seriesId, priceListCache) =>
            {
                token.ThrowIfCancellationRequested();
                bool anyModelsCached = false;
                var tasks = new List<Task>();
                // The default culture is always appended. If it is also an enabled language, it
                // appears twice. Both entries pass the IsCached check before either one runs.
                var languages = MasterCache.GetEnabledLanguages(identifier).Concat(new[] { LocalizationHelper.DefaultLanguageCulture }).ToList();
                // Cache all models.
                foreach (ModelIdentifier modelId in IdentifiersUtil.GetAllModelsFromCache(seriesId, false))
                {
                    foreach (var priceListInfo in priceListCache.PriceLists)
                    {
                        token.ThrowIfCancellationRequested();
                        tasks.AddRange(getTasks.Invoke(modelId, languages, priceListInfo.Value));
                    }

                    // This is set once per model, even when the publish set has no price lists and
                    // no task was added. The caller then treats the series as handled and skips
                    // the global fallback.
                    anyModelsCached = true;
                }
                // Tasks are awaited in the order Interleaved yields them. A faulted or cancelled
                // task rethrows at its await and ends this lambda. preloadPriceListModel catches
                // its own exceptions, so that mostly means cancellation.
                foreach (Task t in tasks.Interleaved())
                {
                    token.ThrowIfCancellationRequested();
                    await t;
                }
                return anyModelsCached;
            };

            Func<IPublishSetIdentifier, SeriesCacheInfo, SeriesIdentifier, PriceListInfoCache, Task<bool>> cacheSeriesModels = async (identifier, seriesCacheInfo, seriesIdentifier, priceListInfoCache) =>
            {
                token.ThrowIfCancellationRequested();
                bool anyModelsCached = false;
                var tasks = new List<Task>();
                var languages = MasterCache.GetEnabledLanguages(identifier).Concat(new[] { LocalizationHelper.DefaultLanguageCulture }).ToList();
                // Cache the specified models.
                foreach (ModelCacheInfo modelCacheInfo in seriesCacheInfo.EnumModels())
                {
                    if (modelCacheInfo.Preload)
                    {
                        ModelIdentifier modelId = IdentifiersUtil.GetModelFromCache(seriesIdentifier, modelCacheInfo.ModelId.ModelId, false);
                        if (modelId != null)
                        {
                            // FirstOrDefault over key/value pairs returns a default pair when
                            // nothing matches. Its Value is then null, which the next check relies
                            // on.
                            PriceListInfo priceList = priceListInfoCache.PriceLists.FirstOrDefault(x => x.Value.Id == modelCacheInfo.PriceListId).Value;
                            if(priceList != null)
                            {
                                tasks.AddRange(getTasks.Invoke(modelId, languages, priceList));
                            }
                        }
                        // This is set for every Preload entry, even when the model or price list
                        // could not be resolved. A series whose entries all fail to resolve still
                        // suppresses the global fallback.
                        anyModelsCached = true;
                    }
                }
                // Same await order and failure behaviour as in cacheModels.
                foreach (Task t in tasks.Interleaved())
                {
                    token.ThrowIfCancellationRequested();
                    await t;
                }
                return anyModelsCached;
            };

            // Cache publish set models based on:
            //  1. The series-specified cache info, or,
            //  2. If no series cache-specific information was found, the global cache info.
            Func<IPublishSetIdentifier, SeriesIdentifier, PriceListInfoCache, Task> cacheSeries = async (identifier, seriesId, priceListCache) =>
            {
                bool anyModelsCached = false;
                // A series entry matches on publish set GUID and an ordinal, case-sensitive
                // SeriesId comparison. With no match, only the global settings apply.
                var seriesCacheInfo = SeriesCacheSettings.CacheLookup.EnumItems().FirstOrDefault(x => x.SeriesId.PublishSetGuid == seriesId.PublishSetGuid && String.Equals(x.SeriesId.SeriesId, seriesId.SeriesId));
                if (seriesCacheInfo != null)
                {
                    // Do cache-stuff.
                    bool modelsCached =  
                        seriesCacheInfo.Preload
                            ? await cacheModels(identifier, seriesId, priceListCache)
                            : await cacheSeriesModels(identifier, seriesCacheInfo, seriesId, priceListCache) ;
                    anyModelsCached = modelsCached;
                }
                // The global setting is used when the series has no entry, or when its entry
                // cached no models.
                if (!anyModelsCached && SeriesCacheSettings.CacheLookup.Global.Preload)
                {
                    // Cache models.
                    await cacheModels(identifier, seriesId, priceListCache);
                }
            };

            // false is passed to each IdentifiersUtil lookup in this method.
            foreach(IPublishSetIdentifier publishSetId in IdentifiersUtil.GetAllPublishSetsFromCache(false))
            {
                var seriesTasks = new List<Task>();
                // This price-list cache is fetched once per publish set and shared by all of its
                // series tasks.
                PriceListInfoCache publishSetPriceLists = GetPriceListInfoCache(publishSetId);
                foreach (SeriesIdentifier series in IdentifiersUtil.GetAllSeriesFromCache(publishSetId.PublishSetGuid, false))
                {
                    // StartNew with an async lambda returns a Task<Task>. Unwrap yields a task
                    // that completes when the async work ends, not when the first await is
                    // reached. LongRunning gives the synchronous part before the first await its
                    // own thread.
                    seriesTasks.Add(Task.Factory.StartNew(() => cacheSeries(publishSetId, series, publishSetPriceLists), TaskCreationOptions.LongRunning).Unwrap());
                }
                foreach (Task seriesTask in seriesTasks.Interleaved())
                    seriesTask.Wait(token);
            }
        }

        /// <summary>
        /// Returns a <see cref="MasterGlobalSyncObjBase" /> object for the given <see cref="GlobalCacheKey" />.
        /// </summary>
        /// <param name="key">The <see cref="GlobalCacheKey" /> to search.</param>
        /// <returns></returns>
        internal static MasterGlobalSyncObjBase Global(GlobalCacheKey key)
        {
            return _globals.Get<MasterGlobalSyncObjBase>(key);
        }

        /// <summary>
        /// Returns a <see cref="MasterGlobalSyncObjBase" /> object for the given <see cref="GlobalCacheKey" />.
        /// </summary>
        /// <param name="key">The <see cref="GlobalCacheKey" /> to search.</param>
        /// <returns></returns>
        internal static T Global<T>(GlobalCacheKey key) where T : MasterGlobalSyncObjBase
        {
            return _globals.Get<T>(key);
        }

        /// <summary>
        /// Returns the cache key for the given <see cref="IPublishSetIdentifier"/>.
        /// </summary>
        /// <param name="publishIdentifier"></param>
        /// <returns></returns>
        internal static string GetMasterPublishSetKey(IPublishSetIdentifier publishIdentifier)
        {
            // "D" gives the hyphenated GUID without braces, e.g.
            // 3f2504e0-4f89-11d3-9a0c-0305e82c3301. All keys below start with it.
            return publishIdentifier.PublishSetGuid.ToString("D");
        }

        /// <summary>
        /// Returns the cache key for the given <see cref="ITemplateIdentifier"/>.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        internal static string GetMasterTemplateKey(ITemplateIdentifier id)
        {
            // Example: "3f2504e0-4f89-11d3-9a0c-0305e82c3301:GridCtl".
            return String.Join(":", id.PublishSetGuid.ToString("D"), id.ControlName);
        }

        /// <summary>
        /// Returns the cache key for the given <see cref="SeriesIdentifier"/>.
        /// </summary>
        /// <param name="seriesIdentifier"></param>
        /// <returns></returns>
        internal static string GetMasterSeriesKey(SeriesIdentifier seriesIdentifier)
        {
            // Example: "3f2504e0-4f89-11d3-9a0c-0305e82c3301:S1". SeriesId is not escaped, so a
            // ':' inside it blends into the separator.
            return seriesIdentifier.PublishSetGuid.ToString("D") + ":" + seriesIdentifier.SeriesId;
        }

        /// <summary>
        /// Returns the cache key for the given <see cref="ModelIdentifier"/>.
        /// </summary>
        /// <param name="modelId"></param>
        /// <returns></returns>
        internal static string GetMasterModelKey(ModelIdentifier modelId)
        {
            // Example: "3f2504e0-4f89-11d3-9a0c-0305e82c3301:S1:M1".
            return modelId.PublishSetGuid.ToString("D") + ":" + modelId.SeriesId + ":" + modelId.ModelId;
        }

        /// <summary>
        /// Returns the cache key for the given <see cref="PriceListModelIdentifier"/>.
        /// </summary>
        /// <param name="plModelId"></param>
        /// <returns></returns>
        internal static string GetMasterModelKey(PriceListModelIdentifier plModelId)
        {
            // Example: "3f2504e0-4f89-11d3-9a0c-0305e82c3301:S1:M1:7", where 7 is the price-list
            // Id. The model variant is not part of the key.
            return plModelId.PublishSetGuid.ToString("D") + ":" + plModelId.SeriesId + ":" + plModelId.ModelId + ":" + plModelId.PriceList.Id.ToString();
        }

        /// <summary>
        /// Returns the name of the Global cache dependency connection file.
        /// </summary>
        /// <returns></returns>
        internal static string GetGlobalCacheFileDependencyName()
        {
            return "global-cache.config";
        }

        /// <summary>
        /// Returns the name of the cache dependency connection file for the given <see cref="IPublishSetIdentifier"/>.
        /// </summary>
        /// <param name="identifier"></param>
        /// <returns></returns>
        internal static string GetCacheFileDependencyName(IPublishSetIdentifier identifier)
        {
            // Example: "3f2504e0-4f89-11d3-9a0c-0305e82c3301-cache.config".
            return identifier.PublishSetGuid.ToString("D") + "-cache.config";
        }

        /// <summary>
        /// Returns image-related series information for the given <see cref="SeriesIdentifier"/> and language.
        /// </summary>
        /// <param name="seriesIdentifier"></param>
        /// <param name="language"></param>
        /// <returns></returns>
        internal static SeriesInfo GetSeriesInfo(SeriesIdentifier seriesIdentifier, CultureInfo language)
        {
            // A null or unresolved series returns null without creating a cache entry.
            if (null == seriesIdentifier || seriesIdentifier.Unresolved) return null;
            var seriesSyncObj = _seriesInfo.Get(seriesIdentifier);
            return seriesSyncObj.GetSeriesInfo(language);
        }

        /// <summary>
        /// Returns user-localized language information using the specified <see cref="IPublishSetIdentifier"/>, name of the key and language.
        /// </summary>
        /// <param name="identifier"></param>
        /// <param name="keyName"></param>
        /// <param name="langId"></param>
        /// <returns></returns>
        internal static string GetUserLocalizedString(PublishSetIdentifier identifier, string keyName, string langId)
        {
            var libSyncObj = _localization.Get(identifier);
            return libSyncObj.GetUserLocalizedString(keyName, langId);
        }

        /// <summary>
        /// Returns localized language information using the specified <see cref="IPublishSetIdentifier"/>, name of the key and language.
        /// </summary>
        /// <param name="identifier"></param>
        /// <param name = "recordId"></param>
        /// <param name = "columnName"></param>
        /// <param name = "baseTableName"></param>
        /// <param name="langId"></param>
        /// <returns></returns>
        internal static string GetLocalizedString(PublishSetIdentifier identifier, object recordId, string columnName, string baseTableName, string langId = null)
        {
            var libSyncObj = _localization.Get(identifier);
            return libSyncObj.GetLocalizedString(recordId, columnName, baseTableName, langId);
        }

        /// <summary>
        /// Returns whether or not the given <see cref="IPublishSetIdentifier"/> rejects the given <paramref name="langId" />.
        /// </summary>
        /// <param name="identifier"></param>
        /// <param name = "langId"></param>
        /// <returns></returns>
        internal static bool IsLanguageDisabled(IPublishSetIdentifier identifier, string langId)
        {
            var libSyncObj = _localization.Get(identifier);
            return libSyncObj.IsLanguageDisabled(langId);
        }

        /// <summary>
        /// Returns enabled language information for the given <see cref="IPublishSetIdentifier"/>.
        /// </summary>
        /// <param name="identifier"></param>
        /// <returns></returns>
        internal static ICollection<CultureInfo> GetEnabledLanguages(IPublishSetIdentifier identifier)
        {
            var libSyncObj = _localization.Get(identifier);
            return libSyncObj.GetEnabledLanguages();
        }

        /// <summary>
        /// Returns a language id that may match the given <paramref name="langId" /> or one of it's parent cultures for the given <see cref="IPublishSetIdentifier"/>.
        /// </summary>
        /// <param name="identifier"></param>
        /// <param name="langId"></param>
        /// <returns></returns>
        internal static string GetUsageLangIdOrParentMatch(IPublishSetIdentifier identifier, string langId)
        {
            var libSyncObj = _localization.Get(identifier);
            return libSyncObj.GetUsageLangIdOrParentMatch(langId);
        }

        /// <summary>
        /// Returns a <see cref="MasterCategoryOptionInfo" /> for the given <see cref="PriceListModelIdentifier"/> and culture.
        /// </summary>
        /// <param name="plModelIdentifier"></param>
        /// <param name="configDate"></param>
        /// <param name="language"></param>
        /// <param name="initModel"></param>
        /// <returns></returns>
        internal static MasterCategoryOptionInfo GetModel(PriceListModelIdentifier plModelIdentifier, DateTime configDate, CultureInfo language, bool initModel = true)
        {
            MasterCache_ModelSyncObj modelSyncObj = _models.Get(plModelIdentifier);
            // null is passed as the third argument of every call from here.
            return modelSyncObj.GetMasterCategoryOptionInfo(configDate, language, null, initModel);
        }

        /// <summary>
        /// Returns a <see cref="MasterPropertySet" /> for the given <see cref="IPublishSetIdentifier"/> and culture.
        /// </summary>
        /// <param name="publishSetIdentifier"></param>
        /// <param name="language"></param>
        /// <returns></returns>
        internal static MasterPropertySet GetPropertySet(IPublishSetIdentifier publishSetIdentifier, CultureInfo language)
        {
            var propSetSyncObj = _properties.Get(publishSetIdentifier);
            return propSetSyncObj.GetMasterPropertySetInfo(language);
        }

        /// <summary>
        /// Returns the cached grid layout for the given <see cref="ITemplateIdentifier"/> and culture.
        /// </summary>
        /// <param name="templateIdentifier"></param>
        /// <param name="language"></param>
        /// <param name="initializer"></param>
        /// <returns></returns>
        public static string GetCachedGridLayout(ITemplateIdentifier templateIdentifier, CultureInfo language, Func<string> initializer)
        {
            MasterCache_GridLayoutSyncObj gridLayouts = _gridLayouts.Get(templateIdentifier);
            return gridLayouts.GetMasterPropertySetInfo(language, initializer);
        }

        /// <summary>
        /// Returns the <see cref="DiagFormulaCache" /> for the given <see cref="ModelIdentifier" />.
        /// </summary>
        /// <param name="modelIdentifier"></param>
        /// <returns></returns>
        internal static DiagFormulaCache GetFormulaCache(ModelIdentifier modelIdentifier)
        {
            return _diag.Get(modelIdentifier).Get<DiagFormulaCache>(DiagCacheKey.Formulas);
        }

        /// <summary>
        /// Returns the <see cref="CalcEngineFormulaCache" /> for the given <see cref="MasterCategoryOptionInfo" />.
        /// </summary>
        /// <param name="masterCategoryOptionInfo"></param>
        /// <returns></returns>
        internal static CalcEngineFormulaCache GetCalcEngineFormulaCache(MasterCategoryOptionInfo masterCategoryOptionInfo)
        {
            // Get-or-add, keyed by ModelIdentifier alone. Every price list and language of a model
            // shares the cache built from the first MasterCategoryOptionInfo seen.
            lock (_calcEngineFormulaCache)
            {
                if (!_calcEngineFormulaCache.TryGetValue(masterCategoryOptionInfo.ModelInfo.ModelIdentifier, out var formulaCache))
                {
                    formulaCache = new CalcEngineFormulaCache(masterCategoryOptionInfo);
                    _calcEngineFormulaCache[masterCategoryOptionInfo.ModelInfo.ModelIdentifier] = formulaCache;
                }

                return formulaCache;
            }
        }

        /// <summary>
        /// Returns the the <see cref="DotNetAssemblyWebExecutionContext" /> associated with the given <see cref="IPublishSetIdentifier"/>.
        /// </summary>
        /// <param name="publishSetIdentifier"></param>
        /// <returns></returns>
        internal static DotNetAssemblyWebExecutionContext GetAssemblyContext(IPublishSetIdentifier publishSetIdentifier)
        {
            return (DotNetAssemblyWebExecutionContext) getGeneric(publishSetIdentifier, GenericMasterObject.CustomAssemblyContext);
        }

        /// <summary>
        /// Returns the the <see cref="TooltipCache" /> associated with the given <see cref="IPublishSetIdentifier"/>.
        /// </summary>
        /// <param name="publishSetIdentifier"></param>
        /// <returns></returns>
        internal static TooltipCache GetTooltipCache(IPublishSetIdentifier publishSetIdentifier)
        {
            return (TooltipCache) getGeneric(publishSetIdentifier, GenericMasterObject.TooltipCache);
        }

        /// <summary>
        /// Returns the the <see cref="ObjectLinkCache" /> associated with the given <see cref="IPublishSetIdentifier"/>.
        /// </summary>
        /// <param name="publishSet"></param>
        /// <returns></returns>
        internal static ObjectLinkCache GetObjectLinkCache(IPublishSetIdentifier publishSet)
        {
            return (ObjectLinkCache) getGeneric(publishSet, GenericMasterObject.ObjectLinkCache);
        }

        /// <summary>
        /// Returns the the <see cref="SavedConnectionCache" /> associated with the given <see cref="IPublishSetIdentifier"/>.
        /// </summary>
        /// <param name="publishSet"></param>
        /// <returns></returns>
        internal static SavedConnectionCache GetSavedConnectionCache(IPublishSetIdentifier publishSet)
        {
            return (SavedConnectionCache) getGeneric(publishSet, GenericMasterObject.SavedConnectionCache);
        }

        /// <summary>
        /// Returns the the <see cref="RuntimeQueryCache" /> associated with the given <see cref="IPublishSetIdentifier"/>.
        /// </summary>
        /// <param name="publishSet"></param>
        /// <returns></returns>
        internal static RuntimeQueryCache GetRuntimeQueryCache(IPublishSetIdentifier publishSet)
        {
            return (RuntimeQueryCache) getGeneric(publishSet, GenericMasterObject.RuntimeQueryCache);
        }

        /// <summary>
        /// Returns the the <see cref="InboundPropDefaultsCache" /> associated with the given <see cref="IPublishSetIdentifier"/>.
        /// </summary>
        /// <param name="publishSet"></param>
        /// <returns></returns>
        internal static InboundPropDefaultsCache GetInboundPropDefaultsCache(IPublishSetIdentifier publishSet)
        {
            return (InboundPropDefaultsCache) getGeneric(publishSet, GenericMasterObject.InboundPropDefaultsCache);
        }


        /// <summary>
        /// Returns the the <see cref="PriceListInfoCache" /> associated with the given <see cref="IPublishSetIdentifier"/>.
        /// </summary>
        /// <param name="publishSet"></param>
        /// <returns></returns>
        internal static PriceListInfoCache GetPriceListInfoCache(IPublishSetIdentifier publishSet)
        {
            return (PriceListInfoCache) getGeneric(publishSet, GenericMasterObject.PriceListInfoCache);
        }

        /// <summary>
        /// Every per-publish-set object fetched this way shares one entry in _generic. The enum
        /// value selects which object is returned.
        /// </summary>
        private static object getGeneric(IPublishSetIdentifier publishSetIdentifier, GenericMasterObject masterObject)
        {
            MasterCache_GenericSyncObj syncObj = _generic.Get(publishSetIdentifier);
            return syncObj.GetObject(masterObject);
        }

        /// <summary>
        /// Returns the <see cref="ImagingManager" /> for the given <see cref="IPublishSetIdentifier"/>.
        /// </summary>
        /// <param name="publishSet"></param>
        /// <returns></returns>
        internal static ImagingManager GetImagingManager(IPublishSetIdentifier publishSet)
        {
            MasterCache_CompositionSyncObj syncObj = _imagingManagers.Get(publishSet);
            return syncObj.GetImagingManager();
        }

        /// <summary>
        /// Caches catalog extension query result.
        /// </summary>
        /// <param name="model"></param>
        /// <param name="query"></param>
        /// <param name="opts"></param>
        internal static void StoreExtensionQueryResults(PriceListModelIdentifier model, MasterCategoryExtensionQuery query, IEnumerable<UserOption> opts)
        {
            MasterCache_ExtensionQuerySyncObj syncObj = _catExtensionQueries.Get(model);
            syncObj.StoreMasterCategoryExtensionQueryResults(query, opts);
        }

        /// <summary>
        /// Retrieves the results of the catalog extension query.  If the results are not cached, this method will execute the query and cache the results.
        /// </summary>
        /// <param name="Model"></param>
        /// <param name="query"></param>
        /// <param name="optionId"></param>
        /// <returns></returns>
        internal static System.Data.DataTable GetExtensionQueryResults(PriceListModelIdentifier Model, MasterCategoryExtensionQuery query, string optionId)
        {
            MasterCache_ExtensionQuerySyncObj syncObj = _catExtensionQueries.Get(Model);
            return syncObj.GetMasterCategoryExtensionQueryResults(query, optionId);
        }

        internal static void InitializePropSheetCacheAsync()
        {
            // Nothing is pre-initialised when caching is disabled.
            if (SeriesCacheSettings.IsCacheDisabled)
                return;
            // One try covers the whole loop. An exception from any series is logged once, and the
            // remaining series are not pre-initialised.
            try
            {
                var cacheLookup = SeriesCacheSettings.CacheLookup;
                var seriesCacheInfoIterator = cacheLookup.EnumItems();
                // Only entries that are enabled and marked AutoFill get a pool created up front.
                foreach (SeriesCacheInfo seriesCacheInfo in seriesCacheInfoIterator.Where(x => !x.Disabled && x.AutoFill))
                {
                    MasterCache_PropSheetPoolSyncObj seriesSyncObj = _propSheetPools.Get(seriesCacheInfo.SeriesId);
                    // Pre initialize the pool.
                    seriesSyncObj.PreInitPool(seriesCacheInfo);
                }
            }
            catch (Exception ex)
            {
                Log.WriteException(ex, "Unable to initialize the PropSheet Pre-Cache.");
            }
        }


        /// <summary>
        /// Returns a <see cref="IPropSheetPool" /> for the given <see cref="SeriesIdentifier"/>.
        /// </summary>
        /// <param name="series"></param>
        /// <returns></returns>
        internal static IPropSheetPool GetPropSheetPool(SeriesIdentifier series)
        {
            var syncObj = _propSheetPools.Get(series);
            return syncObj.GetPropSheetPool();
        }

        /// <summary>
        /// Returns a <see cref="ICalculationEngine"/> for the given <see cref="MasterCategoryOptionInfo"/>,<see cref="CompatEngine"/> and <see cref="IConfigDataAdapter"/>.
        /// </summary>
        /// <param name="masterCategoryOptionInfo"></param>
        /// <param name="compatEngine"></param>
        /// <param name="dataAdapter"></param>
        /// <returns></returns>
        internal static ICalculationEngine GetCalculationEngine(MasterCategoryOptionInfo masterCategoryOptionInfo, CompatEngine compatEngine, IConfigDataAdapter dataAdapter)
        {
            MasterCache_CalculationEngineSyncObj syncObj = _calculationEngines.Get(masterCategoryOptionInfo.SeriesInfo.SeriesIdentifier);
            return syncObj.GetCalculationEngine(masterCategoryOptionInfo, compatEngine, dataAdapter);
        }

        /// <summary>
        /// Returns the <see cref="FunctionQueryCache"/> for the given <see cref="PublishSetIdentifier"/>.
        /// </summary>
        /// <param name="publishSet"></param>
        /// <returns></returns>
        internal static FunctionQueryCache GetFunctionQueryCache(PublishSetIdentifier publishSet)
        {
            MasterCache_FunctionQuerySyncObj syncObj = _functionQueryResults.Get(publishSet);
            return syncObj.GetFunctionQueryCache();
        }

        /// <summary>
        /// Returns a <see cref="IConfigDataAdapter"/> for the given <see cref="MasterCategoryOptionInfo"/> and <see cref="CompatEngine"/>.
        /// </summary>
        /// <param name="masterCategoryOptionInfo"></param>
        /// <param name="compatEngine"></param>
        /// <returns></returns>
        internal static IConfigDataAdapter GetConfigDataAdapter(MasterCategoryOptionInfo masterCategoryOptionInfo, CompatEngine compatEngine)
        {
            MasterCache_ConfigDataAdapterSyncObj syncObj = _configDataAdapters.Get(masterCategoryOptionInfo.SeriesInfo.SeriesIdentifier);
            return syncObj.GetConfigDataAdapter(masterCategoryOptionInfo, compatEngine);
        }

        internal static PropSheetPool ResolveSeriesCacheInfo(SeriesIdentifier seriesIdentifier, Func<SeriesCacheInfo, PropSheetPool> fnBuildPropSheetPool)
        {
            try
            {
                SeriesCacheInfo seriesCacheInfo = SeriesCacheSettings.CacheLookup.Get(seriesIdentifier);
                // A missing entry is turned into an exception so that the single catch logs it
                // with the publish set and series.
                if (seriesCacheInfo == null)
                    throw new Exception("Series cache information could not be resolved.");
                return fnBuildPropSheetPool(seriesCacheInfo);
            }
            catch (Exception ex)
            {
                Log.WriteException(ex, String.Format("Failed to resolve series cache information from configuration.\r\nPublish Set: {0}\r\nSeries:      {1}", seriesIdentifier.PublishSetGuid, seriesIdentifier.SeriesId));
                // Callers receive null whenever the lookup or the builder fails. The exception
                // never propagates.
                return null;
            }
        }

        #region Private Methods

        private static void preloadPriceListModel(PriceListModelIdentifier model, CultureInfo language, System.Web.Caching.Cache cacheSource, WebConfiguratorContext context)
        {
            try
            {
                // The start message uses high verbosity. The outcome messages below use the
                // default level.
                Log.Write("Preloading cache for Series '" + model.SeriesId + "', Model '" + model.ModelId + "'" + (string.IsNullOrEmpty(model.ModelVariantId) ? null : ", Model Variant '" + model.ModelVariantId + "'") + ", PriceList '" + model.PriceList.Name + "', Language '" + language.Name + "'.", LogVerbosity.High);
                // The configured cache type decides how a model is warmed. Category only builds
                // the model info. ConfigVsrManager starts a configuration session in the requested
                // UI language.
                switch (SeriesCacheSettings.CacheType)
                {
                    case SeriesCacheSettings.SeriesCacheType.Category:
                        GetModel(model, DateTime.Now, language);
                        break;
                    case SeriesCacheSettings.SeriesCacheType.ConfigVsrManager:
                        var userState = new UserState()
                        {
                            InitSettings = new WebConfiguratorInitSettings()
                            {
                                UILanguageCulture = language
                            }
                        };
                        userState.SetConfiguratorContext(context);
                        ConfigurationMgr.Begin(model, userState);
                        break;
                    default:
                        // An unknown cache type throws here. The catch below logs it, so each
                        // combination logs its own failure.
                        throw new ApplicationException(string.Format("Did not understand the cache type {0}", SeriesCacheSettings.CacheType));
                }

                // Success is judged by the cache state after the load, not by the absence of an
                // exception. A load that returns normally but leaves nothing cached is logged as
                // an error.
                if (_models.Get(model).IsCached(language, cacheSource))
                    Log.Write("Successful cache of Series '" + model.SeriesId + "', Model '" + model.ModelId + "'" + (string.IsNullOrEmpty(model.ModelVariantId) ? null : ", Model Variant '" + model.ModelVariantId + "'") + ", PriceList '" + model.PriceList.Name + "', Language '" + language.Name + "'.");
                else
                    Log.WriteError("Failed to cache Series '" + model.SeriesId + "', Model '" + model.ModelId + "'" + (string.IsNullOrEmpty(model.ModelVariantId) ? null : ", Model Variant '" + model.ModelVariantId + "'") + ", PriceList '" + model.PriceList.Name + "', Language '" + language.Name + "'.");
            }
            catch (Exception ex)
            {
                // Every exception is swallowed here, so the preload task normally completes even
                // when the model failed.
                Log.WriteException(ex, "Encountered exception while pre-loading Series '" + model.SeriesId + "', Model '" + model.ModelId + "'" + (string.IsNullOrEmpty(model.ModelVariantId) ? null : ", Model Variant '" + model.ModelVariantId + "'") + ", PriceList '" + model.PriceList.Name + "', Language '" + language.Name + "'.");
            }
        }

        #endregion Private methods

        /// <summary>
        /// Each dictionary maps its identifier to a string through the given key function.
        /// Identifiers that produce the same string share one entry.
        /// </summary>
        private static readonly MasterSyncDict<SeriesIdentifier, MasterCache_SeriesInfoSyncObj> _seriesInfo = new MasterSyncDict<SeriesIdentifier, MasterCache_SeriesInfoSyncObj>(GetMasterSeriesKey);
        /// <summary>
        /// The key includes the price list but not the language. Per-language state lives inside
        /// the entry, as the IsCached(language, cache) calls show.
        /// </summary>
        private static readonly MasterSyncDict<PriceListModelIdentifier, MasterCache_ModelSyncObj> _models = new MasterSyncDict<PriceListModelIdentifier, MasterCache_ModelSyncObj>(GetMasterModelKey);
        private static readonly MasterSyncDict<SeriesIdentifier, MasterCache_PropSheetPoolSyncObj> _propSheetPools = new MasterSyncDict<SeriesIdentifier, MasterCache_PropSheetPoolSyncObj>(GetMasterSeriesKey);
        private static readonly MasterSyncDict<IPublishSetIdentifier, MasterCache_LocalizationSyncObj> _localization = new MasterSyncDict<IPublishSetIdentifier, MasterCache_LocalizationSyncObj>(GetMasterPublishSetKey);
        private static readonly MasterSyncDict<IPublishSetIdentifier, MasterCache_PropertySetSyncObj> _properties = new MasterSyncDict<IPublishSetIdentifier, MasterCache_PropertySetSyncObj>(GetMasterPublishSetKey);
        private static readonly MasterSyncDict<IPublishSetIdentifier, MasterCache_GenericSyncObj> _generic = new MasterSyncDict<IPublishSetIdentifier, MasterCache_GenericSyncObj>(GetMasterPublishSetKey);
        private static readonly MasterSyncDict<IPublishSetIdentifier, MasterCache_CompositionSyncObj> _imagingManagers = new MasterSyncDict<IPublishSetIdentifier, MasterCache_CompositionSyncObj>(GetMasterPublishSetKey);
        /// <summary>
        /// Keyed per model without a price list, so all price lists of a model share one diagnostic
        /// entry.
        /// </summary>
        private static readonly MasterSyncDict<ModelIdentifier, MasterCache_DiagSyncObj> _diag = new MasterSyncDict<ModelIdentifier, MasterCache_DiagSyncObj>(GetMasterModelKey);
        /// <summary>
        /// Same key function as _models, so extension query results are kept per model and price
        /// list.
        /// </summary>
        private static readonly MasterSyncDict<PriceListModelIdentifier, MasterCache_ExtensionQuerySyncObj> _catExtensionQueries = new MasterSyncDict<PriceListModelIdentifier, MasterCache_ExtensionQuerySyncObj>(GetMasterModelKey);
        private static readonly MasterSyncDict<SeriesIdentifier, MasterCache_ConfigDataAdapterSyncObj> _configDataAdapters = new MasterSyncDict<SeriesIdentifier, MasterCache_ConfigDataAdapterSyncObj>(GetMasterSeriesKey);
        private static readonly MasterSyncDict<SeriesIdentifier, MasterCache_CalculationEngineSyncObj> _calculationEngines = new MasterSyncDict<SeriesIdentifier, MasterCache_CalculationEngineSyncObj>(GetMasterSeriesKey);
        private static readonly MasterSyncDict<ITemplateIdentifier, MasterCache_GridLayoutSyncObj> _gridLayouts = new MasterSyncDict<ITemplateIdentifier, MasterCache_GridLayoutSyncObj>(GetMasterTemplateKey);
        private static readonly MasterSyncDict<PublishSetIdentifier, MasterCache_FunctionQuerySyncObj> _functionQueryResults = new MasterSyncDict<PublishSetIdentifier, MasterCache_FunctionQuerySyncObj>(GetMasterPublishSetKey);
        private static readonly MasterGlobalSyncDict _globals = new MasterGlobalSyncDict();
        /// <summary>
        /// At most 50 preload delegates run at once. The queue is int.MaxValue, so extra calls wait
        /// for a slot and are never rejected. Each model, price list and language combination is
        /// one call.
        /// </summary>
        private static readonly IAsyncPolicy _preloadModelPolicy = Policy.BulkheadAsync(50, int.MaxValue);
        private static readonly Dictionary<ModelIdentifier, CalcEngineFormulaCache> _calcEngineFormulaCache = new Dictionary<ModelIdentifier, CalcEngineFormulaCache>();
        
    }
}
