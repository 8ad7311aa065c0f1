namespace Renlerio.MPC.WebComponents.Configurator.UI
{


    /// <summary>
    /// ConfigHierarchy class.
    /// </summary>
    /// <remarks>
    /// Auto-generated class.
    /// </remarks>
    public partial class ConfigHierarchy : Renlerio.MPC.WebComponents.Configurator.Handlers.ConfigPageBase
    {

        /// <summary>
        /// pnlContent control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.Panel pnlContent;
    }
}
