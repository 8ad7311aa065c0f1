/*
 * Graphical selector for a line item, wired to separate client handlers for clicks and keyboard
 * input.
 */
using Renlerio.MPC.Common.Web;

namespace Renlerio.MPC.WebComponents.Configurator.UI.Controls
{
      public sealed class LineItemSelector : SimpleGraphicBase
    {
        public LineItemSelector() :
            base(StringCache.GetStrings()["CTL_LINENOTSLCTD"], ButtonAppearance.Graphical)
        {
        }

        public override string ClientActionJSFunction { get { return "return expSelectLineItem(event)"; } }
        public override string ClientKeyBoardJSFunction { get { return "return expSelectLineItemKB(event)"; } }

        /// <summary>
        /// Reads return the cache entry CTL_LINEITEMSLCTR_TT, looked up again on each access.
        /// </summary>
        public override string ToolTip
        {
            get { return StringCache.GetStrings()["CTL_LINEITEMSLCTR_TT"]; }
        }

    }
}
