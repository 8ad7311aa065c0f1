/*
 * ASP.NET page code-behind that adds no behavior to Page.
 */
using System.Web.UI;

namespace Renlerio.MPC.WebComponents.Configurator.UI
{
    public class IntermediatePage : Page
    {
    }
}
