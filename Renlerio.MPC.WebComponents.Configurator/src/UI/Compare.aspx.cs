/*
 * Checks that the user's compatibility engine exists, disables response caching, and adds the
 * shared configurator styles to the page's placeholder.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using Renlerio.Common;
using Renlerio.Common.Utility;
using Renlerio.Core.Utility;

using Renlerio.MPC.Common;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.Web;

using Renlerio.MPC.WebComponents.Configurator.Controls;
using Renlerio.MPC.WebComponents.Configurator.Handlers;

namespace Renlerio.MPC.WebComponents.Configurator.UI
{
    public partial class Compare : ConfigPageBase
    {

		#region Overrides

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			var engine = UserState.Get(createSession: true).CompatEngineGraph.CompatEngine;
			// A missing engine stops the page with an exception instead of rendering a compare
			// view that has no data behind it.
			if (engine == null)
			{
				throw new Exception("The compatibility engine is not accessible or has not been initialized.");
			}

			// Turn off caching on this response, always go to the server!
			Response.Expires = -1;

			// copy-out styles for this page...

			styles.Controls.Add(ConfigSurfaceHelper.GetInjectableUIStyleScript());
		}

		#endregion Overrides
	}
}
