/*
 * Builds, per publish set, a fixed group of lazily created shared objects and keeps them in the
 * ASP.NET cache: tooltip, saved connection, runtime query, object link, inbound defaults and price
 * list caches, plus a custom assembly context. GetObject forms a key from the publish set and the
 * object type and reads the cache. On a miss it builds the object under a lock kept per object
 * type, then stores it with a file dependency on the publish set's site configuration folder. When
 * the entry is removed, for example because that dependency changed, the callback logs the removal
 * and disposes the object, so the next GetObject builds a fresh one. AssignIdentifier must run
 * before GetObject.
 */
using System;
using System.Globalization;
using System.Web;
using System.Web.Caching;

using Renlerio.Common.Configuration;
using Renlerio.Common.Utility;

using Renlerio.Core.Mpc.DataAccess.Identifiers;

using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.Common.Picker;
using Renlerio.MPC.Common.RuntimeExtensibility;

namespace Renlerio.MPC.Common.StateManagement
{
    /// <summary>
    /// This container is used to cache and manage infrequently used objects that are not specifically related to a 
    /// uniquely-identified feature or product set.
    /// </summary>
    internal class MasterCache_GenericSyncObj : IMasterSyncObj<IPublishSetIdentifier>
    {
        #region Constructors and Initializers

        public MasterCache_GenericSyncObj()
        {
            // There is one lock object per GenericMasterObject name. GetObject indexes this array
            // by the enum's integer value, so those values must run from zero without gaps to stay
            // in range.
            _syncObj = new object[Enum.GetNames(typeof(GenericMasterObject)).Length];
            for (int i = 0; i < _syncObj.Length; i++)
            {
                _syncObj[i] = new object();
            }
        }

        #endregion

        #region Public methods and properties

        /// <summary>
        /// Sets the publish set used for cache keys, object construction, the dependency path and
        /// logging. It must be assigned before any GetObject call.
        /// </summary>
        public void AssignIdentifier(IPublishSetIdentifier identifier)
        {
            _publishSetIdentifier = identifier;
        }

        /// <summary>
        /// Returns an item from the cache, intializing the cache if necessary.
        /// </summary>
        /// <param name="objType"></param>
        /// <param name="cacheSource"></param>
        /// <returns></returns>
        public object GetObject(GenericMasterObject objType, Cache cacheSource = null)
        {
            // if optool or any context that doesn't support per-request context, the cacheSource parameter can be used to override.

            Cache currCache = cacheSource ?? HttpRuntime.Cache;

            // The publish set part of the key comes from MasterCache, so every object type of one
            // publish set shares the same prefix.
            string publishSetString = MasterCache.GetMasterPublishSetKey(_publishSetIdentifier);

            // For an object type whose value is 3, the key is MASTERGENERIC:, then the publish set
            // key, then :3. The invariant culture keeps the number free of culture-specific
            // formatting.
            string publishSetCacheKey = CacheKeyPrefix + publishSetString + ":" + ((int) objType).ToString(CultureInfo.InvariantCulture);

            Func<object> fnTryGetCache = () => currCache.Get(publishSetCacheKey);

            // The first read takes no lock, so the common case of an already cached object never
            // waits.
            object rv = fnTryGetCache();

