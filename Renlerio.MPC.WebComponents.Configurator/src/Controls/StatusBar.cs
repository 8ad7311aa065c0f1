/*
 * Renders the status bar as an empty div whose id comes from the parent surface's client id; a
 * rendering failure is logged rather than thrown.
 */
using Renlerio.Common.Utility;

namespace Renlerio.MPC.WebComponents.Configurator.Controls
{
    public sealed class StatusBar : SurfaceControlBase
    {
        public StatusBar() : base("div", "xSb") { }

        protected override void Render(System.Web.UI.HtmlTextWriter output)
        {
            try
            {
                var surface = Parent as SurfaceBase;
                // With a surface ClientID of "cfg1" this writes <div id=cfg1_statusBar
                // class="xSb"></div>. If the parent is not a SurfaceBase, the id is just
                // "_statusBar".
                output.Write("<div id={0}_statusBar{1}></div>", surface?.ClientID, GetCssString());
            }
            catch (System.Exception ex)
            {
                Log.WriteException(ex, "Failed to render the StatusBar control.");
            }
        }
    }
}
