namespace Renlerio.MPC.WebComponents.Configurator.UI
{
	public partial class Compare
	{
		protected global::System.Web.UI.WebControls.PlaceHolder styles;
	}
}
