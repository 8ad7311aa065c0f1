/*
 * Records the root engine's editable property values and option selections as one compact XML
 * string when a snapshot is constructed, and replays that string later as a flat sequence of
 * items. Capture walks each category, writing its static properties first and then each saved
 * selection with its attributes and per-option properties. EnumItems parses the stored string
 * afresh and yields Config, Category, Option and Property items in document order, which
 * HistoryEntry.restoreFromSnapshot reads as a running state to rebuild selections and values.
 */
using Renlerio.Core.Utility;
using System.Linq;
using System.Xml;

namespace Renlerio.MPC.Common.StateManagement.Undo
{
    /// <summary>
    /// This class is used to capture a snapshot of the cpq configuration at a given point in time.
    /// </summary>
    public sealed class ConfigurationSnapshot
    {
        /// <summary>
        /// Capture happens in the constructor, so the snapshot reflects the configuration at
        /// creation time, not when it is later read.
        /// </summary>
        public ConfigurationSnapshot()
        {
            capture();
        }

        public SnapshotFormat Format
        {
            get;
            private set;
        }

        public ISnapshot Data
        {
            get;
            private set;
        }

        private void capture()
        {
            Format = SnapshotFormat.Xml;
            Data = new XmlSnapshot();
        }

        /// <summary>
        /// The snapshot is a single string of XML that can be iterated over to restore the original (captured) state.
        /// </summary>
        public class XmlSnapshot : ISnapshot
        {
            private readonly string _data;

            /// <summary>
            /// The XML is produced once here and kept in _data; every later EnumItems call reads
            /// this same string.
            /// </summary>
            public XmlSnapshot()
            {
                _data = Capture();
            }

            /// <summary>
            /// Capture the current state of the CPQ metadata and settings and store in an XML document.
            /// </summary>
            /// <returns>XML snapshot data.</returns>
            public string Capture()
            {
                // Only the root engine of the current user's graph is written, so the single
                // Config element's id is that root engine's Id.
                CompatEngineGraph graph = UserState.Get(false).CompatEngineGraph;
                StringWriterWithEncoding stringWriter = new StringWriterWithEncoding(new System.Text.StringBuilder(), System.Text.Encoding.UTF8);
                XmlTextWriter w = new XmlTextWriter(stringWriter)
                {
                    Formatting = Formatting.None
                };
                w.WriteStartDocument();
                writeConfig(graph.GetRootCompatEngine(), w);
                w.WriteEndDocument();
                // Closing flushes buffered output into the string writer; reading it before this
                // could return incomplete XML.
                w.Close();
                return stringWriter.ToString();
            }

            /// <summary>
            /// Iterate the captured snapshot data.
            /// </summary>
            /// <returns>SnapshotItem enumerator.</returns>
            public System.Collections.Generic.IEnumerable<SnapshotItem> EnumItems()
            {
                // Parsing as a whole document lets the reader accept the XML declaration and then
                // reach the config element.
                XmlTextReader r = new XmlTextReader(_data, XmlNodeType.Document, null);
                // Items are yielded lazily, so parsing goes only as far as the caller iterates,
                // and each new enumeration starts over from the beginning.
                while (r.Read())
                {
                    SnapshotItem? item = null;
                    if (XmlNodeType.Element == r.NodeType)
                    {
                        // GetAttribute returns null when the attribute is absent, so an item's Id
                        // can be null; it is read before the name checks because every element
                        // kind carries id.
                        string id = r.GetAttribute(XMLATTRIB_ID);
                        if (r.Name == XMLELEM_CONFIG)
                        {
                            item = new SnapshotItem(SnapshotItemType.Config, id);
                        }
                        else if (r.Name == XMLELEM_CAT)
                        {
                            item = new SnapshotItem(SnapshotItemType.Category, id);
                        }
                        else if (r.Name == XMLELEM_SEL)
                        {
                            item = new SnapshotItem(SnapshotItemType.Option, id);
                            // rid exists only for line-item categories and the rt_ attributes only
                            // for runtime categories, so each is copied only when present; a
                            // missing one leaves no key in the item.
                            copyAttributeIfPresent(item, r, XMLATTRIB_RID);
                            copyAttributeIfPresent(item, r, XMLATTRIB_RT_ID);
                            copyAttributeIfPresent(item, r, XMLATTRIB_RT_DESC);
                            copyAttributeIfPresent(item, r, XMLATTRIB_RT_LONGDESC);
                            copyAttributeIfPresent(item, r, XMLATTRIB_RT_SUBCAT);
                        }
                        else if (r.Name == XMLELEM_PROP)
                        {
                            // Null and empty stay distinct: isnull="1" gives a null Value, a
                            // self-closing element gives an empty string, and otherwise the reader
                            // steps onto the text child. For example <p id="k"
                            // isoverridden="0">12</p> yields Id "k", Value "12" and isoverridden
                            // "false".
                            bool isNull = (r.GetAttribute(XMLATTRIB_ISNULL) == "1");
                            string isOverridden = r.GetAttribute(XMLATTRIB_ISOVERRIDDEN);
                            string? value;
                            if (isNull)
                            {
                                value = null;
                            }
                            else if (r.IsEmptyElement)
                            {
                                value = string.Empty;
                            }
                            else
                            {
                                r.Read();
                                value = r.Value;
                            }
                            item = new SnapshotItem(SnapshotItemType.Property, id, value);
                            if (isNull) item[XMLATTRIB_ISNULL] = "true";
                            // The written "1"/"0" flags become "true"/"false", which
                            // restoreFromSnapshot compares against; any value other than "1" maps
                            // to "false", and an absent flag adds no attribute.
                            if (isOverridden != null) item[XMLATTRIB_ISOVERRIDDEN] = ("1" == isOverridden ? "true" : "false");
                            value = null;
                        }
                    }

                    if (item != null) yield return item;
                    item = null;
                }
            }

