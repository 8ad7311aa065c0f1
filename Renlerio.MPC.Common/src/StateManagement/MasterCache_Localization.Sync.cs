/*
 * Looks up localization data for one publish set and keeps each result in the process-wide ASP.NET
 * cache, so repeated lookups for the same arguments skip the LocalizationHelper. Every lookup
 * follows the same path: build a key from the prefix, the master publish-set key and the
 * arguments, then read the cache. On a miss it takes the instance lock, reads again, asks the
 * helper and adds the value with a dependency on the publish set's config file. The identifier
 * must be assigned before any lookup, because every key and every helper call uses it. The removal
 * callbacks only write to the log.
 */
using Renlerio.Common;
using Renlerio.Common.Configuration;
using Renlerio.Common.Utility;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.MPC.Common.Integration;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Web;
using System.Web.Caching;
using static System.Web.Caching.Cache;

namespace Renlerio.MPC.Common.StateManagement
{
    /// <summary>
    /// Manages the localization info for a master publish set that is cached on a server.
    /// </summary>
    internal sealed class MasterCache_LocalizationSyncObj : IMasterSyncObj<IPublishSetIdentifier>
    {
        /// <summary>
        /// Leading part of every key this class builds, keeping its entries apart from other kinds
        /// of master cache entries in the shared HttpRuntime.Cache.
        /// </summary>
        private const string CacheKeyPrefix = "MASTERLOC:";

        /// <summary>
        /// One lock per instance serializes every cache miss, so for a given publish set at most
        /// one helper lookup runs at a time, whatever the key.
        /// </summary>
        private readonly object _syncObj = new object();

        /// <summary>
        /// Set by AssignIdentifier and read without locking by every lookup and callback, so it
        /// must be assigned before the first lookup.
        /// </summary>
        private IPublishSetIdentifier _pubIdentifier;

        /// <summary>
        /// Held weakly so the garbage collector may reclaim the helper between misses; locHelper
        /// builds a new one when that happens.
        /// </summary>
        private WeakReference _locHelperRef;

        public void AssignIdentifier(IPublishSetIdentifier identifier)
        {
            _pubIdentifier = identifier;
        }

        /// <summary>
        /// Returns a live LocalizationHelper, creating one when none exists yet or the previous one
        /// was collected. Every use in this class is inside the _syncObj lock, so these
        /// check-and-replace steps never run on two threads at once.
        /// </summary>
        private LocalizationHelper locHelper
        {
            get
            {
                if (_locHelperRef == null) _locHelperRef = new WeakReference(new LocalizationHelper());

                // A false IsAlive or a null Target both mean the helper was collected, so a new
                // one is placed in the same WeakReference.
                if (!_locHelperRef.IsAlive || _locHelperRef.Target == null)
                    _locHelperRef.Target = new LocalizationHelper();

                return (LocalizationHelper)_locHelperRef.Target;
            }
        }

