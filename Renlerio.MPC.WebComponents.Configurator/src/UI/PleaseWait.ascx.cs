/*
 * User control that exposes its ProgressBox message as its own Text.
 */
using System.Web.UI;

namespace Renlerio.MPC.WebComponents.Configurator.UI
{
    public class PleaseWait : UserControl
    {
        protected ProgressBox pb;

        public string Text
        {
            get => pb.Text;
            set => pb.Text = value;
        }
    }
}
