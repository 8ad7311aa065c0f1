#region

using Renlerio.Common.Configuration.Settings;
using Renlerio.Common.Web;
using Renlerio.Imaging;
using Renlerio.MPC.Common;
using Renlerio.MPC.Common.Exceptions;
using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.UI;
using Renlerio.MPC.Common.Web;
using Renlerio.MPC.WebComponents.Configurator.Controls;
using Renlerio.MPC.WebComponents.Configurator.Handlers;
using System;
using System.Linq;
using System.Text;
using System.Web.UI;

#endregion

namespace Renlerio.MPC.WebComponents.Configurator.UI
{
	/// <summary>
	/// Pop-out page; it builds only the theme link and a startup script, and refuses to render
	/// while the site is offline.
	/// </summary>
	public class POCategory : ConfigPageBase
	{
		/// <summary>
		/// Writes the UI style <link> tag.
		/// </summary>
		protected System.Web.UI.WebControls.Literal uiStyleLink;

		/// <summary>
		/// Where the generated JS script will be embedded into the page. This script instructs
		/// the configurator to automatically load other javascript and CSS when the page is loaded.
		/// </summary>
		protected System.Web.UI.WebControls.Literal litScript;

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			// The variance parameter changes the stylesheet URL so browsers fetch a new copy when
			// static resources change.
			uiStyleLink.Text = String.Format("<link href=\"/renlerio/site/styles/{0}/Theme.css?{1}\" rel=\"stylesheet\" type=\"text/css\">",
				Renlerio.Common.Configuration.Settings.ExpSettings.Site.UserInterface.Theme, GlobalState.StaticResourceVarianceParameter);

			var helper = new ConfigSurfaceHelper();

			// initialize javascript for auto-loading CSS
			StringBuilder jsAutoLoad = new StringBuilder();
			// Each CSS path becomes one addCss call, concatenated with no separator; an empty list
			// yields no calls.
			jsAutoLoad.Append(String.Join(string.Empty, helper.GetAutoLoadCssFiles(true).Select(x => "JSUI.Util.addCss(\"" + x + "\");").ToArray()));

			var toolBarSettings = ExpSettings.Site.UserInterface.ToolBar;

			// initialize javascript for printing
			jsAutoLoad.Append((toolBarSettings.ShowPrintButton ? "var allowPrint = true;" : "var allowPrint = false;"));

			// render the <script> tag to insert the configurator js/css on the page
			litScript.Text = String.Format("<script type='text/javascript'>{0}</script>", jsAutoLoad);
		}

		protected override void Render(HtmlTextWriter writer)
		{
			if (ExpSettings.Site.OperatingMode == SiteOperatingMode.Off)
			{
				// The offline check runs at render time, after OnLoad has already filled the
				// literals.
				throw new ConfiguratorOfflineException("PopOut");
			}

			// suppress caching -- this page is not editable in any manner
			Response.Expires = -1;

			base.Render(writer);
		}
	}
}
