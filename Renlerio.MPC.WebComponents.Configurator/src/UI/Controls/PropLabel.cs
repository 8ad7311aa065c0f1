/*
 * Renders a property as static, non-editable text, using the base class's GetStaticDisplayValue to
 * clean up and format the value, with JavaScript escaping applied unless the style is a
 * grid-layout style. Inside a merged cell the text is wrapped in a span carrying the label's style
 * and the value's custom attributes; otherwise the bare text is written with no markup.
 */
using System.Collections.Generic;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.UI;

namespace Renlerio.MPC.WebComponents.Configurator.UI.Controls
{
    /// <summary>
    /// Contorl representing a read-only property.  Value is static content.
    /// </summary>
    sealed class PropLabel : PropertyBase
    {
        internal PropLabel(UIPropDefn propDefn)
            : base(propDefn)
        {
        }

        internal override ControlType ControlType => ControlType.Label;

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
            // A null value, or a hidden one, produces null text here.
            string text =
                GetStaticDisplayValue(
                value,
                style is GridLayoutPropertyStyle,
                renderContext);

            if (insideMergedCell)
            {
                writer.Write("<span");

                // No style properties are excluded, so every style entry configured for Label
                // controls is emitted.
                RenderStyle(writer, style, KnownControlProperty.None);

                RenderCustomAttributes(writer, value);

                writer.Write(">");

                writer.Write(text);

                writer.Write("</span>");
            }
            else
            {
                writer.Write(text);
            }
        }
    }
}
