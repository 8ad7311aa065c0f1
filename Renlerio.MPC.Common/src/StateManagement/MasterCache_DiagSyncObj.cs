/*
 * Builds and caches a diagnostic object per model in the ASP.NET cache. AssignIdentifier must be
 * called first. Get then reads the cache, and on a miss it builds the object under a lock and
 * stores it with a dependency on the model's cache file. A callback logs the object's removal from
 * the cache.
 */
using System;
using System.Web;
using System.Web.Caching;

using Renlerio.Common.Configuration;
using Renlerio.Common.Utility;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.MPC.Common.Integration;

using Cache = System.Web.Caching.Cache;

namespace Renlerio.MPC.Common.StateManagement
{
	/// <summary>
	/// Diag-specific implementation of the sync object (see basic definition of the sync object for caveats)
	/// </summary>
	internal sealed class MasterCache_DiagSyncObj : IMasterSyncObj<ModelIdentifier>
	{
		private          ModelIdentifier  _modelId;
		private readonly object           _syncObj     = new object();

		private const    string           CacheKeyPrefix = "MASTERDIAG:";


		#region Interface Support

		public void AssignIdentifier(ModelIdentifier modelIdentifier)
		{
			_modelId = modelIdentifier;
		}
		#endregion


		/// <summary>
		/// The cast throws InvalidCastException when the cached object is not a T.
		/// </summary>
		internal T Get<T>(DiagCacheKey key) where T : MasterDiagSyncObjBase
		{
			return (T) getDiagObject(key);
		}

		private MasterDiagSyncObjBase getDiagObject (  DiagCacheKey key  , Cache cacheSource = null )
		{
			if (null == _modelId)
				throw new InvalidOperationException("Please set the model using the AssignIdentifier() before attempting to get diagnostic cache objects.");


			// The cache key is built from the model alone, so key only decides what gets built
			// when nothing is cached yet.
			var cache         = cacheSource ?? HttpRuntime.Cache;
			var modelKey      = MasterCache.GetMasterModelKey(_modelId);
			var modelCacheKey = CacheKeyPrefix + modelKey;

			Func<MasterDiagSyncObjBase>  getFromCache = (() => cache.Get(modelCacheKey) as MasterDiagSyncObjBase);

			var diagObj       = getFromCache();


			if (null == diagObj)
			{
				// The second read inside the lock lets a thread that waited on another's build
				// reuse that object instead of building again. The lock object belongs to this
				// instance, so only callers sharing it are serialised.
				lock (_syncObj)
				{
					diagObj = getFromCache();

					if (null == diagObj)
					{
						if (WebConfiguratorSettings.LogMasterCacheActivity) Log.Write(string.Format("Initializing diag info [{0}.{1}]\r\nPublish Set: {2}", _modelId.SeriesId, _modelId.ModelId, _modelId.PublishSetGuid), LogVerbosity.Normal);


						switch (key)
						{
							case DiagCacheKey.Rules:    throw new NotImplementedException("Diag model rule cache not yet implemented.");
							case DiagCacheKey.Formulas: diagObj = new DiagFormulaCache(_modelId); break;

							default:
								throw new Exception("Unable to resolve diag cache key: " + key);
						}


						var cacheFileDependencyName = MasterCache.GetCacheFileDependencyName(_modelId);
						var cacheDependencyFilePath = WebPath.GetPath(WebPathEntry.SiteConfigFolder, cacheFileDependencyName, WebPathType.Physical);


						// The item never expires by time and is not evicted under memory pressure;
						// it leaves the cache when the dependency file changes or is deleted,
						// which invokes the callback.
						cache.Add
						(	modelCacheKey,
							diagObj,
							new CacheDependency(cacheDependencyFilePath),
							Cache.NoAbsoluteExpiration,
							Cache.NoSlidingExpiration,
							CacheItemPriority.NotRemovable,
							removeDiagObjectFromCacheCallback
						);

						if (WebConfiguratorSettings.LogMasterCacheActivity) Log.Write(string.Format("Master diag cache object initialized and added to cache.\r\nKey: {0}", modelCacheKey), LogVerbosity.Normal);
					}
				}
			}
			
			return diagObj;
		}


		private static void removeDiagObjectFromCacheCallback (  string key, object value , CacheItemRemovedReason reason  )
		{
			// A removed value of any other type is only logged, with its type name or NULL.
			if (!(value is MasterDiagSyncObjBase siteMod))
			{
				Log.Write(string.Format("Unexpected type removed from cache for key '{0}': {1}", key, value?.GetType().FullName ?? "NULL"), LogVerbosity.Normal);
				return;
			}

			if (WebConfiguratorSettings.LogMasterCacheActivity)
			{
				Log.Write(string.Format("Removing master diag object from cache.\r\nKey:         {0}\r\nReason:      {1}", key, reason), LogVerbosity.Normal);

				(value as IDisposable)?.Dispose();
			}
		}
	}
}
