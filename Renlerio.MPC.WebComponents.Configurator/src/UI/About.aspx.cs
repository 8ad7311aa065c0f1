/*
 * Builds the About page by filling its literals during rendering. Render first refuses to run when
 * the site is switched off, then combines the version and license details from loadAboutInfo with
 * localized labels and the caller's address. The two license rows and the company name appear only
 * when a license was resolved.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using Renlerio.Common;
using Renlerio.Common.Configuration.Settings;
using Renlerio.Common.DataAccess;
using Renlerio.Common.Security;
using Renlerio.Common.Utility;
using Renlerio.Core.Utility;

using Renlerio.MPC.Common;
using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.Web;
using Renlerio.MPC.Common.Exceptions;

namespace Renlerio.MPC.WebComponents.Configurator.UI
{
	public partial class About : Page
	{
		struct AboutInfo
		{
			public string CompanyName;
			public string Version;
			public string Edition;
			public int UserCount;
			public bool ResolvedLicense;
		}

		protected override void Render(HtmlTextWriter writer)
		{
			
			// The check sits in Render rather than a load event, so the offline exception fires
			// just as the page would otherwise be written.
			if (ExpSettings.Site.OperatingMode == SiteOperatingMode.Off)
			{
				throw new ConfiguratorOfflineException();
			}

			imgLogo.ImageUrl = WebPath.GetPath(WebPathEntry.Images, @"logo_about.svg");

			var aboutInfo = loadAboutInfo();

			// License information...
			var resp = StringCache.GetStrings();

			litLabelLicensedTo.Text = resp["ABOUT_LICENSED_TO"];
			litLabelVersion.Text = resp["ABOUT_VERSION"];
			// The edition and user count are placed into localized format strings and joined as
			// "edition (count)".
			litLicenseInfo.Text = string.Format(resp["LIC_EDITION"], aboutInfo.Edition) + " (" + string.Format(resp["LIC_COUNT"], aboutInfo.UserCount) + ")";

			litIPAddressLabel.Text = resp["ABOUT_IPADDRESS"];
			litIPAddress.Text = HttpContext.Current.Request.ServerVariables["REMOTE_ADDR"];

			// Copyright...
			litCopyright.Text = @"Copyright (c) 2003-2022, Renlerio, LLC";

			// Version...
			litVersion.Text = Server.HtmlEncode(aboutInfo.Version);

			// ResolvedLicense is false only when no data context is set; the license rows are then
			// hidden.
			if (aboutInfo.ResolvedLicense)
			{
				trLic01.Visible = true;
				trLic02.Visible = true;
				litCompanyName.Text = Server.HtmlEncode(aboutInfo.CompanyName);
			}
			else
			{

				// No license is detected
				trLic01.Visible = false;
				trLic02.Visible = false;
			}

			base.Render(writer);
		}

		private static AboutInfo loadAboutInfo()
		{
			var userState = UserState.Get(createSession: true);
			var license = userState.License;

			// Without a data context the license values are not used, and the result carries only
			// the version, with no company, no edition and a user count of zero.
			if (DataContext.IsSet == false)
			{
			  return new AboutInfo()
				{
					CompanyName      = null,
					Version          = "9.4.0",
					UserCount        = 0,
					Edition          = null,
					ResolvedLicense  = false
				};
			}
			
			return new AboutInfo()
			{
				CompanyName      = license.RegisteredOrganizationName,
				Version          = "9.4.0",
				UserCount        = license.MaxRegisteredUserCount,
				Edition          = license.ProductSku.ToStringValue(),
				ResolvedLicense  = true
			};

		}
	}
}
