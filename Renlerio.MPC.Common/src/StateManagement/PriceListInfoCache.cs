/*
 * Loads, at construction, the price lists of one publish set and the default price list for each
 * series, model and model variant. Numeric default values that match a price list Id are stored as
 * that list's Name. The constructor order matters because both mapping loaders resolve ids against
 * PriceLists. Lookups on the mappings scan the keys with Equals instead of hashing, and the
 * variant overloads only consider keys that are ModelVariantIdentifier.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Renlerio.Common;
using Renlerio.Common.Utility;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.Core.Utility.Collections;
using Renlerio.MPC.Common.DAL.Interfaces;
using Renlerio.MPC.Common.DAL.Services;

namespace Renlerio.MPC.Common.StateManagement
{
    internal class PriceListInfoCache
    {
        public PriceListInfoCache(IPublishSetIdentifier publishSetIdentifier)
        {
            PublishSetIdentifier = publishSetIdentifier;
            // PriceLists must be loaded before the two mappings, which look up ids in it.
            PriceLists = loadPriceLists();
            seriesDefaultPriceListMappings = loadSeriesDefaultPriceListMapping();
            modelDefaultPriceListMappings = loadModelDefaultPriceListMapping();
        }

        /// <summary>
        /// This has no try/catch, so a failure here leaves the constructor, unlike the two mapping
        /// loaders, which log the error and continue.
        /// </summary>
        private CaseInsensitiveDictionary<PriceListInfo> loadPriceLists() =>
            _dataService.GetPriceLists(PublishSetIdentifier).ToCaseInsensitiveDictionary(pli => pli.Name, pli => pli);

        private Dictionary<SeriesIdentifier, string> loadSeriesDefaultPriceListMapping()
        {
            var result = new Dictionary<SeriesIdentifier, string>();
            try
            {
                foreach (var mapping in _dataService.GetSeriesDefaultPriceLists(PublishSetIdentifier.PublishSetId))
                {
                    // If the default parses as an int matching a price list Id, the mapping object
                    // itself is changed to hold the Name. For example, "12" becomes "Retail" if
                    // list 12 is named Retail, while "Retail", or a number that matches no list,
                    // stays as it is.
                    if (int.TryParse(mapping.DefaultPriceList, out var defaultPriceListId))
                    {
                        var pl = PriceLists.Values.FirstOrDefault(x => x.Id == defaultPriceListId);
                        if (pl != null)
                        {
                            mapping.DefaultPriceList = pl.Name;
                        }
                    }
                    // Rows whose series is not in the identifier cache are dropped.
                    var sr = IdentifiersUtil.GetSeriesFromCache(mapping.SeriesId);
                    if (sr != null && !result.ContainsKey(sr))
                    {
                        // The first mapping for a series is kept; later rows for the same
                        // series are skipped.
                        result.Add(sr, mapping.DefaultPriceList);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.WriteException(ex, "Error loading series default price list mappings.");
            }
            return result;
        }

        /// <summary>
        /// Does the same id-to-name conversion as the series loader, but returns the result instead
        /// of changing the mapping.
        /// </summary>
        private string getPriceListName(string priceListName)
        {
            if (int.TryParse(priceListName, out var defaultPriceListId))
            {
                var priceList = PriceLists.Values.FirstOrDefault(x => x.Id == defaultPriceListId);
                return priceList?.Name ?? priceListName;
            }
            return priceListName;
        }

        private Dictionary<ModelIdentifier, string> loadModelDefaultPriceListMapping()
        {
            var result = new Dictionary<ModelIdentifier, string>();
            try
            {
                foreach (var mapping in _dataService.GetModelDefaultPriceLists(PublishSetIdentifier.PublishSetId))
                {
                    var md = IdentifiersUtil.GetModelFromCache(mapping.SeriesId, mapping.ModelId);
                    // Rows that resolve to ModelIdentifier.Unspecified add neither a model entry
                    // nor a variant entry.
                    if (md != ModelIdentifier.Unspecified)
                    {
                        if (md != null && !result.ContainsKey(md))
                        {
                            // The base model entry takes BaseModelDefaultPriceList, and the first
                            // row for a model wins.
                            result.Add(md, getPriceListName(mapping.BaseModelDefaultPriceList));
                        }

                        if (mapping.ModelVariantId != null)
                        {
                            // The variant key wraps the model key and shares the same dictionary,
                            // so one model can have a base entry and several variant entries, each
                            // using the row's DefaultPriceList.
                            md = new ModelVariantIdentifier(md, mapping.ModelVariantId);
                            if (!result.ContainsKey(md))
                            {
                                result.Add(md, getPriceListName(mapping.DefaultPriceList));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.WriteException(ex, "Error loading model default price list mappings.");
            }
            return result;
        }

        public IPublishSetIdentifier PublishSetIdentifier { get; }
        public CaseInsensitiveDictionary<PriceListInfo> PriceLists { get; }
        public bool TryGetPriceList(string name, out PriceListInfo value) => PriceLists.TryGetValue(name, out value);

        private readonly IPriceListInfoDataService _dataService = new PriceListInfoDataService();

        private Dictionary<SeriesIdentifier, string> seriesDefaultPriceListMappings { get; }
        private Dictionary<ModelIdentifier, string> modelDefaultPriceListMappings { get; }

        /// <summary>
        /// Keys are compared with Equals in a linear scan, not through the dictionary's hash
        /// lookup.
        /// </summary>
        public bool ContainsPriceListMappingForSeries(SeriesIdentifier series) => seriesDefaultPriceListMappings.Keys.Any(k => k.Equals(series));

        public bool TryGetPriceListMappingForSeries(SeriesIdentifier series, out string mapping)
        {
            // When nothing matches, FirstOrDefault yields the default pair, whose Key is null, so
            // the method returns false and mapping is null.
            var kvp = seriesDefaultPriceListMappings.FirstOrDefault(x => x.Key.Equals(series));
            mapping = kvp.Value;
            return kvp.Key != null;
        }

        public bool ContainsPriceListMappingForModel(ModelIdentifier model) => modelDefaultPriceListMappings.Keys.Any(k => k.Equals(model));

        public bool TryGetPriceListMappingForModel(ModelIdentifier model, out string mapping)
        {
            var kvp = modelDefaultPriceListMappings.FirstOrDefault(x => x.Key.Equals(model));
            mapping = kvp.Value;
            return kvp.Key != null;
        }

        public bool ContainsPriceListMappingForModel(ModelVariantIdentifier model)
        {
            // Keys that are not ModelVariantIdentifier become null through the cast and count as
            // no match, so base model entries are never returned here.
            return modelDefaultPriceListMappings.Keys.Any(k => (k as ModelVariantIdentifier)?.Equals(model) ?? false);
        }
        public bool TryGetPriceListMappingForModel(ModelVariantIdentifier model, out string mapping)
        {
            var kvp = modelDefaultPriceListMappings.FirstOrDefault(x => (x.Key as ModelVariantIdentifier)?.Equals(model) ?? false);
            mapping = kvp.Value;
            return kvp.Key != null;
        }
    }
}
