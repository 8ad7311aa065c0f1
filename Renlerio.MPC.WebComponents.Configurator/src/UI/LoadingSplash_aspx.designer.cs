namespace Renlerio.MPC.WebComponents.Configurator.UI
{


    /// <summary>
    /// LoadingSplash class.
    /// </summary>
    /// <remarks>
    /// Auto-generated class.
    /// </remarks>
    public partial class LoadingSplash
    {
    }
}
