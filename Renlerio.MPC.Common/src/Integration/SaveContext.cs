/*
 * Describes one save of a line item to the integration hooks. Static factories fix the save kind
 * and flags. For add and update saves, the constructor resolves every series, including the
 * primary one, and maps each to its publish-set info, which the category checks then query. Remove
 * saves keep only the distinct series list. Commit-only saves keep neither, so the checks return
 * false and AllSeriesIds yields nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Renlerio.Core.Utility.Collections;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common.StateManagement;

namespace Renlerio.MPC.Common.Integration;

public sealed class SaveContext : ISaveContext
{
    public static SaveContext Add(int lineItemId, string seriesId, IEnumerable<string> allSeries, bool isNewConfiguration)
    {
        return new SaveContext(SaveType.Add, lineItemId, seriesId, allSeries, isNewConfiguration, null);
    }

    public static SaveContext Remove(int lineItemId, string seriesId, IEnumerable<string> allSeries)
    {
        return new SaveContext(SaveType.Remove, lineItemId, seriesId, allSeries, false, null);
    }

    public static SaveContext Update(int lineItemId, string seriesId, IEnumerable<string> allSeries, string origConfigurationXml)
    {
        return new SaveContext(SaveType.Update, lineItemId, seriesId, allSeries, false, origConfigurationXml);
    }

    public static SaveContext Duplicate(int lineItemId, string seriesId, IEnumerable<string> allSeries)
    {
        // A duplicate is saved as an Add flagged as a new configuration, which also drops any
        // original configuration XML.
        return new SaveContext(SaveType.Add, lineItemId, seriesId, allSeries, true, null);
    }

    public static SaveContext CommitConfigOnly()
    {
        // No line item or series applies here, so -1 and nulls are passed, and the constructor
        // returns before touching either series field.
        return new SaveContext(SaveType.CommitConfigOnly, -1, null, null, false, null);
    }

    private SaveContext(SaveType saveType, int lineItemId, string seriesId, IEnumerable<string> allSeries, bool isNewConfiguration, string origConfigurationXml)
    {
        SaveType = saveType;
        LineItemId = lineItemId;
        SeriesId = seriesId;
        IsNewConfiguration = isNewConfiguration;
        OriginalConfigurationXml = isNewConfiguration ? null : origConfigurationXml;
        if (saveType != SaveType.Add
            && saveType != SaveType.Update
            && saveType != SaveType.Remove
            ) return;
        // The primary series is appended and repeats are removed. For example, allSeries {A, B}
        // with seriesId B gives {A, B}. Concat throws if allSeries is null for these save kinds.
        var series = allSeries.Concat(seriesId.ToEnumerable()).Distinct().ToList();
        if (saveType == SaveType.Remove)
        {
            _seriesIds = series;
        }
        else
        {
            // Distinct above keeps ToDictionary from throwing on a repeated id, though ids
            // differing only in case stay as separate entries.
            var seriesMap = series.ToDictionary(s => s, s => IdentifiersUtil.GetSeriesFromCache(s));
            var pubSetIds = seriesMap.Values
                .Select(s => s.PublishSetId).Distinct()
                .ToList();
            // Each publish set is fetched once and keyed by its info Id, so series in the same
            // publish set share one info object.
            var dicPubSetInfo = pubSetIds
                .Select(id => MasterCacheUtil.GetPublishSetInfo(IdentifiersUtil.GetPublishSetFromCache(id)))
                .ToDictionary(x => x.Id, x => x);
            _pubSetInfo = new CaseInsensitiveDictionary<PublishSetInfo>(seriesMap.Count);
            _seriesIds = new List<string>(seriesMap.Count);
            foreach (var kv in seriesMap)
            {
                var s = kv.Value;
                // One unresolved series aborts the whole save rather than being skipped.
                if (s.Unresolved)
                    throw new Exception("Unable to resolve series for save: " + kv.Key + "; please verify the data is published.");
                // A series whose PublishSetId has no matching info entry is left out of both
                // AllSeriesIds and the category checks.
                if (dicPubSetInfo.TryGetValue(s.PublishSetId, out var pubInfo))
                {
                    _pubSetInfo.Add(s.SeriesId, pubInfo);
                    _seriesIds.Add(s.SeriesId);
                }
            }
        }
    }

    private readonly CaseInsensitiveDictionary<PublishSetInfo> _pubSetInfo;
    private readonly List<string> _seriesIds;

    public SaveType SaveType { get; }

    public int LineItemId { get; }

    public string SeriesId { get; }

    public bool IsNewConfiguration { get; }

    public string OriginalConfigurationXml { get; }

    public bool IsDirectPriceCat(string seriesId, string catId)
    {
        // False when there is no publish-set map (remove and commit-only saves) or when the series
        // is not in it.
        return _pubSetInfo != null && _pubSetInfo.TryGetValue(seriesId, out var pubSetInfo) && pubSetInfo.IsDirectPriceCat(catId);
    }

    public bool IsZeroNegQtyCat(string seriesId, string catId)
    {
        return _pubSetInfo != null && _pubSetInfo.TryGetValue(seriesId, out var pubSetInfo) && pubSetInfo.IsZeroNegQtyCat(catId);
    }

    public bool IsSuppressSalesLineCat(string seriesId, string catId)
    {
        return _pubSetInfo != null && _pubSetInfo.TryGetValue(seriesId, out var pubSetInfo) && pubSetInfo.IsSuppressSalesLineCat(catId);
    }

    public IEnumerable<string> AllSeriesIds
    {
        get
        {
            // Remove saves return their stored list here. Yielding item by item hides the list, so
            // callers cannot add to it.
            if (_seriesIds == null)
                yield break;
            foreach (var s in _seriesIds)
                yield return s;
        }
    }
}