            /// <summary>
            /// Element and attribute names are shared by writer and reader; restoreFromSnapshot
            /// also uses the attribute names as keys when querying SnapshotItem attributes.
            /// </summary>
            public const string XMLELEM_CONFIG = "config";
            public const string XMLELEM_CAT = "c";
            public const string XMLELEM_SEL = "s";
            public const string XMLELEM_PROP = "p";

            public const string XMLATTRIB_ID = "id";
            /// <summary>
            /// seriesid, modelid and modelvariantid are written on the config element, but
            /// EnumItems does not copy them into the Config item.
            /// </summary>
            public const string XMLATTRIB_SERIESID = "seriesid";
            public const string XMLATTRIB_MODELID = "modelid";
            public const string XMLATTRIB_MODELVARIANTID = "modelvariantid";
            public const string XMLATTRIB_RT_ID = "rt_id";
            public const string XMLATTRIB_RT_DESC = "rt_desc";
            public const string XMLATTRIB_RT_LONGDESC = "rt_longdesc";
            public const string XMLATTRIB_RT_SUBCAT = "rt_subcat";
            public const string XMLATTRIB_ISNULL = "isnull";
            public const string XMLATTRIB_ISOVERRIDDEN = "isoverridden";
            public const string XMLATTRIB_RID = "rid";

