/*
 * Lazily builds and shares one FunctionQueryCache per publish set in the ASP.NET application
 * cache. AssignIdentifier must run before GetFunctionQueryCache, because the identifier forms the
 * cache key, the log text and the dependency file name. GetFunctionQueryCache reads the cache
 * without locking, then checks again under _syncObj, so that callers sharing this object create
 * the entry only once. The entry is tied to a file under the site config folder, so changing or
 * deleting that file evicts it, and the removal callback then clears the evicted cache.
 */
using System;
using System.Web;
using System.Web.Caching;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Common.Configuration;
using Renlerio.Common.Configuration.Settings;
using Renlerio.Common.Utility;
using Renlerio.MPC.Common.Integration;
using Renlerio.Core.Mpc.DataAccess.Identifiers;

namespace Renlerio.MPC.Common.StateManagement
{
    internal sealed class MasterCache_FunctionQuerySyncObj : IMasterSyncObj<PublishSetIdentifier>
    {
        #region [ Constructors ]

        public MasterCache_FunctionQuerySyncObj()
        { }

        #endregion // Constructors

        #region [ Methods ]

        public void AssignIdentifier(PublishSetIdentifier identifier)
        {
            _publishSetIdentifier = identifier;
        }

        internal FunctionQueryCache GetFunctionQueryCache()
        {
            Cache cache = HttpRuntime.Cache;
            // The key is the fixed prefix plus the master publish set key, which keeps function
            // query entries apart from other entries keyed on the same publish set.
            string publishSetCacheKey = CacheKeyPrefix + MasterCache.GetMasterPublishSetKey(_publishSetIdentifier);

            // The lookup is wrapped in a delegate so the same read runs both before and inside the
            // lock.
            Func<FunctionQueryCache> cacheGetter = () => cache.Get(publishSetCacheKey) as FunctionQueryCache;

            FunctionQueryCache functionQueryCache = cacheGetter.Invoke();

            if (functionQueryCache == null)
            {
                lock (_syncObj)
                {
                    // The second lookup inside the lock matters because another thread may have
                    // added the entry between the first check and taking the lock.
                    functionQueryCache = cacheGetter.Invoke();

                    if (functionQueryCache == null)
                    {
                        if (WebConfiguratorSettings.LogMasterCacheActivity)
                            Log.Write(string.Format("Initializing master property set.\r\nPublish Set: {0}", _publishSetIdentifier.PublishSetGuid), LogVerbosity.Default);

                        float cacheDurationMin = ExpSettings.Site.CPQ.Functions.GlobalCacheDuration;
                        // A configured duration of 0 falls back to short.MaxValue minutes, which
                        // is 32767 minutes or about 22.75 days. A value of 15 gives a 15 minute
                        // span.
                        TimeSpan cacheDuration = (cacheDurationMin != 0) ? TimeSpan.FromMinutes((double)cacheDurationMin) : TimeSpan.FromMinutes(short.MaxValue);

                        functionQueryCache = new FunctionQueryCache(_publishSetIdentifier, cacheDuration);

                        string dependencyFile = MasterCache.GetCacheFileDependencyName(_publishSetIdentifier);
                        var dependencyPath = WebPath.GetPath(WebPathEntry.SiteConfigFolder, dependencyFile, WebPathType.Physical);

                        // NotRemovable keeps the entry out of memory-pressure trimming, and
                        // neither expiration is set, so only the file dependency or an explicit
                        // removal drops it. Cache.Add leaves any existing entry under the key in
                        // place.
                        cache.Add(publishSetCacheKey, functionQueryCache, new CacheDependency(dependencyPath), Cache.NoAbsoluteExpiration, Cache.NoSlidingExpiration, CacheItemPriority.NotRemovable, removePropertySetFromCacheCallback);

                        if (WebConfiguratorSettings.LogMasterCacheActivity)
                            Log.Write(string.Format("Master PropertySet [{0}] initialized and added to global cache.\r\nPublish Set: {1}", publishSetCacheKey, _publishSetIdentifier.PublishSetGuid), LogVerbosity.Default);
                    }
                }
            }

            return functionQueryCache;
        }

        private static void removePropertySetFromCacheCallback(string key, object value, CacheItemRemovedReason reason)
        {
            var propertySetCache = value as FunctionQueryCache;

            // Anything other than a FunctionQueryCache is only logged, and nothing is cleared.
            if (propertySetCache == null)
            {
                Log.Write(
                    string.Format("Unexpected type removed from cache for key '{0}': {1}",
                        key, value.GetType().FullName), LogVerbosity.Default);

                return;
            }

            propertySetCache.Clear();

            if (WebConfiguratorSettings.LogMasterCacheActivity)
            {
                PublishSetIdentifier publishSetIdentifier = propertySetCache.PublishSetIdentifier;
                Log.Write(
                    string.Format(
                        "Removing property set from cache.\r\nKey:         {0}\r\nPublish Set: {1} ({2})\r\nReason:      {3}",
                        key, publishSetIdentifier.PublishSetName, publishSetIdentifier.PublishSetGuid, reason),
                    LogVerbosity.Default);
            }
        }

        #endregion // Methods

        #region [ Fields ]

        private readonly object _syncObj = new object();
        private PublishSetIdentifier _publishSetIdentifier;

        private const string CacheKeyPrefix = "MASTERFUNCTIONQUERY:";

        #endregion // Fields
    }
}
