/*
 * Turns one config line into flat lists of ERP items, sales lines and assemblies. The context
 * constructor runs three steps in order. First it initialises mapped properties for the series ids
 * of the line item element and all of its nested lineitem descendants. Next it walks the line's
 * options and its nested lines recursively, giving each sales line a hierarchical number such as
 * "001.002". Last it attaches existing ERP sales lines that match on record id and nested line
 * number. Top-level assemblies are also grouped by BOM hash and by route hash.
 * ApplySalesLinesToAssemblies is a separate public step that links assemblies to sales lines once
 * those lines have a new or existing record.
 */
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Collections;
using Renlerio.MSAx.Core.Config;
using Renlerio.MSAx.Core.Sdk;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Renlerio.MSAx.Core.Entities
{
    public class AxConfiguration
    {
        /// <summary>
        /// Set only by the context constructor. An instance made with the parameterless constructor
        /// keeps this null and has empty lists.
        /// </summary>
        private readonly ConfigLine _sourceConfigLine;
        public List<AxItem> Items => _items;
        public List<AxSalesLine> SalesLines => _salesLines;
        public List<AxAssembly> Assemblies => _assemblies;
        public ConfigLine SourceConfigLine => _sourceConfigLine;
        public Dictionary<string, List<AxAssembly>> UniqueBomAssemblyGroups => _uniqueBomAssemblyGroups;
        public Dictionary<string, List<AxAssembly>> UniqueRouteAssemblyGroups => _uniqueRouteAssemblyGroups;

    #region .Fields
    private readonly List<AxItem> _items = new List<AxItem>();
        private readonly List<AxSalesLine> _salesLines = new List<AxSalesLine>();
        private readonly List<AxAssembly> _assemblies = new List<AxAssembly>();
        /// <summary>
        /// Keys are compared with InvariantCultureIgnoreCase, so hashes that differ only in letter
        /// case fall into the same group.
        /// </summary>
        private readonly Dictionary<string, List<AxAssembly>> _uniqueBomAssemblyGroups = new Dictionary<string, List<AxAssembly>>(StringComparer.InvariantCultureIgnoreCase);
        private readonly Dictionary<string, List<AxAssembly>> _uniqueRouteAssemblyGroups = new Dictionary<string, List<AxAssembly>>(StringComparer.InvariantCultureIgnoreCase);
        #endregion

        #region .Constructors

        public AxConfiguration()
        {
        }

        /// <summary>
        /// ApplyExistingSalesLinesToAxSalesLines must run last, because it reads the SalesLines
        /// filled in by addSalesLinesFromConfigLine.
        /// </summary>
        public AxConfiguration(IDynamicServiceContext context, ConfigLine line) : this()
        {
            _sourceConfigLine = line;

            //pre-map these sources so we have their mappings from the beginning
            if (line.LineItemElem != null)
            {
                // The root line item element must carry a seriesid attribute; if it is absent,
                // .Value is read on null and throws.
                var series = new List<string>()
                {
                    line.LineItemElem.Attribute("seriesid").Value
                };

                // Find all line item reqs
                var nestedLines = line.LineItemElem.Descendants("lineitem");

                if (nestedLines != null)
                {
                    // Extract seriesids
                    var nestedSeries = nestedLines.Attributes("seriesid").Select(x => x.Value);

                    if (nestedSeries != null && nestedSeries.Any())
                    {
                        // Add seriesids
                        series.AddRange(nestedSeries);
                    }
                }

                foreach (var seriesId in series)
                {
                    context.InitMappedPropertiesForSeries(seriesId);
                }
            }

            // An empty parent number makes the top-level line's number unprefixed, for example
            // "001".
            addSalesLinesFromConfigLine(context, line, string.Empty);

            ApplyExistingSalesLinesToAxSalesLines(context);
        }

        #endregion

        #region Methods

        public List<AxAssembly> GetUniqueRouteAssemblies()
        {
            // Each group holds at least one assembly, so v[0] is the first assembly registered for
            // that route hash. It stands for every assembly sharing the hash.
            return UniqueRouteAssemblyGroups.Values.Select(v => v[0]).ToList();
        }

        public List<AxAssembly> GetUniqueBomAssemblies()
        {
            return UniqueBomAssemblyGroups.Values.Select(v => v[0]).ToList();
        }
        /// <summary>
        /// Builds the hierarchical number from the zero-based ConfigLineNo. Trace: a top line with
        /// ConfigLineNo 0 gives "001". A nested line under it with ConfigLineNo 2 gives "001.003".
        /// Every option on the line gets this same number on its sales line.
        /// </summary>
        private void addSalesLinesFromConfigLine(IDynamicServiceContext context, ConfigLine line, string parentNestedLineNumber)
        {
            //zero based indexing that we are using for config lines needs to be offset for a one based indexing that this parsing uses
            var currentLineNo = line.ConfigLineNo + 1;
            var currentNestedLineNumber = string.IsNullOrEmpty(parentNestedLineNumber)
                ? currentLineNo.ToString("000")
                : parentNestedLineNumber + "." + currentLineNo.ToString("000");

            foreach (var option in line.LineOptions)
            {
                AxItem axItem = null;

                // An option that carries an assembly produces three things: an assembly item, a
                // top-level AxAssembly with no parent, and, recursively, items for its
                // sub-assemblies and materials. Any other option produces a plain option item.
                // Either way, one sales line is added per option using the item's ItemId and
                // ConfigId.
                if (option.Assembly != null)
                {
                    //this is an assembly display item
                    //add the Item
                    axItem = new AxItem(context, option.Assembly);
                    _items.Add(axItem);

                    var axAssembly = new AxAssembly(null, option.Assembly, context, 0, axItem.ItemId, axItem.ConfigId, currentNestedLineNumber);
                    //keep a mapping from config-related info to this BomId assembly
                    addToUniqueBomRoute(axAssembly);
                    _assemblies.Add(axAssembly);

                    //any assemblies from the option format string needs to be recursively processed
                    processAssemblyItems(context, option.Assembly, axAssembly);
                }
                else
                {
                    axItem = new AxItem(option);
                    _items.Add(axItem);
                }

                //add the Sales Line
                _salesLines.Add(new AxSalesLine(context, option, axItem.ItemId, axItem.ConfigId, currentNestedLineNumber));
            }

            //include line options from any nested lines
            foreach (var nestedLine in line.NestedConfigLines)
            {
                // The current number becomes the prefix, so deeper nesting adds one dotted segment
                // per level.
                addSalesLinesFromConfigLine(context, nestedLine, currentNestedLineNumber);
            }
        }

        /// <summary>
        /// Registers the assembly under both its BomHash and its RouteHash. The first assembly
        /// added for a hash opens the group, and later ones are appended. In the shown code only
        /// top-level option assemblies are registered; sub-assemblies added in processAssemblyItems
        /// are not grouped.
        /// </summary>
        private void addToUniqueBomRoute(AxAssembly parentAssembly)
        {
            //keep a mapping of unique bom id to the list of assemblies that have the same bom id
            if (UniqueBomAssemblyGroups.ContainsKey(parentAssembly.BomHash))
            {
                UniqueBomAssemblyGroups[parentAssembly.BomHash].Add(parentAssembly);
            }
            else
            {
                UniqueBomAssemblyGroups.Add(parentAssembly.BomHash, new List<AxAssembly>() { parentAssembly });
            }
            //keep a mapping of unique route id to the list of assemblies that have the same route id
            if (UniqueRouteAssemblyGroups.ContainsKey(parentAssembly.RouteHash))
            {
                UniqueRouteAssemblyGroups[parentAssembly.RouteHash].Add(parentAssembly);
            }
            else
            {
                UniqueRouteAssemblyGroups.Add(parentAssembly.RouteHash, new List<AxAssembly>() { parentAssembly });
            }
        }

        /// <summary>
        /// Walks depth-first. All sub-assemblies, each with its own subtree, are added before the
        /// current assembly's materials. Sub-assemblies get a null nested line number.
        /// </summary>
        private void processAssemblyItems(IDynamicServiceContext context, ConfigAssembly assembly, AxAssembly parentAssembly)
        {
            foreach (var subAssembly in assembly.SubAssemblies)
            {
                //add the Item
                var subAxItem = new AxItem(context, subAssembly);
                _items.Add(subAxItem);

                //add the Assembly
                _assemblies.Add(new AxAssembly(parentAssembly, subAssembly, context, 0, subAxItem.ItemId, subAxItem.ConfigId, null));

                //recursively process sub-assemblies
                processAssemblyItems(context, subAssembly, parentAssembly);
            }

            foreach (var material in assembly.Materials)
            {
                //add the Item
                var materialItem = new AxItem(material);
                // The material constructor of AxItem does not set SeriesId, so the owning
                // assembly's series is copied here.
                materialItem.SeriesId = assembly.SeriesId;
                _items.Add(materialItem);
            }
        }

        /// <summary>
        /// Compares every assembly with every sales line. Lines with neither NewLine nor
        /// ExistingLine are skipped. An assembly takes a sales line only when both the record id
        /// and the line number match. If several lines match, the last one in SalesLines wins.
        /// </summary>
        public void ApplySalesLinesToAssemblies(IDynamicServiceContext context)
        {
            if (Assemblies == null || !Assemblies.Any())
                return;

            foreach (var assembly in Assemblies)
            {
                foreach (var salesLine in SalesLines)
                {
                    var usedLine = salesLine.NewLine ?? salesLine.ExistingLine;
                    if (usedLine == null)
                        continue;

                    var lineNumber = context.AxDataBridge.GetSalesLineExpNestedLineNumber(usedLine);
                    // When no nested line number is stored, the config line number is padded to
                    // three digits instead; for example 4 becomes "004". No +1 offset is applied
                    // here.
                    if (string.IsNullOrEmpty(lineNumber))
                    {
                        var configLineCandidate = context.AxDataBridge.GetSalesLineExpConfigLine(usedLine);
                        
                        if(configLineCandidate.HasValue)
                            lineNumber = configLineCandidate.Value.ToString("000");
                    }

                    if (assembly.Rid.AreEqual(context.AxDataBridge.GetSalesLineExpRecordId(usedLine))
                         && assembly.NestedLineNo.AreEqual(lineNumber))
                    {
                        assembly.SalesLine = salesLine;
                    }
                }
            }
        }

        /// <summary>
        /// Looks up each sales line's Rid among the context's existing lines. It attaches the
        /// existing line only when the stored nested line number, or its three-digit config line
        /// fallback, matches. Sales lines without a match keep their current ExistingLine.
        /// </summary>
        public void ApplyExistingSalesLinesToAxSalesLines(IDynamicServiceContext context)
        {
            if (SalesLines == null || !SalesLines.Any())
                return;

            //get a dictionary of existing lines by rid
            var ridMap = getRidMap(context);

            foreach (var salesLine in SalesLines)
            {
                ridMap.TryGetValue(salesLine.Rid, out MSAxEntity existingLine);

                if (existingLine != null)
                {
                    var lineNumber = context.AxDataBridge.GetSalesLineExpNestedLineNumber(existingLine);
                    if (string.IsNullOrEmpty(lineNumber))
                    {
                        var configLineCandidate = context.AxDataBridge.GetSalesLineExpConfigLine(existingLine);

                        if (configLineCandidate.HasValue)
                            lineNumber = configLineCandidate.Value.ToString("000");
                    }

                    if (salesLine.NestedLineNo.AreEqual(lineNumber))
                    {
                        salesLine.ExistingLine = existingLine;
                    }
                }
            }
        }

        /// <summary>
        /// Indexes the context's existing lines by record id, case-insensitively. When two lines
        /// share a record id, the later one replaces the earlier.
        /// </summary>
        private CaseInsensitiveDictionary<MSAxEntity> getRidMap(IDynamicServiceContext context)
        {
            var result = new CaseInsensitiveDictionary<MSAxEntity>();
            var lines = context.ExistingLines;

            foreach (var line in lines)
            {
                var rid = context.AxDataBridge.GetSalesLineExpRecordId(line);
                if (!result.ContainsKey(rid))
                {
                    result.Add(rid, line);
                }
                else
                {
                    result[rid] = line;
                }
            }

            return result;
        }
        #endregion
    }
}
