/*
 * Keeps one MasterPropertySet per publish set and culture in the ASP.NET cache and creates it on
 * first request. AssignIdentifier must be called first, because the cache key and the dependency
 * file name are built from the stored publish set identifier. GetMasterPropertySetInfo checks the
 * cache, takes a per-instance lock on a miss, checks again, then builds the set and registers it
 * with a file dependency, so the cache drops it when that file changes. The removal callback only
 * writes a log line, and only when master cache logging is enabled.
 */
using System;
using Renlerio.Common.Configuration;
using Renlerio.Common.Utility;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.MPC.Common.Integration;

namespace Renlerio.MPC.Common.StateManagement
{
    internal sealed class MasterCache_PropertySetSyncObj : IMasterSyncObj<IPublishSetIdentifier>
    {
        public void AssignIdentifier(IPublishSetIdentifier identifier)
        {
            _publishSetIdentifier = identifier;
        }

        internal MasterPropertySet GetMasterPropertySetInfo(System.Globalization.CultureInfo language, System.Web.Caching.Cache cacheSource = null)
        {
            var cache = cacheSource ?? System.Web.HttpRuntime.Cache;
            var publishSetKey = MasterCache.GetMasterPublishSetKey(_publishSetIdentifier);
            // The culture name is appended directly, so each language gets its own entry; for
            // example, the same publish set key with "fr-FR" and with "de-DE" is cached as two
            // separate sets.
            var publishSetCacheKey = CacheKeyPrefix + publishSetKey + language.Name;

            // Wrapped in a delegate so the same lookup runs once before the lock and again inside
            // it.
            Func<MasterPropertySet> getMasterPropertySet = () => cache.Get(publishSetCacheKey) as MasterPropertySet;

            var entryBase = getMasterPropertySet.Invoke();

            if (entryBase == null)
            {
                lock (_syncObj)
                {
                    // Checked again under the lock because another thread may have added the set
                    // while this one waited.
                    entryBase = getMasterPropertySet.Invoke();

                    if (entryBase == null)
                    {
                        if (WebConfiguratorSettings.LogMasterCacheActivity)
                        Log.Write(string.Format("Initializing master property set.\r\nPublish Set: {0}",
                                                _publishSetIdentifier.PublishSetGuid));

                        entryBase = new MasterPropertySet(_publishSetIdentifier, language.Name);

                        var fileName = MasterCache.GetCacheFileDependencyName(_publishSetIdentifier);
                        var path = WebPath.GetPath(WebPathEntry.SiteConfigFolder, fileName, WebPathType.Physical);

                        // NotRemovable keeps the entry through memory pressure, so it leaves only
                        // when the dependency file changes or it is removed explicitly, and either
                        // way removePropertySetFromCacheCallback runs.
                        cache.Add(publishSetCacheKey,
                                  entryBase,
                                  new System.Web.Caching.CacheDependency(path),
                                  System.Web.Caching.Cache.NoAbsoluteExpiration,
                                  System.Web.Caching.Cache.NoSlidingExpiration,
                                  System.Web.Caching.CacheItemPriority.NotRemovable,
                                  removePropertySetFromCacheCallback);

                        if (WebConfiguratorSettings.LogMasterCacheActivity)
                        Log.Write(string.Format("Master PropertySet [{0}] initialized and added to global cache."
                                              + "\r\nPublish Set: {1}\r\n{2} properties loaded",
                                                publishSetCacheKey,
                                                _publishSetIdentifier.PublishSetGuid,
                                                entryBase.PropertyCount));
                    }
                }
            }

            return entryBase;
        }

        /// <summary>
        /// Handles master property sets being removed from the cache.
        /// </summary>
        private static void removePropertySetFromCacheCallback(string key, object value, System.Web.Caching.CacheItemRemovedReason reason)
        {
            // Unlike the PropSheet pool callback, nothing is dumped here; a value that is not a
            // MasterPropertySet only produces a log line.
            var entry = value as MasterPropertySet;

            if (entry == null)
            {
                Log.Write("Unexpected type removed from cache for key '" + key + "': " + value.GetType().FullName);
                return;
            }

            if (WebConfiguratorSettings.LogMasterCacheActivity)
            {
                var publishSetId = entry.PublishSetIdentifier;

                Log.Write(string.Format("Removing property set from cache.\r\nKey:         {0}\r\nPublish Set: {1} ({2})\r\nReason:      {3}",
                                        key, publishSetId.PublishSetName, publishSetId.PublishSetGuid, reason));
            }
        }

        private const string CacheKeyPrefix = "MASTERPROPERTYSET:";

        private IPublishSetIdentifier _publishSetIdentifier;
        private readonly object _syncObj = new object();
    }
}
