/*
 * Builds a read-only view of one configuration lineitem element and, recursively, of the lineitems
 * nested under its childconfigs element. The constructor reads the line's attributes, optionally
 * extracts a BOM through BillOfMaterials.GetXml and keeps it only when ValidBomXml finds no
 * assembly with an error attribute, then calls buildOptions and buildNestedConfigLines in that
 * order. buildOptions needs BomElem already set: it first rewrites qty on top-level BOM assemblies
 * from the ERP_BOMQtyOverride property, then pairs each option with the top-level assembly of the
 * same rid, so each ConfigOption sees the overridden quantities. Nested lines get a dotted line
 * number built from their parent's.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Xml;
using System.Linq;
using System.Xml.XPath;
using Renlerio.MPC.Common.Documents;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.Common;

namespace Renlerio.MSAx.Core.Config
{
    public class ConfigLine
    {
        private readonly List<ConfigOption> _lineOptions = new List<ConfigOption>();
        private readonly List<ConfigLine> _nestedConfigLines = new List<ConfigLine>();

        public int ConfigLineNo
        {
            get;
        }

        public string SeriesId { get; }

        /// <summary>
        /// Built by IdentifierBuilder from SeriesId on every get; nothing is cached.
        /// </summary>
        public SeriesIdentifier SeriesIdentifier
        {
            get
            {
                return IdentifierBuilder.BySeriesId(SeriesId);
            }
        }
        
        public string ModelId { get; }

        public string LineItemXml { get; }

        public XElement LineItemElem { get; }

        public string BomXml { get; }

        public XElement BomElem { get; }

        public IEnumerable<ConfigOption> LineOptions { get { return _lineOptions; } }

        public IEnumerable<ConfigLine> NestedConfigLines { get { return _nestedConfigLines; } }

        public bool IsDraft { get; }

        public string NestedLineNumber { get; }

        /// <summary>
        /// XPath predicate: only categories whose usage attribute is 'L' contribute options.
        /// </summary>
        private const string CategoryXPathFilterForOptions = "@usage='L'";

        public ConfigLine(XElement lineItemElem, string parentNestedLineNumber = "", bool includeBOM = true)
        {
            // A null element leaves every property at its default and builds no options or nested
            // lines.
            if (lineItemElem != null)
            {
                LineItemElem = lineItemElem;
                LineItemXml = lineItemElem.ToString(SaveOptions.DisableFormatting);

                var lineitemId = lineItemElem.GetAttrValue("id", "0");
                // A missing id reads as 0; a non-numeric id makes int.Parse throw FormatException.
                ConfigLineNo = int.Parse(lineitemId);
                ModelId = lineItemElem.GetAttrValue("modelid");
                SeriesId = lineItemElem.GetAttrValue("seriesid");
                // A draft only when isdraft compares equal to "1"; a missing attribute reads as
                // "0", so the line is not a draft.
                IsDraft = StringExt.AreEqual(lineItemElem.GetAttrValue("isdraft", "0"), "1");

                if (String.IsNullOrEmpty(parentNestedLineNumber))
                {
                    // Format "000" pads to three digits: id 5 gives "005"; ids over 999 keep all
                    // their digits, e.g. 1234 gives "1234".
                    NestedLineNumber = ConfigLineNo.ToString("000");
                }
                else
                {
                    // Appends this line's padded id to the parent's path: parent "005" and id 2
                    // give "005.002".
                    NestedLineNumber = parentNestedLineNumber + "." + ConfigLineNo.ToString("000");
                }

                if (includeBOM)
                {
                    string bomXml = BillOfMaterials.GetXml(LineItemXml);

                    // Only truly valid BOMs should be assigned
                    if (!string.IsNullOrEmpty(bomXml))
                    {
                        // Malformed BOM text makes XElement.Parse throw, and the exception leaves
                        // the constructor.
                        XElement bomElem = XElement.Parse(bomXml);

                        // On failure both BomElem and BomXml stay null, so buildOptions pairs no
                        // option with an assembly.
                        if (ValidBomXml(bomElem))
                        {
                            BomElem = bomElem;
                            BomXml = bomXml;
                        }
                    }
                }

                // Must run after the BOM block, since option pairing and the quantity override
                // read BomElem.
                buildOptions();

                buildNestedConfigLines(includeBOM);
            }
        }

        private void buildNestedConfigLines(bool includeBOM = true)
        {
            // Get all nested line items
            List<XElement> nestedLineItemsElems = LineItemElem.XPathSelectElements("childconfigs/lineitem").ToList();

            foreach (var nestedLineItemElem in nestedLineItemsElems)
            {
                // Passes this line's NestedLineNumber as the parent path and the same includeBOM
                // flag, so every nesting level follows the root's BOM setting.
                _nestedConfigLines.Add(new ConfigLine(nestedLineItemElem, NestedLineNumber, includeBOM));
            }
        }

        private void buildOptions()
        {
            // Get all options (via the category) and their children
            List<XElement> optionElems = LineItemElem.XPathSelectElements("category[" + CategoryXPathFilterForOptions + "]/option").ToList();


            List<XElement> bomAssemblies = null;

            if (BomElem != null)
            {
                // Only direct assembly children of the BOM root are overridden and paired;
                // ValidBomXml, by contrast, checks assemblies at every depth.
                bomAssemblies = BomElem.Elements("assembly").ToList();

                foreach (var bomAssembly in bomAssemblies)
                {
                    // SingleOrDefault gives null when the property is absent but throws
                    // InvalidOperationException if one assembly carries it more than once.
                    XElement prop = bomAssembly.Elements("prop").SingleOrDefault(e => e.GetAttrValue("id") == AxSystemProperties.ErpBomQtyOverride);

                    int propIntVal;
                    // Only whole numbers pass int.TryParse: val "3" sets qty to 3, while "2.5", an
                    // empty value or a missing property leaves qty unchanged. The change is made
                    // on BomElem itself.
                    if (int.TryParse(prop?.GetAttrValue("val")?.ToString(), out propIntVal))
                    {
                        bomAssembly.SetAttributeValue("qty", propIntVal);
                    }
                }
            }

            foreach (var optionElem in optionElems)
            {
                string rid = optionElem.GetAttrValue("rid");

                XElement correspBomElem = null;

                if (bomAssemblies != null)
                {
                    // The first assembly whose rid matches wins; an option with no match gets a
                    // null BOM element and so no ConfigAssembly.
                    foreach (var item in bomAssemblies)
                    {
                        string id = item.GetAttrValue("rid");

                        if (rid.AreEqual(id))
                        {
                            correspBomElem = item;
                            break;
                        }
                    }
                }

                _lineOptions.Add(new ConfigOption(SeriesId, rid, ConfigLineNo, optionElem, correspBomElem));
            }
        }

        /// <summary>
        /// Logs each assembly's error text and keeps scanning, so every error reaches the log
        /// before false is returned.
        /// </summary>
        public bool ValidBomXml(XElement bomElem)
        {
            bool valid = true;

            // Get all BOM assemblies
            IEnumerable<XElement> bomAssemblies = bomElem.Descendants("assembly");

            foreach (XElement item in bomAssemblies)
            {
                string error = item.GetAttrValue("error", null);

                if (!String.IsNullOrEmpty(error))
                {
                    Renlerio.Common.Utility.Log.WriteDiagIf(LogLevel.Error, "Error found in BOM XML: " + error);
                    valid = false;
                }
            }

            return valid;
        }
    }

    
}
