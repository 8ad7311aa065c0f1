/*
 * Builds and caches one shared ImagingManager per publish set in the ASP.NET application cache.
 * AssignIdentifier must run before GetImagingManager, because the cache key, the log text and the
 * manager all come from the stored identifier. Lookups use double-checked locking on a
 * per-instance lock, so concurrent callers on the same instance create at most one manager. The
 * entry stays cached until its configurator file changes, and a callback logs each removal.
 */
using System;
using System.Web;
using System.Web.Caching;
using Renlerio.Common.Configuration;
using Renlerio.Common.Utility;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common.Imaging;
using Renlerio.MPC.Common.Integration;

namespace Renlerio.MPC.Common.StateManagement
{
    internal sealed class MasterCache_CompositionSyncObj :
        IMasterSyncObj<IPublishSetIdentifier>
    {
        private const string CacheKeyPrefix = "MASTERCOMPOSITION:";

        private readonly object _syncObj = new object();
        /// <summary>
        /// Set only by AssignIdentifier; GetImagingManager reads it without a null check, so the
        /// identifier must be assigned first.
        /// </summary>
        private IPublishSetIdentifier _publishSetIdentifier = null;

        public void AssignIdentifier(IPublishSetIdentifier identifier)
        {
            _publishSetIdentifier = identifier;
        }

        internal ImagingManager GetImagingManager()
        {
            var cache = HttpContext.Current.Cache;
            var publishSetKey = MasterCache.GetMasterPublishSetKey(_publishSetIdentifier);

            var publishSetCacheKey = CacheKeyPrefix + publishSetKey;
            // The read is wrapped in a delegate so the same lookup can run once before the lock
            // and again inside it.
            Func<ImagingManager> getFromCache = () => cache.Get(publishSetCacheKey) as ImagingManager;
            var manager = getFromCache();

            // The first check avoids the lock on the common hit path; the second check inside the
            // lock stops a thread that waited from building a second manager after another thread
            // has already added one.
            if (manager == null)
                lock (_syncObj)
                {
                    manager = getFromCache();

                    if (manager == null)
                    {
                        if (WebConfiguratorSettings.LogMasterCacheActivity)
                            Log.Write($"Initializing master property set.\r\nPublish Set: {_publishSetIdentifier.PublishSetGuid}");

                        manager = new ImagingManager(_publishSetIdentifier);

                        // Any master property set is invalidated if its configurator file changes on the server.
                        var cacheDependencyKey = MasterCache.GetCacheFileDependencyName(_publishSetIdentifier);
                        var fileCacheKey = WebPath.GetPath(
                            WebPathEntry.SiteConfigFolder, cacheDependencyKey, WebPathType.Physical);
                        // The dependency on the physical configurator file evicts the entry when
                        // that file changes, so the next call rebuilds the manager. NotRemovable
                        // keeps memory pressure from evicting it, so the file dependency is the
                        // only trigger for rebuilding.
                        cache.Add(
                            publishSetCacheKey,
                            manager,
                            new CacheDependency(fileCacheKey),
                            Cache.NoAbsoluteExpiration,
                            Cache.NoSlidingExpiration,
                            CacheItemPriority.NotRemovable, // Do not elect for automatic removal under memory pressure
                            removePropertySetFromCacheCallback
                        );

                        if (WebConfiguratorSettings.LogMasterCacheActivity)
                            Log.Write($"Master PropertySet [{publishSetCacheKey}] initialized and added to global cache.\r\nPublish Set: {_publishSetIdentifier.PublishSetGuid}");
                    }
                }

            return manager;
        }

        /// <summary>
        /// Passed to Cache.Add as the removal callback; it only writes log entries and keeps no
        /// state.
        /// </summary>
        private static void removePropertySetFromCacheCallback(string key, object value, CacheItemRemovedReason reason)
        {
            var imagingManager = value as ImagingManager;

            if (imagingManager == null)
                Log.Write($"Unexpected type removed from cache for key '{key}': {value.GetType().FullName}");
            else if (WebConfiguratorSettings.LogMasterCacheActivity)
                Log.Write($"Removing property set from cache.\r\nKey:         {key}\r\nPublish Set: {imagingManager.PublishSetIdentifier.PublishSetName} ({imagingManager.PublishSetIdentifier.PublishSetGuid})\r\nReason:      {reason}");
        }
    }
}
