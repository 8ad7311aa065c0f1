/*
 * Edits the settings that wrap a text value in an HTML element. A drop-down picks the tag, a
 * property grid edits that tag's attributes, and a check box marks the format as valid on reports.
 * Attribute values are kept in _attributes as a shared "*" set plus per-tag sets, and a snapshot
 * taken at construction lets SetFormats reset them before it applies saved values. On each tag
 * selection the shared set and the tag's own set are merged into a fresh dictionary that a
 * DictionaryAdapter exposes to the grid, and every grid edit is written back into _attributes by
 * name. FormatMetadata and ApplyFormat each rebuild that merged set from _attributes for the
 * current tag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Web.UI.WebControls;
using System.Windows.Forms;
using Renlerio.Common.Utility;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.WinApps.Common.Dialogs;

namespace Renlerio.MPC.WinApps.Common.Forms.Formatting
{
    public partial class TextHtmlElementEditor : TextEditorBase
    {
        /// <summary>
        /// Key of the attribute set merged into every tag that has a name. Because one set is
        /// shared by all tags, editing "class" while "img" is selected also changes it for "span".
        /// </summary>
        private const string HtmlElementTag_Any = "*";

        /// <summary>
        /// Grid wrapper over the current tag's merged attributes. It is replaced on each tag
        /// selection and released by clearAdapter.
        /// </summary>
        private DictionaryAdapter _adapter;

        /// <summary>
        /// Per-tag copy of _attributes taken in the constructor, which SetFormats uses to restore
        /// defaults. The inner dictionaries are new, so later writes to _attributes leave this copy
        /// unchanged.
        /// </summary>
        private readonly Dictionary<string, Dictionary<string, object>> _defaultAttributes;

        public TextHtmlElementEditor()
        {
            // Field initializers run before the constructor body, so _attributes is already filled
            // here even though it is declared further down.
            _defaultAttributes = _attributes.ToDictionary(p => p.Key, p => new Dictionary<string, object>(p.Value));

            InitializeComponent();

            if (!DesignMode)
            {
                // With no ValueMember set, SelectedValue is the HtmlElementTag item itself, which
                // getCurrTag casts.
                cboHtmlTag.DataSource = getElements().ToArray();
                cboHtmlTag.DisplayMember = "DisplayName";

                // This runs in addition to the designer-wired SelectedIndexChanged handler, which
                // also calls OnFormatPropertyChanged.
                cboHtmlTag.SelectedValueChanged += (sender, args) => OnFormatPropertyChanged();
            }
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);

            // Leaving the parent unhooks the grid handler and disposes the adapter. A new adapter
            // is built on the next tag selection.
            if (Parent == null)
                clearAdapter();
        }

        /// <summary>
        /// Tag-specific keys must not repeat a "*" key, because mergeProps uses Add, which throws
        /// on a duplicate. Tags with no entry here (p, span, div) get only the "*" attributes.
        /// </summary>
        readonly Dictionary<string, Dictionary<string, object>> _attributes = new Dictionary<string, Dictionary<string, object>>()
        {
            {
                HtmlElementTag_Any,
                new Dictionary<string, object>()
                {
                    { "class", string.Empty },
                    { "style", string.Empty },
                    { "onclick", string.Empty },
                }
            },

            {
                "img",
                new Dictionary<string, object>()
                {
                    { "width", Unit.Empty },
                    { "height", Unit.Empty },
                    { "src", string.Empty },
                    { "valueAttribute", StringFormatter.HtmlElement_IMG_ValueAttr.src },
                }
            },

            {
                "a",
                new Dictionary<string, object>()
                {
                    { "contents", string.Empty },
                    { "target", "_blank" },
                    { "valueAttribute", StringFormatter.HtmlElement_A_ValueAttr.href },
                }
            },
        };

        public override Type FormatMetadataType { get { return typeof(TextHtmlElementPropertyFormat); } }

        public override PropertyFormatBase FormatMetadata
        {
            get
            {
                HtmlElementTag tag = getCurrTag();
                // Empty attribute values are dropped and the remaining ones are stored through
                // ToString, so an enum value such as HtmlElement_A_ValueAttr.href is saved as
                // "href".
                return new TextHtmlElementPropertyFormat()
                {
                    Culture = GetSelectedCultureName(),
                    TagName = tag.TagName,
                    Attributes = removeEmptyValues(getTagAttributes(tag)),
                    IsValidOnReports = chkAllowFormatOnReports.Checked
                };
            }
        }

        /// <summary>
        /// No design-center string is produced, so the format travels only as FormatMetadata.
        /// </summary>
        public override string DesignCenterFormat { get { return null; } }

        public override void SetFormats(string designCenterFormat, PropertyFormatBase formatMetadata)
        {
            var fmt = formatMetadata as TextHtmlElementPropertyFormat;

            if (fmt == null)
                return;

            HtmlElementTag et;
            // The lookup runs over a fresh list whose order matches the combo box items, so the
            // index can be used directly as SelectedIndex.
            int sv = findHtmlElementTag(fmt.TagName, out et);

            // An unknown tag name falls back to index 0, the "None" entry. In that case et stays
            // null, so the saved attributes are skipped.
            if (sv < 0)
                sv = 0;

            // Restores every attribute to its constructor-time value, so an attribute absent from
            // fmt does not keep a value from an earlier format.
            foreach (var entry in _defaultAttributes)
                foreach (var kvp in entry.Value)
                    _attributes[entry.Key][kvp.Key] = kvp.Value;

            if (et != null && fmt.Attributes != null)
            {
                // updateProperty looks in "*" first and then in the tag's own set. A name found in
                // neither is ignored here, because the result is discarded.
                foreach (var attr in fmt.Attributes)
                    updateProperty(attr.Key, et.TagName, attr.Value);
            }

            // Assigning a different SelectedIndex raises cboHtmlTag_SelectedIndexChanged; for the
            // same index it is called directly. Either way it rebuilds the grid from _attributes.
            bool sameIndex = cboHtmlTag.SelectedIndex == sv;
            cboHtmlTag.SelectedIndex = sv;
            if (sameIndex)
                cboHtmlTag_SelectedIndexChanged(cboHtmlTag, EventArgs.Empty);
            // Setting Checked raises CheckedChanged only when the value actually changes, and that
            // handler then notifies.
            chkAllowFormatOnReports.Checked = fmt.IsValidOnReports;
        }

        public override bool IsValid { get { return true; } }

        public override bool SupportsRawText { get { return false; } }

        protected override object ApplyFormat(string value)
        {
            HtmlElementTag tag = getCurrTag();
            Dictionary<string, object> tagProps = getTagAttributes(tag);

            // Unlike FormatMetadata, this passes the full merged set, empty values included.
            return value.FormatHtmlElement(tag.TagName, tagProps, true);
        }

        private void cboHtmlTag_SelectedIndexChanged(object sender, EventArgs e)
        {
            HtmlElementTag tag = getCurrTag();

            // SelectedValue is null when the list has no selection, which leaves the grid empty.
            if (tag == null)
                props.SelectedObject = null;
            else
            {
                // The previous adapter is unhooked first, so its handler cannot write edits meant
                // for the old tag.
                clearAdapter();
                // getTagAttributes returns a new dictionary, so grid edits reach _attributes only
                // through props_PropertyChanged.
                _adapter = new DictionaryAdapter(getTagAttributes(tag));
                _adapter.PropertyChanged += props_PropertyChanged;
                props.SelectedObject = _adapter;
            }

            OnFormatPropertyChanged();
        }

        private HtmlElementTag getCurrTag()
        {
            return (HtmlElementTag)cboHtmlTag.SelectedValue;
        }

        private Dictionary<string, object> getTagAttributes(HtmlElementTag tag)
        {
            var attr = new Dictionary<string, object>();

            // The "None" entry has a null TagName and yields an empty set, which leaves the grid
            // with no properties.
            if (tag.TagName != null)
            {
                mergeProps(HtmlElementTag_Any, attr);
                mergeProps(tag.TagName, attr);
            }

            return attr;
        }

        private Dictionary<string, object> removeEmptyValues(Dictionary<string, object> dict)
        {
            var copy = new Dictionary<string, object>();

            foreach (KeyValuePair<string, object> kvp in dict)
            {
                var val = kvp.Value;

                if (!StringFormatter.IsEmptyHtmlAttributeValue(val))
                    copy.Add(kvp.Key, val.ToString());
            }

            return copy;
        }

        private void props_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            HtmlElementTag tag = getCurrTag();

            // With "None" selected there is no attribute set to write back to.
            if (tag.TagName != null)
            {
                bool updated = updateProperty(e.PropertyName, tag.TagName);

                // A false result means the name is in neither the "*" set nor the tag's own set.
                if (!updated)
                    Msg.Show(this, "Unable to update property: " + e.PropertyName);
            }

            OnFormatPropertyChanged();
        }

        private void chkAllowFormatOnReports_CheckedChanged(object sender, EventArgs e)
        {
            OnFormatPropertyChanged();
        }

        private bool updateProperty(string propertyName, string tagName)
        {
            // Reads from the adapter the value the grid has just set.
            return updateProperty(propertyName, tagName, _adapter.GetValue(propertyName));
        }

        private bool updateProperty(string propertyName, string tagName, object value)
        {
            // The "*" set takes precedence: a name found there is never also written into the
            // tag's own set.
            bool updated = updatePropertyImpl(propertyName, _attributes[HtmlElementTag_Any], value);

            Dictionary<string, object> tagAttributes;

            if (!updated && _attributes.TryGetValue(tagName, out tagAttributes))
                updated = updatePropertyImpl(propertyName, tagAttributes, value);

            return updated;
        }

        private bool updatePropertyImpl(string propertyName, Dictionary<string, object> target, object value)
        {
            if (target.ContainsKey(propertyName))
            {
                target[propertyName] = value;
                return true;
            }

            return false;
        }

        private void clearAdapter()
        {
            if (_adapter != null)
            {
                _adapter.PropertyChanged -= props_PropertyChanged;
                // Disposal happens only after the handler is removed, so a disposed adapter cannot
                // call back into this editor.
                _adapter.Dispose();
                _adapter = null;
            }
        }

        private void mergeProps(string tagName, Dictionary<string, object> target)
        {
            Dictionary<string, object> props;

            if (tagName != null && _attributes.TryGetValue(tagName, out props))
            {
                foreach (var prop in props)
                    target.Add(prop.Key, prop.Value);
            }
        }

        private int findHtmlElementTag(string tagName, out HtmlElementTag tag)
        {
            var tags = getElements().ToArray();
            // A null tag name matches the "None" entry, so a saved TagName of null selects index
            // 0.
            int idx = tags.FirstIndexOf(s => s.TagName == tagName, 0);
            tag = idx >= 0 ? tags[idx] : null;
            return idx;
        }

        private IEnumerable<HtmlElementTag> getElements()
        {
            // This order fixes the combo box indices that findHtmlElementTag relies on. A null
            // TagName means no element is emitted.
            yield return new HtmlElementTag("None", null);
            yield return new HtmlElementTag("Image", "img");
            yield return new HtmlElementTag("Hyperlink", "a");
            yield return new HtmlElementTag("Paragraph", "p");
            yield return new HtmlElementTag("Span", "span");
            yield return new HtmlElementTag("Div", "div");
        }
    }
}
