/*
 * Renders a range property as a text input marked dtype=R, optionally wrapped in input helpers,
 * and reports itself as a TextBox control. The input carries attributes for auto-fixing the range,
 * nullability, change prompting, override and revert state, read-only mode, formatting, the
 * formatted value, style and custom attributes. Preview rendering bypasses all of this and goes to
 * RenderPreviewControl.
 */
using System.Collections.Generic;
using Renlerio.MPC.Common.UI;
using Renlerio.MPC.WebComponents.Configurator.UI.Controls;
using Renlerio.MPC.Common.Controls;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common;
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Renlerio.Common.Web;
using System.Xml.XPath;
using System.Collections.Generic;
using Renlerio.Common;
using Renlerio.MPC.WebComponents.Configurator.UI;
using Renlerio.MPC.WebComponents.Configurator.UI.Controls;
using Renlerio.RegexLib;


namespace Renlerio.MPC.WebComponents.Configurator.UI.Controls
{
	#region PropRangeBox

    internal sealed class PropRangeBox : PropertyBase
    {
        internal PropRangeBox(UIRangePropDefn propDefn)
            : base(propDefn)
        {
        }

        internal override ControlType ControlType
        {
            get
            {
                return ControlType.TextBox;
            }
        }
        
        internal override void RenderControl(JavascriptStringWriter writer, String forOptionClientId, PropertyStyleBase style, List<StringPair> customAttributes, bool insideMergedCell, PropertyGridValue value, bool forPreview = false, PropGridType gridLayout = PropGridType.Flow, PropertyRenderContext renderContext = null)
        {
            // Preview mode writes only the preview control and none of the input attributes below.
            if (forPreview) {
                RenderPreviewControl(writer, value);
                return;
            }

            // Collects style properties that RenderStyle must not write, for instance when a
            // helper wrapper takes over the width.
            KnownControlProperty excludedPropertyStyles = KnownControlProperty.None;

            // Check for AutoFixRange
            Boolean isGridStyle = style is GridLayoutPropertyStyle;
            // Grid is tested first, so flow is only considered for non-grid styles. For any other
            // style type, autoFixRange stays false.
            Boolean isFlowStyle = !isGridStyle && (style is FlowLayoutPropertyStyle);

            Boolean autoFixRange = false;

            if (isGridStyle)
            {
                autoFixRange = ((GridLayoutPropertyStyle)style).AutoFixRange;
            }
            else if (isFlowStyle)
            {
                autoFixRange = ((FlowLayoutPropertyStyle)style).AutoFixRange;
            }

            string stringForFormat;
            if (value != null && value.IsHidden == false) {
                // The value is formatted through the property's own format only when it is
                // visible. Hidden or missing values leave the input empty.
                stringForFormat = PropDefn.Property.ApplyFormat<object>(value.Value, null, null);
            }
            else {
                stringForFormat = null;
            }

            InputHelperValueBase[] helpers;

            // When helpers exist and a wrapper was actually created, the wrapper owns the width,
            // so the input's width is excluded from its style.
            if (TryGetInputHelpers(style, out helpers))
            {
                bool created;
                BeginRenderInputHelpers( writer, style, helpers, isGridStyle, false, out created);
                if (created) {
                    excludedPropertyStyles |= KnownControlProperty.Width;
                }
            }

            // The tag is opened here and every attribute below is appended to it until "/>" closes
            // it.
            writer.Write("<input type=text dtype=R");

            if( autoFixRange )
            {
                writer.WriteSingleQuotedValuePair(" autoFixRange", "1");
            }

            // None writes no nullability attribute. Every other state is sent as its integer
            // enum value.
            if( PropDefn.Nullability != PropertyNullability.None ) {
                // Writes the enum's integer value, so the client receives a number rather than the
                // name.
                writer.Write(" nullability="+((int)PropDefn.Nullability).ToString());
            }

            if( PromptOnChange ) {
                writer.Write(" chgPrompt=':CTL_CHANGEPROMPT'");
            }
		    writer.Write(" onchange='aChg(event)'");

			// With a grid style that has input helpers and a pixel width, the input is narrowed by
			// 16 pixels. For example, "120px" becomes "104px", and "120.6px" truncates to 120
			// before the subtraction. Non-pixel units are left unchanged.
			if (isGridStyle && TryGetInputHelpers(style, out helpers))
			{
				string controlWidth = style.GetControlWidth( );

				if (!string.IsNullOrEmpty(controlWidth))
				{
					Unit u = Unit.Parse(controlWidth);

					if (UnitType.Pixel == u.Type)
						((GridLayoutPropertyStyle)style).SetExplicitControlWidth(((int)u.Value - 16).ToString() + "px");
				}					
			}

		    // For IE and Edge, make sure the field takes focus when the user clicks on it.
		    Renlerio.Common.Web.BrowserType browser = PropDefn.UIDefn.Browser;
            // For IE and Edge, a click also focuses the field.
            if (ClientBrowser.IsIE(browser) || ClientBrowser.IsEdge(browser))
            {
                writer.Write(" onclick='this.focus();'");
            }

            if (PromptOnChange) {
                writer.Write(" chgPrompt=':CTL_CHANGEPROMPT'");
            }

			// Override and revert attributes are written only for overridable properties. A
			// non-overridable property never gets overridden=1, even if the value reports it.
			if( PropDefn.Overridable )
			{
				writer.Write( " overridable=1" );

				// for ranges, the user cannot revert. so if the value cannot be reverted
				// then set norevert=1 for this control
				if( !PropDefn.Property.IsUserRevertAllowed )
				{
					writer.Write( " norevert=1" );
				}

				if( null != value && value.IsOverridden )
				{
					writer.Write(" overridden=1");
				}
			}

			// Written as a bare boolean HTML attribute, with no value.
			if( null != value && value.IsReadOnly )
				writer.Write( " readonly" );

            // Formatting attributes come after the state flags and before the value, style and
            // custom attributes.
            RenderFormattingAttributes(writer);

            if (!String.IsNullOrEmpty(stringForFormat)) {
                writer.WriteSingleQuotedValuePair(" value", stringForFormat);
            }

            RenderStyle(writer, style, excludedPropertyStyles);

            RenderCustomAttributes(writer, value); 		
			writer.Write( "/>" );

            // Closes the helper wrapper opened before the input whenever helpers were obtained.
            if (helpers != null) {
                EndRenderInputHelpers( writer, helpers );
            }
        }
    }

    #endregion
}
