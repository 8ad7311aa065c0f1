/*
 * Serializes an IConfiguration to an XML string. Write calls writeImpl, which rejects null or
 * disallowed empty configurations and validates what remains. It can wrap the output in an
 * mpcconfiguration document, then emits one lineitem element. That element holds attributes, host
 * headers, labels, categories with their properties and options, and child configurations, in that
 * order. Child configurations are written recursively by new writers into the same XmlTextWriter,
 * nested under childconfigs. The write flags, together with a site legacy-data setting read once
 * in the constructor, decide which attributes and elements appear.
 */
using Renlerio.Common.Utility;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common.StateManagement;

using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml;

namespace Renlerio.MPC.Common.Sdk.ConfigModel.IO
{
    public sealed class ConfigurationWriterXmlV1 : ConfigurationWriterBase
    {
        #region Constructors

        internal ConfigurationWriterXmlV1(IConfiguration configuration, WriteConfigurationFlags flags = WriteConfigurationFlags.None)
            : base(configuration, flags)
        {
            // Read once per writer; legacy mode adds catseqno, required and an always-present hide
            // attribute to categories, and leaves labels out.
            _saveLegacyConfigData = Renlerio.Common.Configuration.Settings.ExpSettings.Site.CPQ.SaveLegacyConfigurationData;
        }

        #endregion Constructors

        #region Public Interface

        public override ConfigurationSpec Spec => ConfigurationSpec.XmlV1;

        #region Write Members

        public override string Write()
        {
            string s = null;
            StringWriterWithEncoding writer = new StringWriterWithEncoding(new StringBuilder(), Encoding.UTF8);
            // Formatting.None writes the XML with no indentation or line breaks.
            using (XmlTextWriter ww = new XmlTextWriter(writer){Formatting = Formatting.None }) {
                bool success;
                try {
                    success = writeImpl(ww, Configuration);
                }
                finally {
                    // Closing in finally releases the writer even when validation throws; the
                    // exception still propagates and no string is returned.
                    ww.Close();
                }
                // A false result leaves s null, so callers get null rather than a partial
                // document.
                if (success)
                    s = writer.ToString();
            }
            return s;
        }

        #endregion Write Members

        #endregion Public Interface

        #region Private Implementation

        private const string TRUE = "1";
        private const string FALSE = "0";

        private readonly bool _saveLegacyConfigData;

        private bool isEmpty(IConfiguration config)
        {
            Debug.Assert(config != null);
            // Empty means no categories, or categories none of which has a selection or a
            // property; one category with a single selection makes it non-empty.
            return config.CategoryCount == 0 || !config.Categories.Any(c => c.SelectionCount > 0 || c.PropertyCount > 0);
        }

        private bool writeImpl(XmlTextWriter w, IConfiguration config, ISelection sel = null)
        {
            // An empty configuration is written only with AllowEmpty; otherwise Write returns
            // null.
            if (config == null || (isEmpty(config) && !IsFlagSet(WriteConfigurationFlags.AllowEmpty)))
                return false;
            validateConfiguration(config);
            if (IsFlagSet(WriteConfigurationFlags.FullConfigurationDocument)) {
                // Passing true writes standalone="yes" into the XML declaration.
                w.WriteStartDocument(true);
                w.WriteStartElement("mpcconfiguration");
                w.WriteAttributeString("seriesid", config.SeriesId);
                w.WriteAttributeString("modelid", config.ModelId);
                // The root element's revision is fixed at "0"; the lineitem carries the computed
                // revision.
                w.WriteAttributeString("revision", "0");
            }
            writeLineItemElement(w, config, sel);
            if (IsFlagSet(WriteConfigurationFlags.FullConfigurationDocument)) {
                w.WriteEndElement();
                w.WriteEndDocument();
            }
            return true;
        }

