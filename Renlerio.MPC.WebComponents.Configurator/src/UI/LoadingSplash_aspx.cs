namespace Renlerio.MPC.WebComponents.Configurator.UI
{
    public partial class LoadingSplash : System.Web.UI.Page
    {
    }
}
