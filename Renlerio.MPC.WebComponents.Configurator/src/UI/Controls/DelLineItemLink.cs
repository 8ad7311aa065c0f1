/*
 * Link-style button with its caption from the string cache under CTL_DELLINEITEM, showing
 * btnDelete.png and returning expDelLineItem(event)'s result on click.
 */
using Renlerio.MPC.Common.Web;

namespace Renlerio.MPC.WebComponents.Configurator.UI.Controls
{
    public sealed class DelLineItemLink : SimpleLinkBaseWithMarkup
    {
        public DelLineItemLink()
            : base(StringCache.GetStrings()["CTL_DELLINEITEM"], ButtonAppearance.Link)

        {
            ImageFileName = "btnDelete.png";
        }

        public override string ClientActionJSFunction { get { return "return expDelLineItem(event);"; } }
    }
}
