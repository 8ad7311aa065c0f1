/*
 * Keeps process-wide memo tables for creating AX items, color, style and size dimensions,
 * variants, combinations, product configurations and config masters, so each creation runs once
 * per key while its task stays cached. It also caches BOM versions and route ids per assembly key.
 * For each creation kind, a Cache...CreationTaskAsync method locks its map and either returns the
 * task already stored for the key or starts the delegate with Task.Run and stores it. The matching
 * CacheContains... method builds the same key and blocks on that task's result. BOM and route
 * lookups use dictionaries guarded by separate lock objects, where the first value added for a key
 * is kept.
 */
#region NameSpaces

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using Renlerio.Core.Utility.Collections;
using Renlerio.MSAx.Core.Entities;

#endregion

namespace Renlerio.MSAx.Core
{
    public static class AxCache
    {
        #region Cache Read & Write

        #region Tasks

        /// <summary>
        /// Each task map holds one Task&lt;bool&gt; per key. The map object itself is the lock
        /// target used by its creation method, by CacheContains and by ClearCache, so a
        /// check-and-add never interleaves with a clear.
        /// </summary>
        private static readonly ConcurrentDictionary<string, Task<bool>> _itemTasks = new ConcurrentDictionary<string, Task<bool>>();
        private static readonly ConcurrentDictionary<string, Task<bool>> _colorsTasks = new ConcurrentDictionary<string, Task<bool>>();
        private static readonly ConcurrentDictionary<string, Task<bool>> _stylesTasks = new ConcurrentDictionary<string, Task<bool>>();
        private static readonly ConcurrentDictionary<string, Task<bool>> _sizesTasks = new ConcurrentDictionary<string, Task<bool>>();
        private static readonly ConcurrentDictionary<string, Task<bool>> _variantsTasks = new ConcurrentDictionary<string, Task<bool>>();
        private static readonly ConcurrentDictionary<string, Task<bool>> _combinationTasks = new ConcurrentDictionary<string, Task<bool>>();
        private static readonly ConcurrentDictionary<string, Task<bool>> _configMastersTasks = new ConcurrentDictionary<string, Task<bool>>();

        /// <summary>
        /// Contains product configuration (combination) validation results
        /// </summary>
        private static readonly ConcurrentDictionary<string, Task<bool>> _productConfigurationTasks = new ConcurrentDictionary<string, Task<bool>>();

        #endregion Tasks

        /// <summary>
        /// Keys compare ignoring case under invariant culture rules, so "abc" and "ABC" share one
        /// entry; ClearCache empties it along with the other maps.
        /// </summary>
        public static Dictionary<string, string> HcmWorkerIds { get; } = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);

        #region Read, Write

        /// <summary>
        /// Settable only inside this assembly; ClearCache leaves it untouched.
        /// </summary>
        public static int ConfigDimensionTableId { get; internal set; }

        /// <summary>
        /// Joins each part's ToString with "|", so Key("A100", true) gives "A100|True", and a null
        /// or empty middle part leaves an empty slot, as in Key("A", null, "C") giving "A||C".
        /// </summary>
        public static string Key(params object[] keys) => string.Join("|", keys);

        internal static bool CacheContainsProductConfiguration(string itemId, string configId, string company) //Combination
        {
            // Same part order as CacheProductConfigurationCreationTaskAsync, so both address one
            // entry.
            string key = Key(itemId, configId, company);

            return CacheContains(_productConfigurationTasks, key);
        }

        /// <summary>
        /// Returns false when no task is stored; otherwise it blocks the caller until the stored
        /// task finishes and returns its value, so a task that completed with false also reads as
        /// false. If the task faulted or was cancelled, Result throws AggregateException and the
        /// entry is dropped, letting a later creation call start a fresh task.
        /// </summary>
        private static bool CacheContains(ConcurrentDictionary<string, Task<bool>> tasks, string key)
        {
            // The lookup and the removal of a faulted task each take the same lock as the
            // creation method; the wait for a running task happens outside it.
            Task<bool> cacheTask;
            lock (tasks)
                if (!tasks.TryGetValue(key, out cacheTask))
                    return false;

            try
            {
                // Waits synchronously while the task is still running; a finished task returns at
                // once.
                return cacheTask.Result;
            }
            catch (AggregateException)
            {
                // Removes the entry only if the map still holds this same task instance, so a
                // newer task stored after ClearCache and a new creation call is not discarded.
                lock (tasks)
                    if (tasks.TryGetValue(key, out Task<bool> currentTask) && currentTask == cacheTask)
                        tasks.TryRemove(key, out Task<bool> _);
            }
            // Reached only after a faulted or cancelled task; the failure itself is not rethrown
            // to the caller.
            return false;
        }

