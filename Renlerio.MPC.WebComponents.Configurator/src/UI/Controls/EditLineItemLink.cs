/*
 * Link-style button with its caption from the string cache under CTL_EDITLINEITEM, showing
 * btnEdit.png and returning expEditLineItem(event)'s result on click.
 */
using Renlerio.MPC.Common.Web;

namespace Renlerio.MPC.WebComponents.Configurator.UI.Controls
{
    public sealed class EditLineItemLink : SimpleLinkBaseWithMarkup
    {
        public EditLineItemLink()
            : base(StringCache.GetStrings()["CTL_EDITLINEITEM"], ButtonAppearance.Link)

        {
            ImageFileName = "btnEdit.png";
        }

        public override string ClientActionJSFunction { get { return "return expEditLineItem(event);"; } }
    }
}