            if (rv == null)
            {
                // Because each object type has its own lock, different types can be built at the
                // same time, while requests for the same type queue up. The second read inside the
                // lock stops a waiting request from building a second copy once the first has
                // stored it.
                lock (_syncObj[(int)objType])
                {
                    rv = fnTryGetCache();

                    if (rv == null)
                    {
                        if (WebConfiguratorSettings.LogMasterCacheActivity)
                            Log.Write(string.Format("Initializing master generic object.\r\nPublish Set: {0}\r\nObject Type: {1}", _publishSetIdentifier.PublishSetGuid, objType));

                        switch (objType)
                        {
                            case GenericMasterObject.CustomAssemblyContext:

                                // The custom assembly context is built from the publish set's
                                // connection-to-assembly map.
                                var mappings = new DotNetAssemblyData().GetConnectionToAssemblyMap(_publishSetIdentifier.PublishSetId);

                                var customAssemblyHandle = new DotNetAssemblyWebExecutionContext(_publishSetIdentifier.PublishSetId, mappings);

                                rv = customAssemblyHandle;

                                break;

                            case GenericMasterObject.TooltipCache:

                                rv = new TooltipCache(_publishSetIdentifier);

                                break;

                            case GenericMasterObject.SavedConnectionCache:

                                rv = new SavedConnectionCache(_publishSetIdentifier);
                                break;

                            case GenericMasterObject.RuntimeQueryCache:

                                rv = new RuntimeQueryCache(_publishSetIdentifier);

                                break;

                            case GenericMasterObject.ObjectLinkCache:

                                rv = new ObjectLinkCache(_publishSetIdentifier);

                                break;

                            case GenericMasterObject.InboundPropDefaultsCache:

                                rv = new InboundPropDefaultsCache(_publishSetIdentifier);
                                break;

                            case GenericMasterObject.PriceListInfoCache:
                                rv = new PriceListInfoCache(_publishSetIdentifier);
                                break;

                            default:
                                // A type with no case here throws, so nothing is cached for it and
                                // the lock is released by the lock statement.
                                throw new Exception("Unexpected cache object: " + objType.ToString());
                        }

                        // The Cache object needs to map the PublishSetId to the physical location.

                        // Get the file path of the actual physical location to use for the dependency.
                        string scFolderName = MasterCache.GetCacheFileDependencyName(_publishSetIdentifier);
                        // The dependency watches the physical site configuration folder, so a
                        // change there drops the cached entry and runs the removal callback.
                        string cacheFilePath = WebPath.GetPath(WebPathEntry.SiteConfigFolder, scFolderName, WebPathType.Physical);

                        // NotRemovable priority with no absolute or sliding expiry keeps the
                        // object out of memory-pressure eviction, so it leaves only by explicit
                        // removal or a dependency change. Cache.Add does not replace an entry that
                        // already exists under the same key.
                        currCache.Add(
                                    publishSetCacheKey,                // Key name
                                    rv,                        // Value to add to the cache.
                                    new CacheDependency(cacheFilePath),  // dependency 
                                    Cache.NoAbsoluteExpiration,     // absd
                                    Cache.NoSlidingExpiration,      // slide
                                    CacheItemPriority.NotRemovable, // Priority
                                    removeObjectFromCacheCallback);  // OnRemove method

                        if (WebConfiguratorSettings.LogMasterCacheActivity)
                            Log.Write(string.Format("Master Generic Object [{0}] initialized and added to global cache.\r\nPublish Set: {1}", publishSetCacheKey, _publishSetIdentifier.PublishSetGuid));
                    }
                }
            }

            return rv;
        }

        #endregion

        #region Private methods and calseses

        /// <summary>
        /// Runs whenever the cache drops one of these entries. A null value is always logged, but
        /// the reason is logged only when master cache logging is on. Disposable objects are
        /// disposed here, so a caller still holding one from an earlier GetObject holds a disposed
        /// object.
        /// </summary>
        private static void removeObjectFromCacheCallback(string key, object value, CacheItemRemovedReason reason)
        {
            if (value == null)
            {
                Log.Write(string.Format("Unexpected type removed from cache for key '{0}': {1}", key, "NULL"));
                return;
            }

            if (WebConfiguratorSettings.LogMasterCacheActivity)
            {
                Log.Write(string.Format("Removing generic object from cache.\r\nKey:         {0}\r\nReason:      {1}", key, reason));
            }

            var disposableObject = value as IDisposable;
            if (disposableObject != null)
            {
                disposableObject.Dispose();
            }
        }

        #endregion

        #region Private members

        private const string CacheKeyPrefix = "MASTERGENERIC:";

        private IPublishSetIdentifier _publishSetIdentifier;

        private readonly object[] _syncObj;

        #endregion
    }
}