        /// <summary>
        /// Callers racing on the same item, config and company all receive one shared task. The
        /// lock makes the lookup and the store a single step, and the delegate runs on a pool
        /// thread, not under this lock.
        /// </summary>
        internal static Task<bool> CacheProductConfigurationCreationTaskAsync(string itemId, string configId, string company, Func<bool> createCombination)
        {
            string key = Key(itemId, configId, company);

            lock (_productConfigurationTasks)
            {
                if (_productConfigurationTasks.TryGetValue(key, out Task<bool> cacheTask))
                    return cacheTask;

                // A task that ends with false stays stored, so later calls get that same finished
                // task back instead of rerunning the delegate; only a faulted or cancelled task is
                // removed, and only by CacheContains.
                return _productConfigurationTasks[key] = Task.Run(createCombination);
            }
        }

        #region Item

        internal static bool CacheContainsItem(string itemId, bool isAssembly)
        {
            // The bool renders as True or False, so item "A100" gives "A100|True" as an assembly
            // and "A100|False" otherwise, and the two forms are separate entries.
            string key = Key(itemId, isAssembly);

            return CacheContains(_itemTasks, key);
        }

        internal static Task<bool> CacheItemCreationTaskAsync(string itemId, bool isAssembly, Func<bool> createAxItem)
        {
            string key = Key(itemId, isAssembly);

            lock (_itemTasks)
            {
                if (_itemTasks.TryGetValue(key, out Task<bool> cacheTask))
                    return cacheTask;

                return _itemTasks[key] = Task.Run(createAxItem);
            }
        }

        #endregion Item

        #region Color

        internal static bool CacheContainsColor(string itemId, string color, string company)
        {
            // The key is item|color|company, for example "A100|RED|C01", and must keep the same
            // part order as CacheColorCreationTaskAsync.
            string key = Key(itemId, color, company);

            return CacheContains(_colorsTasks, key);
        }

        internal static Task<bool> CacheColorCreationTaskAsync(string itemId, string color, string company, Func<bool> createColorDimension)
        {
            string key = Key(itemId, color, company);

            lock (_colorsTasks)
            {
                if (_colorsTasks.TryGetValue(key, out Task<bool> cacheTask))
                    return cacheTask;

                return _colorsTasks[key] = Task.Run(createColorDimension);
            }
        }

        #endregion Color

        #region Style

        internal static bool CacheContainsStyle(string itemId, string style, string company)
        {
            string key = Key(itemId, style, company);

            return CacheContains(_stylesTasks, key);
        }

        internal static Task<bool> CacheStyleCreationTaskAsync(string itemId, string style, string company, Func<bool> createStyle)
        {
            string key = Key(itemId, style, company);

            lock (_stylesTasks)
            {
                if (_stylesTasks.TryGetValue(key, out Task<bool> cacheTask))
                    return cacheTask;

                return _stylesTasks[key] = Task.Run(createStyle);
            }
        }

        #endregion Style

        #region Size

        /// <summary>
        /// Builds item|size|company. CacheSizeCreationTaskAsync puts its second argument in the
        /// same middle slot, so the value passed there is what this lookup matches.
        /// </summary>
        internal static bool CacheContainSize(string itemId, string size, string company)
        {
            string key = Key(itemId, size, company);

            return CacheContains(_sizesTasks, key);
        }

        internal static Task<bool> CacheSizeCreationTaskAsync(string itemId, string color, string company, Func<bool> createSizeDimension)
        {
            string key = Key(itemId, color, company);

            lock (_sizesTasks)
            {
                if (_sizesTasks.TryGetValue(key, out Task<bool> cacheTask))
                    return cacheTask;

                return _sizesTasks[key] = Task.Run(createSizeDimension);
            }
        }

        #endregion Size

        #region Variant

        internal static bool CacheContainsVariant(string itemId, string variant, string company)
        {
            string key = Key(itemId, variant, company);
            return CacheContains(_variantsTasks, key);
        }

