/*
 * Anchor that opens a section's category popup, with its text resolved from the popup settings.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using Renlerio.MPC.Common.Web;

namespace Renlerio.MPC.WebComponents.Configurator.UI.Controls
{
    public sealed class PopupOption : WebControl
    {
        private readonly PopupSettings _ps;
        private readonly string _sectionId;
        private readonly LocalizableTokenStringData _locData;

        internal PopupOption(PopupSettings popupSettings, string sectionId, LocalizableTokenStringData locData)
        {
            this._ps=popupSettings;
            this._sectionId=sectionId;
            this._locData=locData;
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // The section id and resolved text are formatted into the anchor as given. The click
            // returns whatever expInvokeCategoryPopup returns.
            writer.Write("<a class=xPopupOpt onclick=\"return expInvokeCategoryPopup('{0}');\">{1}</a>",
                                              _sectionId, _locData.Resolve(_ps.AddOptionText));
        }
    }
}
