/*
 * Lazily builds one calculation engine per series and caches it in the ASP.NET application cache,
 * keyed by the series identifier passed to AssignIdentifier, which must be set before
 * GetCalculationEngine runs. On a cache miss it takes a per-instance lock and checks again. It
 * then builds the engine through Initialize and stores it with a file dependency, so a change to
 * that site config file evicts the entry and the next call rebuilds it. Initialize resolves the
 * engine from the service provider, builds a config context from the data adapter and hands the
 * engine a formula record factory.
 */
using System;
using System.Web;
using System.Web.Caching;
using Renlerio.CalcEngine;
using Renlerio.CalcEngine.Context;
using Renlerio.Common.Configuration;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Diagnostics;
using Renlerio.MPC.Common.CalcEngine;
using Renlerio.MPC.Common.Integration;
using Renlerio.Common.Utility;
using Microsoft.Extensions.DependencyInjection;
using Renlerio.MPC.Common.PerfMeasure;

namespace Renlerio.MPC.Common.StateManagement
{
  // One for Each Category's CalculationEngine
  internal sealed class MasterCache_CalculationEngineSyncObj : IMasterSyncObj<SeriesIdentifier>
  {
    private const string CacheKeyPrefix = "MASTERCALCULATIONENGINE:";
    private readonly System.Object _syncObj = new object();

    // Populated during page-load from SSD
    private SeriesIdentifier _seriesIdentifier;
    public void AssignIdentifier(SeriesIdentifier identifier)
    {
      _seriesIdentifier = identifier;
    }

    internal ICalculationEngine GetCalculationEngine
      (MasterCategoryOptionInfo masterCategoryOptionInfo, CompatEngine compatEngine, IConfigDataAdapter dataAdapter)
    {
      var cache = HttpContext.Current.Cache;
      var seriesCacheKey = $"{CacheKeyPrefix}{MasterCache.GetMasterSeriesKey(_seriesIdentifier)}";

      // The first lookup takes no lock; only misses contend for it.
      if (!(cache.Get(seriesCacheKey) is ICalculationEngine calculationEngine))
      {
        lock (_syncObj)
        {
          // Checked again under the lock because another thread may have inserted the engine while
          // this one waited, which avoids initializing twice.
          if (!(cache.Get(seriesCacheKey) is ICalculationEngine cachedEngine))
          {
            calculationEngine = Initialize(masterCategoryOptionInfo, compatEngine, dataAdapter);
            // Kept until the series is published again, as its PropSheet pool is.
            cache.Insert(seriesCacheKey, calculationEngine, new CacheDependency(WebPath.GetPath(WebPathEntry.SiteConfigFolder,
              MasterCache.GetCacheFileDependencyName(_seriesIdentifier), WebPathType.Physical)));
          }
          else
            calculationEngine = cachedEngine;
        }
      }

      return calculationEngine;
    }

    private ICalculationEngine Initialize(MasterCategoryOptionInfo masterCategoryOptionInfo,
      CompatEngine compatEngine, IConfigDataAdapter dataAdapter)
    {
      Spew.WriteLine(() => {
        return $"MasterCache_CalculationEngineSyncObj.Initialize - called; masterCategoryOptionInfo={masterCategoryOptionInfo.ObjectInfo()}, compatEngine={compatEngine.ObjectInfo(o => o.Id)}";
      });
      // Inside a request MasterServiceProvider.Current is that request's scope; outside a request
      // it is the application root provider.
      var calculationEngine = MasterServiceProvider.Current.GetRequiredService<ICalculationEngine>();
      var measure            = MeasureWrap.StartNew("ConfigContextFactory.Create", WebConfiguratorSettings.PerfMeasureForceGarbageCollection);
      var configContext =
        ConfigContextFactory.Create(masterCategoryOptionInfo, dataAdapter);
      measure?.End();
      Spew.WriteLine(() => PropSheetCalcEngine.spew_debugWriteConfigContext(configContext, "configContext (before initialization)", compatEngine.SeriesId));
      // Formula records are passed as a delegate rather than built here, so the engine calls it
      // when it needs them.
      calculationEngine.Initialize(configContext,
        () => FormulaRecordFactory.Create(masterCategoryOptionInfo, compatEngine));
      Spew.WriteLine(() => $"MasterCache_CalculationEngineSyncObj.Initialize - returning");
      return calculationEngine;
    }
  }
}
