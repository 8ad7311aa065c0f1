/*
 * Base for body controls. It wraps its contents in a div whose id is the parent surface's client
 * id followed by "_body", plus the class attribute.
 */
using System.Web.UI;

namespace Renlerio.MPC.WebComponents.Configurator.Controls
{
    public class SurfaceBodyControlBase : SurfaceControlBase
	{
		public SurfaceBodyControlBase(string cssClass) : base("div", cssClass) { }

		public override void RenderBeginTag(HtmlTextWriter writer)
		{
			var surface = Parent as SurfaceBase;
			// If the parent is not a SurfaceBase, the id becomes just "_body".
			writer.Write("<div id=\"{0}_body\"{1}>", surface?.ClientID, GetCssString());
		}

		public override void RenderEndTag(HtmlTextWriter writer)
		{
            writer.Write("</div>");
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            base.RenderContents(writer);
        }
    }
}