        private void writeLineItemElement(XmlTextWriter w, IConfiguration config, ISelection sel)
        {
            // Validated here as well as in writeImpl because child configurations reach this
            // method directly from writeChildConfigs.
            validateConfiguration(config);

            w.WriteStartElement("lineitem");
            writeLineItemAttributes(w, config, sel);
            writeHostHeader(w, config);
            if (!string.IsNullOrWhiteSpace(config.SeriesDescription)) {
                w.WriteElementString("seriesdesc", config.SeriesDescription);
            }
            if (!string.IsNullOrWhiteSpace(config.ModelDescription)) {
                w.WriteElementString("modeldesc", config.ModelDescription);
            }
            // A zero total is left out; other values use the invariant culture, so the decimal
            // separator is always a dot.
            if (decimal.Zero != config.TotalPrice) {
                w.WriteElementString("unitprice", config.TotalPrice.ToString(CultureInfo.InvariantCulture));
            }

            writeLabels(w, config);
            writeCategories(w, config);
            writeChildConfigs(w, config);

            w.WriteEndElement();
        }

        #region Validate

        private void validateConfiguration(IConfiguration config)
        {
            // A negative Id is accepted only when PreserveNewState is set.
            if (config.Id < 0 && !IsFlagSet(WriteConfigurationFlags.PreserveNewState))
                throw new System.Exception("Configuration Id is unassigned.");
            if (string.IsNullOrWhiteSpace(config.SeriesId))
                throw new System.Exception("Series Id is unassigned.");
            if (string.IsNullOrWhiteSpace(config.ModelId))
                throw new System.Exception("Model Id is unassigned.");
            if (config.PriceListId < 0)
                throw new System.Exception("Price List Id is unassigned.");
            if (config.LockState != ConfigLockState.None && config.IsDraft)
                throw new System.Exception("A configuration cannot be both locked and in a draft state.");
        }

        #endregion Validate

        #region Write Line Item Attributes

        private void writeLineItemAttributes(XmlTextWriter w, IConfiguration config, ISelection sel)
        {
            // A new configuration written with PreserveNewState gets no id, revision or modifiedon
            // attribute.
            bool isNewState = IsFlagSet(WriteConfigurationFlags.PreserveNewState) && config.IsNew;
            if (!isNewState) {
                w.WriteAttributeString("id", config.Id.ToString(CultureInfo.InvariantCulture));
            }
            // Present only when this lineitem is a child written for a selection; the parent id is
            // taken from the configuration that owns the selection's option's category.
            if (null != sel?.ChildConfig) {
                var owner = sel.Option.Category.Config;
                w.WriteAttributeString("parentconfigid", owner.Id.ToString(CultureInfo.InvariantCulture));
            }
            w.WriteAttributeString("seriesid", config.SeriesId);
            w.WriteAttributeString("modelid", config.ModelId);
            if (!string.IsNullOrWhiteSpace(config.ModelVariantId))
                w.WriteAttributeString("modelvariantid", config.ModelVariantId);
            if (config.HasErrors) {
                w.WriteAttributeString("haserrors", TRUE);
            }

            w.WriteAttributeString("pricelistid", config.PriceListId.ToString(CultureInfo.InvariantCulture));

            bool cleanXml = IsFlagSet(WriteConfigurationFlags.CleanXml);
            // CleanXml and preserved new state both drop revision and modifiedon; CleanXml also
            // drops createdon and every root-only attribute below.
            bool excludeRev = isNewState || cleanXml;
            bool excludeDates = excludeRev;
            if (!excludeRev) {
                int rev;
                // A negative Revision writes 0; otherwise Revision 3 writes 4, or stays 3 with
                // DoNotIncrementRevision.
                if (config.Revision < 0) {
                    rev = 0;
                }
                else if (!IsFlagSet(WriteConfigurationFlags.DoNotIncrementRevision)) {
                    rev = config.Revision + 1;
                }
                else {
                    rev = config.Revision;
                }
                w.WriteAttributeString("revision", rev.ToString());
            }

            if (!cleanXml) {
                w.WriteAttributeString("createdon", config.CreatedOn.ToIso8601());
                if (!excludeDates) {
                    w.WriteAttributeString("modifiedon", config.ModifiedOn.ToIso8601());
                }

                // Only the root configuration records configuration dates, lock, draft and forward
                // state.
                if (config.IsRoot) {
                    w.WriteAttributeString("origconfigurationdate", config.CalcConfigurationDate.ToIso8601());
                    if (config.UserConfigurationDate != null) {
                        w.WriteAttributeString("userconfigurationdate",
                            config.UserConfigurationDate.Value.ToIso8601());
                    }
                    if (config.LockState != ConfigLockState.None) {
                        // The lock state is written as its numeric enum value; isdraft is
                        // considered only when unlocked, and validation already forbids being
                        // both.
                        var ls = ((int)config.LockState).ToString();
                        w.WriteAttributeString("islocked", ls);
                    }
                    else if (config.IsDraft) {
                        w.WriteAttributeString("isdraft", TRUE);
                    }
                    if (config.ForwardState != "") {
                        w.WriteAttributeString("forwardstate", config.ForwardState);
                    }
                }
            }
        }