        internal static Task<bool> CacheVariantCreationTaskAsync(string itemId, string variant, string company, Func<bool> createVariant)
        {
            string key = Key(itemId, variant, company);

            lock (_variantsTasks)
            {
                if (_variantsTasks.TryGetValue(key, out Task<bool> cacheTask))
                    return cacheTask;

                return _variantsTasks[key] = Task.Run(createVariant);
            }
        }

        #endregion Variant

        #region Combination

        internal static bool CacheContainsCombination(string itemId, string config, string color, string size, string style, string company)
        {
            // Six-part key in the order item, config, color, size, style, company. An empty
            // dimension leaves an empty slot, for example "A100|CFG1|RED||S1|C01" when size is
            // empty.
            string key = Key(itemId, config, color, size, style, company);

            return CacheContains(_combinationTasks, key);
        }

        internal static Task<bool> CacheCombinationCreationTaskAsync(string itemId, string config, string color, string size, string style, string company, Func<bool> createCombination)
        {
            string key = Key(itemId, config, color, size, style, company);

            lock (_combinationTasks)
            {
                if (_combinationTasks.TryGetValue(key, out Task<bool> cacheTask))
                    return cacheTask;

                return _combinationTasks[key] = Task.Run(createCombination);
            }
        }

        #endregion Combination

        #region ConfigMaster

        internal static bool CacheContainsConfigMaster(string configId)
        {
            // Uses the config id itself as the key rather than Key(); for a single string the two
            // give the same text.
            return CacheContains(_configMastersTasks, configId);
        }

        /// <summary>
        /// Same check-and-add pattern as the other creation methods, but the task is stored under
        /// the config id alone.
        /// </summary>
        internal static Task<bool> CacheApplyGeneratedConfigIdTaskAsync(string configId, Func<bool> applyGeneratedConfigId)
        {
            lock (_configMastersTasks)
            {
                if (_configMastersTasks.TryGetValue(configId, out Task<bool> cacheTask))
                    return cacheTask;

                return _configMastersTasks[configId] = Task.Run(applyGeneratedConfigId);
            }
        }

        #endregion ConfigMaster

        #endregion Read

        #region Bom Version

        /// <summary>
        /// Each BOM and route dictionary has its own lock object, so reads and writes on one do not
        /// block the others.
        /// </summary>
        private static readonly object _syncDimensionBasedBom = new object();
        private static readonly object _syncXmlBasedBom = new object();

        /// <summary>
        /// Entries are stored under the prefixed key built from DimensionsBasedCacheKey or
        /// XmlBasedCacheKey, not under the raw assembly key.
        /// </summary>
        private static readonly CaseInsensitiveDictionary<BomVersionInfo> _dimensionBasedBom = new CaseInsensitiveDictionary<BomVersionInfo>();
        private static readonly CaseInsensitiveDictionary<BomVersionInfo> _xmlBasedBom = new CaseInsensitiveDictionary<BomVersionInfo>();

        public static BomVersionInfo GetDimensionBasedBom(string assemblyKey)
        {
            // For example, assembly key "ASM1" becomes "DimensionBased|ASM1"; AddDimensionBasedBom
            // must build the same text for a lookup to hit.
            string cacheKey = string.Format(DimensionsBasedCacheKey, assemblyKey);

            lock (_syncDimensionBasedBom)
            {
                _dimensionBasedBom.TryGetValue(cacheKey, out BomVersionInfo bomVersionInfo);

                return bomVersionInfo;
            }
        }

        public static void AddDimensionBasedBom(string assemblyKey, BomVersionInfo bomVersionInfo)
        {
            lock (_syncDimensionBasedBom)
            {
                string cacheKey = string.Format(DimensionsBasedCacheKey, assemblyKey);

                // The first value wins: a later add for the same key is ignored rather than
                // replacing the entry or throwing.
                if (!_dimensionBasedBom.ContainsKey(cacheKey))
                    _dimensionBasedBom.Add(cacheKey, bomVersionInfo);
            }
        }

        public static BomVersionInfo GetXmlBasedBom(string assemblyKey)
        {
            string cacheKey = string.Format(XmlBasedCacheKey, assemblyKey);

            lock (_syncXmlBasedBom)
            {
                _xmlBasedBom.TryGetValue(cacheKey, out BomVersionInfo bomVersionInfo);

                return bomVersionInfo;
            }
        }