        /// <summary>
        /// Returns the localized text of one column of one record, or null when recordId is null or
        /// the helper finds nothing. A null result is not cached, so the same lookup reaches the
        /// helper again on the next call.
        /// </summary>
        internal string GetLocalizedString(object recordId, string columnName, string baseTableName, string langId = null)
        {
            if (recordId == null)
                return null;

            if (string.IsNullOrEmpty(columnName))
                throw new ArgumentNullException(nameof(columnName));

            if (string.IsNullOrEmpty(baseTableName))
                throw new ArgumentNullException(nameof(baseTableName));

            // When no language is given, the name of the publish set's language culture, such as
            // "en-US", is used, so callers that omit langId share cache entries with callers that
            // pass that name.
            if (langId == null)
            {
                langId = LocalizationHelper.GetLanguageCulture(_pubIdentifier, out var _).Name;
            }

            Debug.Assert(langId != null);

            var cache = HttpRuntime.Cache;
            var masterKey = MasterCache.GetMasterPublishSetKey(_pubIdentifier);
            // The parts are joined with no separator: record 12, column "Name", table "Option" and
            // language "en-US" give "MASTERLOC:" + masterKey + "12NameOptionen-US". recordId
            // becomes text through its ToString.
            var cacheKey = CacheKeyPrefix + masterKey + recordId + columnName + baseTableName + langId;
            Func<string> getFromCache = () => cache.Get(cacheKey) as string;
            // Fast path without the lock; an already cached value returns here.
            string result = getFromCache();
            if (result != null)
                return result;

            lock (_syncObj)
            {
                // Read again under the lock because another thread may have filled the entry while
                // this one waited; without this check both threads would call the helper.
                result = getFromCache();
                if (result != null)
                    return result;

                if (WebConfiguratorSettings.LogMasterCacheActivity)
                    Log.Write($"Initializing localization language tables info.\r\nPublish Set: {_pubIdentifier.PublishSetGuid}");

                result = locHelper.GetLocalizedString(_pubIdentifier, recordId, columnName, baseTableName, langId);

                if (result != null)
                {
                    // MasterCache names the dependency file for this publish set, and WebPath
                    // turns that name into a physical path in the site config folder for
                    // CacheDependency to watch.
                    var filePathId = MasterCache.GetCacheFileDependencyName(_pubIdentifier);
                    var globalizationStrings = WebPath.GetPath(WebPathEntry.SiteConfigFolder,
                        filePathId, WebPathType.Physical);

                    // The entry stays until the watched config file changes, at which point the
                    // cache drops it and the callback runs. NotRemovable keeps it from being
                    // dropped under memory pressure, and Cache.Add leaves an existing entry with
                    // the same key in place.
                    cache.Add(cacheKey, result,
                        new CacheDependency(globalizationStrings),
                        NoAbsoluteExpiration,
                        NoSlidingExpiration,
                        CacheItemPriority.NotRemovable,
                        removedLocalizeStringValueFromCacheCallback);
                }

                if (WebConfiguratorSettings.LogMasterCacheActivity)
                    Log.Write($"Localization [{cacheKey}] initialized and added to global cache.\r\nPublish Set: {_pubIdentifier.PublishSetGuid}");
            }

            return result;
        }

        /// <summary>
        /// Removal callback for the enabled-language list. A value of another type is logged every
        /// time, and an expected one only when master cache activity logging is on.
        /// </summary>
        private void removedLocalizeCollectionValueFromCacheCallback(string key, object value, CacheItemRemovedReason reason)
        {
            if (!(value is ICollection loc))
            {
                Log.Write($"Unexpected type removed from cache for key '{key}':{value.GetType().FullName} Reason:{reason}");
            }
            else if (WebConfiguratorSettings.LogMasterCacheActivity)
            {
                Log.Write($"Removing collection '{loc}' from cache.\r\nKey:         {key}\r\nPublish Set: {_pubIdentifier.PublishSetName} ({_pubIdentifier.PublishSetGuid})\r\nReason:      {reason}");
            }
        }

        /// <summary>
        /// Removal callback for string entries, used by GetLocalizedString,
        /// GetUsageLangIdOrParentMatch and GetUserLocalizedString.
        /// </summary>
        private void removedLocalizeStringValueFromCacheCallback(string key, object value, CacheItemRemovedReason reason)
        {
            if (!(value is string loc))
            {
                Log.Write($"Unexpected type removed from cache for key '{key}':{value.GetType().FullName} Reason:{reason}");
            }
            else if (WebConfiguratorSettings.LogMasterCacheActivity)
            {
                Log.Write($"Removing string '{loc}' from cache.\r\nKey:         {key}\r\nPublish Set: {_pubIdentifier.PublishSetName} ({_pubIdentifier.PublishSetGuid})\r\nReason:      {reason}");
            }
        }

        /// <summary>
        /// Removal callback for the boxed bool stored by IsLanguageDisabled.
        /// </summary>
        private void removedLocalizeBooleanValueFromCacheCallback(string key, object value, CacheItemRemovedReason reason)
        {
            if (!(value is bool loc))
            {
                Log.Write($"Unexpected type removed from cache for key '{key}':{value.GetType().FullName} Reason:{reason}");
            }
            else if (WebConfiguratorSettings.LogMasterCacheActivity)
            {
                Log.Write($"Removing boolean '{loc}' from cache.\r\nKey:         {key}\r\nPublish Set: {_pubIdentifier.PublishSetName} ({_pubIdentifier.PublishSetGuid})\r\nReason:      {reason}");
            }
        }

