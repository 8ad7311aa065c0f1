namespace Renlerio.MPC.WebComponents.Configurator.UI
{


    /// <summary>
    /// ConfiguredLineSelector class.
    /// </summary>
    /// <remarks>
    /// Auto-generated class.
    /// </remarks>
    public partial class ConfiguredLineSelector : Renlerio.MPC.WebComponents.Configurator.Handlers.ConfigPageBase
    {

        /// <summary>
        /// StyleContent control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.PlaceHolder StyleContent;
    }
}