        public static void AddXmlBasedBom(string assemblyKey, BomVersionInfo bomVersionInfo)
        {
            lock (_syncXmlBasedBom)
            {
                string cacheKey = string.Format(XmlBasedCacheKey, assemblyKey);

                if (!_xmlBasedBom.ContainsKey(cacheKey))
                    _xmlBasedBom.Add(cacheKey, bomVersionInfo);
            }
        }

        /// <summary>
        /// Format strings for string.Format, with the assembly key as {0}; both the BOM and the
        /// route caches use them.
        /// </summary>
        public const string DimensionsBasedCacheKey = "DimensionBased|{0}";
        public const string XmlBasedCacheKey = "XmlBased|{0}";

        #endregion Bom Version

        #region Route

        private static readonly object _syncDimensionBasedRoute = new object();
        private static readonly object _syncXmlBasedRoute = new object();

        private static readonly CaseInsensitiveDictionary<string> _dimensionBasedRoute = new CaseInsensitiveDictionary<string>();
        private static readonly CaseInsensitiveDictionary<string> _xmlBasedRoute = new CaseInsensitiveDictionary<string>();

        public static string GetDimensionBasedRoute(string assemblyKey)
        {
            // Same key scheme as the dimension-based BOM, but the route map is separate, so one
            // assembly key can hold both a BOM and a route id.
            string cacheKey = string.Format(DimensionsBasedCacheKey, assemblyKey);

            lock (_syncDimensionBasedRoute)
            {
                _dimensionBasedRoute.TryGetValue(cacheKey, out string routeId);

                return routeId;
            }
        }

        public static void AddDimensionBasedRoute(string assemblyKey, string routeId)
        {
            lock (_syncDimensionBasedRoute)
            {
                string cacheKey = string.Format(DimensionsBasedCacheKey, assemblyKey);

                // As with BOMs, the first route id stored for a key is kept and later ones are
                // ignored.
                if (!_dimensionBasedRoute.ContainsKey(cacheKey))
                    _dimensionBasedRoute.Add(cacheKey, routeId);
            }
        }

        public static string GetXmlBasedRoute(string assemblyKey)
        {
            string cacheKey = string.Format(XmlBasedCacheKey, assemblyKey);

            lock (_syncXmlBasedRoute)
            {
                _xmlBasedRoute.TryGetValue(cacheKey, out string routeId);

                return routeId;
            }
        }

        public static void AddXmlBasedRoute(string assemblyKey, string routeId)
        {
            lock (_syncXmlBasedRoute)
            {
                string cacheKey = string.Format(XmlBasedCacheKey, assemblyKey);

                if (!_xmlBasedRoute.ContainsKey(cacheKey))
                    _xmlBasedRoute.Add(cacheKey, routeId);
            }
        }

        #endregion Route

        #endregion Cache Read & Write

        /// <summary>
        /// Empties every task map under its own lock, then the worker id map and the four BOM and
        /// route maps under theirs. Each map is cleared on its own, not all at once, and tasks
        /// already running are not stopped; callers holding them still get results, but
        /// CacheContains no longer finds them.
        /// </summary>
        public static void ClearCache()
        {
            lock (_itemTasks) { _itemTasks.Clear(); }
            lock (_colorsTasks) _colorsTasks.Clear();
            lock (_productConfigurationTasks) { _productConfigurationTasks.Clear(); }
            lock (_configMastersTasks) { _configMastersTasks.Clear(); }
            lock (_stylesTasks) { _stylesTasks.Clear(); }
            lock (_sizesTasks) { _sizesTasks.Clear(); }
            lock (_variantsTasks) { _variantsTasks.Clear(); }
            lock (_combinationTasks) { _combinationTasks.Clear(); }

            HcmWorkerIds.Clear();

            lock (_syncDimensionBasedBom) { _dimensionBasedBom.Clear(); }
            lock (_syncDimensionBasedRoute) { _dimensionBasedRoute.Clear(); }

            lock (_syncXmlBasedBom) { _xmlBasedBom.Clear(); }
            lock (_syncXmlBasedRoute) { _xmlBasedRoute.Clear(); }
        }
    }
}
