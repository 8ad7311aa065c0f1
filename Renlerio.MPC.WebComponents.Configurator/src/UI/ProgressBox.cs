/*
 * Renders a progress message: the base WebControl output, then a styled div holding Text above the
 * progressbar.gif image from the styles path.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using Renlerio.MPC.Common.Integration;

namespace Renlerio.MPC.WebComponents.Configurator.UI
{
    public sealed class ProgressBox : WebControl
    {
        public string Text { get; set; }

        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);

            writer.Write(@"<div style=""font-family:Tahoma, Arial, sans-serif; font-size:1.35em; color:#7288AC"">");
            // Placeholder {1} takes Text and {0} takes the styles path, so the text prints above
            // the image.
            writer.Write(@"{1}<br /><img src=""{0}/progressbar.gif"" vspace=""10"" align=""middle"" />", 
                         WebPath.GetPath(WebPathEntry.Styles), Text);
            writer.Write(@"</div>");
        }
    }
}
