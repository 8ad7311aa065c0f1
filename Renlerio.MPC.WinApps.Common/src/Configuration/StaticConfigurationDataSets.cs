/*
 * Builds label and ConsistencyModel pairs for display. The iterator yields just one pair,
 * "Host-dependent", and creates a new map object each time it is enumerated.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Renlerio.Common.Configuration;

namespace Renlerio.MPC.WinApps.Common.Configuration
{
  /// <summary>
  /// Provides display labels for consistency models.
  /// </summary>
  public static class StaticConfigurationDataSets
  {
    public class ConsistencyModelMap
    {
      public string Label { get; set; }
      public ConsistencyModel Model { get; set; }
    }

    public static IEnumerable<ConsistencyModelMap> ConsistencyModelMaps()
    {
      yield return new ConsistencyModelMap { Label = "Host-dependent", Model = ConsistencyModel.HostDependent };
    }
  }
}
