using System;
using System.Drawing;
using System.Text;
using System.Web.UI;

namespace Renlerio.MPC.WebComponents.Configurator.UI.Controls
{
    /// <summary>
    /// Property grid settings of a category, declared in the category template's markup: the
    /// grid layout (GridLayout, Base64 of Windows-1252 layout XML, like the other designer-written
    /// settings) and the styles of the grid and of its option preview. "Default" as a margin
    /// means no margin is written.
    /// </summary>
    public class PropertyGridSettings : Control
    {
        public const string DefaultInnerPadding = "Default";
        private const string DefaultMargin = "Default";
        private static readonly Encoding _textEncoding = Encoding.GetEncoding(1252);

        private string _gridLayout;
        private CategoryPropertyGridLayout _layout;

        public PropertyGridSettings()
        {
            GridBorderStyle = GridBorderStyle.Default;
            InnerPadding = DefaultInnerPadding;
            Margin = DefaultMargin;
            PreviewGridBorderStyle = GridBorderStyle.Default;
            PreviewInnerPadding = DefaultInnerPadding;
            PreviewMargin = DefaultMargin;
            PreviewOrientation = OptionDisplayOrientation.AcrossThenDown;
        }

        public string GridLayout
        {
            get { return _gridLayout; }
            set
            {
                _gridLayout = value;
                _layout = null;
            }
        }

        /// <summary>
        /// The layout read from GridLayout; without one, an empty layout whose lookups give their
        /// defaults.
        /// </summary>
        public CategoryPropertyGridLayout Layout => _layout ?? (_layout = string.IsNullOrEmpty(_gridLayout)
            ? new CategoryPropertyGridLayout()
            : new CategoryPropertyGridLayout(_textEncoding.GetString(Convert.FromBase64String(_gridLayout))));

        /// <summary>
        /// True when the layout is an old-style property set, written by the property set writer.
        /// </summary>
        public bool OldPropertySetSource { get; set; }
        public bool MaximizeGridWidth { get; set; }

        public string Title { get; set; }
        public Color TitleBackgroundColor { get; set; }
        public Color TitleForegroundColor { get; set; }
        public Color BackgroundColor { get; set; }
        public Color BorderColor { get; set; }
        public GridBorderStyle GridBorderStyle { get; set; }
        public string InnerPadding { get; set; }
        public string LabelDelimiter { get; set; }
        public string Margin { get; set; }

        /// <summary>
        /// False makes the preview use the grid's own styles in place of the Preview* ones.
        /// </summary>
        public bool AllowPreviewStyleOverrides { get; set; }
        public bool PreviewUsesTemplate { get; set; }
        public int PreviewColumnCount { get; set; }
        public OptionDisplayOrientation PreviewOrientation { get; set; }
        public string PreviewTitle { get; set; }
        public Color PreviewTitleBackgroundColor { get; set; }
        public Color PreviewTitleForegroundColor { get; set; }
        public Color PreviewBackgroundColor { get; set; }
        public Color PreviewBorderColor { get; set; }
        public GridBorderStyle PreviewGridBorderStyle { get; set; }
        public string PreviewInnerPadding { get; set; }
        public string PreviewLabelDelimiter { get; set; }
        public string PreviewMargin { get; set; }

        /// <summary>
        /// A shallow copy, so preview values can be changed without touching the shared settings.
        /// </summary>
        public PropertyGridSettings GetClone()
        {
            return (PropertyGridSettings)MemberwiseClone();
        }

        protected override void Render(HtmlTextWriter writer) { }
    }

    /// <summary>
    /// The property grid of a line item option: its settings and layout as for a category grid,
    /// and the grid HTML the option control builds into Text before rendering.
    /// </summary>
    public sealed class LineItemPropertyGrid : PropertyGridSettings
    {
        public string Text { get; set; }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write(Text);
        }
    }
}
