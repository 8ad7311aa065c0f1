/*
 * Renders a link-style control as a keyboard-focusable div. The click script comes from the
 * control's client action and the key-press script from each subclass, with the formatted text as
 * the div's content.
 */
using System.Web;
using System.Web.UI;

namespace Renlerio.MPC.WebComponents.Configurator.UI.Controls
{
    public abstract class SimpleGraphicBase : SimpleLinkBase
    {
        protected SimpleGraphicBase(string text, ButtonAppearance buttonAppearance)
            : base(text, buttonAppearance)
        {
        }

        /// <summary>
        /// Each subclass supplies the script written into the onkeypress attribute.
        /// </summary>
        public abstract string ClientKeyBoardJSFunction
        {
            get;
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // ClientActionJSFunction is read through the IActiveClientControl view of this
            // control.
            IActiveClientControl ctrl = this;
            var buttonAppearance = Appearance;

            writer.Write("<div id='");
            writer.Write(OptionControl.ControlId);
            writer.Write("' class='xSelected' onclick='");
            writer.Write(ctrl.ClientActionJSFunction);
            writer.Write("' onkeypress='");
            writer.Write(ClientKeyBoardJSFunction);
            // A tabindex of 0 puts the div in the normal tab order so it can receive the key
            // presses handled above.
            writer.Write("' tabindex='0'");
            writer.Write(" title='");
            // The tooltip is HTML-encoded because it sits inside a quoted attribute.
            writer.Write(HttpUtility.HtmlEncode(ToolTip));
            writer.Write("'>");
            writer.Write(GetFormattedText());
            writer.Write("</div>");
        }
    }
}
