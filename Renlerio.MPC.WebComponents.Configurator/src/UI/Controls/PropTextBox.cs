/*
 * Renders a text or numeric property as an editable control string: a single-line input, a
 * textarea, or, for horizontal grids without multiline, a focusable div placeholder built by
 * renderDynamicInput. The style object, whether grid or flow layout, supplies the multiline,
 * word-wrap, character-count, max-length and watermark settings, and these choose the element and
 * its attributes. Input helpers from the base class wrap the control in a div that
 * BeginRenderInputHelpers opens and EndRenderInputHelpers closes. The value is passed through the
 * property's format, HTML-encoded, and written either as the element's content or as a value
 * attribute.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Web;
using Renlerio.Common.Web;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common;
using Renlerio.MPC.Common.Controls;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.UI;

namespace Renlerio.MPC.WebComponents.Configurator.UI.Controls
{
    /// <summary>
    /// Control representing a text or numeric property.
    /// </summary>
    sealed class PropTextBox : PropertyBase
    {
        /// <summary>
        /// Set once at construction; true marks the control with dtype=N and writes the value
        /// attribute without HTML encoding.
        /// </summary>
        private readonly bool _isNumeric;

        internal PropTextBox(UIPropDefn propDefn, bool isNumeric)
            : base(propDefn)
        {
            _isNumeric = isNumeric;
        }

        internal override ControlType ControlType => ControlType.TextBox;

        internal override void RenderControl(
            JavascriptStringWriter writer, 
            string forOptionClientId, 
            PropertyStyleBase style,
            List<StringPair> customAttributes, 
            bool insideMergedCell, 
            PropertyGridValue value,
            bool forPreview = false, 
            PropGridType gridLayout = PropGridType.Flow,
            PropertyRenderContext renderContext = null)
        {
            if (forPreview)
            {
                RenderPreviewControl(writer, value);
                return;
            }

            //
            //  Setup the styles
            //
            KnownControlProperty excludedPropertyStyles = KnownControlProperty.None;
            // Grid layout takes precedence: a style counts as flow layout only when it is not a
            // grid style, and any other style type leaves all text options at their defaults
            // below.
            bool isGridLayoutPropStyle = style is GridLayoutPropertyStyle;
            bool isFlowLayoutPropStyle = !isGridLayoutPropStyle && style is FlowLayoutPropertyStyle;

            bool multiLine = false;
            bool displayCharCount = false;
            bool wordWrap = false;

            string sMaxLength = null;
            string sWatermarkText = null;

            if (isGridLayoutPropStyle)
            {
                multiLine = ((GridLayoutPropertyStyle)style).Multiline;
                displayCharCount = ((GridLayoutPropertyStyle)style).DisplayCharacterCount;
                wordWrap = ((GridLayoutPropertyStyle)style).WordWrap;
                sMaxLength = ((GridLayoutPropertyStyle)style).MaxLength;
                sWatermarkText = ((GridLayoutPropertyStyle)style).WatermarkText;
            }
            else if (isFlowLayoutPropStyle)
            {
                multiLine = ((FlowLayoutPropertyStyle)style).Multiline;
                displayCharCount = ((FlowLayoutPropertyStyle)style).DisplayCharacterCount;
                wordWrap = ((FlowLayoutPropertyStyle)style).WordWrap;
                sMaxLength = ((FlowLayoutPropertyStyle)style).MaxLength;
                sWatermarkText =  ((FlowLayoutPropertyStyle) style).WatermarkText;
            }

            // A textarea is used for multiline, or for word wrap on a text box; a numeric box only
            // becomes a textarea for word wrap when it is overridable. For example, numeric with
            // wordWrap on, not overridable and not multiline gives a plain input.
            bool isTextArea = multiLine || (wordWrap && (!_isNumeric ||  PropDefn.Overridable));

            // Horizontal grids render single-line boxes through renderDynamicInput, which casts
            // the style to GridLayoutPropertyStyle, and return before any of the markup below is
            // written.
            if (gridLayout == PropGridType.Horizontal && !multiLine)
            {
                renderDynamicInput(writer, style, value, isGridLayoutPropStyle, false);
                return;
            }

            if (TryGetInputHelpers(style, out var inputHelpers))
            {
                bool fixedWidth;
                // When the helper div already carries the control's width, Width is dropped from
                // the control's own style so the width is not applied twice.
                BeginRenderInputHelpers(writer, style, inputHelpers, isGridLayoutPropStyle, isTextArea, out fixedWidth);
                if (fixedWidth)
                    excludedPropertyStyles |= KnownControlProperty.Width;
            }

            if (isTextArea)
            {
                writer.Write("<textarea");

                List<string> classes = new List<string>();
                if (multiLine)
                    classes.Add("multiline");
                if (wordWrap)
                {
                    classes.Add("wordwrap");
                    // Word-wrapped textareas call textAreaRemoveNewLines on every input event.
                    writer.Write(" oninput='textAreaRemoveNewLines(event.target)'");
                }
                if (classes.Count > 0)
                    writer.Write(" class='" + string.Join(" ", classes) + "'");
            }
            else
            {
                writer.Write("<input type=text");
            }

            if (IsRequired)
                writer.Write(" req=1");

            if (_isNumeric)
                writer.Write(" dtype=N");

            if (PropDefn.Overridable)
            {
                writer.Write(" overridable=1");
                if (!PropDefn.Property.IsUserRevertAllowed)
                    writer.Write(" norevert=1");
                if (value != null && value.IsOverridden)
                    writer.Write(" overridden=1");
            }

            if (value != null && value.IsReadOnly)
                writer.Write(" readonly");

            writer.Write(" onchange='aChg(event)'");

            // if grid layout textbox with a helper, try manually altering the width css.
            // can't seem to figure out a way to get the regular code to work as
            // expected.
            if (isGridLayoutPropStyle && TryGetInputHelpers(style, out inputHelpers) && !isTextArea)
            {
                // Stores a width 16 pixels narrower than the configured pixel width on the grid
                // style before RenderStyle runs; for example, 150px becomes 134px, and widths in
                // other units are left alone.
                string width = style.GetControlWidth();
                if (!string.IsNullOrEmpty(width))
                {
                    var parseWidth = System.Web.UI.WebControls.Unit.Parse(width);
                    if (System.Web.UI.WebControls.UnitType.Pixel == parseWidth.Type)
                        ((GridLayoutPropertyStyle)style).SetExplicitControlWidth((((int)parseWidth.Value) - 16).ToString() + "px");
                }
            }

            // The focus-on-click handler is added only for browsers that the UI definition reports
            // as IE or Edge.
            BrowserType browser = PropDefn.UIDefn.Browser;
            if (ClientBrowser.IsIE(browser) || ClientBrowser.IsEdge(browser))
                writer.Write(" onclick='this.focus();'");

            // Writes the numeric value of the nullability enum for client script; None writes
            // nothing.
            if (PropDefn.Nullability != PropertyNullability.None)
                writer.Write(" nullability={0}", (int)PropDefn.Nullability);

            if (PromptOnChange)
                writer.Write(" chgPrompt=':CTL_CHANGEPROMPT'");

            // wrap=off is set only on multiline textareas that do not word-wrap.
            if (multiLine && !wordWrap)
                writer.Write(" wrap=off");

            // Only null and "0" suppress maxLength on this path.
            if (sMaxLength != null && sMaxLength != "0")
            {
                writer.Write(" maxLength={0}", sMaxLength);
                // Multiline textareas also get the expMaxLength key-up handler and the blur
                // handler, plus the displaycharactercount flag when the style asks for it.
                if (multiLine)
                {
                    writer.Write(
                        " onkeyup='return expMaxLength(this)' " +
                        "onblur='removeCharacterCountInfoDIV()'");
                    if (displayCharCount)
                    {
                        writer.Write(" displaycharactercount");
                    }
                }
            }

            if (!string.IsNullOrEmpty(sWatermarkText)) 
            {
                writer.Write(" placeholder='{0}'", HttpUtility.HtmlEncode(sWatermarkText));
            }

            RenderFormattingAttributes(writer);

            RenderStyle(writer, style, excludedPropertyStyles);

            RenderCustomAttributes(writer, value);

            // Caller-supplied attributes come after the value's own custom attributes and are
            // written as single-quoted pairs.
            if (customAttributes != null)
            {
                foreach (var customAttr in customAttributes)
                {
                    writer.WriteSingleQuotedValuePair(
                        " " + customAttr.First, customAttr.Second);
                }
            }

            // Needs an active HTTP request, since the encoder is taken from HttpContext.Current.
            Func<string, string> htmlEncode = HttpContext.Current.Server.HtmlEncode;

            string stringDisplayValue;
            // Hidden values render as empty, so their content is not written into the markup.
            if (value == null || value.IsHidden)
            {
                stringDisplayValue = null;
            }
            else
            {
                // special formatting for html-tagged values. we want to display them
                // as input text, not as rich text, so return a "general" property format for them
                stringDisplayValue = PropDefn.Property.InternalFormat
                        is TextHtmlElementPropertyFormat ?
                    PropDefn.Property.ApplyFormat<object>(value.Value, new TextGeneralPropertyFormat()) :
                    PropDefn.Property.ApplyFormat<object>(value.Value);
            }

            if (isTextArea)
            {
                // The opening tag's closing bracket is written inside both branches, because the
                // attribute list stays open until it is known whether there is content.
                if (!string.IsNullOrEmpty(stringDisplayValue))
                {
                    writer.Write(">");

                    // single-line textboxes with word-wrap are rendered as textarea, need to remove the possible newline
                    // as textarea renders as a newline directive that we can't get around
                    if (!multiLine)
                        stringDisplayValue = Regex.Replace(stringDisplayValue, @"\r?\n|\r", ""); 


                    // Newlines are stripped before encoding, so "a\r\nb" becomes "ab"; the text is
                    // then HTML-encoded, and flow layout also escapes it for a JavaScript string.
                    stringDisplayValue = htmlEncode(stringDisplayValue);

                    writer.Write(
                        isGridLayoutPropStyle ?
                        stringDisplayValue :
                        JavascriptStringWriter.EscapeString(stringDisplayValue));
                    writer.Write("</textarea>");
                }
                else
                {
                    writer.Write("></textarea>");
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(stringDisplayValue))
                {
                    // numeric values output as-is
                    if (_isNumeric)
                    {
                        writer.WriteSingleQuotedValuePair(
                            " value", stringDisplayValue);
                    }
                    // for grid layout, textbox values need to be htmlencoded to prevent
                    // render issues from  illegal characters (", ', & etc..
                    else if (isGridLayoutPropStyle)
                    {
                        writer.WriteSingleQuotedValuePair(
                            " value", htmlEncode(stringDisplayValue));
                    }
                    // for flow layout, Response.Write() will encode instead of the
                    // the string. this is because Response.Write() doesn't
                    // handle special chars well otherwise.
                    else
                    {
                        writer.WriteQuotedValuePair(
                            " value", htmlEncode(stringDisplayValue));
                    }
                }

                writer.Write("/>");
            }

            // Closes the helper div only when one was opened above; the horizontal-grid path
            // returns earlier and never reaches this point.
            if (inputHelpers != null)
            {
                EndRenderInputHelpers(writer, inputHelpers);
            }
        }//end method

        /// <summary>
        /// Writes a div with tabindex -1 in place of an input for horizontal grid layouts, carrying
        /// the same state attributes as the text box, and puts the value in as encoded div content.
        /// style must be a GridLayoutPropertyStyle because of the direct cast, and RenderControl
        /// always passes isTextArea as false.
        /// </summary>
        private void renderDynamicInput(JavascriptStringWriter writer, PropertyStyleBase style, PropertyGridValue value, bool isGridLayout, bool isTextArea)
        {
            //
            //  Setup the styles
            //
            KnownControlProperty excludedPropertyStyles = KnownControlProperty.None;
            GridLayoutPropertyStyle gridStyle = (GridLayoutPropertyStyle)style;

            string sMaxLength = gridStyle.MaxLength;
            string sWatermarkText = gridStyle.WatermarkText;

            //
            // do the helper stuff
            //
            if (TryGetInputHelpers(style, out var inputHelpers))
            {
                bool fixedWidth;
                BeginRenderInputHelpers(writer, style, inputHelpers, isGridLayout, isTextArea, out fixedWidth);
                if (fixedWidth)
                {
                    excludedPropertyStyles |= KnownControlProperty.Width;
                }

                // Here the 16-pixel reduction runs whenever helpers exist, not only in grid
                // layout; for example, 200px is stored as 184px, and non-pixel widths are left
                // unchanged.
                string width = style.GetControlWidth();
                if (!string.IsNullOrEmpty(width))
                {
                    var parseWidth = System.Web.UI.WebControls.Unit.Parse(width);
                    if (System.Web.UI.WebControls.UnitType.Pixel == parseWidth.Type)
                        gridStyle.SetExplicitControlWidth((((int)parseWidth.Value) - 16).ToString() + "px");
                }
            }

            // don't allow the div to itself receive focus. echo some html out to allow the div itself
            // to be "clicked" to receive focus
            writer.Write("<div class=xInputPlaceholder tabindex='-1'");

            writer.Write(" onfocus='expInputPlaceholderFocus(event, this)'");

            if (IsRequired)
                writer.Write(" req=1");

            if (_isNumeric)
                writer.Write(" dtype=N");

            if (PropDefn.Overridable)
            {
                writer.Write(" overridable=1");
                if (!PropDefn.Property.IsUserRevertAllowed)
                    writer.Write(" norevert=1");
                if (value != null && value.IsOverridden)
                    writer.Write(" overridden=1");
            }

            if (value != null && value.IsReadOnly)
                writer.Write(" readonly");

            if (PropDefn.Nullability != PropertyNullability.None)
                writer.Write(" nullability={0}", (int)PropDefn.Nullability);

            if (PromptOnChange)
                writer.Write(" chgPrompt=':CTL_CHANGEPROMPT'");

            // Null, empty and "0" all suppress maxLength.
            if (!string.IsNullOrEmpty(sMaxLength) && sMaxLength != "0")
            {
                writer.Write(" maxLength={0}", sMaxLength);
            }

            if (!string.IsNullOrEmpty(sWatermarkText))
            {
                writer.Write(" placeholder='{0}'", HttpUtility.HtmlEncode(sWatermarkText));
            }

            RenderFormattingAttributes(writer);

            RenderStyle(writer, style, excludedPropertyStyles);

            RenderCustomAttributes(writer, value);

            string stringDisplayValue;
            // Formatting matches RenderControl: hidden values render empty, and HTML-element
            // formats fall back to the general text format so tags show as text.
            if (value == null || value.IsHidden)
            {
                stringDisplayValue = null;
            }
            else
            {
                // special formatting for html-tagged values. we want to display them
                // as input text, not as rich text, so return a "general" property format for them
                stringDisplayValue = PropDefn.Property.InternalFormat
                        is TextHtmlElementPropertyFormat ?
                    PropDefn.Property.ApplyFormat<object>(value.Value, new TextGeneralPropertyFormat()) :
                    PropDefn.Property.ApplyFormat<object>(value.Value);
            }

            if (!string.IsNullOrEmpty(stringDisplayValue))
            {
                // for grid layout, dynamic input values need to be htmlencoded to prevent
                // render issues from  illegal characters (", ', & etc..
                stringDisplayValue = HttpContext.Current.Server.HtmlEncode(stringDisplayValue);
                writer.Write(">");
                writer.Write(stringDisplayValue);
                writer.Write("</div>");
            }
            else
            {
                writer.Write("></div>");
            }

            // Pairs with the BeginRenderInputHelpers call above.
            if (inputHelpers != null)
            {
                EndRenderInputHelpers(writer, inputHelpers);
            }
        }
    }//end of class
}
