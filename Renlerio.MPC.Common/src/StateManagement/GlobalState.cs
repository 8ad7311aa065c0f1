/*
 * Keeps one shared data-state object in the ASP.NET application cache, tied by a file dependency
 * to a site config file, and builds it on demand. Callers go through getState, which creates a
 * DataStateMgr on a cache miss; its constructor then registers itself in the cache. The object
 * memoizes ERP connection strings per publish set and reads two file time stamps, which are
 * combined into cache-busting query strings for static and language resources. When the dependency
 * file changes, the cache drops the entry and the removal callback resets identifiers, so the next
 * access builds a fresh object with new time stamps and an empty string dictionary.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.Caching;

using Renlerio.Common.Utility;
using Renlerio.Common.Web;
using Renlerio.MPC.Common.CustomFunctions;
using Renlerio.MPC.Common.Integration;

namespace Renlerio.MPC.Common.StateManagement;
public class GlobalState
{
    private static readonly object _syncObj = new object();
    private const string CacheKey = "EXP_GLOBALSTATE";

    /// <summary>
    /// A cache miss returns null, because casting null to a reference type T yields null.
    /// </summary>
    private static T? getStateFromCache<T>(string cacheKey, Cache cacheSource)
    {
        return (T)cacheSource.Get(cacheKey)!;
    }

    /// <summary>
    /// Double-checked lookup: the second read inside the lock lets a thread that waited pick up an
    /// object another thread just built. This method only constructs T; for DataStateMgr the cache
    /// insertion happens in its constructor.
    /// </summary>
    private static T? getState<T>(string cacheKey, Cache cacheSource) where T : class, new()
    {
        T? state = getStateFromCache<T>(cacheKey, cacheSource);
        if (state == null)
        {
            lock (_syncObj)
            {
                T? ds = getStateFromCache<T>(cacheKey, cacheSource);
                if (ds == null) ds = new T();
                state = ds!;
            }
        }
        return state!;
    }

    internal static string GetErpSqlConnectionString(int publishSetId, Cache? cacheSource = null)
    {
        string? connectionString;
        var stateMgr = getState<DataStateMgr>(DataStateMgr.FullCacheKey, cacheSource ?? HttpRuntime.Cache);
        var dict = stateMgr!.ErpSqlConnectionStrings;

        // The dictionary is read and written under its own lock, so every publish set builds its
        // string once and reuses it from then on.
        lock (dict)
        {
            // A publish set's string is built by ERPSQL only on its first request; later calls for
            // the same id read the stored value.
            if (dict.ContainsKey(publishSetId)) connectionString = dict[publishSetId];
            else
            {
                connectionString = ERPSQL.BuildERPDatabaseConnectionString(publishSetId);
                dict.Add(publishSetId, connectionString);
            }
        }

        return connectionString;
    }

    public static DateTime LastPublishDate {
        get
        {
            try
            {
                var dateMgr = getState<DataStateMgr>(
                    DataStateMgr.FullCacheKey, HttpRuntime.Cache);
                return dateMgr!.DependencyDateTimeStamp;
            }
            catch (Exception ex)
            {
                Log.WriteException(ex, "Unable to determine last publish date time from cache file.");
                // Any failure in reading the cache or the file time comes back as
                // DateTime.MinValue rather than an exception.
                return DateTime.MinValue;
            }
        }
    }

    public static string StaticResourceVarianceParameter
    {
        get
        {
            DateTime javaScriptTimeStamp;
            try
            {
                var dateMgr = getState<DataStateMgr>(
                    DataStateMgr.FullCacheKey, HttpRuntime.Cache);
                var publishDateTime = dateMgr!.DependencyDateTimeStamp;
                var configDateTime = dateMgr!.ApplicationTimeStamp;
                // The later of the publish time and the library file's write time wins, so a
                // change to either one changes the variance string.
                javaScriptTimeStamp = configDateTime > publishDateTime ? configDateTime : publishDateTime;
            }
            catch (Exception ex)
            {
                Log.WriteException(ex, "Unable to resolve static resource variance parameter.");
                javaScriptTimeStamp = DateTime.MinValue;
            }
            var timestampSegment = $"{javaScriptTimeStamp:yyyyMMddhhmmss}";

            return timestampSegment;
        }
    }

    public static string LanguageResourceVarianceParameter
    {
        get
        {
            var userState = UserState.Get(true);
            // If the user state or its settings give no culture, the request culture is used, with
            // "en-US" passed as the default.
            var cultureCode = (userState?.InitSettings?.UILanguageCulture 
                ?? ClientBrowser.GetRequestCulture("en-US")).Name;
            // An empty culture name adds nothing; otherwise the result looks like the timestamp
            // followed by "&langId=en-US".
            var cultureSegment = string.IsNullOrEmpty(cultureCode) ? string.Empty : $"&langId={cultureCode}";
            var secondSegment = $"{StaticResourceVarianceParameter}{cultureSegment}";
            return secondSegment.Trim();
        }
    }

    private class DataStateMgr
    {
        internal const string FullCacheKey = CacheKey + ":DATA";
        private const string DependencyFileName = "global-cache.config";

        private readonly Dictionary<int, string> _erpSqlCnStrDict = new Dictionary<int, string>();
        private DateTime _lastPublishDate = DateTime.MinValue;
        private DateTime _applicationDate = DateTime.MinValue;

        public DataStateMgr()
        {
            addDependency(HttpRuntime.Cache);
        }

        public Dictionary<int, string> ErpSqlConnectionStrings => _erpSqlCnStrDict;

        public DateTime DependencyDateTimeStamp
        {
            get
            {
                // MinValue marks "not yet read", so each instance reads the file time once and
                // keeps it until the cache entry is replaced.
                if (DateTime.MinValue == _lastPublishDate)
                {
                    var filePath = WebPath.GetPath(WebPathEntry.SiteConfigFolder, DependencyFileName,
                        WebPathType.Physical);
                    var file = new FileInfo(filePath);
                    _lastPublishDate = file.LastWriteTime;
                }

                return _lastPublishDate;
            }
        }

        public DateTime ApplicationTimeStamp
        {
            get
            {
                if (DateTime.MinValue == _applicationDate)
                {
                    var filePath = Path.Combine(HttpContext.Current.Server.MapPath("~"), "bin", "Renlerio.Common.dll");
                    var file = new FileInfo(filePath);
                    _applicationDate = file.LastWriteTime;
                }

                return _applicationDate;
            }
        }

        private void addDependency(Cache cacheSource)
        {
            var filePath = WebPath.GetPath(WebPathEntry.SiteConfigFolder, DependencyFileName,
                WebPathType.Physical);
            // NotRemovable keeps the entry from being evicted under memory pressure, but the file
            // dependency still removes it when the file changes. Cache.Add leaves an existing
            // entry under the same key in place.
            cacheSource.Add(
                FullCacheKey,
                this,
                new CacheDependency(filePath),
                Cache.NoAbsoluteExpiration,
                Cache.NoSlidingExpiration,
                CacheItemPriority.NotRemovable,
                removeDataStateMgrFromCacheCallback);
        }

        private static void removeDataStateMgrFromCacheCallback(string key, object value, CacheItemRemovedReason reason)
        {
            // Runs on every removal of this entry, whatever the reason.
            Log.WriteDiagIf(1, "Resetting identifier cache due to change in cache dependency.");
            IdentifiersUtil.Reset();
        }
    }
}
