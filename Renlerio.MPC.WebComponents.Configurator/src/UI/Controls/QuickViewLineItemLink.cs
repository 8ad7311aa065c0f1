/*
 * Link-style button with its caption from the string cache under CTL_QVLINEITEM, showing
 * btnQuickView.png and returning expShowQuickView(event)'s result on click.
 */
using Renlerio.MPC.Common.Web;

namespace Renlerio.MPC.WebComponents.Configurator.UI.Controls
{
    public sealed class QuickViewLineItemLink : SimpleLinkBaseWithMarkup
    {
        public QuickViewLineItemLink()
            : base(StringCache.GetStrings()["CTL_QVLINEITEM"], ButtonAppearance.Link)

        {
            ImageFileName = "btnQuickView.png";
        }

        public override string ClientActionJSFunction { get { return "return expShowQuickView(event);"; } }
    }
}
