using System.Diagnostics.CodeAnalysis;
using Renlerio.Common.Security;
using Renlerio.MPC.Common.UI;
using Renlerio.MPC.WebComponents.Configurator.UI.Controls.Properties;

namespace Renlerio.MPC.WebComponents.Configurator.UI.Controls
{
    /// <summary>
    /// Maps a property definition's control-type code to the control that renders it; users without
    /// edit rights always get a read-only label.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
    static class PropertyFactory
    {
        internal static PropertyBase CreatePropertyControl(UIPropDefn prop, UserAccess userAccess)
        {
            // if the user doesn't have edit security, then always use
            // a readonly control
            string controlType = userAccess.CanEdit() ?
                prop.ControlType : "L";

            // Codes not listed here fall through to the label below, so an unknown code still
            // yields a control rather than null.
            switch (controlType)
            {
                case "L":
                    return new PropLabel(prop);

                case "T":
                    return new PropTextBox(prop, false);

                case "N":
                    return new PropTextBox(prop, true);

                case "B":
                    return new PropCheckBox(prop);

                case "C":
                    // A "C" property must be a UIListPropDefn; otherwise the cast yields null and
                    // reading its Property throws.
                    return getListPropControl(prop as UIListPropDefn);

                case "R":
                    return getRangePropControl(prop as UIRangePropDefn);

                // Date-only, time-only and date-time codes share one control, which must be given
                // a UIDateTimePropDefn.
                case "DT":
                case "DO":
                case "TO":
                    return new PropDateTime(prop as UIDateTimePropDefn);
            }

            // default to label. without this we might get a null return which
            // can cause troubles
            return new PropLabel(prop);
        }

        /// <summary>
        /// A list is shown as a slider only when list settings exist and ask for slider mode; a
        /// null DisplaySettings or ListSettings gives a combo box.
        /// </summary>
        private static PropertyBase getListPropControl(UIListPropDefn prop)
        {
            // determine if the list uses a slider rather than a drop-down
            bool displayAsSlider =
                prop.Property.DisplaySettings?.ListSettings != null &&
                prop.Property.DisplaySettings.ListSettings.DisplayMode == Common.Controls.PropertyListDisplayMode.Slider;

            // create the appropriate control
            if (displayAsSlider)
            {
                return new Properties.PropRangeSlider(prop);
            }
            return new Properties.PropComboBox(prop);
        }

        /// <summary>
        /// Same rule for ranges: slider only when range settings explicitly ask for it, otherwise a
        /// range box.
        /// </summary>
        private static PropertyBase getRangePropControl(UIRangePropDefn prop)
        {
            // determine if the list uses a slider rather than a drop-down
            bool displayAsSlider =
                prop.Property.DisplaySettings?.RangeSettings != null &&
                prop.Property.DisplaySettings.RangeSettings.DisplayMode == Common.Controls.PropertyRangeDisplayMode.Slider;

            // create the appropriate control
            if (displayAsSlider)
            {
                return new Properties.PropRangeSlider(prop);
            }
            return new PropRangeBox(prop);
        }
    }
}
