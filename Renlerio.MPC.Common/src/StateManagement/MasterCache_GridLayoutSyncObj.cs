/*
 * Caches a string built by a caller-supplied initializer for a template, with one entry per
 * culture, in an ASP.NET cache. Misses are filled under a per-instance lock after a second check.
 * The entry is marked not removable and has no expiry, so only a change to the template's control
 * file or an explicit removal drops it.
 */
using System;
using Renlerio.Common.Utility;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.MPC.Common.Integration;
using System.Globalization;
using System.Web;
using System.Web.Caching;
using Renlerio.Common.Configuration;

namespace Renlerio.MPC.Common.StateManagement
{
  // One for Each Category; +N for each language
  internal sealed class MasterCache_GridLayoutSyncObj : IMasterSyncObj<ITemplateIdentifier>
  {
    private const string CacheKeyPrefix = "MASTERGRIDLAYOUTS:";
    private readonly System.Object _syncObj = new object();

    // Populated during page-load from SSD
    private ITemplateIdentifier _identifier;
    public void AssignIdentifier(ITemplateIdentifier identifier)
    {
      _identifier = identifier;
    }

    internal string GetMasterPropertySetInfo(CultureInfo language, Func<string> initializer,
      Cache cacheSource = null)
    {
      if (initializer == null) throw new ArgumentNullException("initializer");

      var cache               = cacheSource ?? HttpRuntime.Cache;
      var masterTemplateCacheKey      = MasterCache.GetMasterTemplateKey(_identifier);
      // The culture name is appended directly, so the key for en-US ends with the template key
      // followed by "en-US", and each language gets its own entry.
      var publishSetCacheKey = CacheKeyPrefix + masterTemplateCacheKey + language.Name;

      // Wrapped in a delegate so the same lookup runs both before and after the lock is taken.
      Func<string> readPublishSet = (() => cache.Get(publishSetCacheKey) as string);
      var       publishSet      = readPublishSet();

      if (publishSet == null)
      {
        lock (_syncObj)
        {
          publishSet = readPublishSet();
          if (publishSet == null)
          {
            if(WebConfiguratorSettings.LogMasterCacheActivity) Log.Write(String.Format("Instantiating master grid layouts.\r\nPublish Set: {0}", _identifier.PublishSetGuid));
            publishSet = initializer();

            var psName = _identifier.ControlName;
            var psFilePath = WebPath.GetPath(WebPathEntry.SiteControlsFolder, psName, WebPathType.Physical);
            cache.Add
              (publishSetCacheKey, publishSet, new CacheDependency(psFilePath), System.Web.Caching.Cache.NoAbsoluteExpiration, System.Web.Caching.Cache.NoSlidingExpiration, CacheItemPriority.NotRemovable, removeGridLayoutsFromCacheCallback);

            if(WebConfiguratorSettings.LogMasterCacheActivity) Log.Write(String.Format("Master GridLayouts [{0}] added to global cache.\r\nPublish Set: {1}", publishSetCacheKey, _identifier.PublishSetGuid));

          }
        }
      }

      return publishSet;
    }

    /// <summary>
    /// Runs when the entry is removed for any reason, and logs only when the removed value is not a
    /// string.
    /// </summary>
    private static void removeGridLayoutsFromCacheCallback(string key, Object value, CacheItemRemovedReason reason)
    {
      if (!(value is string))
        Log.Write(string.Format("Unexpected type removed from cache for key '{0}': {1}", key, value.GetType().FullName));
    }
  }
}
