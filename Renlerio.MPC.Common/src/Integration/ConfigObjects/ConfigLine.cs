/*
 * Parses one configured line item element: its identifiers, draft and lock flags, labels and
 * categories, the options of line-item categories, and, recursively, the line items under
 * childconfigs. When overrides are included, it also checks that every series and model in the
 * subtree resolves. In that case it also extracts a BOM from the line XML and keeps it only if no
 * assembly in it reports an error. The kept BOM is passed to each ConfigCategory so that options
 * can be matched to assemblies by rid. All work happens in the constructor.
 */
using Renlerio.Common;
using Renlerio.Common.Utility;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Collections;
using Renlerio.Core.Utility.Xml;
using Renlerio.MPC.Common.Documents;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.Utility;
using Renlerio.MPC.Common.Web;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Xml.Linq;
using System.Xml.XPath;

namespace Renlerio.MPC.Common.Integration.ConfigObjects
{
    public class ConfigLine
    {
        #region Private Members
        private readonly XElement _lineItemElem;
        private readonly string _lineItemXml;
        private readonly XElement _bomElem;
        private readonly string _bomXml;
        private readonly int _configLineNo;
        private readonly string _modelId;
        private readonly string _seriesId;
        private readonly string _nestedLineNumber;
        private readonly bool _isDraft;
        private readonly bool _isLocked;
        /// <summary>
        /// Label text keyed by label id; buildLabels fills it and GetLabel reads it.
        /// </summary>
        private readonly CaseInsensitiveDictionary<string> _labels = new CaseInsensitiveDictionary<string>();
        private readonly List<ConfigCategory> _lineCategories = new List<ConfigCategory>();
        /// <summary>
        /// Holds only the options of LineItem-usage categories, flattened across categories in
        /// document order.
        /// </summary>
        private readonly List<ConfigOption> _lineOptions = new List<ConfigOption>();
        private readonly List<ConfigLine> _nestedConfigLines = new List<ConfigLine>();
        #endregion

        #region Public Properties
        public int ConfigLineNo => _configLineNo;

        public string SeriesId => _seriesId;

        /// <summary>
        /// A new identifier is built from SeriesId on every read.
        /// </summary>
        public SeriesIdentifier SeriesIdentifier => IdentifierBuilder.BySeriesId(SeriesId);

        public string ModelId => _modelId;

        public string LineItemXml => _lineItemXml;

        public XElement LineItemElem => _lineItemElem;

        public string BomXml => _bomXml;

        public XElement BomElem => _bomElem;

        public IEnumerable<ConfigCategory> LineCategories => _lineCategories;

        public IEnumerable<ConfigOption> LineOptions => _lineOptions;

        public IEnumerable<ConfigLine> NestedConfigLines => _nestedConfigLines;

        public bool IsDraft => _isDraft;

        public bool IsLocked => _isLocked;

        public string ForwardState { get; }

        public string NestedLineNumber => _nestedLineNumber;

        public string DisplayName
        {
            get
            {
                return ConfigurationDisplayNameHelper.GetConfigDisplayName(_lineItemXml, "");
            }
        }

        /// <summary>
        /// Set only when overrides are included; otherwise it stays false and
        /// InvalidForImportReason stays null.
        /// </summary>
        public bool IsInvalidForImport { get; }

        public string InvalidForImportReason { get; }
        #endregion

        /// <summary>
        /// A null element leaves every field at its default and every collection empty.
        /// parentNestedLineNumber is empty for a top-level line; nested lines pass their parent's
        /// NestedLineNumber.
        /// </summary>
        public ConfigLine(XElement lineItemElem, string parentNestedLineNumber = "", bool includeOverrides = true)
        {
            if (lineItemElem != null)
            {
                _lineItemElem = lineItemElem;
                _lineItemXml = lineItemElem.ToString(SaveOptions.DisableFormatting);
                var attrValue = lineItemElem.GetAttrValue("id", "0");
                // int.Parse throws when the id attribute is not an integer.
                _configLineNo = int.Parse(attrValue);
                _modelId = lineItemElem.GetAttrValue("modelid");
                _seriesId = lineItemElem.GetAttrValue("seriesid");
                _isDraft = lineItemElem.GetAttrValue("isdraft", "0").AreEqual("1");
                _isLocked = lineItemElem.GetAttrValue("islocked", "0").AreEqual("1");
                ForwardState = lineItemElem.GetAttrValue("forwardstate");
                // Line numbers are padded to three digits and joined with dots down the nesting.
                // For example, id 7 at top level gives "007", and id 12 under parent "007" gives
                // "007.012". Ids of 1000 or more are not truncated.
                if (string.IsNullOrEmpty(parentNestedLineNumber))
                {
                    _nestedLineNumber = _configLineNo.ToString("000");
                }
                else
                {
                    _nestedLineNumber = parentNestedLineNumber + "." + _configLineNo.ToString("000");
                }

                // With includeOverrides false, no validity check runs and no BOM is kept, so the
                // categories receive a null BOM and none of their options gets an assembly.
                if (includeOverrides)
                {
                    IsInvalidForImport = hasInvalidSeriesOrModel(lineItemElem, out var reason);
                    InvalidForImportReason = reason;
                    var bomXml = BillOfMaterials.GetXml(_lineItemXml);
                    if (!string.IsNullOrEmpty(bomXml))
                    {
                        // XElement.Parse throws on malformed BOM XML. A BOM in which any assembly
                        // reports an error is dropped entirely, leaving BomElem and BomXml null.
                        var bomElem = XElement.Parse(bomXml);
                        if (ValidBomXml(bomElem))
                        {
                            _bomElem = bomElem;
                            _bomXml = bomXml;
                        }
                    }
                }

                // The BOM must be assigned before buildCategories, which passes _bomElem to each
                // category. NestedLineNumber must be set before buildNestedConfigLines, which
                // hands it to the children.
                buildLabels();
                buildCategories();
                buildNestedConfigLines(includeOverrides);
            }
        }