            /// <summary>
            /// Write an XML snapshot of CPQ metadata and settings to the XML writer.
            /// </summary>
            /// <param name="engine">Top-level compatibility engine.</param>
            /// <param name="w">XML writer.</param>
            private void writeConfig(CompatEngine engine, XmlTextWriter w)
            {
                IPropSheetCalc fps = engine.Fps;
                IUserCategoryOptionInfo catOptInfo = engine.CategoryOptionInfo;

                // Categories nest inside config, and options and properties nest inside their
                // category; EnumItems flattens this nesting back into document order.
                w.WriteStartElement(XMLELEM_CONFIG);
                w.WriteAttributeString(XMLATTRIB_ID, engine.Id);
                w.WriteAttributeString(XMLATTRIB_SERIESID, engine.SeriesId);
                w.WriteAttributeString(XMLATTRIB_MODELID, engine.ModelId);
                if (!string.IsNullOrEmpty(engine.ModelVariantId)) w.WriteAttributeString(XMLATTRIB_MODELVARIANTID, engine.ModelVariantId);

                var categories = catOptInfo.EnumCategories().ToList();
                foreach (UserCategory cat in categories)
                {
                    w.WriteStartElement(XMLELEM_CAT);
                    w.WriteAttributeString(XMLATTRIB_ID, cat.ClientId);

                    // Static properties precede every selection element, so on restore they arrive
                    // while the current selection is still null and are applied to column 3, the
                    // column writeStaticProperties reads from.
                    writeStaticProperties(w, cat, fps);

                    // rid is written only when the category's BOM usage is LineItem.
                    bool isLineItem = (CategoryUsage.LineItem == cat.BomInfo.Usage);

                    foreach (Selection sel in cat.EnumSelectionsForSave())
                    {
                        w.WriteStartElement(XMLELEM_SEL);
                        w.WriteAttributeString(XMLATTRIB_ID, sel.ClientId);

                        if (isLineItem) w.WriteAttributeString(XMLATTRIB_RID, sel.RecordId);

                        // Runtime values are written only for runtime categories and only where
                        // the selection flags them, so an option may carry any subset of the four
                        // rt_ attributes.
                        if (cat.IsRuntimeCategory)
                        {
                            if (sel.HasRuntimeId) w.WriteAttributeString(XMLATTRIB_RT_ID, sel.Id);
                            if (sel.HasRuntimeDesc) w.WriteAttributeString(XMLATTRIB_RT_DESC, sel.Description);
                            if (sel.HasRuntimeLongDesc) w.WriteAttributeString(XMLATTRIB_RT_LONGDESC, sel.LongDescription);
                            if (sel.HasRuntimeSubCategory) w.WriteAttributeString(XMLATTRIB_RT_SUBCAT, sel.SubCategory.Id);
                        }

                        writeOptionProperties(w, cat, fps, sel);
                        w.WriteEndElement();
                    }
                    w.WriteEndElement();
                }
                w.WriteEndElement();
            }

            private void writeOptionProperties(XmlTextWriter w, UserCategory cat, IPropSheetCalc fps, Selection sel)
            {
                CategoryPropSheetInfo propInfo = cat.PropSheetInfo;

                // The row range is inclusive; null or non-editable rows are skipped, and each
                // value is read at the selection's own column, which restore reuses for properties
                // following an Option item.
                for (int row = propInfo.FirstPropRow; row <= propInfo.LastPropRow; row++)
                {
                    UserProperty prop = cat.GetProperty(row);
                    if (prop == null || !prop.IsEditable) continue;
                    writeProperty(w, fps, prop, sel.Col);
                }
            }

            private void writeStaticProperties(XmlTextWriter w, UserCategory cat, IPropSheetCalc fps)
            {
                CategoryPropSheetInfo propInfo = cat.PropSheetInfo;
                if (propInfo.FirstStaticRow == 0) return;
                // A FirstStaticRow of 0 means no static rows; otherwise rows up to BottomRow are
                // scanned inclusively, keeping only non-null rows that are both static and
                // editable.
                for (int row = propInfo.FirstStaticRow; row <= propInfo.BottomRow; row++)
                {
                    UserProperty prop = cat.GetProperty(row);
                    if (prop is not { IsStatic: true, IsEditable: true }) continue;
                    writeProperty(w, fps, prop, 3);
                }
            }

            private void writeProperty(XmlTextWriter w, IPropSheetCalc fps, UserProperty prop, int c)
            {
                w.WriteStartElement(XMLELEM_PROP);
                // The id is the property's ClientId; restoreFromSnapshot turns it back into a row
                // with MathUtil.FromBase36.
                w.WriteAttributeString(XMLATTRIB_ID, prop.ClientId);
                // isoverridden is written only for overridable properties, as "1" when an override
                // value exists at (row, c) and "0" otherwise.
                if (prop.IsOverridable)
                {
                    w.WriteAttributeString(XMLATTRIB_ISOVERRIDDEN, (fps.HasOverrideValue(prop.Row, c) ? "1" : "0"));
                }
                object? val = fps.GetPropValue(prop.Row, c);
                // A null value gets isnull="1" and no text; any other value is stored through
                // ToString, so 12 reads back as the string "12".
                if (val == null)
                {
                    w.WriteAttributeString(XMLATTRIB_ISNULL, "1");
                }
                else
                {
                    w.WriteString(val.ToString());
                }
                w.WriteEndElement();
            }

            /// <summary>
            /// Absent attributes stay out of the item, so TryGetAttribute on the restore side
            /// reports false instead of finding a null.
            /// </summary>
            internal static void copyAttributeIfPresent(SnapshotItem item, XmlTextReader reader, string attribName)
            {
                string val = reader.GetAttribute(attribName);
                if (val != null) item[attribName] = val;
            }
        }
    }
}
