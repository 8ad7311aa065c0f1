/*
 * Exposes configuration data to imaging scripts as a script class named "Cpq", which answers
 * selection counts, selections and property values. Values come either from a live CompatEngine or
 * from a line item read out of configuration XML. Each method checks the engine first and falls
 * back to the XML navigator only when no engine was given. Get and ImagingCpqSelection.Get share
 * getWithContext: it parses an expression such as "Paint(RED)[0].Color", fills missing parts from
 * the selection context, records the reference in the composition's dependency map, then resolves
 * the value.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.XPath;
using Renlerio.Core.Utility;
using Renlerio.Imaging.Lib.Model;
using Renlerio.Imaging.Lib.Scripting;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.Utility;

namespace Renlerio.MPC.Common.Imaging
{
    public sealed class ImagingScriptClassCpq : Script.Class
    {
        public const string Name = "Cpq";

        /// <summary>
        /// Positioned on the line item's root element so GetAttribute reads that element's
        /// attributes; stays null when built from an engine.
        /// </summary>
        private XPathNavigator _lineItemNav;
        private readonly CompatEngine _compatEngine;

        public ImagingScriptClassCpq(CompatEngine compatEngine)
        {
            _compatEngine = compatEngine;
        }

        /// <summary>
        /// The line item id is extracted from the configuration text itself, or -1 when no text is
        /// given.
        /// </summary>
        public ImagingScriptClassCpq(string configurationXml)
            : this(configurationXml, configurationXml != null ? Documents.Configuration.ExtractLineItemId(configurationXml) : -1)
        {
        }

        public ImagingScriptClassCpq(string configurationXml, int lineItemId)
        {
            // The prefix test ignores case; any other text is wrapped so ConfigurationDocument
            // receives text that starts with an mpcconfiguration element.
            if (!configurationXml.StartsWith("<mpcconfiguration", StringComparison.OrdinalIgnoreCase))
            {
                configurationXml = $"<mpcconfiguration>{configurationXml}</mpcconfiguration>";
            }
            var cfgDoc = new ConfigurationDocument(configurationXml);
            var lineItemXml = cfgDoc.GetLineItemConfiguration(lineItemId);
            initializeLineItemNav(lineItemXml);
        }

        private void initializeLineItemNav(string lineItemXml)
        {
            var lineItemDoc = new XPathDocument(new global::System.IO.StringReader(lineItemXml));
            _lineItemNav = lineItemDoc.CreateNavigator();
            // Moves from the document node to the first element, the line item, whose attributes
            // the MPC branch of resolveFromXml reads.
            _lineItemNav.MoveToFollowing(XPathNodeType.Element);
        }

        /// <summary>
        /// Returns a double to match script numbers. The engine gives the category's SelCount, XML
        /// gives the count of option children, and an unknown category gives 0.
        /// </summary>
        [ScriptableAttribute]
        public double GetSelectionCount(string catId)
        {
            if (_compatEngine != null)
            {
                var userCat = _compatEngine.CategoryOptionInfo.GetCategoryById(catId);
                if (userCat != null)
                {
                    return userCat.SelCount;
                }
            }
            else if (_lineItemNav != null)
            {
                var catNav = _lineItemNav.SelectSingleNode("//category[@id='" + catId + "']");
                if (catNav != null)
                {
                    var selections = catNav.Select("option");
                    return selections.Count;
                }
            }
            return 0;
        }

        /// <summary>
        /// selIndex is zero-based for both sources; the XML branch converts it to XPath's one-based
        /// position, so 0 selects option[1]. The returned object carries the category and the
        /// truncated index as its context, so its Get resolves ".Color" against that selection.
        /// Null when nothing matches.
        /// </summary>
        [ScriptableAttribute]
        public ImagingCpqSelection GetSelection(string catId, double selIndex)
        {
            if (_compatEngine != null)
            {
                var userCat = _compatEngine.CategoryOptionInfo.GetCategoryById(catId);
                if (userCat != null)
                {
                    var selections = userCat.Selections.EnumSelections().ToList();
                    if (selIndex >= 0 && selIndex < selections.Count)
                    {
                        return new ImagingCpqSelection(this, new CategoryOptionDataContext(Composition, userCat.Id, null, (int)selIndex));
                    }
                }
            }
            else if (_lineItemNav != null)
            {
                var catNav = _lineItemNav.SelectSingleNode("//category[@id='" + catId + "']");
                if (catNav != null)
                {
                    var selectionNav = catNav.SelectSingleNode($"option[{selIndex + 1}]");
                    if (selectionNav != null)
                    {
                        return new ImagingCpqSelection(this, new CategoryOptionDataContext(Composition, catNav.GetAttribute("id", string.Empty), null, (int)selIndex));
                    }
                }
            }
            return null;
        }

        [ScriptableAttribute]
        public object Get(string expression)
        {
            return getWithContext(expression, DataContext);
        }

        /// <summary>
        /// With a context for category "Paint" at index 1, ".Color" becomes catId "Paint", selIndex
        /// 1, propId "Color". "Trim.Color" keeps its own category and takes only the composition.
        /// catId is filled last because the two checks before it treat an empty catId as the
        /// context's category.
        /// </summary>
        private object getWithContext(string expression, object context)
        {
            if (expression == null)
            {
                return null;
            }

            Composition composition = null;
            ParseExpression(expression, out string catId, out string optId, out int? selIndex, out string propId);
            if (context is CategoryOptionDataContext queryCtx)
            {
                composition = queryCtx.Composition;
                if ((string.IsNullOrEmpty(catId) || string.Equals(catId, queryCtx.CategoryId, StringComparison.InvariantCultureIgnoreCase)) && string.IsNullOrEmpty(optId) && queryCtx.OptionId != null)
                {
                    optId = queryCtx.OptionId;
                }
                if ((string.IsNullOrEmpty(catId) || string.Equals(catId, queryCtx.CategoryId, StringComparison.InvariantCultureIgnoreCase)) && !selIndex.HasValue && queryCtx.SelectionIndex.HasValue)
                {
                    selIndex = queryCtx.SelectionIndex;
                }
                if (string.IsNullOrEmpty(catId) && queryCtx.CategoryId != null)
                {
                    catId = queryCtx.CategoryId;
                }
            }
            // Recording at run time means references the static token scan misses, such as ones
            // built from computed strings, still reach the map. This happens only with both an
            // engine and a composition.
            if (composition != null && _compatEngine != null)
            {
                var imagingMgr = MasterCacheUtil.GetImagingManager(_compatEngine.PublishSetInfo.Identifier);
                var depMap = imagingMgr?.GetDependencyMap(composition.Name);
                depMap?.AddDependency(catId, optId, selIndex, propId);
            }
            if (_compatEngine != null)
            {
                return resolveFromEngine(catId, optId, selIndex, propId);
            }
            if (_lineItemNav != null)
            {
                return resolveFromXml(catId, optId, selIndex, propId);
            }
            return null;
        }

        /// <summary>
        /// Splits catId(optId)[selIndex].propId, with every part optional. "Paint(RED)[1].Price"
        /// gives Paint, RED, 1, Price. ".Price" sets only propId. "Paint[x]" leaves selIndex null
        /// because x is not an integer. An empty catId becomes null, but "Paint()" gives optId ""
        /// rather than null. Text after the last recognised part is ignored.
        /// </summary>
        public static void ParseExpression(string expressionParameters, out string catId, out string optId, out int? selIndex, out string propId)
        {
            catId = null;
            optId = null;
            selIndex = null;
            propId = null;
            if (expressionParameters == null)
            {
                return;
            }
            var match = Regex.Match(expressionParameters, @"^(?<catId>[^([.]*)?(?:\((?<optId>[^]).]*)\))?(?:\[(?<selIndex>[^.]*)\])?(?:\.(?<propId>.*))?");
            if (!string.IsNullOrEmpty(match.Groups["catId"].Value))
            {
                catId = match.Groups["catId"].Value;
            }
            if (match.Groups["optId"].Success)
            {
                optId = match.Groups["optId"].Value;
            }
            if (match.Groups["selIndex"].Success && int.TryParse(match.Groups["selIndex"].Value, out var idx))
            {
                selIndex = idx;
            }
            if (match.Groups["propId"].Success)
            {
                propId = match.Groups["propId"].Value;
            }
        }

        private object resolveFromXml(string catId, string optId, int? selIndex, string propId)
        {
            // The pseudo-category "MPC" reads an attribute of the line item element itself, named
            // by the lowercased property id.
            if (string.Equals(catId, "MPC", StringComparison.InvariantCultureIgnoreCase) && propId != null)
            {
                var val = _lineItemNav.GetAttribute(propId.ToLowerInvariant(), string.Empty);
                // These ids stay strings even when numeric, so a value like "0012" keeps its
                // leading zeros.
                if (string.Equals(propId, "SeriesID", StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(propId, "ModelID", StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(propId, "ModelVariantID", StringComparison.OrdinalIgnoreCase))
                {
                    return val;
                }
                // Other values are tried as double, then bool, and otherwise stay strings.
                if (double.TryParse(val, out var valDouble))
                {
                    return valDouble;
                }
                if (bool.TryParse(val, out var valBoolean))
                {
                    return valBoolean;
                }
                return val;
            }

            var catNav = _lineItemNav.SelectSingleNode("//category[@id='" + catId + "']");
            // Converts to XPath's one-based position, so [0] in an expression selects the first
            // option.
            if (selIndex.HasValue)
            {
                selIndex += 1;
            }

            // A bare category asks whether anything is selected: true when it has at least one
            // option child.
            if (optId == null && selIndex == null && propId == null)
            {
                return catNav != null && catNav.SelectSingleNode("option") != null;
            }
            if (catNav != null)
            {
                XPathNavigator optionNav;
                if (!string.IsNullOrEmpty(optId))
                {
                    if (selIndex != null)
                    {
                        // The position counts only options with that id, so "Paint(RED)[1]" picks
                        // the second RED option, not the second option overall.
                        optionNav = catNav.SelectSingleNode($"option[@id='{optId}'][{selIndex}]");
                    }
                    else
                    {
                        optionNav = catNav.SelectSingleNode("option[@id='" + optId + "']");
                    }
                }
                else if (selIndex != null)
                {
                    optionNav = catNav.SelectSingleNode($"option[{selIndex}]");
                }
                else
                {
                    optionNav = catNav.SelectSingleNode("option");
                }
                if (propId == null)
                {
                    return optionNav != null;
                }
                if (optionNav == null)
                {
                    return null;
                }
                // SalesCode answers with the option's id attribute rather than a property.
                if (StringExt.AreEqual(propId, "SalesCode"))
                {
                    return optionNav.GetAttribute("id", string.Empty);
                }
                if (StringExt.AreEqual(propId, "Price"))
                {
                    propId = "unitprice";
                }
                // Matches either a property child with that id or a child element named by the
                // lowercased id, so "Price", renamed above, reads a unitprice element.
                var propNav = optionNav.SelectSingleNode("property[@id='" + propId + "']|" + propId.ToLowerInvariant());
                if (propNav != null)
                {
                    var val = propNav.Value;
                    if (double.TryParse(val, out var valDouble))
                    {
                        return valDouble;
                    }
                    if (bool.TryParse(val, out var valBoolean))
                    {
                        return valBoolean;
                    }
                    return val;
                }
                // CatID is answered only when the option has no property or element of that name.
                if (string.Equals(propId, "CatID", StringComparison.InvariantCultureIgnoreCase))
                {
                    return catId;
                }
            }
            else if (propId == null)
            {
                // A missing category answers false to an existence question and null to a property
                // question.
                return false;
            }
            return null;
        }

        private object resolveFromEngine(string catId, string optId, int? selIndex, string propId)
        {
            // The value is typed only when the property is defined as Boolean or Number and
            // parses. Otherwise the raw value, possibly null, is returned.
            if (string.Equals(catId, "MPC", StringComparison.InvariantCultureIgnoreCase) && propId != null)
            {
                var val = PropertyValuesHelper.GetPropertyValue(catId, propId, _compatEngine, null, false);
                if (val != null)
                {
                    var userProp = _compatEngine.CategoryOptionInfo?.GetProperty(catId, propId);
                    if (userProp != null)
                    {
                        if (userProp.DataType == PropertyDataType.Boolean && bool.TryParse(val, out var valBoolean))
                        {
                            return valBoolean;
                        }
                        else if (userProp.DataType == PropertyDataType.Number && double.TryParse(val, out var valDouble))
                        {
                            return valDouble;
                        }
                    }
                }
                return val;
            }

            var userCat = _compatEngine.CategoryOptionInfo.GetCategoryById(catId);
            if (optId == null && selIndex == null && propId == null)
            {
                // A missing category gives false, because comparing a lifted null with 0 is false.
                return userCat?.SelCount > 0;
            }
            if (userCat != null)
            {
                Selection userOpt;
                if (!string.IsNullOrEmpty(optId))
                {
                    if (selIndex != null)
                    {
                        // selIndex is zero-based here and counts only among selections with that
                        // option id, matching the XML branch.
                        userOpt = userCat.EnumSelections().Where(x => string.Equals(x.Id, optId, StringComparison.InvariantCultureIgnoreCase)).ElementAtOrDefault(selIndex.Value);
                    }
                    else
                    {
                        userOpt = userCat.EnumSelections().FirstOrDefault(x => string.Equals(x.Id, optId, StringComparison.InvariantCultureIgnoreCase));
                    }
                }
                else if (selIndex != null)
                {
                    userOpt = userCat.EnumSelections().ElementAtOrDefault(selIndex.Value);
                }
                else
                {
                    userOpt = userCat.EnumSelections().FirstOrDefault();
                }
                if (propId == null)
                {
                    return userOpt != null;
                }
                if (userOpt == null)
                {
                    return null;
                }
                // Property definitions are looked up only when the category is not blank.
                var userProp = !string.IsNullOrWhiteSpace(catId) ? _compatEngine.CategoryOptionInfo.GetProperty(catId, propId) : null;
                if (userProp != null)
                {
                    var val = PropertyValuesHelper.GetPropertyValue(catId, propId, _compatEngine, userOpt, false);
                    // Unlike the XML branch, an unparseable value falls back to false or 0 for
                    // typed properties instead of returning the raw string.
                    switch (userProp.DataType)
                    {
                        case PropertyDataType.Boolean:
                            if (bool.TryParse(val, out var valBoolean))
                            {
                                return valBoolean;
                            }
                            return false;
                        case PropertyDataType.Number:
                            if (double.TryParse(val, out var valDouble))
                            {
                                return valDouble;
                            }
                            return 0D;
                        default:
                            return val;
                    }
                }
                else if (string.Equals(propId, "CatID", StringComparison.InvariantCultureIgnoreCase))
                {
                    // Reached only when the category defines no property with that name.
                    return catId;
                }
            }
            return null;
        }

        /// <summary>
        /// Records where a selection sits: its composition, category, and optional option id and
        /// index. getWithContext uses it to fill in the parts an expression leaves out.
        /// </summary>
        public class CategoryOptionDataContext
        {
            public CategoryOptionDataContext(Composition composition, string catId, string optId = null, int? selIndex = null)
            {
                Composition = composition;
                CategoryId = catId;
                OptionId = optId;
                SelectionIndex = selIndex;
            }

            public Composition Composition { get; set; }
            public string CategoryId { get; set; }
            public string OptionId { get; set; }
            public int? SelectionIndex { get; set; }
        }

        /// <summary>
        /// Script-visible handle for one selection. Its Get goes back through the owning Cpq
        /// instance with this context, so source choice and dependency recording stay the same.
        /// </summary>
        public sealed class ImagingCpqSelection : Script.Class
        {
            private readonly ImagingScriptClassCpq _cpq;
            public ImagingCpqSelection(ImagingScriptClassCpq cpq, CategoryOptionDataContext context)
            {
                _cpq = cpq;
                DataContext = context;
            }

            [ScriptableAttribute]
            public object Get(string expression)
            {
                return _cpq.getWithContext(expression, DataContext);
            }
        }
    }
}