        private void writeHostHeader(XmlTextWriter w, IConfiguration config)
        {
            // Non-aggregated headers are written directly and aggregated ones inside a nested
            // summary element; nothing is written when the count is zero.
            if (config.HostHeaderCount > 0) {
                w.WriteStartElement("lineitemhostheader");
                foreach (var h in config.HostHeaders.Where(x => !x.IsAggregated)) {
                    writeHostHeaderElement(w, h);
                }
                var summarized = config.HostHeaders.Where(x => x.IsAggregated).ToList();
                if (summarized.Count > 0) {
                    w.WriteStartElement("summary");
                    foreach (var h in summarized) {
                        writeHostHeaderElement(w, h);
                    }
                    w.WriteEndElement();
                }
                w.WriteEndElement();
            }
        }

        #endregion Write Line Item Attributes

        #region Write Element Values

        private static void writeHostHeaderElement(XmlTextWriter w, IConfigurationHostHeader header)
        {
            // The header's Name is used as the element name.
            w.WriteStartElement(header.Name);
            // A null value is marked with isnull="1" and no content, so it can be told apart from
            // an empty string.
            if (header.Value == null) {
                w.WriteAttributeString("isnull", TRUE);
            }
            else {
                w.WriteValue(header.Value);
            }
            w.WriteEndElement();
        }

        private void writeLabels(XmlTextWriter w, IConfiguration config)
        {
            // Labels are written only outside legacy mode and only when there are any.
            if (!_saveLegacyConfigData && config.LabelCount > 0) {
                w.WriteStartElement("labels");
                foreach (var label in config.Labels) {
                    w.WriteStartElement("label");
                    w.WriteAttributeString("id", label.Id);
                    w.WriteValue(label.Description);
                    w.WriteEndElement();
                }
                w.WriteEndElement();
            }
        }

        #endregion Write Element Values

        #region Write Categories

