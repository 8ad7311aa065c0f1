using System.Web.UI;
using System.Web.UI.WebControls;
using Renlerio.Common.Configurator;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common;
using Renlerio.Common.Configuration.Settings;

namespace Renlerio.MPC.WebComponents.Configurator.Controls
{
    [
    ParseChildren(false),
    ControlBuilder(typeof(ToolbarBuilder))
    ]
    public sealed class QuickActionBar : SurfaceControlBase
    {
        public QuickActionBar()
            : base("div", "xQAB") { }

        public override void RenderBeginTag(HtmlTextWriter writer)
        {
            var cid = (Parent as SurfaceBase)?.ClientID;
            // The id attribute is written unquoted, and the CSS string is appended straight after
            // it. When the parent is not a SurfaceBase, the id prefix is empty.
            writer.Write("<div id={0}_quickActionBar{1}>", cid, GetCssString());
        }

        public override void RenderEndTag(HtmlTextWriter writer)
        {
            writer.Write("</div>");
        }

        public static string BuildHtml(Renlerio.MPC.Common.UI.UIDefn uiDefn)
        {
            // The bar is built only for the Configure step, and every other step returns null.
            // uiDefn is dereferenced here before the null-conditional on the next line.
            if (uiDefn.Step != Renlerio.MPC.Common.StateManagement.ConfigStep.Configure) return null;

            return uiDefn?.Engine.BuildQuickActionBarHTML();
        }
    }
}
