/*
 * Builds process-wide in-memory lookups, created on first use, that turn publish set, series and
 * model keys into identifier objects, and reloads them whenever a shared dependency date changes.
 * The public Get...FromCache methods forward to three private nested caches; each cache is a Lazy
 * singleton Factory derived from FactoryCacheBase. Every lookup first has the base compare the
 * stored date and reload if needed, then reads the dictionaries without taking a lock. A load
 * fills fresh dictionaries under the factory's lock and swaps them in at the end, and a model load
 * can cascade into series and publish-set loads, taking their locks in that order. Single-item
 * lookups never return null for a missing key; they return the matching Unspecified identifier and
 * write a diagnostic log line.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using Renlerio.Common.DAL.Interfaces;
using Renlerio.Common.DAL.Services;
using Renlerio.Common.DataAccess;
using Renlerio.Common.Utility;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Collections;

namespace Renlerio.MPC.Common.StateManagement
{

    public static class IdentifiersUtil
    {
        /// <summary>
        /// Expiry time used as the dependency date outside a web request. It is shared by all three
        /// caches, so all of them see the same change and reload after it.
        /// </summary>
        private static DateTime _lastPublishSetDependencyDate = DateTime.MinValue;
        /// <summary>
        /// Source of publish-set rows. It is created once with the class and used only by the
        /// publish-set load; series and model loads run their own SQL.
        /// </summary>
        internal static readonly IIdentifiersDataService _dataService = new IdentifiersDataService();

        /// <summary>
        /// Only stamps each cache as stale; the data is reloaded lazily by the next lookup on that
        /// cache. Each MarkForReset skips a cache whose factory was never created, so Reset never
        /// triggers a load by itself.
        /// </summary>
        public static void Reset()
        {
            IdentifiersUtil.PublishSet.MarkForReset();
            IdentifiersUtil.Series.MarkForReset();
            IdentifiersUtil.Model.MarkForReset();
        }

        /// <summary>
        /// Inside a web request, HttpContext.Current is non-null and the caches follow
        /// GlobalState.LastPublishDate, so a new publish makes them reload. Elsewhere a local
        /// two-minute expiry stands in for it.
        /// </summary>
        private static DateTime getPublishSetDependencyDate()
        {
            return HttpContext.Current != null ? GlobalState.LastPublishDate : getLocalPublishSetDependencyDate();
        }

        private static DateTime getLocalPublishSetDependencyDate()
        {
            // Worked example: the first call at time t finds MinValue and stores t+2min. Calls
            // before t+2min return that same value, so the caches stay valid. The first call after
            // t+2min stores a new value three or more minutes past t. That no longer matches any
            // factory's _lastPublishDate, so each cache reloads on its next lookup.
            if (DateTime.MinValue == _lastPublishSetDependencyDate || _lastPublishSetDependencyDate < DateTime.Now)
            {
                _lastPublishSetDependencyDate = DateTime.Now.AddMinutes(2);
            }
            return _lastPublishSetDependencyDate;
        }

        /// <summary>
        /// Used only to build log messages, so null and empty keys can be told apart from real
        /// ones. For example, null gives "[NULL]", "" gives "[EMPTY]", and "ABC" is returned
        /// unchanged.
        /// </summary>
        private static string getNullOrEmptyReplacement(string value)
        {
            return (null == value) ? @"[NULL]" : ((value.Length == 0) ? @"[EMPTY]" : value);
        }

        /// <summary>
        /// Shared freshness logic for the three caches. A cache counts as current when its
        /// _lastPublishDate equals the dependency date and IsNullCache is false. A subclass must
        /// set _lastPublishDate only after its dictionaries are assigned, inside the lock.
        /// </summary>
        private abstract class FactoryCacheBase
        {
            protected readonly object _syncObject = new object();
            /// <summary>
            /// Dependency date the loaded dictionaries belong to. MinValue means never loaded or
            /// marked for reset.
            /// </summary>
            protected DateTime _lastPublishDate;

            protected abstract bool IsNullCache();
            protected abstract void LoadIdentifiers(DataConnectionInfo exDb = null);
            protected internal abstract void Clear();

            /// <summary>
            /// Called at the start of every lookup, before any dictionary is read. It does not
            /// lock; LoadIdentifiers takes the lock and checks the state again.
            /// </summary>
            protected void CheckIsValidCachedIdentifiers(bool skipCacheTimeoutCheck, DataConnectionInfo exDb)
            {
                // With skipCacheTimeoutCheck true, LoadIdentifiers is always entered. It still
                // returns at once when the date matches and the caches exist, so the flag only
                // adds a pass through the lock. exDb is used only if a load actually runs; a
                // current cache answers from whatever database it was last loaded from.
                if (skipCacheTimeoutCheck || _lastPublishDate != getPublishSetDependencyDate() || IsNullCache())
                {
                    LoadIdentifiers(exDb);
                }
            }

            /// <summary>
            /// The dictionaries stay in place and lookups keep working. The mismatch makes the next
            /// CheckIsValidCachedIdentifiers call reload.
            /// </summary>
            public void MarkForReset()
            {
                _lastPublishDate = DateTime.MinValue;
            }
        }

        #region Series

        /// <summary>
        /// Resolves series ids, either alone or paired with a publish set id or Guid. Its load
        /// depends on the PublishSet cache being loadable.
        /// </summary>
        private static class Series
        {
            /// <summary>
            /// Lazy gives one Factory per process, created on first access, with thread-safe
            /// creation by default.
            /// </summary>
            private static readonly Lazy<Factory> _lazyFactory = new Lazy<Factory>(() => new Factory());
            private static Factory factoryCache => _lazyFactory.Value;

            public static SeriesIdentifier FromCache(Guid publishSetGuid, string seriesId, bool skipCacheTimeoutCheck,
                DataConnectionInfo exDb = null)
            {
                return factoryCache.Get(publishSetGuid, seriesId, skipCacheTimeoutCheck, exDb);
            }

            public static SeriesIdentifier FromCache(int publishSetId, string seriesId, bool skipCacheTimeoutCheck,
                DataConnectionInfo exDb = null)
            {
                return factoryCache.Get(publishSetId, seriesId, skipCacheTimeoutCheck, exDb);
            }

            public static SeriesIdentifier FromCache(string seriesId, bool skipCacheTimeoutCheck,
                DataConnectionInfo exDb = null)
            {
                return factoryCache.Get(seriesId, skipCacheTimeoutCheck, exDb);
            }

            public static IEnumerable<SeriesIdentifier> GetAllForPublishSet(Guid publishSetGuid, bool skipCacheTimeoutCheck,
                DataConnectionInfo exDb = null)
            {
                return factoryCache.GetForPublishSet(publishSetGuid, skipCacheTimeoutCheck, exDb);
            }

            public static IEnumerable<SeriesIdentifier> GetAllForPublishSet(int publishSetId, bool skipCacheTimeoutCheck,
                DataConnectionInfo exDb = null)
            {
                return factoryCache.GetForPublishSet(publishSetId, skipCacheTimeoutCheck, exDb);
            }

            private static bool isInitialized => _lazyFactory.IsValueCreated;

            /// <summary>
            /// isInitialized keeps a reset from creating the factory; a factory that does not exist
            /// yet loads fresh on first use anyway.
            /// </summary>
            public static void MarkForReset()
            {
                if (isInitialized)
                    factoryCache.MarkForReset();
            }

            /// <summary>
            /// Holds three views of the same SeriesIdentifier objects, all built from one query in
            /// one load.
            /// </summary>
            private sealed class Factory : FactoryCacheBase
            {
                /// <summary>
                /// Keyed by series id alone, without case. When a series id occurs in several
                /// publish sets, only the first row read is kept.
                /// </summary>
                private CaseInsensitiveDictionary<SeriesIdentifier>
                    _idCache; //IMPORTANT: mutation of this dictionary must occur while _syncObject is locked
                /// <summary>
                /// Keyed by "publishSetGuid:seriesId", built by getSeriesCacheKey.
                /// </summary>
                private CaseInsensitiveDictionary<SeriesIdentifier>
                    _guidCache; //IMPORTANT: mutation of this dictionary must occur while _syncObject is locked
                /// <summary>
                /// Keyed by "publishSetId:seriesId", for example "7:ABC".
                /// </summary>
                private CaseInsensitiveDictionary<SeriesIdentifier>
                    _pubIdSeriesIdCache; //IMPORTANT: mutation of this dictionary must occur while _syncObject is locked

                /// <summary>
                /// True before the first load and after Clear; this forces a reload whatever the
                /// dates say.
                /// </summary>
                protected override bool IsNullCache() => _idCache == null || _guidCache == null || _pubIdSeriesIdCache == null;

                /// <summary>
                /// Dropping the references under the lock makes the next lookup's check see a null
                /// cache and reload.
                /// </summary>
                protected internal override void Clear()
                {
                    lock (_syncObject)
                    {
                        _idCache = null;
                        _guidCache = null;
                        _pubIdSeriesIdCache = null;
                    }
                }

                /// <summary>
                /// Double-checked load. Callers test freshness without the lock, so several threads
                /// can arrive here together; the check inside the lock lets only the first one
                /// query.
                /// </summary>
                protected override void LoadIdentifiers(DataConnectionInfo exDb = null)
                {
                    lock (_syncObject)
                    {
                        DateTime lastPublishDate = getPublishSetDependencyDate();
                        // The date is read once and stored at the end. A change during the query
                        // is then picked up by the next lookup, not lost.
                        if (_lastPublishDate == lastPublishDate && !IsNullCache()) return;

                        // Fresh dictionaries are filled locally and assigned only after the query
                        // completes. If the query throws, the previous caches stay in place, and
                        // _lastPublishDate keeps its old value, so the next lookup tries again.
                        var idCache = new CaseInsensitiveDictionary<SeriesIdentifier>();
                        var guidCache = new CaseInsensitiveDictionary<SeriesIdentifier>();
                        var pubIdSeriesIdCache = new CaseInsensitiveDictionary<SeriesIdentifier>();

                        Log.WriteDiagIf(Log.DiagLevelType.Applic,"Begin Load identifiers: Series");

                        using (DataCommand command = new DataCommand(
                            "SELECT DISTINCT [PublishSetID], [SeriesID] FROM [dbo].[CT_Series]", CommandType.Text))
                        {
                            // Only the credentials and timeout of exDb are applied; otherwise the
                            // command keeps its own defaults.
                            if (exDb != null)
                            {
                                command.Credentials = exDb.DatabaseCredentials;
                                command.CommandTimeout = exDb.CommandTimeout;
                            }

                            using (var reader = Renlerio.Common.DataAccess.Data.GetDataReader(command))
                            {
                                while (reader.Read())
                                {
                                    int pubSetId = reader.GetInt32(0);
                                    string seriesId = reader.GetString(1);
                                    // Resolving the publish set here takes the PublishSet
                                    // factory's lock while this factory's lock is held, and may
                                    // trigger that cache's load on the first row. An id with no
                                    // publish set resolves to PublishSetIdentifier.Unspecified,
                                    // and the row is still cached.
                                    IPublishSetIdentifier pubSet =
                                        IdentifiersUtil.PublishSet.FromCache(pubSetId, true, exDb); //use the cache already loaded
                                    SeriesIdentifier seriesIdentifier = new SeriesIdentifier(pubSet, seriesId);
                                    // The first row for a series id is kept; the same id in
                                    // another publish set does not replace it.
                                    if (!idCache.ContainsKey(seriesId))
                                        idCache.Add(seriesId, seriesIdentifier);
                                    // Add throws on a repeated key. That aborts the load before
                                    // the swap below, so the old dictionaries and date stay and
                                    // the next lookup retries.
                                    guidCache.Add(getSeriesCacheKey(seriesIdentifier.PublishSetGuid, seriesId), seriesIdentifier);
                                    pubIdSeriesIdCache.Add(getSeriesCacheKey(pubSetId, seriesId), seriesIdentifier);
                                }
                            }
                        }

                        Log.WriteDiagIf(Log.DiagLevelType.Applic, "End Load identifiers: Series");
                        // The three fields are assigned one after another. Readers that do not
                        // lock can briefly see new and old dictionaries together, but never a
                        // partly filled one.
                        _idCache = idCache;
                        _guidCache = guidCache;
                        _pubIdSeriesIdCache = pubIdSeriesIdCache;
                        // The date is stored last, so a load that fails earlier leaves the cache
                        // stale and due for a retry.
                        _lastPublishDate = lastPublishDate;
                    }
                }

                /// <summary>
                /// The Guid is formatted in its default hyphenated form, so lookups must format it
                /// the same way, which they do by calling this method too.
                /// </summary>
                private string getSeriesCacheKey(Guid publishSetGuid, string seriesId)
                {
                    return string.Format("{0}:{1}", publishSetGuid, seriesId);
                }

                private string getSeriesCacheKey(int publishSetId, string seriesId)
                {
                    return String.Format("{0}:{1}", publishSetId, seriesId);
                }

                /// <summary>
                /// Returns Unspecified without touching the dictionary when seriesId is null or
                /// empty or when publishSetGuid IsEmpty. Otherwise it looks up the "guid:seriesId"
                /// key, ignoring case.
                /// </summary>
                internal SeriesIdentifier Get(Guid publishSetGuid, string seriesId, bool skipCacheTimeoutCheck,
                    DataConnectionInfo exDb)
                {
                CheckIsValidCachedIdentifiers(skipCacheTimeoutCheck, exDb);

                    SeriesIdentifier seriesIdentifier = null;
                    if (!string.IsNullOrEmpty(seriesId) && !publishSetGuid.IsEmpty())
                    {
                        string cacheKey = getSeriesCacheKey(publishSetGuid, seriesId);
                        _guidCache.TryGetValue(cacheKey, out seriesIdentifier);
                    }

                    // The log key shows the raw Guid and the replaced series id, for example
                    // "<guid>:[EMPTY]" for an empty series id.
                    if (null == seriesIdentifier)
                    {
                        seriesIdentifier = SeriesIdentifier.Unspecified;
                        Log.WriteDiagIf(Log.DiagLevelType.Applic,
                            () => String.Format("Unresolved series identifier: {0}",
                                getSeriesCacheKey(publishSetGuid,
                                    getNullOrEmptyReplacement(seriesId))), "IdentifiersUtil - Get identifier error.");
                    }

                    return seriesIdentifier;
                }

                /// <summary>
                /// There is no check on publishSetId, so an id such as 0 simply misses and gives
                /// Unspecified. Example: (7, "abc") looks up "7:abc" and, ignoring case, finds the
                /// entry stored as "7:ABC".
                /// </summary>
                internal SeriesIdentifier Get(int publishSetId, string seriesId, bool skipCacheTimeoutCheck,
                    DataConnectionInfo exDb)
                {
                    CheckIsValidCachedIdentifiers(skipCacheTimeoutCheck, exDb);

                    SeriesIdentifier seriesIdentifier = null;
                    if (!string.IsNullOrEmpty(seriesId))
                    {
                        string cacheKey = getSeriesCacheKey(publishSetId, seriesId);
                        _pubIdSeriesIdCache.TryGetValue(cacheKey, out seriesIdentifier);
                    }

                    if (null == seriesIdentifier)
                    {
                        seriesIdentifier = SeriesIdentifier.Unspecified;
                        Log.WriteDiagIf(Log.DiagLevelType.Applic,
                            () => string.Format("Unresolved series identifier: {0}",
                                getSeriesCacheKey(publishSetId, getNullOrEmptyReplacement(seriesId))),
                            "IdentifiersUtil - Get identifier error.");
                    }

                    return seriesIdentifier;
                }

                /// <summary>
                /// Uses the first-row-wins _idCache, so the result's publish set is whichever row
                /// the query returned first for that series id.
                /// </summary>
                internal SeriesIdentifier Get(string seriesId, bool skipCacheTimeoutCheck, DataConnectionInfo exDb)
                {
                    CheckIsValidCachedIdentifiers(skipCacheTimeoutCheck, exDb);

                    SeriesIdentifier seriesIdentifier = null;
                    if (!string.IsNullOrEmpty(seriesId))
                    {
                        _idCache.TryGetValue(seriesId, out seriesIdentifier);
                    }

                    if (null == seriesIdentifier)
                    {
                        seriesIdentifier = SeriesIdentifier.Unspecified;
                        Log.WriteDiagIf(Log.DiagLevelType.Applic,
                            () => String.Format("Unresolved series identifier: {0}", getNullOrEmptyReplacement(seriesId)),
                            "IdentifiersUtil - Get identifier error.");
                    }

                    return seriesIdentifier;
                }

                /// <summary>
                /// Filters _idCache, not the paired caches. A series id whose first row belongs to
                /// another publish set is therefore left out of this publish set's list. The result
                /// is a new list, so callers can change it without touching the cache.
                /// </summary>
                internal IEnumerable<SeriesIdentifier> GetForPublishSet(int pubSetId, bool skipCacheTimeoutCheck,
                    DataConnectionInfo exDb)
                {
                    CheckIsValidCachedIdentifiers(skipCacheTimeoutCheck, exDb);

                    var list = new List<SeriesIdentifier>(_idCache
                        .Where(kvp => kvp.Value.PublishSetId == pubSetId)
                        .Select(kvp => kvp.Value));

                    return list;
                }

                /// <summary>
                /// Same filter as the int overload, but it matches on the Guid carried by each
                /// cached SeriesIdentifier.
                /// </summary>
                internal IEnumerable<SeriesIdentifier> GetForPublishSet(Guid pubSetGuid, bool skipCacheTimeoutCheck,
                    DataConnectionInfo exDb)
                {
                    CheckIsValidCachedIdentifiers(skipCacheTimeoutCheck, exDb);

                    var list = new List<SeriesIdentifier>(_idCache
                        .Where(kvp => kvp.Value.PublishSetGuid == pubSetGuid)
                        .Select(kvp => kvp.Value));

                    return list;
                }
            }

            #endregion
        }

        #region Model

        /// <summary>
        /// Resolves (seriesId, modelId) pairs. Its load resolves every row's series through the
        /// Series cache.
        /// </summary>
        private static class Model
        {
            /// <summary>
            /// One Factory per process, created on first access like the other caches.
            /// </summary>
            private static readonly Lazy<Factory> _lazyFactory = new Lazy<Factory>(() => new Factory());
            private static Factory factoryCache => _lazyFactory.Value;

            internal static IEnumerable<ModelIdentifier> GetAll(string seriesId, bool skipCacheTimeoutCheck = false,
                DataConnectionInfo exDb = null)
            {
                return factoryCache.GetAllForSeries(seriesId, skipCacheTimeoutCheck, exDb);
            }

            public static ModelIdentifier FromCache(string seriesId, string modelId, bool skipCacheTimeoutCheck,
                DataConnectionInfo exDb = null)
            {
                return factoryCache.Get(seriesId, modelId, skipCacheTimeoutCheck, exDb);
            }

            private static bool isInitialized => _lazyFactory.IsValueCreated;

            public static void MarkForReset()
            {
                if (isInitialized)
                    factoryCache.MarkForReset();
            }

            private sealed class Factory : FactoryCacheBase
            {
                /// <summary>
                /// Keyed by "seriesId:modelId" without case. It is the only model dictionary, so
                /// listing the models of a series scans every entry.
                /// </summary>
                private CaseInsensitiveDictionary<ModelIdentifier>
                    _seriesModelCache; //IMPORTANT: mutation of this dictionary must occur while _syncObject is locked

                protected override bool IsNullCache() => _seriesModelCache == null;

                protected internal override void Clear()
                {
                    lock (_syncObject)
                    {
                        _seriesModelCache = null;
                    }
                }

                /// <summary>
                /// Same double-checked load and swap-at-end pattern as the series cache. Here this
                /// factory's lock is held while the Series and PublishSet locks are taken, so a
                /// maintainer must not make those loads call back into the model cache.
                /// </summary>
                protected override void LoadIdentifiers(DataConnectionInfo exDb = null)
                {
                    lock (_syncObject)
                    {
                        DateTime lastPublishDate = getPublishSetDependencyDate();
                        if (_lastPublishDate == lastPublishDate && !IsNullCache()) return;

                        // Filled locally and assigned after the query, as in the series cache.
                        var seriesModelCache = new CaseInsensitiveDictionary<ModelIdentifier>();

                        Log.WriteDiagIf(Log.DiagLevelType.Applic, "Begin Load identifiers: Model");

                        using (DataCommand command =
                            new DataCommand("SELECT DISTINCT [SeriesID], [ModelID] FROM [dbo].[CT_Model]",
                                CommandType.Text))
                        {
                            if (exDb != null)
                            {
                                command.Credentials = exDb.DatabaseCredentials;
                                command.CommandTimeout = exDb.CommandTimeout;
                            }

                            using (var reader = Renlerio.Common.DataAccess.Data.GetDataReader(command))
                            {
                                while (reader.Read())
                                {
                                    string seriesId = reader.GetString(0);
                                    string modelId = reader.GetString(1);

                                    // Passing true reaches Series.LoadIdentifiers, which returns
                                    // at once when the series cache is current; otherwise it loads
                                    // it, and possibly the publish sets, now. An unknown series id
                                    // gives SeriesIdentifier.Unspecified, and the model is still
                                    // cached.
                                    SeriesIdentifier series =
                                        IdentifiersUtil.Series.FromCache(seriesId, true, exDb); //use the cache already loaded

                                    ModelIdentifier model = new ModelIdentifier(series, modelId);
                                    // Add throws on a key already present, ignoring case. The
                                    // throw aborts the load and keeps the previous dictionary and
                                    // date.
                                    seriesModelCache.Add(getModelCacheKey(seriesId, modelId), model);
                                }
                            }
                        }

                        Log.WriteDiagIf(Log.DiagLevelType.Applic, "End Load identifiers: Model");
                        _seriesModelCache = seriesModelCache;
                        _lastPublishDate = lastPublishDate;
                    }
                }

                /// <summary>
                /// Plain concatenation: ("S1", "M2") gives "S1:M2". Lookups and loads both use this
                /// method, so the keys always match.
                /// </summary>
                private string getModelCacheKey(string seriesId, string modelId)
                {
                    return seriesId + ":" + modelId;
                }

                /// <summary>
                /// Both ids must be non-empty before the dictionary is read. Otherwise, or on a
                /// miss, the result is ModelIdentifier.Unspecified.
                /// </summary>
                internal ModelIdentifier Get(string seriesId, string modelId, bool skipCacheTimeoutCheck, DataConnectionInfo exDb)
                {
                    CheckIsValidCachedIdentifiers(skipCacheTimeoutCheck, exDb);

                    ModelIdentifier id = null;
                    if (!string.IsNullOrEmpty(seriesId) && !string.IsNullOrEmpty(modelId))
                    {
                        string cacheKey = getModelCacheKey(seriesId, modelId);
                        _seriesModelCache.TryGetValue(cacheKey, out id);
                    }

                    if (null == id)
                    {
                        id = ModelIdentifier.Unspecified;
                        // Example: seriesId null and modelId "M2" log as "[NULL]:M2".
                        string cacheKey = getModelCacheKey(getNullOrEmptyReplacement(seriesId), getNullOrEmptyReplacement(modelId));
                        Log.WriteDiagIf(Log.DiagLevelType.Applic, () => $"Unresolved model identifier: {cacheKey}", "IdentifiersUtil - Get identifier error.");
                    }

                    return id;
                }

                /// <summary>
                /// Scans all cached models and keeps those whose SeriesId matches through
                /// IsEqualTo. A null or unknown seriesId gives an empty list, not Unspecified.
                /// </summary>
                internal IEnumerable<ModelIdentifier> GetAllForSeries(string seriesId, bool skipCacheTimeoutCheck, 
                    DataConnectionInfo exDb)
                {
                    CheckIsValidCachedIdentifiers(skipCacheTimeoutCheck, exDb);

                    var list = new List<ModelIdentifier>(_seriesModelCache
                        .Where(kvp => kvp.Value.SeriesId.IsEqualTo(seriesId))
                        .Select(kvp => kvp.Value));

                    return list;
                }
            }
        }

        #endregion

        #region PublishSet

        /// <summary>
        /// Resolves publish sets by id, Guid or name. It is the base of the chain, and its load
        /// calls no other cache.
        /// </summary>
        private static class PublishSet
        {
            private static readonly Lazy<Factory> _lazyFactory = new Lazy<Factory>(() => new Factory());
            private static Factory factoryCache => _lazyFactory.Value;

            public static IPublishSetIdentifier FromCache(int publishSetId, bool skipCacheTimeoutCheck,
                DataConnectionInfo exDb = null)
            {
                return factoryCache.Get(publishSetId, skipCacheTimeoutCheck, exDb);
            }

            public static IPublishSetIdentifier FromCache(Guid publishSetGuid, bool skipCacheTimeoutCheck,
                DataConnectionInfo exDb = null)
            {
                return factoryCache.Get(publishSetGuid, skipCacheTimeoutCheck, exDb);
            }

            public static IPublishSetIdentifier FromCache(string name, bool skipCacheTimeoutCheck,
                DataConnectionInfo exDb = null)
            {
                return factoryCache.Get(name, skipCacheTimeoutCheck, exDb);
            }

            internal static IEnumerable<IPublishSetIdentifier> GetAllPublishSets(bool skipCacheTimeoutCheck,
                DataConnectionInfo exDb = null)
            {
                return factoryCache.GetAllPublishSets_Impl(skipCacheTimeoutCheck, exDb);
            }

            private static bool isInitialized => _lazyFactory.IsValueCreated;

            public static void MarkForReset()
            {
                if (isInitialized)
                    factoryCache.MarkForReset();
            }

            private sealed class Factory : FactoryCacheBase
            {
                /// <summary>
                /// Keyed by publish set id. Unlike the series and model caches, it does not go
                /// through a string key.
                /// </summary>
                private Dictionary<int,IPublishSetIdentifier>
                    _idCache; //IMPORTANT: mutation of this dictionary must occur while _syncObject is locked

                private Dictionary<Guid, IPublishSetIdentifier>
                    _guidCache; //IMPORTANT: mutation of this dictionary must occur while _syncObject is locked

                /// <summary>
                /// Keyed by name, ignoring case, so "Main" and "MAIN" find the same set.
                /// </summary>
                private CaseInsensitiveDictionary<IPublishSetIdentifier>
                    _nameCache; //IMPORTANT: mutation of this dictionary must occur while _syncObject is locked

                protected override bool IsNullCache() => _idCache == null || _guidCache == null || _nameCache == null;

                protected internal override void Clear()
                {
                    lock (_syncObject)
                    {
                        _idCache = null;
                        _guidCache = null;
                        _nameCache = null;
                    }
                }
                /// <summary>
                /// Same double-checked load and swap pattern, but rows come from _dataService
                /// rather than inline SQL. exDb is passed through to it.
                /// </summary>
                protected override void LoadIdentifiers(DataConnectionInfo exDb = null)
                {
                    lock (_syncObject)
                    {
                        DateTime lastPublishDate = getPublishSetDependencyDate();
                        if (_lastPublishDate == lastPublishDate && !IsNullCache()) return;

                        // Filled locally and assigned after the load, as in the series cache.
                        var idCache = new Dictionary<int, IPublishSetIdentifier>();
                        var guidCache = new Dictionary<Guid, IPublishSetIdentifier>();
                        var nameCache = new CaseInsensitiveDictionary<IPublishSetIdentifier>();

                        Log.WriteDiagIf(Log.DiagLevelType.Applic, "Begin Load identifiers: PublishSet");

                        foreach (var dto in _dataService.GetIdentifiers(exDb))
                        {
                            PublishSetIdentifier publishSetIdentifier = new PublishSetIdentifier(dto.PublishSetId, dto.PublishSetGuid, dto.PublishSetName);
                            // Each id, Guid and name must be unique. Add throws on a repeat, which
                            // stops the load and leaves the previous caches in place until the
                            // next retry.
                            idCache.Add(dto.PublishSetId, publishSetIdentifier);
                            guidCache.Add(dto.PublishSetGuid, publishSetIdentifier);
                            nameCache.Add(dto.PublishSetName, publishSetIdentifier);
                        }

                        Log.WriteDiagIf(Log.DiagLevelType.Applic, "End Load identifiers: PublishSet");
                        _idCache = idCache;
                        _guidCache = guidCache;
                        _nameCache = nameCache;
                        _lastPublishDate = lastPublishDate;
                    }
                }

                /// <summary>
                /// Any int is looked up directly; a miss gives PublishSetIdentifier.Unspecified and
                /// a log line.
                /// </summary>
                internal IPublishSetIdentifier Get(int publishSetId, bool skipCacheTimeoutCheck, DataConnectionInfo exDb)
                {
                    CheckIsValidCachedIdentifiers(skipCacheTimeoutCheck, exDb);

                    if (!_idCache.TryGetValue(publishSetId, out IPublishSetIdentifier value))
                    {
                        value = PublishSetIdentifier.Unspecified;
                        Log.WriteDiagIf(Log.DiagLevelType.Applic, () => String.Format("Unresolved publish set identifier: {0}", publishSetId),
                            "IdentifiersUtil - Get identifier error.");
                    }

                    return value;
                }

                internal IPublishSetIdentifier Get(Guid publishSetGuid, bool skipCacheTimeoutCheck, DataConnectionInfo exDb)
                {
                    CheckIsValidCachedIdentifiers(skipCacheTimeoutCheck, exDb);

                    IPublishSetIdentifier value = null;
                    // An empty Guid skips the lookup and falls through to Unspecified.
                    if (!publishSetGuid.IsEmpty())
                        _guidCache.TryGetValue(publishSetGuid, out value);

                    if (null == value)
                    {
                        value = PublishSetIdentifier.Unspecified;
                        Log.WriteDiagIf(Log.DiagLevelType.Applic, () => String.Format("Unresolved publish set identifier: {0}", publishSetGuid),
                            "IdentifiersUtil - Get identifier error.");
                    }

                    return value;
                }

                internal IPublishSetIdentifier Get(string name, bool skipCacheTimeoutCheck, DataConnectionInfo exDb)
                {
                    CheckIsValidCachedIdentifiers(skipCacheTimeoutCheck, exDb);

                    IPublishSetIdentifier value = null;
                    // A null or empty name skips the lookup, and the log shows "[NULL]" or
                    // "[EMPTY]".
                    if (!string.IsNullOrEmpty(name))
                        _nameCache.TryGetValue(name, out value);

                    if (null == value)
                    {
                        value = PublishSetIdentifier.Unspecified;
                        Log.WriteDiagIf(Log.DiagLevelType.Applic, () => String.Format("Unresolved publish set identifier: {0}", getNullOrEmptyReplacement(name)),
                            "IdentifiersUtil - Get identifier error.");
                    }

                    return value;
                }

                /// <summary>
                /// Copies the values into a new list, so callers get a snapshot that a later reload
                /// will not change. Dictionary order applies, so no sort order should be assumed.
                /// </summary>
                internal IEnumerable<IPublishSetIdentifier> GetAllPublishSets_Impl(bool skipCacheTimeoutCheck, DataConnectionInfo exDb)
                {
                    CheckIsValidCachedIdentifiers(skipCacheTimeoutCheck, exDb);

                    var result = new List<IPublishSetIdentifier>(_idCache.Values);
                    return result;
                }
            }
        }

        #endregion

        /// <summary>
        /// With ignoreException a failed lookup (no database, bad id) gives ModelIdentifier.Unspecified
        /// instead of throwing; connectInfo is the database to read when exDb is not given.
        /// </summary>
        public static ModelIdentifier GetModelFromCache(string seriesId, string modelId, bool skipCacheTimeoutCheck = false, DataConnectionInfo exDb = null, bool ignoreException = false, DataConnectionInfo connectInfo = null)
        {
            // The exception filter catches only when ignoreException is true. With false, any load
            // or lookup failure propagates unchanged.
            try
            {
                return Model.FromCache(seriesId, modelId, skipCacheTimeoutCheck, exDb ?? connectInfo);
            }
            catch (Exception) when (ignoreException)
            {
                return ModelIdentifier.Unspecified;
            }
        }

        /// <summary>
        /// seriesId.SeriesId is read without a null check, so a null SeriesIdentifier throws
        /// NullReferenceException before any lookup. This overload has no ignoreException path.
        /// </summary>
        public static ModelIdentifier GetModelFromCache(SeriesIdentifier seriesId, string modelId, bool skipCacheTimeoutCheck = false, DataConnectionInfo exDb = null, bool noCache = false)
        {
            // noCache reloads the model identifiers before the lookup.
            if (noCache) Model.MarkForReset();
            return Model.FromCache(seriesId.SeriesId, modelId, skipCacheTimeoutCheck, exDb);
        }

        /// <summary>
        /// Returns a fresh list that may be empty; it never returns Unspecified.
        /// </summary>
        public static IEnumerable<ModelIdentifier> GetAllModelsFromCache(string seriesId, bool skipCacheTimeoutCheck = false, DataConnectionInfo exDb = null)
        {
            return Model.GetAll(seriesId, skipCacheTimeoutCheck, exDb);
        }

        /// <summary>
        /// Throws NullReferenceException when seriesId is null, as the SeriesId property is read
        /// before the lookup.
        /// </summary>
        public static IEnumerable<ModelIdentifier> GetAllModelsFromCache(SeriesIdentifier seriesId, bool skipCacheTimeoutCheck = false, DataConnectionInfo exDb = null)
        {
            return Model.GetAll(seriesId.SeriesId, skipCacheTimeoutCheck, exDb);
        }

        /// <summary>
        /// The int, Guid and name overloads below all share one PublishSet factory and one load.
        /// </summary>
        public static IPublishSetIdentifier GetPublishSetFromCache(int publishSetId, bool skipCacheTimeoutCheck = false, DataConnectionInfo exDb = null)
        {
            return PublishSet.FromCache(publishSetId, skipCacheTimeoutCheck, exDb);
        }

        public static IPublishSetIdentifier GetPublishSetFromCache(Guid publishSetGuid, bool skipCacheTimeoutCheck = false, DataConnectionInfo exDb = null)
        {
            return PublishSet.FromCache(publishSetGuid, skipCacheTimeoutCheck, exDb);
        }

        public static IPublishSetIdentifier GetPublishSetFromCache(string name, bool skipCacheTimeoutCheck = false, DataConnectionInfo exDb = null)
        {
            return PublishSet.FromCache(name, skipCacheTimeoutCheck, exDb);
        }

        /// <summary>
        /// The list comes straight from the cache's id dictionary, so it holds every publish set
        /// the data service returned in the last load.
        /// </summary>
        public static IEnumerable<IPublishSetIdentifier> GetAllPublishSetsFromCache(bool skipCacheTimeoutCheck = false, DataConnectionInfo exDb = null)
        {
            return PublishSet.GetAllPublishSets(skipCacheTimeoutCheck, exDb);
        }

        /// <summary>
        /// Resolves through the "guid:seriesId" dictionary; an empty Guid or series id gives
        /// SeriesIdentifier.Unspecified.
        /// </summary>
        public static SeriesIdentifier GetSeriesFromCache(Guid publishSetGuid, string seriesId, bool skipCacheTimeoutCheck = false, DataConnectionInfo exDb = null)
        {
            return Series.FromCache(publishSetGuid, seriesId, skipCacheTimeoutCheck, exDb);
        }

        /// <summary>
        /// Resolves through the "id:seriesId" dictionary, so the publish set is chosen by the
        /// caller rather than by the first row read.
        /// </summary>
        public static SeriesIdentifier GetSeriesFromCache(int publishSetId, string seriesId, bool skipCacheTimeoutCheck = false, DataConnectionInfo exDb = null)
        {
            return Series.FromCache(publishSetId, seriesId, skipCacheTimeoutCheck, exDb);
        }

        /// <summary>
        /// With ignoreException a failed lookup (no database, bad id) gives SeriesIdentifier.Unspecified
        /// instead of throwing; connectInfo is the database to read when exDb is not given.
        /// </summary>
        public static SeriesIdentifier GetSeriesFromCache(this string seriesId, bool skipCacheTimeoutCheck = false, DataConnectionInfo exDb = null, bool noCache = false, bool ignoreException = false, DataConnectionInfo connectInfo = null)
        {
            // noCache reloads the series identifiers before the lookup.
            if (noCache) Series.MarkForReset();
            // The reset comes before the try, so a forced reload happens even when ignoreException
            // later swallows a failure. Example: with noCache true and the database unreachable
            // while ignoreException is true, the caller gets Unspecified and the cache stays stale
            // for the next call.
            try
            {
                return Series.FromCache(seriesId, skipCacheTimeoutCheck, exDb ?? connectInfo);
            }
            catch (Exception) when (ignoreException)
            {
                return SeriesIdentifier.Unspecified;
            }
        }

        /// <summary>
        /// Uses the publish set's integer id, so it goes through the "id:seriesId" dictionary; a
        /// null pubSet throws NullReferenceException.
        /// </summary>
        public static SeriesIdentifier GetSeriesFromCache(PublishSetIdentifier pubSet, string seriesId, bool skipCacheTimeoutCheck = false, DataConnectionInfo exDb = null)
        {
            return Series.FromCache(pubSet.PublishSetId, seriesId, skipCacheTimeoutCheck, exDb);
        }

        /// <summary>
        /// Built from the first-row-wins series dictionary, so a series id shared with another
        /// publish set may be missing here even though GetSeriesFromCache with this Guid finds it.
        /// </summary>
        public static IEnumerable<SeriesIdentifier> GetAllSeriesFromCache(Guid publishSetGuid, bool skipCacheTimeoutCheck = false, DataConnectionInfo exDb = null)
        {
            return Series.GetAllForPublishSet(publishSetGuid, skipCacheTimeoutCheck, exDb);
        }

        /// <summary>
        /// Same filter by integer id; the list is a new copy on each call.
        /// </summary>
        public static IEnumerable<SeriesIdentifier> GetAllSeriesFromCache(int publishSetId, bool skipCacheTimeoutCheck = false, DataConnectionInfo exDb = null)
        {
            return Series.GetAllForPublishSet(publishSetId, skipCacheTimeoutCheck, exDb);
        }
    }
}