        private void writeCategories(XmlTextWriter w, IConfiguration config)
        {
            int catCounter = 0;
            foreach (var cat in config.Categories) {
                w.WriteStartElement("category");
                w.WriteAttributeString("id", cat.Id);
                if (_saveLegacyConfigData) {
                    // catseqno is the 1-based position of the category in enumeration order: the
                    // first category gets 1, the next 2.
                    w.WriteAttributeString("catseqno", (++catCounter).ToString(CultureInfo.InvariantCulture));
                    w.WriteAttributeString("required", cat.Required ? TRUE : FALSE);
                }
                // Outside legacy mode, hide appears only when it is true.
                if (_saveLegacyConfigData || cat.Hide) {
                    w.WriteAttributeString("hide", cat.Hide ? TRUE : FALSE);
                }
                if (cat.IsConfigurable) {
                    w.WriteAttributeString("isconfigurable", TRUE);
                }
                var bom = cat.BomInfo;
                if (bom.Usage != CategoryUsage.None) {
                    // Usage is written as the single character whose code is the enum's numeric
                    // value.
                    w.WriteAttributeString("usage", ((char)bom.Usage).ToString(CultureInfo.InvariantCulture));
                    if (bom is AssemblyBomInfo abom) {
                        bool hasAssyCategoryId = abom.AssemblyCategoryId != null;
                        if (config.IsChild && abom.LinkToParent) {
                            // A child linked to its parent writes linktoparentoption when it has
                            // no assembly category or when that category has no selections. As in
                            // Documents.Configuration, an assembly category id with no matching
                            // category counts as having selections, so assy and bomseq are written.
                            if (!hasAssyCategoryId || !(config.GetCategory(abom.AssemblyCategoryId)?.Selections.Any() ?? true)) {
                                w.WriteAttributeString("linktoparentoption", TRUE);
                            }
                            else if (hasAssyCategoryId) {
                                w.WriteAttributeString("assy", abom.AssemblyCategoryId);
                                w.WriteAttributeString("bomseq", abom.Seq.ToString(CultureInfo.InvariantCulture));
                            }
                        }
                        else if (hasAssyCategoryId) {
                            w.WriteAttributeString("assy", abom.AssemblyCategoryId);
                            w.WriteAttributeString("bomseq", abom.Seq.ToString(CultureInfo.InvariantCulture));
                        }
                    }
                    else if (bom is IComponentBomInfo cbom) {
                        if (cbom.AssemblyCategoryId != null) {
                            w.WriteAttributeString("assy", cbom.AssemblyCategoryId);
                            w.WriteAttributeString("bomseq", cbom.Seq.ToString(CultureInfo.InvariantCulture));
                        }
                    }
                }
                // A runtime category lists its column ids only when something is selected, and its
                // deleted option ids only when there are any.
                if (cat.IsRuntimeCategory) {
                    var rtcData = cat.RuntimeOptionData;
                    w.WriteStartElement("runtimeInfo");
                    if (cat.SelectionCount > 0) {
                        w.WriteStartElement("columns");
                        foreach (var colId in rtcData.Columns) {
                            w.WriteStartElement("column");
                            w.WriteAttributeString("id", colId);
                            w.WriteEndElement();
                        }
                        w.WriteEndElement();
                    }
                    if (rtcData.DeletedOptionCount > 0) {
                        w.WriteStartElement("deletedOptions");
                        foreach (var optId in rtcData.DeletedOptions) {
                            w.WriteStartElement("opt");
                            w.WriteAttributeString("id", optId);
                            w.WriteEndElement();
                        }
                        w.WriteEndElement();
                    }
                    w.WriteEndElement();
                }
                if (!string.IsNullOrEmpty(cat.Description)) {
                    w.WriteElementString("description", cat.Description);
                }
                writeProperties(w, cat);
                writeOptions(w, cat);

                w.WriteEndElement();
            }
        }

        #endregion Write Categories

        #region Write Options

        private void writeOptions(XmlTextWriter w, ICategory cat)
        {
            // Rids apply only to line-item usage categories, and never with ExcludeRids.
            // GenerateRids then writes a rid for every selection; otherwise only selections that
            // already have a Rid get one.
            bool enableRid = cat.BomInfo.Usage == CategoryUsage.LineItem && !IsFlagSet(WriteConfigurationFlags.ExcludeRids);
            bool generateRid = enableRid && IsFlagSet(WriteConfigurationFlags.GenerateRids);
            foreach (var opt in cat.Options) {
                // One option element per selection, so an option selected twice yields two
                // elements with the same id.
                foreach (var sel in opt.Selections) {
                    w.WriteStartElement("option");
                    w.WriteAttributeString("id", opt.Id);
                    // runtimeId is always written in runtime categories, and elsewhere only when
                    // the selection id differs from the option id.
                    if (cat.IsRuntimeCategory || sel.Id != opt.Id)
                        w.WriteAttributeString("runtimeId", sel.Id);
                    if (null != sel.ChildConfig) {
                        w.WriteAttributeString("childconfigid", sel.ChildConfig.Id.ToString(CultureInfo.InvariantCulture));
                    }
                    if (enableRid && (generateRid || null != sel.Rid)) {
                        w.WriteAttributeString("rid", sel.Rid);
                    }
                    if (!string.IsNullOrEmpty(sel.Description)) {
                        w.WriteElementString("description", sel.Description);
                    }
                    // Price and Quantity get dedicated unitprice and quantity elements, which is
                    // why the selection property filter leaves them out.
                    writeSpecialPropertyElement(w, sel, "Price", "unitprice");
                    writeSpecialPropertyElement(w, sel, "Quantity", "quantity");
                    writeProperties(w, sel);
                    var rtcData = cat.RuntimeOptionData;
                    if (rtcData != null && rtcData.HasOption(sel.Id)) {
                        w.WriteStartElement("runtimeValues");
                        foreach (var (key, val) in rtcData.OptionValues(sel.Id)) {
                            w.WriteStartElement("value");
                            w.WriteAttributeString("id", key);
                            w.WriteValue(val);
                            w.WriteEndElement();
                        }
                        w.WriteEndElement();
                    }
                    w.WriteEndElement();
                }
            }
        }

