/*
 * Turns outbound property mappings into integration header values. A host header type and series
 * select the mappings, which are flattened from the main entity plus any nested header-reference
 * entities. Callers either get the aggregate mappings keyed by host header name, or get a detached
 * lineitemhostheader XML element. In that element plain values come first, and line aggregates go
 * under a summary child; values are read from the engine's current category selections or its base
 * property table. EvaluateAggregate works separately: it runs XPath over a configuration document
 * and returns the aggregate as text. No state lives between calls.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using Renlerio.Common.Diagnostics;
using Renlerio.Common.Utility;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Collections;
using Renlerio.Core.Utility.Xml;
using Renlerio.MPC.Common.Integration.PropertyMappings.Objects;
using static Renlerio.MPC.Common.StateManagement.UserState;
using Renlerio.MPC.Common.Utility;

namespace Renlerio.MPC.Common.Integration.PropertyMappings
{
    public static class AggregateHelper
    {
        #region internal immediate mode header mapping methods

        /// <summary>
        /// Returns only mappings that carry an aggregate of the requested kind, keyed
        /// case-insensitively by host header name. LineAggregate is checked for
        /// AggregateType.LineAggregate; ConfigAggregate is checked for every other aggregate type.
        /// </summary>
        internal static Core.Utility.Collections.CaseInsensitiveDictionary<MappedOutboundProp> GetAggregateHeaderMappings(string hostHeaderType, string seriesId, AggregateType aggregateType)
        {
            // headerType comes back lower-cased, and integrationType is set from the prefix before
            // the first dot. With no usable dot, both are empty strings.
            string headerType = getHeaderType(hostHeaderType, out string integrationType);
            var mappings = EntityMappingsUtil.LoadMappings(MappingDirectionFlags.Outbound, integrationType, seriesId, headerType, MappingKind.Header, log: null);
            var headerProps = collectHeaderMappings(mappings);

            // The chosen function is tested against NONE only. For example, a mapping with
            // LineAggregate SUM and ConfigAggregate NONE is kept for LineAggregate and dropped
            // otherwise.
            var aggregateProps = (aggregateType == AggregateType.LineAggregate ?
                headerProps.Where(p => p.LineAggregate != AggregateFunction.NONE) :
                headerProps.Where(p => p.ConfigAggregate != AggregateFunction.NONE));
            return aggregateProps.ToCaseInsensitiveDictionary(
                x => x.HostHeaderName,
                x => x);
        }

        /// <summary>
        /// Returns null when the series is missing or Unspecified, or when no entity mappings load.
        /// Otherwise it returns an element that has been removed from its temporary document, so a
        /// caller must import it before adding it to another document.
        /// </summary>
        internal static XmlNode GetMappingsLineItemHostHeader(string hostHeaderType, SeriesIdentifier seriesIdent)
        {
            XmlNode node = null;
            if (seriesIdent != null && seriesIdent != SeriesIdentifier.Unspecified)
            {
                string headerType = getHeaderType(hostHeaderType, out string integrationType);
                var mappings = EntityMappingsUtil.LoadMappings(MappingDirectionFlags.Outbound, integrationType, seriesIdent.SeriesId, headerType, MappingKind.Header, log: null);
                if (mappings?.Entity != null)
                {
                    // A throwaway document owns the new element. Without it, XmlDocumentCommon
                    // would have no owner document to create child nodes in.
                    var docHeader = new XmlDocument();
                    docHeader.LoadXml("<lineitemhostheader />");
                    node = docHeader.FirstChild;

                    // If this engine is null, appendLineItemHostHeaderNode adds nothing. The
                    // result is then an empty lineitemhostheader, because the empty summary is
                    // removed again below.
                    var engine = StateManagement.UserState.Util.GetEngineDirect(null);

                    // Mappings with a config-level aggregate are left out of the line header. What
                    // remains is either a plain value or a line aggregate.
                    var linePropertyMappings = collectHeaderMappings(mappings).Where(m => m.ConfigAggregate == AggregateFunction.NONE).ToList();
                    //check for duplicate attribute definitions
                    var duplicates = linePropertyMappings.GroupBy(m => m.HostHeaderName).Where(g => g.Count() > 1).ToHashSet();
                    // Duplicates only produce a warning and do not stop the build. The uniqueName
                    // filter below decides which mapping wins for each name.
                    if (duplicates.Count > 0)
                    {
                        var dupMappingsList = Core.Utility.DelimitedString.Build(duplicates.Select(x => x.Key), "\r\n");
                        Renlerio.Common.Utility.Log.WriteWarning($"Please verify that that mappings on the '{hostHeaderType}' entity and its dependents have unique Host Header Name values.\r\nDuplicate outbound mappings detected:\r\n==================\r\n" + dupMappingsList);
                    }

                    // This set is shared by both loops and filled lazily as each Where is
                    // enumerated. The first mapping to reach a name claims it, and all later ones
                    // are skipped. For example, if "Total" is both a plain mapping and a SUM
                    // mapping, the plain one is written and the SUM one is dropped.
                    var used = new HashSet<string>();
                    bool uniqueName(MappedOutboundProp am)
                    {
                        if (used.Contains(am.HostHeaderName))
                            return false;

                        used.Add(am.HostHeaderName);
                        return true;
                    }

                    // Plain mappings are appended directly under lineitemhostheader, in the order
                    // collectHeaderMappings produced them.
                    foreach (var attrMap in linePropertyMappings.Where(am => am.LineAggregate == AggregateFunction.NONE && uniqueName(am)))
                    {
                        appendLineItemHostHeaderNode(engine, node, attrMap);
                    }

                    //evaluate aggregates after we've added all non-aggardates so that aggregates have access to them
                    var summNode = XmlDocumentCommon.AppendSimpleNode(node, "summary");
                    // Line aggregates go under summary. They are only evaluated through
                    // evaluateLineAggregate when the mapping has a blank CatID; a mapping with a
                    // category ID is treated like a plain value for that category.
                    foreach (var attrMap in linePropertyMappings.Where(am => am.LineAggregate != AggregateFunction.NONE && uniqueName(am)))
                    {
                        appendLineItemHostHeaderNode(engine, summNode, attrMap);
                    }
                    // When no aggregate produced a node, the summary element is removed, so the
                    // output carries no empty summary element.
                    if (!summNode.HasChildNodes)
                        node.RemoveChild(summNode);

                    //remove so we don't have lineitemhostheader twice. but return so that it can be used
                    docHeader.RemoveChild(node);
                }
            }

            return node;
        }

        /// <summary>
        /// Collects the entity's own mappings first, then those of header-reference entities
        /// depth-first. That order determines which duplicate host header name wins in
        /// GetMappingsLineItemHostHeader. A null argument yields an empty list.
        /// </summary>
        private static IReadOnlyList<MappedOutboundProp> collectHeaderMappings(EntityMappings mappings)
        {
            List<MappedOutboundProp> props = new List<MappedOutboundProp>();
            if (mappings != null)
            {
                if (mappings.Entity?.Mappings != null)
                {
                    props.AddRange(mappings.Entity.Mappings);
                }

                addHeaderReferenceMappings(props, mappings.ReferenceEntities);
            }

            return props;
        }

        private static void addHeaderReferenceMappings(List<MappedOutboundProp> headerProps, IReadOnlyList<MappedReferenceEntity> referenceEntities)
        {
            if (referenceEntities == null)
                return;

            // Only HeaderReference entities are followed. Reference entities nested under any
            // other kind are not visited at all, even if they are header references themselves.
            foreach (var re in referenceEntities.Where(mre => mre.MappingKind == MappingKind.HeaderReference))
            {
                headerProps.AddRange(re.Mappings);
                addHeaderReferenceMappings(headerProps, re.ReferenceEntities);
            }
        }

        /// <summary>
        /// Writes at most one node for a mapping, and only in three cases. The first is a category
        /// the engine knows; the second is the literal "MPC" category, read from base properties.
        /// The third is a blank category, computed as a line aggregate over all selections. Any
        /// other category ID adds nothing.
        /// </summary>
        private static void appendLineItemHostHeaderNode(CompatEngine engine, XmlNode rootNode, MappedOutboundProp attrMap)
        {
            if (engine == null)
                return;

            string headerAttrName = attrMap.HostHeaderName;
            string categoryId = attrMap.CatID;
            UserCategory category = engine.CategoryOptionInfo.GetCategoryById(categoryId);
            if (category != null)
            {
                // Only the category's first selection supplies the value. A category with no
                // selection adds no node, whatever MissingBehavior says.
                var selection = category.FirstSelection();
                if (selection == null)
                    return;

                if (!tryGetProperty(category, attrMap.PropID, out UserProperty property))
                {

                    // Error throws and aborts the whole header build. DefaultValue writes the
                    // configured default, and Skip or any other value writes nothing.
                    switch (attrMap.MissingBehavior)
                    {
                        case MissingBehavior.DefaultValue:
                            addNode(rootNode, headerAttrName, attrMap.DefaultValue);
                            break;
                        case MissingBehavior.Error:
                            throw new InvalidOperationException(string.Concat("Mapped Property [", attrMap.PropID, "] not found in the category [", categoryId, "]."));
                        case MissingBehavior.Skip:
                            break;
                    }
                }
                else if (attrMap.PropID.IsEqualTo("LongDescription"))
                {
                    addNode(rootNode, headerAttrName, selection.Option.LongDescription);
                }
                else
                {
                    var value = engine.GetPropValue(selection, property.Row);
                    //xml string parsing of null and "literal death expression" returns "", or doesn't add the node at all
                    if (value == null || value is Renlerio.MPC.Common.CustomFunctions.NullExpression)
                    {
                        //still want to explicitly state null out in integration so that we clear this field
                        XmlNode node = addNode(rootNode, headerAttrName, (string)null);
                        XmlDocumentCommon.AppendAttribute(node, "isnull", "1");
                    }
                    else
                    {
                        // The value is passed as object, so it is written through its ToString()
                        // result.
                        addNode(rootNode, headerAttrName, value);
                    }
                }
            }
            else if (categoryId.IsEqualTo("MPC"))
            {
                //look for in base properties table...
                string propId = attrMap.SourcePropID;
                if (!propId.StartsWith("["))
                    propId = "[" + propId;
                if (!propId.EndsWith("]"))
                    propId += "]";

                var propValue = engine.Fps.GetPropTextUnformatted(propId);
                // An empty property text is passed as null, the same normalisation the addNode
                // overloads apply.
                XmlDocumentCommon.AppendSimpleNode(rootNode, headerAttrName, string.IsNullOrEmpty(propValue) ? null : propValue);
            }
            else if (string.IsNullOrWhiteSpace(categoryId))
            {
                evaluateLineAggregate(rootNode, attrMap, engine.CategoryOptionInfo.EnumSelections(), engine);
            }
        }

        /// <summary>
        /// For example, "abc.Order" with no entry in the name map gives integrationType "abc" and
        /// returns "order". A mapped entity name replaces the suffix but is lower-cased too. With
        /// no dot, or a dot at index 0, both outputs are empty strings.
        /// </summary>
        private static string getHeaderType(string hostHeaderType, out string integrationType)
        {
            integrationType = string.Empty;
            string headerType = string.Empty;
            if (hostHeaderType != null)
            {
                string mappedHeaderType = EntityMappingsUtil.GetHostHeaderTypeEntityNameForMappings(hostHeaderType);
                int index = hostHeaderType.IndexOf('.');
                if (index > 0)
                {
                    headerType = mappedHeaderType ?? hostHeaderType.Substring(index + 1);
                    integrationType = hostHeaderType.Substring(0, index);
                }
            }

            return headerType.ToLowerInvariant();
        }

        /// <summary>
        /// Numeric overloads format with the invariant culture, so decimals and doubles always use
        /// "." as the separator whatever the thread culture is.
        /// </summary>
        private static XmlNode addNode(XmlNode parentNode, string name, decimal value)
        {
            return addNode(parentNode, name, value.ToString(CultureInfo.InvariantCulture));
        }

        private static XmlNode addNode(XmlNode parentNode, string name, double value)
        {
            return addNode(parentNode, name, value.ToString(CultureInfo.InvariantCulture));
        }

        private static XmlNode addNode(XmlNode parentNode, string name, int value)
        {
            return addNode(parentNode, name, value.ToString());
        }

        /// <summary>
        /// Resolves overload choice at compile time only. A boxed decimal arriving here is written
        /// through its own ToString(), not through the invariant decimal overload.
        /// </summary>
        private static XmlNode addNode(XmlNode parentNode, string name, object value)
        {
            return addNode(parentNode, name, value?.ToString());
        }

        /// <summary>
        /// Empty strings are turned into null, so AppendSimpleNode gets the same argument for empty
        /// and missing text.
        /// </summary>
        private static XmlNode addNode(XmlNode parentNode, string name, string value)
        {
            return XmlDocumentCommon.AppendSimpleNode(parentNode, name, string.IsNullOrEmpty(value) ? null : value);
        }

        /// <summary>
        /// Aggregates one mapping across every selection the engine enumerates. A selection is
        /// skipped when its category lacks the property, except for LongDescription in COUNT and
        /// CONCATENATE. Most cases also skip null and NullExpression values; FIRST and LAST skip
        /// only null.
        /// </summary>
        private static void evaluateLineAggregate(XmlNode rootNode, MappedOutboundProp attrMap, IEnumerable<Selection> selections, CompatEngine engine)
        {
            switch (attrMap.LineAggregate)
            {
                case AggregateFunction.NONE:
                    break;
                // LongDescription counts every selection regardless of content. Other properties
                // count only selections whose value is set, so three selections with one null
                // value give 2.
                case AggregateFunction.COUNT:
                    int count = 0;
                    foreach (var sel in selections)
                    {
                        if (attrMap.PropID.IsEqualTo("LongDescription"))
                        {
                            count++;
                        }
                        else if (tryGetProperty(sel.Category, attrMap.PropID, out UserProperty property))
                        {
                            var value = engine.GetPropValue(sel, property.Row);
                            if (value != null && !(value is Renlerio.MPC.Common.CustomFunctions.NullExpression))
                            {
                                count++;
                            }
                        }
                    }
                    addNode(rootNode, attrMap.HostHeaderName, count);
                    break;
                // Convert.ToDecimal throws on a value it cannot convert, which aborts the whole
                // header build. With no matching values the node is still written as 0.
                case AggregateFunction.SUM:
                    decimal sum = 0;
                    foreach (var sel in selections)
                    {
                        if (tryGetProperty(sel.Category, attrMap.PropID, out UserProperty property))
                        {
                            var value = engine.GetPropValue(sel, property.Row);
                            if (value != null && !(value is Renlerio.MPC.Common.CustomFunctions.NullExpression))
                            {
                                sum += Convert.ToDecimal(value);
                            }
                        }
                    }
                    addNode(rootNode, attrMap.HostHeaderName, sum);
                    break;
                // The break inside the if exits only the foreach, ending at the first selection
                // with a non-null value. If every value is null, no node is added.
                case AggregateFunction.FIRST:
                    foreach (var sel in selections)
                    {
                        if (tryGetProperty(sel.Category, attrMap.PropID, out UserProperty property))
                        {
                            var value = engine.GetPropValue(sel, property.Row);
                            if (value != null)
                            {
                                addNode(rootNode, attrMap.HostHeaderName, value);
                                break;
                            }
                        }
                    }
                    break;
                case AggregateFunction.LAST:
                    // Same as FIRST, but walking the selections from the end, so the last non-null
                    // value is written.
                    foreach (var sel in selections.Reverse())
                    {
                        if (tryGetProperty(sel.Category, attrMap.PropID, out UserProperty property))
                        {
                            var value = engine.GetPropValue(sel, property.Row);
                            if (value != null)
                            {
                                addNode(rootNode, attrMap.HostHeaderName, value);
                                break;
                            }
                        }
                    }
                    break;
                // Values are collected so the mean uses only contributing selections. For example,
                // 2, null and 4 average to 3, not 2. Without any values no node is written.
                case AggregateFunction.AVG:
                    var works = new List<decimal>();
                    foreach (var sel in selections)
                    {
                        if (tryGetProperty(sel.Category, attrMap.PropID, out UserProperty property))
                        {
                            var value = engine.GetPropValue(sel, property.Row);
                            if (value != null && !(value is Renlerio.MPC.Common.CustomFunctions.NullExpression))
                            {
                                works.Add(Convert.ToDecimal(value));
                            }
                        }
                    }
                    if (works.Count > 0)
                        addNode(rootNode, attrMap.HostHeaderName, works.Average());
                    break;
                case AggregateFunction.MIN:
                    // The found flag, rather than the double.MaxValue start value, decides whether
                    // a node is written. So an empty set of values never emits the sentinel.
                    double minimum = double.MaxValue;
                    bool foundMinimum = false;
                    foreach (var sel in selections)
                    {
                        if (tryGetProperty(sel.Category, attrMap.PropID, out UserProperty property))
                        {
                            var value = engine.GetPropValue(sel, property.Row);
                            if (value != null && !(value is Renlerio.MPC.Common.CustomFunctions.NullExpression))
                            {
                                var tryNum = Convert.ToDouble(value);
                                if (tryNum <= minimum)
                                    minimum = tryNum;
                                foundMinimum = true;
                            }
                        }
                    }
                    if (foundMinimum)
                        addNode(rootNode, attrMap.HostHeaderName, minimum);
                    break;
                case AggregateFunction.MAX:
                    // Mirrors MIN with double.MinValue as the start and a found flag for the empty
                    // case.
                    double maximum = double.MinValue;
                    bool foundMaximum = false;
                    foreach (var sel in selections)
                    {
                        if (tryGetProperty(sel.Category, attrMap.PropID, out UserProperty property))
                        {
                            var value = engine.GetPropValue(sel, property.Row);
                            if (value != null && !(value is Renlerio.MPC.Common.CustomFunctions.NullExpression))
                            {
                                var tryNum = Convert.ToDouble(value);
                                if (tryNum >= maximum)
                                    maximum = tryNum;
                                foundMaximum = true;
                            }
                        }
                    }
                    if (foundMaximum)
                        addNode(rootNode, attrMap.HostHeaderName, maximum);
                    break;
                // Each value is followed by a newline, so the text ends with one. No length cap
                // applies here, unlike getConcatenation.
                case AggregateFunction.CONCATENATE:
                    var concatBuilder = new StringBuilder();
                    foreach (var sel in selections)
                    {
                        if (attrMap.PropID.IsEqualTo("LongDescription"))
                        {
                            concatBuilder.AppendLine(sel.LongDescription);
                        }
                        else if (tryGetProperty(sel.Category, attrMap.PropID, out UserProperty property))
                        {
                            var value = engine.GetPropValue(sel, property.Row);
                            if (value != null && !(value is Renlerio.MPC.Common.CustomFunctions.NullExpression))
                            {
                                concatBuilder.AppendLine(value.ToString());
                            }
                        }
                    }
                    addNode(rootNode, attrMap.HostHeaderName, concatBuilder.ToString());
                    break;
                default:
                    // Any other enum value throws instead of being silently ignored.
                    throw new System.ApplicationException(string.Format("Unsupported summarize method: {0}", attrMap.LineAggregate));
            }
        }

        /// <summary>
        /// Try to get the property from the category. Return true on success.
        /// </summary>
        /// <param name="category">The property's parent category</param>
        private static bool tryGetProperty(IUserCategory category, string propId, out UserProperty result)
        {
            // A null category yields false rather than throwing.
            result = category?.GetProperty(propId);
            return result != null;
        }

        #endregion
        #region immediate mode orderheader aggregation mapping methods

        /// <summary>
        /// Returns null for NONE, and also when FIRST or LAST match nothing. Whitespace-only propId
        /// throws ArgumentNullException before any query runs. maxLength is used only by
        /// CONCATENATE.
        /// </summary>
        public static string EvaluateAggregate(XPathNavigator configNavigator, AggregateFunction funcType, string propId, string catId = null, int maxLength = Int32.MaxValue)
        {
            object value = null;
            if (string.IsNullOrWhiteSpace(propId))
            {
                throw new ArgumentNullException(nameof(propId));
            }

            // Without catId the path covers options in every category. With catId "A1" it becomes
            // //mpcconfiguration/lineitem/category[@id='A1']/option/, followed by the property
            // criteria.
            string xpathQuery = string.IsNullOrWhiteSpace(catId) ?
                "//mpcconfiguration/lineitem/category/option/" :
                string.Format("//mpcconfiguration/lineitem/category[@id='{0}']/option/", catId);

            xpathQuery += Helpers.GetPropertyQueryCriteria(propId);

            switch (funcType)
            {
                case AggregateFunction.NONE:
                    break;
                case AggregateFunction.COUNT:
                    // XPath count() and sum() return doubles, which are then converted with
                    // value.ToString() at the end of this method.
                    xpathQuery = string.Format("count({0})", xpathQuery);
                    value = configNavigator.Evaluate(xpathQuery);
                    break;
                case AggregateFunction.SUM:
                    xpathQuery = string.Format("sum({0})", xpathQuery);
                    value = configNavigator.Evaluate(xpathQuery);
                    break;
                case AggregateFunction.FIRST:
                    var navFirst = configNavigator.SelectSingleNode(xpathQuery);
                    if (navFirst != null)
                        value = navFirst.Value;
                    break;
                case AggregateFunction.LAST:
                    // The parentheses make last() apply to the whole node set in document order.
                    // Without them, it would pick the last match under each option.
                    xpathQuery = string.Format("({0})[last()]", xpathQuery);
                    var navLast = configNavigator.SelectSingleNode(xpathQuery);
                    if (navLast != null)
                        value = navLast.Value;
                    break;
                case AggregateFunction.AVG:
                    value = getAverage(configNavigator, xpathQuery);
                    break;
                case AggregateFunction.MIN:
                    value = getMinimum(configNavigator, xpathQuery);
                    break;
                case AggregateFunction.MAX:
                    value = getMaximum(configNavigator, xpathQuery);
                    break;
                case AggregateFunction.CONCATENATE:
                    value = getConcatenation(configNavigator, xpathQuery, maxLength);
                    break;
                default:
                    throw new System.ApplicationException(string.Format("Unsupported summarize method: {0}", funcType));
            }

            return (value != null) ? value.ToString() : null;
        }

        /// <summary>
        /// Joins every match with a trailing newline, then cuts the text to maxLength characters.
        /// For example, values "A" and "B" with maxLength 1 give just "A".
        /// </summary>
        private static object getConcatenation(XPathNavigator configNavigator, string xpathQuery, int maxLength)
        {
            var concatenated = new StringBuilder();
            var it = configNavigator.Select(xpathQuery);
            while (it.MoveNext())
            {
                concatenated.AppendLine(it.Current.Value);
            }
            string working = concatenated.ToString();
            string result = working.Length > maxLength ? working.Substring(0, maxLength) : working;
            return result;
        }

        private static object getMaximum(XPathNavigator configNavigator, string xpathQuery)
        {
            decimal working = decimal.MinValue;
            var it = configNavigator.Select(xpathQuery);
            while (it.MoveNext())
            {
                // Values that do not parse are skipped silently. decimal.TryParse uses the invariant
                // culture here, matching the invariant formatting used for the result.
                if (decimal.TryParse(it.Current.Value, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal cur) && cur > working)
                    working = cur;
            }

            // "#N/A" marks the case where no value parsed, so the start value is never returned as
            // a result.
            object value = (decimal.MinValue != working ? working.ToString(CultureInfo.InvariantCulture) : "#N/A");
            return value;
        }

        private static object getMinimum(XPathNavigator configNavigator, string xpathQuery)
        {
            // Like getMaximum, text that does not parse as an invariant-culture number is skipped,
            // and "#N/A" is returned when nothing parsed.
            decimal working = decimal.MaxValue;
            var it = configNavigator.Select(xpathQuery);
            while (it.MoveNext())
            {
                if (decimal.TryParse(it.Current.Value, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal cur) && cur < working)
                    working = cur;
            }

            object value = (decimal.MaxValue != working ? working.ToString(CultureInfo.InvariantCulture) : "#N/A");
            return value;
        }

        private static object getAverage(XPathNavigator configNavigator, string xpathQuery)
        {
            List<decimal> works = new List<decimal>();
            var it = configNavigator.Select(xpathQuery);
            while (it.MoveNext())
            {
                if (decimal.TryParse(it.Current.Value, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal cur))
                    works.Add(cur);
            }

            // Unlike getMinimum and getMaximum, this returns null rather than "#N/A" when no value
            // parsed. EvaluateAggregate then also returns null.
            object value = works.Any() ? works.Average().ToString(CultureInfo.InvariantCulture) : null;
            return value;
        }

        #endregion
    }
}
