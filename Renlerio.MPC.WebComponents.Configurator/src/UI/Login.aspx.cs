/*
 * Fills an information page's logo, labels, client IP address, version and user name while the
 * page renders, then renders it. Nothing is filled when the site operating mode is Off, and the
 * user row shows only once a data context has been set.
 */
using Renlerio.Common.Configuration.Settings;
using Renlerio.Common.Web;
using Renlerio.MPC.Common.Exceptions;
using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.Web;
using System;
using System.Security.Permissions;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Renlerio.MPC.WebComponents.Configurator.UI
{
    /// <summary>
    /// Provide information about the Renlerio CPQ Configurator including version, copyright, and license.
    /// </summary>
    public class Login : Page
    {
        protected Image imgLogo;
        protected Literal litCopyright;
        protected Literal litVersion;
        protected Literal litLabelVersion;
        protected Literal litIPAddressLabel;
        protected Literal litIPAddress;
        protected Literal litLabelUser;
        protected Literal litUserName;
        protected HtmlTableRow trLic01;

        protected override void Render(HtmlTextWriter writer)
        {
            // This check runs before any control is filled, so an offline site renders nothing and
            // the exception leaves Render.
            if (ExpSettings.Site.OperatingMode == SiteOperatingMode.Off)
            {
                throw new ConfiguratorOfflineException();
            }
            
            imgLogo.ImageUrl = WebPath.GetPath(WebPathEntry.ImagesPath, "logo_about.svg", WebPathType.Reference);
            
            // Get the IP address
            var cache = StringCache.GetStrings();
            // Label text comes from the string cache by key.
            litLabelVersion.Text = cache["ABOUT_VERSION"];
            litLabelUser.Text = cache["ABOUT_USER"];
            litIPAddressLabel.Text = cache["ABOUT_IPADDRESS"];
            // REMOTE_ADDR is the address of the immediate client connection.
            litIPAddress.Text = HttpContext.Current.Request.ServerVariables["REMOTE_ADDR"];
            
            // Copyright
            litCopyright.Text = "Copyright (c) 2003-2022, Renlerio, LLC";

            // Version
            litVersion.Text = Server.HtmlEncode("9.4.0");

            // User Name
            if (Renlerio.Common.DataAccess.DataContext.IsSet)
            {
                trLic01.Visible = true;
                
                // If the session's oauthuserid entry is missing or not a string, the as cast
                // yields null.
                litUserName.Text = Server.HtmlEncode(HttpContext.Current.Session["oauthuserid"] as string);
            }
            else
            {
                trLic01.Visible = false;
            }
            
            // The base render runs last, so the output carries the values set above.
            base.Render(writer);
        }
    }
}
