/*
 * Renders a date/time property as an empty div whose attributes carry everything a client-side
 * calendar needs: an element id built from the property and option client ids, the mode, time
 * interval, foreground colour, the resolved format string and optional blank, change-prompt, value
 * and lock flags. The mode is fixed once in the constructor from the definition's control type
 * code, and everything else is read from the style, the property definition and the current value
 * at render time.
 */
using System.Collections.Generic;
using Renlerio.MPC.Common.UI;
using Renlerio.MPC.WebComponents.Configurator.UI.Controls;
using Renlerio.MPC.Common.Controls;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common;
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using Renlerio.Common.Web;
using System.Xml.XPath;
using System.Collections.Generic;
using Renlerio.Common;
using Renlerio.MPC.WebComponents.Configurator.UI;
using Renlerio.MPC.WebComponents.Configurator.UI.Controls;
using System.Text;
using Renlerio.RegexLib;

namespace Renlerio.MPC.WebComponents.Configurator.UI.Controls
{
	#region PropDateTime

    internal sealed class PropDateTime : PropertyBase
    {
        /// <summary>
        /// Set only in the constructor, so a rendered control never switches mode between requests
        /// for the same instance.
        /// </summary>
        private readonly DateTimeMode _mode;

        internal PropDateTime(UIDateTimePropDefn propDefn)
            : base(propDefn)
        {
            // "DT" maps to DateTime and "DO" to DateOnly. Any other code, including null, falls
            // through to TimeOnly.
            _mode = "DT" == propDefn.ControlType ? DateTimeMode.DateTime :
                    "DO" == propDefn.ControlType ? DateTimeMode.DateOnly : DateTimeMode.TimeOnly;
        }

   	    internal override ControlType ControlType
        {
            get
            {
                return ControlType.DateTime;
            }
        }

        internal override void RenderControl(JavascriptStringWriter writer, String forOptionClientId, PropertyStyleBase style, List<StringPair> customAttributes, bool insideMergedCell, PropertyGridValue value, bool forPreview = false, PropGridType gridLayout = PropGridType.Flow, PropertyRenderContext renderContext = null)
        {
            Boolean isFlowStyle = (style is FlowLayoutPropertyStyle);
            // Any style that is not a FlowLayoutPropertyStyle is cast to GridLayoutPropertyStyle,
            // so another style type would throw InvalidCastException here.
            string fontColor = isFlowStyle ? ((FlowLayoutPropertyStyle)style).ForeColor : ((GridLayoutPropertyStyle)style).ForeColor;
            // Null when there is no value, the value is null or the property is hidden, so a
            // hidden value is never written to the client.
            String valueString = value == null || value.Value == null || value.IsHidden ? null : value.Value.ToString();


            // The id is "PD" plus the property client id plus the option client id, or ":$:" when
            // there is no option. For example, property "P7" with no option gives calId "PDP7:$:"
            // and div id "calPDP7:$:".
            StringBuilder clientId = new StringBuilder("PD");
            clientId.Append(PropDefn.ClientId);
            clientId.Append(forOptionClientId ?? ":$:");

            writer.Write("<div");
            writer.WriteSingleQuotedValuePair(" id", "cal" + clientId);
            writer.WriteSingleQuotedValuePair(" calId", clientId.ToString());
            writer.WriteSingleQuotedValuePair(" calMode", _mode.ToString());
            writer.WriteSingleQuotedValuePair(" calInterval", style.TimeInterval);
            writer.WriteSingleQuotedValuePair(" calForeColor", fontColor);

            // The cast requires the property's internal format to be a
            // NumberDateTimePropertyFormat.
            NumberDateTimePropertyFormat dtFmt = (NumberDateTimePropertyFormat)PropDefn.Property.InternalFormat;
            // The format's own culture wins, and the UI definition's formatting culture is the
            // fallback. Both can be absent, which passes null to GetActualFormatString.
            string culture = dtFmt.Culture ?? PropDefn.UIDefn.FormattingCulture?.Name;
            writer.WriteSingleQuotedValuePair(" calFormatDirect", dtFmt.GetActualFormatString(culture));

            // Only BlankIsNull properties may be left blank on the client.
            if (PropDefn.Nullability == PropertyNullability.BlankIsNull)
            {
                writer.WriteSingleQuotedValuePair(" calAllowBlank", "true");
            }
            if (PromptOnChange)
            {
                writer.WriteSingleQuotedValuePair(" calChangeConfirmPrompt", ":CTL_CHANGEPROMPT");
            }
            // An empty or null value writes no calValue, which leaves the calendar blank.
            if (String.IsNullOrEmpty(valueString) == false) {
                writer.WriteSingleQuotedValuePair(" calValue", valueString);
            }
            // A read-only value is locked on the client even though its value is still sent.
            if (value != null && value.IsReadOnly) {
                writer.WriteSingleQuotedValuePair(" calLocked", "true");
            }
            writer.Write("></div>");
        }
    }

    #endregion
}
