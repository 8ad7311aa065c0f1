/*
 * Provides the rendering pieces shared by the property controls: caption, inline style, custom and
 * formatting attributes, input-helper wrapping, static display values and read-only previews. Each
 * control wraps one UIPropDefn, and its getters pass through to that definition or to its
 * Property. Derived controls supply ControlType, which selects the style entries that RenderStyle
 * emits, and RenderControl, which builds markup from the helpers here. Input helpers follow a
 * fixed order: TryGetInputHelpers decides whether helpers apply, BeginRenderInputHelpers opens a
 * wrapping div, the control writes its element, and EndRenderInputHelpers writes the button and
 * closes the div.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Renlerio.Common.Web;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common;
using Renlerio.MPC.Common.Controls;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.UI;

namespace Renlerio.MPC.WebComponents.Configurator.UI.Controls
{
    /// <summary>Abstract control for property className controls.</summary>
    /// <remarks>Defines properties so the property layout can query them.</remarks>
    abstract class PropertyBase : JavascriptControlBase
    {
        private readonly UIPropDefn _propDefn;

        internal PropertyBase(UIPropDefn propDefn)
        {
            _propDefn = propDefn;
        }

        internal UIPropDefn Defn => _propDefn;

        internal abstract ControlType ControlType
        {
            get;
        }

        /// <summary>
        /// Uses the definition's own caption.
        /// </summary>
        internal void RenderCaption(
            JavascriptStringWriter writer, string prefix, string suffix)
        {
            RenderCaption(
                writer,
                prefix,
                suffix,
                _propDefn.Caption);
        }

        internal void RenderCaption(
            JavascriptStringWriter writer,
            string prefix,
            string suffix,
            string caption)
        {
            if (prefix != null)
                writer.Write(prefix);

            // A null or empty override caption falls back to the definition's caption, and
            // whichever caption is used is escaped for a JavaScript string.
            writer.Write(JavascriptStringWriter.EscapeString(
                string.IsNullOrEmpty(caption) ? _propDefn.Caption : caption));

            if (suffix != null)
                writer.Write(suffix);
        }

        protected void RenderStyle(
            JavascriptStringWriter writer,
            PropertyStyleBase style,
            KnownControlProperty excludedPropertyStyles)
        {
            // Nothing is written unless the style defines something for this control's type;
            // excluded properties such as Width are left out of the generated CSS.
            if (style.HasControlStyle(ControlType))
            {
                writer.Write(" style='");

                writer.Write(style.GetControlStyle(ControlType, excludedPropertyStyles));

                writer.Write("'");
            }
        }

        protected void RenderCustomAttributes(
            JavascriptStringWriter writer,
            PropertyGridValue value)
        {
            // A null value writes no attributes.
            if (value == null)
                return;

            foreach (Pair<string, object> attribute in value.EnumCustomAttributes())
            {
                writer.Write(" ");
                writer.Write(attribute.First);
                writer.Write("='");
                // Attribute values are HTML-encoded, with null written as an empty string, while
                // attribute names are written as given.
                writer.Write(System.Web.HttpUtility.HtmlEncode(attribute.Second?.ToString() ?? string.Empty));
                writer.Write("'");
            }
        }

        protected void RenderFormattingAttributes(JavascriptStringWriter writer)
        {
            UserProperty p = PropDefn.Property;
            if (p.HasFormat)
            {
                // The client receives only the format's index and, when one is set, the culture
                // name, for example culture='de-DE'.
                writer.Write(" fmt='{0}'", p.ClientFormatIndex);

                var culture = p.FormattingCulture;
                if (culture != null)
                {
                    writer.Write(" culture='");
                    writer.Write(culture.Name);
                    writer.Write("'");
                }
            }
        }

        protected bool TryGetInputHelpers(
            PropertyStyleBase style, out InputHelperValueBase[] helpers)
        {
            // Helpers apply when the style names one, the property is overridable, or the style
            // allows reset; otherwise helpers is null and false is returned.
            bool allowReset = getAllowReset(style);
            if (style.InputHelper == null && !_propDefn.Overridable && !allowReset)
            {
                helpers = null;
                return false;
            }

            helpers = getInputHelpers(style).ToArray();
            return true;
        }

        /// <summary>
        /// Yields at most one helper, by priority: an overridable property gets the JavaScript
        /// helper, otherwise a reset-enabled style gets the Reset helper, otherwise the style's own
        /// helper is used. A style helper is therefore ignored whenever either of the first two
        /// cases applies.
        /// </summary>
        private IEnumerable<InputHelperValueBase> getInputHelpers(PropertyStyleBase style)
        {
            if (_propDefn.Overridable)
            {
                yield return InputHelperValueFactory.Create(InputHelperType.JavaScript);
                yield break;
            }

            if (getAllowReset(style))
            {
                yield return InputHelperValueFactory.Create(InputHelperType.Reset);
                yield break;
            }

            if (style.InputHelper != null)
                yield return style.InputHelper;
        }

        private bool getAllowReset(PropertyStyleBase style)
        {
            // Only grid and flow layout styles can allow reset; any other style type returns
            // false.
            bool isGridLayoutPropStyle = style is GridLayoutPropertyStyle;
            bool isFlowLayoutPropStyle = !isGridLayoutPropStyle &&
                style is FlowLayoutPropertyStyle;

            bool allowReset = false;
            if (isGridLayoutPropStyle)
                allowReset = ((GridLayoutPropertyStyle)style).AllowReset;
            else if (isFlowLayoutPropStyle)
                allowReset = ((FlowLayoutPropertyStyle)style).AllowReset;
            return allowReset;
        }

        protected void BeginRenderInputHelpers(
            JavascriptStringWriter writer, PropertyStyleBase style,
            InputHelperValueBase[] inputHelpers,
            bool isGridLayout, bool isTextArea, out bool isfixedWidth)
        {
            // isfixedWidth becomes true only when the width is moved onto the helper div, which
            // tells the caller to drop Width from the control's own style.
            isfixedWidth = false;

            writer.Write("<div class='xHelper'");

            if (inputHelpers.Length > 1)
            {
                writer.Write(" helper='menu'");
            }
            else
            {
                InputHelperValueBase helper = inputHelpers[0];

                foreach (Pair<string, string> attr in helper.GetHtmlAttributes())
                {
                    writer.Write(" ");
                    writer.Write(attr.First);
                    writer.Write("='");
                    writer.Write(attr.Second);
                    writer.Write("'");
                }
            }

            // Grid-layout textareas keep their width on the control itself; in every other case a
            // non-blank width is put on the div.
            if (!isGridLayout || !isTextArea)
            {
                // apply css to make fixed width a little different. ie8 was losing
                // the 15 px width from the width style, so it didn't wrap properly
                // for single line text boxes.
                string width = style.GetControlWidth();
                if (!string.IsNullOrWhiteSpace(width))
                {
                    writer.Write(" helperfixedwidth style='width:" + width + ";'");
                    isfixedWidth = true;
                }
            }

            writer.Write(">");
        }

        protected void EndRenderInputHelpers(
            JavascriptStringWriter writer, InputHelperValueBase[] inputHelpers)
        {
            // The helper button is left out only for an overridable property whose user revert is
            // not allowed; the closing div is always written, so this call must follow
            // BeginRenderInputHelpers.
            if (!_propDefn.Property.IsOverridable ||
                (_propDefn.Property.IsOverridable &&
                 _propDefn.Property.IsUserRevertAllowed))
            {
                if (inputHelpers.Length > 1)
                {
                    writer.Write(
                        "<div class=xIHBtn tabindex=0 " +
                        "onclick='expInputHelper(event)' " +
                        "onkeypress='expHandlePropHelperKeyPress(this, event)'>" +
                        "</div>");
                }
                else
                {
                    InputHelperValueBase helper = inputHelpers[0];
                    writer.Write(helper.GetHelperButtonHtml());
                }
            }

            writer.Write("</div>");
        }

        internal string GetStaticDisplayValue(
            PropertyGridValue value,
            bool forCategoryGrid = false,
            PropertyRenderContext renderContext = null,
            bool forPreview = false)
        {
            string staticValue;

            // Hidden values become null except in previews, which still show them.
            if (value == null || (value.IsHidden && !forPreview))
            {
                staticValue = null;
            }
            else
            {
                staticValue = UIControlFormatterHelper.CleanupStaticValueForDisplay(
                    value.Value,
                    PropDefn.Property,
                    renderContext);
                // Category grids get the cleaned value unescaped, and every other caller gets it
                // escaped for a JavaScript string.
                if (!forCategoryGrid)
                {
                    staticValue =
                        JavascriptStringWriter.EscapeString(staticValue);
                }
            }
            return staticValue;
        }

        internal void RenderPreviewControl(
            JavascriptStringWriter writer,
            PropertyGridValue value)
        {
            // Hidden values are blanked here even though this is the preview path.
            var formattedText = value == null || value.IsHidden ? 
                string.Empty : PropDefn.Property.ApplyFormat<object>(value.Value);

            // Formatted output that begins with "<img " is written as raw markup; anything else
            // goes into a read-only text input, with no value attribute when the text is empty.
            if (formattedText.StartsWith("<img "))
            {
                // we are rendering an image.  no need to render an input control
                writer.Write(formattedText);
            }
            else
            {
                writer.Write("<input type=text");
                if (!string.IsNullOrEmpty(formattedText))
                    writer.WriteSingleQuotedValuePair(" value", formattedText);
                writer.Write(" readonly");
                writer.Write("/>");
            }
        }

        protected UIPropDefn PropDefn
        {
            get { return _propDefn; }
        }

        internal string ClientId
        {
            get { return _propDefn.ControlClientId; }
        }

        internal string CatId
        {
            get { return _propDefn.Property.CatId; }
        }

        internal string PropId
        {
            get { return _propDefn.PropId; }
        }

        internal PropertyDataType DataType
        {
            get { return _propDefn.DataType; }
        }

        internal string Caption
        {
            get { return _propDefn.Caption; }
        }

        internal bool IsRequired
        {
            get { return _propDefn.Required; }
        }

        internal bool PromptOnChange
        {
            get { return _propDefn.PromptOnChange; }
        }

        internal bool IsError
        {
            get;
            set;
        }
    }//end of class
}