        /// <summary>
        /// Returns whether the helper reports langId as disabled for this publish set. Unlike the
        /// string lookups, both true and false are cached, so after the first call for a language
        /// the helper is not asked again until the config file changes.
        /// </summary>
        internal bool IsLanguageDisabled(string langId)
        {
            Debug.Assert(langId != null);

            var cache = HttpRuntime.Cache;
            var masterKey = MasterCache.GetMasterPublishSetKey(_pubIdentifier);
            // For example, language "de-DE" gives "MASTERLOC:" + masterKey + "de-DE-Disabled".
            var cacheKey = CacheKeyPrefix + masterKey + langId + "-Disabled";
            // The cached value is a boxed bool, which unboxes through the as bool? cast to a
            // value; a missing entry gives null.
            Func<bool?> getFromCache = () => cache.Get(cacheKey) as bool?;
            var result = getFromCache();

            if (result.HasValue)
                return result.Value;

            lock (_syncObj)
            {
                result = getFromCache();
                if (result != null)
                    return result.Value;

                if (WebConfiguratorSettings.LogMasterCacheActivity)
                    Log.Write($"Initializing localization disabled language info.\r\nPublish Set: {_pubIdentifier.PublishSetGuid}");

                result = locHelper.IsLanguageDisabled(_pubIdentifier, langId);

                var filePathId = MasterCache.GetCacheFileDependencyName(_pubIdentifier);
                var globalizationStrings = WebPath.GetPath(WebPathEntry.SiteConfigFolder,
                    filePathId, WebPathType.Physical);

                cache.Add(cacheKey, result,
                    new CacheDependency(globalizationStrings),
                    NoAbsoluteExpiration,
                    NoSlidingExpiration,
                    CacheItemPriority.NotRemovable,
                    removedLocalizeBooleanValueFromCacheCallback);


                if (WebConfiguratorSettings.LogMasterCacheActivity)
                    Log.Write($"Localization [{cacheKey}] initialized and added to global cache.\r\nPublish Set: {_pubIdentifier.PublishSetGuid}");
            }

            return result.Value;
        }

        /// <summary>
        /// Returns the cultures the helper lists as enabled for this publish set, built once and
        /// shared through the cache. Callers receive the cached List itself, so a change made to it
        /// is seen by every later caller.
        /// </summary>
        internal ICollection<CultureInfo> GetEnabledLanguages()
        {
            var cache = HttpRuntime.Cache;
            var masterKey = MasterCache.GetMasterPublishSetKey(_pubIdentifier);
            var cacheKey = CacheKeyPrefix + masterKey + "-EnabledLangs";
            Func<List<CultureInfo>> getFromCache = () => cache.Get(cacheKey) as List<CultureInfo>;
            var result = getFromCache();

            if (result != null)
                return result;

            lock (_syncObj)
            {
                result = getFromCache();
                if (result != null)
                    return result;

                if (WebConfiguratorSettings.LogMasterCacheActivity)
                    Log.Write($"Initializing localization disabled language info.\r\nPublish Set: {_pubIdentifier.PublishSetGuid}");

                // Each language id becomes a CultureInfo. An id that the CultureInfo constructor
                // rejects throws here, before anything is added to the cache.
                result = locHelper.GetEnabledLangIds(_pubIdentifier)
                    .Select(l => new CultureInfo(l))
                    .ToList();

                var filePathId = MasterCache.GetCacheFileDependencyName(_pubIdentifier);
                var globalizationStrings = WebPath.GetPath(WebPathEntry.SiteConfigFolder,
                    filePathId, WebPathType.Physical);

                cache.Add(cacheKey, result,
                    new CacheDependency(globalizationStrings),
                    NoAbsoluteExpiration,
                    NoSlidingExpiration,
                    CacheItemPriority.NotRemovable,
                    removedLocalizeCollectionValueFromCacheCallback);


                if (WebConfiguratorSettings.LogMasterCacheActivity)
                    Log.Write($"Localization [{cacheKey}] initialized and added to global cache.\r\nPublish Set: {_pubIdentifier.PublishSetGuid}");
            }

            return result;
        }

