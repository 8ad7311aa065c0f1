using System.Web.UI;
using System.Web.UI.WebControls;

namespace Renlerio.MPC.WebComponents.Configurator.Controls
{
    /// <summary>
    /// The base for all surface control components
    /// </summary>
    public abstract class SurfaceControlBase : WebControl
    {
		protected SurfaceControlBase(string tag, string defaultCssClass) : base(tag)
		{
			CssClass = defaultCssClass;
		}

        protected string GetCssString()
        {
            // The class value is written quoted, so a CssClass with several space-separated
            // names stays one attribute; empty or null gives no attribute.
            return string.IsNullOrEmpty(CssClass) ? string.Empty : " class=\"" + CssClass + "\"";
        }
    }
}
