/*
 * Declares BadRequest, an empty page class that takes all its behaviour from Page.
 */
#region

using Renlerio.Common.Web;
using Renlerio.MPC.WebComponents.Configurator.Handlers;
using System.Web.UI;

#endregion


namespace Renlerio.MPC.WebComponents.Configurator.UI
{
    public class BadRequest : Page
    {
    }
}
