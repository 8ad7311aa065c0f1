/*
 * Declares the configurator body control, handing "xBody" to its surface-body base.
 */
using System.Web.UI;
using System.Web;
using Renlerio.MPC.WebComponents.Configurator.Handlers;

namespace Renlerio.MPC.WebComponents.Configurator.Controls
{
    public sealed class ConfigBody : SurfaceBodyControlBase
    {
        public ConfigBody() : base("xBody") { }
    }
}
