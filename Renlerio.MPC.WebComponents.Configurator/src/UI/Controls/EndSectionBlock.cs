using System.Web.UI;
using System.Web.UI.WebControls;

namespace Renlerio.MPC.WebComponents.Configurator.UI.Controls
{
    /// <summary>
    /// EndSectionBlock is used to to specify the ending of a section.
    /// </summary>
    public sealed class EndSectionBlock : WebControl // control is sealed for performance
    {
        internal bool IsSuppressed { get; set; }

        /// <summary>
        /// EndSectionBlock render the closing of a section.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            // A suppressed end block writes nothing; this pairs with the self-closed placeholder
            // that StartSectionBlock writes.
            if (IsSuppressed)
                return;

            writer.Write("</div>");
        }
    }
}