        #endregion Write Options

        #region Write Properties

        /// <summary>
        /// Category properties are written without any filtering.
        /// </summary>
        private void writeProperties(XmlTextWriter w, ICategory cat)
        {
            foreach (var p in cat.Properties) {
                writeProperty(w, p);
            }
        }

        private void writeProperties(XmlTextWriter w, ISelection sel)
        {
            foreach (var p in sel.Properties.Where(p =>
            {
                // Runtime-only properties are dropped only when ExcludeRuntimeOnlyProps is set.
                if (p.IsRuntimeOnly && IsFlagSet(WriteConfigurationFlags.ExcludeRuntimeOnlyProps))
                    return false;  
                // Description and SavedPrice are skipped too; Description is already written as
                // its own element.
                return p.Id != "Price" && p.Id != "Quantity" && p.Id != "Description" && p.Id != "SavedPrice";
            })) {
                writeProperty(w, p);
            }
        }

        private void writeSpecialPropertyElement(XmlTextWriter w, ISelection sel, string propertyId, string elementName)
        {
            var prop = sel[propertyId];
            if (null != prop) {
                w.WriteStartElement(elementName);
                writePropertyInfo(w, prop);
                w.WriteEndElement();
            }
        }

        private void writeProperty(XmlTextWriter w, IProperty prop)
        {
            w.WriteStartElement("property");
            w.WriteAttributeString("id", prop.Id);
            writePropertyInfo(w, prop);
            w.WriteEndElement();
        }

        private void writePropertyInfo(XmlTextWriter w, IProperty prop)
        {
            // XmlWriter requires attributes before text content, so all flag attributes are
            // written before the value.
            if (prop.Hide)
                w.WriteAttributeString("hide", TRUE);

            if (prop.IsTimeZoneIndependent)
                w.WriteAttributeString("isTzi", TRUE);

            if (prop.IsOverridden)
                w.WriteAttributeString("isoverridden", TRUE);

            if (prop.Value == null) {
                w.WriteAttributeString("isnull", TRUE);
            }
            else {
                w.WriteString(prop.Value);
            }
        }

        #endregion Write Properties

        #region Write Child Configurations

        private void writeChildConfigs(XmlTextWriter w, IConfiguration config)
        {
            // Gathers selections with a child configuration from configurable categories and sorts
            // them by child Id, so output order does not depend on category order.
            var childSels = config
                .Categories.Where(cat => cat.IsConfigurable)
                .SelectMany(cat => cat.Selections, (cat, sel) => new { cat, sel })
                .Where(a => a.sel.ChildConfig != null)
                .OrderBy(a => a.sel.ChildConfig.Id)
                .Select(a => a.sel)
                .ToList();

            // No childconfigs wrapper is written when there are no children.
            if (childSels.Any())
            {
                w.WriteStartElement("childconfigs");
                foreach (var sel in childSels)
                {
                    // FullConfigurationDocument is cleared for the child writer only, so each
                    // child is written as a bare lineitem inside the parent.
                    using (var writer = new ConfigurationWriterXmlV1(sel.ChildConfig, Flags & ~WriteConfigurationFlags.FullConfigurationDocument))
                    {
                        // Passing sel makes the child lineitem carry parentconfigid; the child's
                        // own children are written by the same recursion.
                        writer.writeLineItemElement(w, sel.ChildConfig, sel);
                    }
                }
                w.WriteEndElement();
            }
        }

        #endregion Write Child Configurations

        #endregion Private Implementation
    }
}
