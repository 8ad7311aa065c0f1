namespace Renlerio.MPC.WebComponents.Configurator.UI
{
	public partial class About
	{
		protected global::System.Web.UI.WebControls.Image imgLogo;

		protected global::System.Web.UI.WebControls.Literal litCompanyName;

		protected global::System.Web.UI.WebControls.Literal litCopyright;

		protected global::System.Web.UI.WebControls.Literal litVersion;

		protected global::System.Web.UI.WebControls.Literal litLabelLicensedTo;

		protected global::System.Web.UI.WebControls.Literal litLabelVersion;

		protected global::System.Web.UI.WebControls.Literal litLicenseInfo;

		protected global::System.Web.UI.WebControls.Literal litIPAddressLabel;

		protected global::System.Web.UI.WebControls.Literal litIPAddress;

		protected global::System.Web.UI.HtmlControls.HtmlTableRow trLic01;

		protected global::System.Web.UI.HtmlControls.HtmlTableRow trLic02;
	}
}
