using System.Web.UI;
using Renlerio.MPC.Common.UI;

namespace Renlerio.MPC.WebComponents.Configurator.UI.Controls
{
    /// <summary>
    /// Stands in for a page section whose template is missing or fails to load: a notice naming the
    /// template, or the text the page sets.
    /// </summary>
    public class FallbackCategoryControl : UserControl
    {
        public FallbackCategoryControl(UIDefnPageSectionBase section)
        {
            DisplayText = "The section template \"" + section.FilePrefix + section.SectionTemplate + "\" is missing.";
        }

        public string DisplayText { get; set; }

        protected override void Render(HtmlTextWriter writer)
        {
            FallbackOptionControl.RenderNotice(writer, DisplayText);
        }
    }

    /// <summary>Stands in for an option whose template is missing or fails to load.</summary>
    public class FallbackOptionControl : UserControl
    {
        public string DisplayText { get; set; } = "The option template is missing.";

        protected override void Render(HtmlTextWriter writer)
        {
            RenderNotice(writer, DisplayText);
        }

        internal static void RenderNotice(HtmlTextWriter writer, string text)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "xMissingTemplate");
            writer.RenderBeginTag(HtmlTextWriterTag.Div);
            writer.WriteEncodedText(text);
            writer.RenderEndTag();
        }
    }
}
