using System.Web.UI;

namespace Renlerio.MPC.WebComponents.Configurator.UI.Controls
{
    /// <summary>
    /// Place of an option's property grid in an option template; the option control sets Text to
    /// the grid's placeholder markup before rendering.
    /// </summary>
    public sealed class PropertyGrid : Control
    {
        public string Text { get; set; }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write(Text);
        }
    }
}
