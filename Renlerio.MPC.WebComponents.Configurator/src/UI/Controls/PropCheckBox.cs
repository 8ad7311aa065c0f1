/*
 * Renders a boolean property as an HTML checkbox string for the client-side property grid, or as a
 * read-only preview through the base class when forPreview is set. The checkbox's state is carried
 * as attributes (overridable, norevert, overridden, checked, nullable, null, disabled) that client
 * script reads, and its onclick calls chg. When the base class reports input helpers, the checkbox
 * is wrapped in a helper div that the private renderCheckboxHelpers opens and the inherited
 * EndRenderInputHelpers closes, so those two calls must stay paired around the input.
 */
using System.Collections.Generic;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common;
using Renlerio.MPC.Common.Controls;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.UI;

namespace Renlerio.MPC.WebComponents.Configurator.UI.Controls
{
    /// <summary>
    /// Control representing a custom check box control. Value is dispayed as a checkbox image
    /// </summary>
    sealed class PropCheckBox : PropertyBase
    {
        internal PropCheckBox(UIPropDefn propDefn)
            : base(propDefn)
        {
        }

        internal override ControlType ControlType => ControlType.Boolean;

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
            // Preview mode skips every editing attribute and all helper markup, and writes the
            // formatted value as a read-only text box or image instead.
            if (forPreview)
            {
                RenderPreviewControl(writer, value);
                return;
            }

            //
            //  Setup the styles
            //
            if (TryGetInputHelpers(style, out var inputHelpers))
            {
                renderCheckboxHelpers(writer, style, inputHelpers);
            }

            writer.Write("<input type=checkbox");

            if (PropDefn.Overridable)
            {
                writer.Write(" overridable=1");
                // norevert is only written alongside overridable, so it never appears on a
                // checkbox that cannot be overridden.
                if(!PropDefn.Property.IsUserRevertAllowed)
                    writer.Write(" norevert=1");
            }

            if (value != null)
            {
                if (value.IsOverridden)
                    writer.Write(" overridden=1");
                // A hidden value never renders as checked, and only a boxed bool true checks the
                // box; a string such as "true" or any other non-bool value leaves it unchecked.
                if (!value.IsHidden && value.Value is bool && (bool)value.Value)
                    writer.Write(" checked");
            }

            // Only BlankIsNull nullability lets the box show a third, null state; a null value or null
            // grid value marks it null.
            if (PropDefn.Nullability == PropertyNullability.BlankIsNull)
            {
                writer.Write(" nullable");
                if (value?.Value == null)
                    writer.Write(" null");
            }

            writer.Write(" onclick='chg(event)'");

            if (PromptOnChange)
                writer.Write(" chgPrompt=':CTL_CHANGEPROMPT'");

            // write out the attributes
            RenderCustomAttributes(writer, value);

            // A read-only value disables the box so it cannot be toggled.
            if (value != null && value.IsReadOnly)
                writer.Write(" disabled");

            writer.Write("/>");

            // inputHelpers stays null when TryGetInputHelpers returned false, so the closing div
            // is written only when renderCheckboxHelpers opened one.
            if (inputHelpers != null)
            {
                EndRenderInputHelpers(writer, inputHelpers);
            }
        }

        /// <summary>
        /// Works like BeginRenderInputHelpers, writing the same opening helper div, but never
        /// reports a fixed width: with more than one helper the div is marked as a menu, otherwise
        /// the single helper's HTML attributes are copied onto it unencoded, and the width is
        /// always forced to 35px.
        /// </summary>
        private void renderCheckboxHelpers(JavascriptStringWriter writer, PropertyStyleBase style, 
            InputHelperValueBase[] inputHelpers)
        {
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

            // checkboxes don't honor the width property, so override with an explicit
            // value.
            writer.Write(" style='width:35px;'");

            writer.Write(">");
        }
    }//end of class
}
