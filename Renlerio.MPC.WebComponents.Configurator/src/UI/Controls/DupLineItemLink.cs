/*
 * Link-style button showing btnDuplicate.png whose click script depends on the chosen duplication
 * mode, which defaults to DirectCopy.
 */
using Renlerio.Common.Configuration.Settings;
using Renlerio.MPC.Common.Web;

namespace Renlerio.MPC.WebComponents.Configurator.UI.Controls
{
    public sealed class DupLineItemLink : SimpleLinkBaseWithMarkup
    {
        public DupLineItemLink()
            : base(StringCache.GetStrings()["CTL_DUPLINEITEM"], ButtonAppearance.Link)

        {
            ImageFileName = "btnDuplicate.png";
            DuplicationMode = DuplicationMode.DirectCopy;
            // Hidden when the site's CPQ settings disallow multiple configurations. This runs in
            // the constructor, so a caller can still change Visible afterwards.
            if (!ExpSettings.Site.CPQ.MultipleConfigurations)
                Visible = false;
        }
        public DuplicationMode DuplicationMode { get; set; }
        /// <summary>
        /// EditCopy selects expEditDupLineItem; DirectCopy and any other value select
        /// expDupLineItem.
        /// </summary>
        public override string ClientActionJSFunction { get { return DuplicationMode == DuplicationMode.EditCopy ? "return expEditDupLineItem(event);" : "return expDupLineItem(event);"; } }
    }
}
