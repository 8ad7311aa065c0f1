/*
 * Link-style button with its caption from the string cache under CTL_BVLINEITEM, showing
 * btnBomView.png and returning the result of expShowBomView(event) on click.
 */
using Renlerio.MPC.Common.Web;

namespace Renlerio.MPC.WebComponents.Configurator.UI.Controls
{
    public sealed class BomViewLineItemLink : SimpleLinkBaseWithMarkup
    {
        public BomViewLineItemLink()
            : base(StringCache.GetStrings()["CTL_BVLINEITEM"], ButtonAppearance.Link)

        {
            ImageFileName = "btnBomView.png";
        }

        public override string ClientActionJSFunction { get { return "return expShowBomView(event);"; } }
    }
}