        /// <summary>
        /// Walks this line item and every descendant lineitem element at any depth. It stops at the
        /// first one that lacks a seriesid or modelid attribute, or whose series or model resolves
        /// with the publish set name "INVALID". The reason names that item's series and model; for
        /// example, seriesid "S1" with no modelid gives "S1 / [none] " followed by the CLS_NOTFOUND
        /// text.
        /// </summary>
        private static bool hasInvalidSeriesOrModel(XElement lineItemElement, out string invalidForImportReason)
        {
            var result = false;
            invalidForImportReason = null;
            var lineItems = new List<XElement>();
            lineItems.Add(lineItemElement);
            lineItems.AddRange(lineItemElement.Descendants("lineitem"));

            string seriesId = null;
            string modelId = null;
            foreach (var item in lineItems)
            {
                seriesId = item.Attribute("seriesid")?.Value;
                modelId = item.Attribute("modelid")?.Value;
                if (seriesId is null || modelId is null)
                {
                    result = true;
                    break;
                }

                var series = IdentifiersUtil.GetSeriesFromCache(seriesId, noCache: false);
                if ("INVALID".Equals(series.PublishSetName))
                {
                    result = true;
                    break;
                }

                // The model lookup takes the resolved series object, so the series check has to
                // come first.
                var model = IdentifiersUtil.GetModelFromCache(series, modelId, noCache: false);
                if ("INVALID".Equals(model.PublishSetName))
                {
                    result = true;
                    break;
                }
            }

            if (result)
            {
                invalidForImportReason = (seriesId ?? "[none]") + " / " + (modelId ?? "[none]") + " " + StringCache.GetStrings()["CLS_NOTFOUND"];
            }

            return result;
        }

        /// <summary>
        /// Labels with a missing or empty id are skipped. Blank label text falls back to the id,
        /// and a repeated id keeps the last value.
        /// </summary>
        private void buildLabels()
        {
            var labelElements = _lineItemElem.XPathSelectElements("labels/label").ToList();
            foreach (var item in labelElements)
            {
                var id = item.GetAttrValue("id", string.Empty);
                if (!string.IsNullOrEmpty(id))
                {
                    var label = item.Value;
                    _labels[id] = string.IsNullOrWhiteSpace(label) ? id : label;
                }
            }
        }

        private void buildNestedConfigLines(bool includeOverrides = true)
        {
            // Only direct lineitem children of childconfigs become nested lines. Each child
            // repeats the full parse, including its own validity check and BOM when overrides are
            // included.
            var childLineItems = _lineItemElem.XPathSelectElements("childconfigs/lineitem").ToList();
            foreach (var item in childLineItems)
            {
                _nestedConfigLines.Add(new ConfigLine(lineItemElem: item, parentNestedLineNumber: NestedLineNumber, includeOverrides: includeOverrides));
            }
        }

        private void buildCategories()
        {
            var categoryElements = _lineItemElem.XPathSelectElements("category").ToList();
            foreach (var item in categoryElements)
            {
                var category = new ConfigCategory(SeriesId, _configLineNo, item, _bomElem);
                _lineCategories.Add(category);
                // Every category is kept in LineCategories, but only LineItem-usage categories add
                // their options to LineOptions.
                if (category.Usage == CategoryUsage.LineItem)
                {
                    _lineOptions.AddRange(category.CatOptions);
                }
            }
        }

        /// <summary>
        /// Checks every assembly at any depth and logs each error attribute instead of stopping at
        /// the first, so a single faulty assembly rejects the whole BOM.
        /// </summary>
        public bool ValidBomXml(XElement bomElem)
        {
            var result = true;

            var bomAsssemblies = bomElem.Descendants("assembly");
            foreach (var item in bomAsssemblies)
            {
                var error = item.GetAttrValue("error");
                if (!string.IsNullOrEmpty(error))
                {
                    Log.WriteDiagIf(LogLevelEnum.Errors, $"Error found in BOM XML: {error}");
                    result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the empty string, not null, for an unknown id.
        /// </summary>
        public string GetLabel(string id)
        {
            if (_labels.TryGetValue(id, out var label))
            {
                return label;
            }
            else return string.Empty;
        }
    }
}
