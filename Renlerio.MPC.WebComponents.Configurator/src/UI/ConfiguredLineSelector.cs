/*
 * Renders the configured line selector page: it throws ConfiguratorOfflineException when the site
 * operating mode is Off, marks the response as already expired so it is not cached, and adds the
 * injectable style script before normal rendering.
 */
using Renlerio.Common.Configuration.Settings;
using Renlerio.MPC.Common.Exceptions;
using Renlerio.MPC.WebComponents.Configurator.Controls;
using Renlerio.MPC.WebComponents.Configurator.Handlers;

namespace Renlerio.MPC.WebComponents.Configurator.UI
{
    public partial class ConfiguredLineSelector : ConfigPageBase
    {
        protected override void Render(System.Web.UI.HtmlTextWriter writer)
        {
            if (ExpSettings.Site.OperatingMode == SiteOperatingMode.Off)
                throw new ConfiguratorOfflineException("Configured Line Selector");

            Response.Expires = -1; // force no-cache on this page

            StyleContent.Controls.Add(ConfigSurfaceHelper.GetInjectableUIStyleScript());

            base.Render(writer);
        }
    }
}
