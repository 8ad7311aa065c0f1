/*
 * Caches one ConfigDataAdapter per series in the ASP.NET application cache, with the same
 * double-checked lock and site-config file dependency as the calculation engine cache, so the
 * adapter is rebuilt only after that file changes and evicts it.
 */
using System;
using System.Web;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.MPC.Common.CalcEngine;
using Renlerio.MPC.Common.Integration;

namespace Renlerio.MPC.Common.StateManagement
{
  // One for Each Category's ConfigDataAdapter
  internal sealed class MasterCache_ConfigDataAdapterSyncObj : IMasterSyncObj<SeriesIdentifier>
  {
    private const string CacheKeyPrefix = "MASTERCONFIGDATAADAPTER:";
    private readonly System.Object _syncObj = new object();

    // Populated during page-load from SSD
    private SeriesIdentifier _seriesIdentifier;
    public void AssignIdentifier(SeriesIdentifier identifier)
    {
      _seriesIdentifier = identifier;
    }

    internal ConfigDataAdapter GetConfigDataAdapter(MasterCategoryOptionInfo masterCategoryOptionInfo, CompatEngine compatEngine)
    {
      var         cache          = HttpContext.Current.Cache;
      // The key is the prefix plus the master series key of the identifier set through
      // AssignIdentifier, so that identifier must be assigned before this call; the two caches
      // share the series key but differ by prefix.
      var         seriesCacheKey = $"{CacheKeyPrefix}{MasterCache.GetMasterSeriesKey(_seriesIdentifier)}";

      if (!(cache.Get(seriesCacheKey) is ConfigDataAdapter configDataAdapter))
      {
        lock (_syncObj)
        {
          if (!(cache.Get(seriesCacheKey) is ConfigDataAdapter configDataAdapter2))
          {
			  configDataAdapter = ConfigDataAdapterFactory.Create(masterCategoryOptionInfo, compatEngine);
			  cache.Insert(seriesCacheKey, configDataAdapter, new System.Web.Caching.CacheDependency(WebPath.GetPath(WebPathEntry.SiteConfigFolder,
				  MasterCache.GetCacheFileDependencyName(_seriesIdentifier), WebPathType.Physical)));
          }
          else
			  configDataAdapter = configDataAdapter2;
        }
      }

      return configDataAdapter;
    }
  }
}
