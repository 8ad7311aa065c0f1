/*
 * Renders the picker page. At render time it stops when the site is off, marks the response as
 * already expired, and adds an injectable style script followed by a PickerViewer control.
 * PickerViewer hands the current HTTP context to PickerHandler during its own render and does not
 * use the writer it is given.
 */
using System;
using System.Security.Principal;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Renlerio.Common.Configuration.Settings;
using Renlerio.Common.Identity;
using Renlerio.Common.Utility;
using Renlerio.Common.Web;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Core.Network;
using Renlerio.MPC.Common.Exceptions;
using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.Common.Network.Services;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.Utility;
using Renlerio.MPC.Common.Web;
using Renlerio.MPC.WebComponents.Configurator.Controls;
using Renlerio.MPC.WebComponents.Configurator.Handlers;

namespace Renlerio.MPC.WebComponents.Configurator.UI
{
   public class Picker : ConfigPageBase
   {
      protected PlaceHolder content;
      protected override void Render(HtmlTextWriter writer)
      {
         if (ExpSettings.Site.OperatingMode == SiteOperatingMode.Off)
            throw new ConfiguratorOfflineException("Picker");

         // A value of -1 makes the page already expired, so browsers fetch it again.
         Response.Expires = -1;

         //Inline style needed to be able to resize embedded iframe
         content.Controls.Add(ConfigSurfaceHelper.GetInjectableUIStyleScript());
         // Added after the style script, so the script comes first in the output.
         content.Controls.Add(new PickerViewer());

         base.Render(writer);
      }
   }

   internal sealed class PickerViewer : WebControl
   {
      protected override void Render(HtmlTextWriter writer)
      {
         // Handler failures are logged and swallowed so the rest of the page still renders.
         try
         {
            IHttpHandler pickerHandler = new PickerHandler();
            pickerHandler.ProcessRequest(HttpContext.Current);
         }
         catch (Exception exception)
         {
            Log.WriteException(exception, "An error occurred processing PickerHandler.ashx.");
         }
      }
   }
}
