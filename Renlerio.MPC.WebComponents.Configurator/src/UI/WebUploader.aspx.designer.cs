namespace Renlerio.MPC.WebComponents.Configurator.UI
{
	public partial class WebUploader
	{
		protected global::System.Web.UI.WebControls.PlaceHolder serverContent;

		protected global::System.Web.UI.WebControls.PlaceHolder jsonServerContent;
	}
}
