using Renlerio.MPC.Common;
using System.Web.UI;

namespace Renlerio.MPC.WebComponents.Configurator.UI.Controls
{
    /// <summary>
    /// Custom page section whose body comes from the implementing .ascx; only the toolbar is
    /// rendered here.
    /// </summary>
    public class CodeBehind_CustomModelSelector : CodeBehind_CustomPageSectionBase
    {
        protected override void InternalRender(HtmlTextWriter writer)
        {
            // The toolbar renders only with links or text, and without an engine or popup.
            if (tbs.LinkCount > 0 || !string.IsNullOrEmpty(tbs.ToolbarText))
            {
                PageSectionToolbar.Render(writer, null, UserState, UserAccess, null, tbs, SectionId, FilePrefix, LocalizationData);
            }
            // asp:PlaceHolder element for custom page sections pulls its content from the
            // .ascx for the specific implementation
            base.RenderChildren(writer);
        }
    }
}
