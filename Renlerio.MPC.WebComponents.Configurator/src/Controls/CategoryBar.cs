/*
 * Renders the category bar placeholder for its parent surface. The placeholder is an empty div
 * whose id is the surface's client id followed by "_categoryBar", and site settings can hide the
 * bar.
 */
using System;
using System.Web.UI;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.Common;
using Renlerio.MPC.Common;
using Renlerio.MPC.WebComponents.Configurator.UI;
using Renlerio.Common.Configuration.Settings;
using Renlerio.Common.Utility;

namespace Renlerio.MPC.WebComponents.Configurator.Controls
{
    public sealed class CategoryBar : SurfaceControlBase
    {
        public CategoryBar() : base("div", "xCb") { }

        protected override void Render(HtmlTextWriter output)
        {
            try
            {
                // If the parent is not a SurfaceBase, surface is null and the id renders as just
                // "_categoryBar".
                var surface = Parent as SurfaceBase;
                switch (ExpSettings.Site.UserInterface.CategoryBar.DisplayMode)
                {
                    case CategoryBarDisplayMode.Default:
                    // Any unlisted display mode renders the same as Default.
                    default:
                        output.Write(@"<div id={0}_categoryBar{1}{2}></div>", surface?.ClientID, GetCssString(), UIStyleUtil.CategoryBarBrandingCssStyle);
                        break;
                    // Hidden mode writes nothing from this override.
                    case CategoryBarDisplayMode.Hidden:
                        break;
                }
            }
            catch (Exception ex)
            {
                // Render errors are logged and swallowed, so the rest of the page still renders
                // without the bar.
                Log.WriteException(ex, "Failed to render the CategoryBar control.");
            }
        }
    }
}
