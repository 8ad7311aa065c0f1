/*
 * Page header control that adds nothing to PageHeaderBase's title handling.
 */
namespace Renlerio.MPC.WebComponents.Configurator.UI
{
    public class CustomModelSelectorHeader : PageHeaderBase
    {
    }
}
