/*
 * User control code-behind that adds no behavior to UserControl.
 */
using System.Web.UI;

namespace Renlerio.MPC.WebComponents.Configurator.UI
{
    public class NoPermissions : UserControl
    {
    }
}