        /// <summary>
        /// Returns the language id the helper matches to langId. A null result is returned as is
        /// and is not cached.
        /// </summary>
        internal string GetUsageLangIdOrParentMatch(string langId)
        {
            Debug.Assert(langId != null);

            var cache = HttpRuntime.Cache;
            var masterKey = MasterCache.GetMasterPublishSetKey(_pubIdentifier);
            // A colon separates the master key from the language here, so "fr-CA" gives
            // "MASTERLOC:" + masterKey + ":fr-CA-Usage".
            var cacheKey = CacheKeyPrefix + masterKey + ":" + langId + "-Usage";
            Func<string> getFromCache = () => cache.Get(cacheKey) as string;
            var result = getFromCache();

            if (result != null)
                return result;

            lock (_syncObj)
            {
                result = getFromCache();
                if (result != null)
                    return result;

                if (WebConfiguratorSettings.LogMasterCacheActivity)
                    Log.Write($"Initializing localization in-use language info.\r\nPublish Set: {_pubIdentifier.PublishSetGuid}");

                result = locHelper.GetUsageLangIdOrParentMatch(_pubIdentifier, langId);

                if (result != null)
                {
                    var filePathId = MasterCache.GetCacheFileDependencyName(_pubIdentifier);
                    var globalizationStrings = WebPath.GetPath(WebPathEntry.SiteConfigFolder,
                        filePathId, WebPathType.Physical);

                    cache.Add(cacheKey, result,
                        new CacheDependency(globalizationStrings),
                        NoAbsoluteExpiration,
                        NoSlidingExpiration,
                        CacheItemPriority.NotRemovable,
                        removedLocalizeStringValueFromCacheCallback);
                }

                if (WebConfiguratorSettings.LogMasterCacheActivity)
                    Log.Write($"Localization [{cacheKey}] initialized and added to global cache.\r\nPublish Set: {_pubIdentifier.PublishSetGuid}");
            }

            return result;
        }

        /// <summary>
        /// Returns a user-defined string by keyName in langId. As in GetLocalizedString, a null
        /// langId falls back to the publish set's culture, and null results are not cached.
        /// </summary>
        internal string GetUserLocalizedString(string keyName, string langId)
        {
            if (langId == null) langId = LocalizationHelper.GetLanguageCulture(_pubIdentifier, out var _).Name;

            Debug.Assert(langId != null);

            var cache = HttpRuntime.Cache;
            var masterKey = MasterCache.GetMasterPublishSetKey(_pubIdentifier);
            // For example, key "Welcome" and language "en-US" give "MASTERLOC:" + masterKey +
            // "_Welcome_en-US_UserStrings".
            var cacheKey = CacheKeyPrefix + masterKey + "_" + keyName + "_" + langId + "_UserStrings";
            Func<string> getFromCache = () => cache.Get(cacheKey) as string;
            var result = getFromCache();
            if (result != null)
                return result;

            lock (_syncObj)
            {
                result = getFromCache();
                if (result != null)
                    return result;

                if (WebConfiguratorSettings.LogMasterCacheActivity)
                    Log.Write($"Initializing localization custom strings info.\r\nPublish Set: {_pubIdentifier.PublishSetGuid}");

                result = locHelper.GetUserLocalizedString(_pubIdentifier, keyName, langId);

                if (result != null)
                {
                    var filePathId = MasterCache.GetCacheFileDependencyName(_pubIdentifier);
                    var globalizationStrings = WebPath.GetPath(WebPathEntry.SiteConfigFolder,
                        filePathId, WebPathType.Physical);

                    cache.Add(cacheKey, result,
                        new CacheDependency(globalizationStrings),
                        NoAbsoluteExpiration,
                        NoSlidingExpiration,
                        CacheItemPriority.NotRemovable,
                        removedLocalizeStringValueFromCacheCallback);
                }

                if (WebConfiguratorSettings.LogMasterCacheActivity)
                    Log.Write($"Localization [{cacheKey}] initialized and added to global cache.\r\nPublish Set: {_pubIdentifier.PublishSetGuid}");
            }

            return result;
        }
    }
}
