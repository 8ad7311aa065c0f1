using System.Web.UI;
namespace Renlerio.MPC.WebComponents.Configurator.Controls
{
    /// <summary>
    /// The CustomBody contains the ProductChooser and/or the NavList controls
    /// </summary>
    [ParseChildren(false)]
    public sealed class CustomBody : SurfaceBodyControlBase
    {
        /// <summary>
        /// Passes "xBody" as the default CSS class, so the body div renders with class=xBody unless
        /// CssClass is changed.
        /// </summary>
        public CustomBody() : base("xBody") { }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            RenderChildren(writer);
        }
    }
}
