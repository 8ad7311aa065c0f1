using System;
using System.Web.UI;
using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.Common.StateManagement;

namespace Renlerio.MPC.WebComponents.Configurator.Controls
{
    /// <summary>
    /// A CustomSurface is a simple surface componet
    /// </summary>
    [ToolboxData("<{0}:CustomSurface runat=server></{0}:CustomSurface>")]
    [ParseChildren(false), ControlBuilder(typeof(CustomSurfaceBuilder))]
    public class CustomSurface : SurfaceBase
    {
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Overrides whatever CssClass the markup set, so the outer surface div always carries
            // xCfg.
            CssClass = "xCfg";
        }

		/// <summary>
		/// Creates a new WebConfiguratorSettings object to handle WC startup
		/// </summary>
		/// <returns></returns>
        protected override WebConfiguratorInitSettings GetInitSettings()
		{
			// Snapshot of the request and culture values taken at pre-render; SurfaceBase stores
			// it in the fresh user session.
			return new WebConfiguratorInitSettings {
				RequestProperties = RequestProperties,
				UILanguageCulture = UILanguageCulture,
				FormattingCulture = FormattingCulture,
			};
		}

		/// <summary>
		/// Handles the building of custom control scripts to the specified Page
		/// </summary>
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			// The check is keyed on typeof(SurfaceBase), not this type, so if several surfaces sit
			// on one page the start-up scripts are emitted only once.
			if (!this.Page.ClientScript.IsClientScriptBlockRegistered(
				typeof(SurfaceBase), RegisteredScriptName))
			{
				this.Page.ClientScript.RegisterClientScriptBlock(typeof(SurfaceBase),
					RegisteredScriptName, GetControlScripts());
			}
		}
	}
}
