/*
 * Renders the license-violation notice. At render time it refuses to run when the site is off,
 * reads the current user state's license into a small struct, and fills the literals with
 * localized edition, user-count and licensee text before the base page renders.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Renlerio.Common;
using Renlerio.Common.Configuration.Settings;
using Renlerio.Common.Utility;
using Renlerio.Common.Web;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common.Exceptions;
using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.Web;
using Renlerio.MPC.WebComponents.Configurator.Controls;

namespace Renlerio.MPC.WebComponents.Configurator.UI
{
   public class LicenseWarning : Page
   {
      /// <summary>
      /// Snapshot of the license fields this page reads.
      /// </summary>
      private struct AboutInfo
      {
         public string CompanyName, Version, Edition;

         public int AllowedUserCount, ExistingUserCount;

         public bool ExemptLicense;
      }

      protected PlaceHolder content;

      protected Image imgLogo;

      protected Literal litCompanyName;

      protected Literal litCopyright;

      protected Literal litLabelLicensedTo;

      protected Literal litLicenseWarning;

      protected Literal litLicenseInfo;

      /// <summary>
      /// Builds the content at render time and then renders the base page.
      /// </summary>
      protected override void Render(HtmlTextWriter writer)
      {
         // When the site is switched off, an exception is thrown instead of rendering.
         if (ExpSettings.Site.OperatingMode == SiteOperatingMode.Off)
            throw new ConfiguratorOfflineException();

         imgLogo.ImageUrl = WebPath.GetPath(WebPathEntry.Images, "logo_about.svg");

         var about = loadAboutInfo();

         var strings = StringCache.GetStrings();

         // license warning message
         litLicenseWarning.Text = strings["LIC_VIOLATION"];

         litLabelLicensedTo.Text = strings["ABOUT_LICENSED_TO"];

         // Edition
         string strEdition = String.Format(strings["LIC_EDITION"], about.Edition);

         // Concurrent Users
         string strAllowedUsers = about.AllowedUserCount > 0 ? String.Format(strings["LIC_COUNT"], about.AllowedUserCount) : null;

         // A count of zero or less drops its part. The existing count gets a " system" suffix
         // unless the license is exempt.
         string strExistingUsers = about.ExistingUserCount > 0 ? String.Format(strings["LIC_ACTUAL"], about.ExistingUserCount + (about.ExemptLicense ? "" : " system")) : null;

         // Joins whichever parts exist. Example: allowed 10 and existing 12 give the LIC_COUNT
         // text, a comma, then the LIC_ACTUAL text. With neither part, only the edition is shown.
         string strUsers = strAllowedUsers is null ? strExistingUsers : (strExistingUsers is null ? strAllowedUsers : strAllowedUsers + ", " + strExistingUsers);

         litLicenseInfo.Text = String.IsNullOrEmpty(strUsers) ? strEdition : strEdition + " (" + strUsers + ")";

         // The organization name is encoded; the other texts come from the string cache.
         litCompanyName.Text = Server.HtmlEncode(about.CompanyName);

         litCopyright.Text = "Copyright (c) 2003-2022, Renlerio, LLC";

         base.Render(writer);
      }

      /// <summary>
      /// Reads the license held by the current user state.
      /// </summary>
      private static AboutInfo loadAboutInfo()
      {
         UserState ctx = UserState.Get();

         var lic = ctx.License;

         return new AboutInfo()
         {
            CompanyName = lic.RegisteredOrganizationName,
            Version = "9.4.0",
            AllowedUserCount = lic.MaxRegisteredUserCount,
            ExistingUserCount = lic.HostSystemRegisteredUserCount,
            ExemptLicense = lic.RegisteredUserCountMayNotMatch,
            Edition = lic.ProductSku.ToStringValue()
         };
      }
   }
}
