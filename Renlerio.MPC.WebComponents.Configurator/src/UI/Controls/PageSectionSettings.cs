using System.Drawing;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Renlerio.MPC.WebComponents.Configurator.UI.Controls
{
    /// <summary>
    /// Display settings of a page section, declared in the section template's markup; it renders
    /// nothing itself, the section reads it while rendering.
    /// </summary>
    public sealed class PageSectionSettings : Control
    {
        public PageSectionSettings()
        {
            BackgroundImagePosition = BackgroundImagePosition.NotConfigured;
            BackgroundImageRepeat = BackgroundImageRepeat.NotConfigured;
            HeaderVisible = PageSectionHeaderVisible.True;
            FixedHeaders = PageSectionFixedHeaders.Default;
            ExpandCollapseMode = CategoryExpandCollapseMode.None;
            ExpandCollapseState = CategoryExpandCollapseState.Expanded;
            ColumnCount = 1;
            ColumnWidth = Unit.Empty;
            SectionHeight = Unit.Empty;
            AllowGrouping = true;
            GroupHeadingStyle = GroupHeadingDisplayStyle.Default;
        }

        public Color BackgroundColor { get; set; }
        public string BackgroundImage { get; set; }
        public BackgroundImagePosition BackgroundImagePosition { get; set; }
        public BackgroundImageRepeat BackgroundImageRepeat { get; set; }

        public PageSectionHeaderVisible HeaderVisible { get; set; }
        public PageSectionFixedHeaders FixedHeaders { get; set; }
        public CategoryExpandCollapseMode ExpandCollapseMode { get; set; }
        public CategoryExpandCollapseState ExpandCollapseState { get; set; }
        public bool ShowActionMenu { get; set; }

        /// <summary>
        /// Padding of the option region (a CSS value); null leaves the region unwrapped unless a
        /// section height is set.
        /// </summary>
        public string Margin { get; set; }
        public Unit SectionHeight { get; set; }
        public bool AllowColumnClipping { get; set; }

        public int ColumnCount { get; set; }
        public Unit ColumnWidth { get; set; }
        public OptionDisplayOrientation OptionDisplayOrientation { get; set; }
        public ModelVariantDisplayOrientation ModelVariantDisplayOrientation { get; set; }

        public bool AllowGrouping { get; set; }
        public GroupHeadingDisplayStyle GroupHeadingStyle { get; set; }
        public string NoGroupHeadingText { get; set; }

        public bool UseSearchBoxSelection { get; set; }

        /// <summary>
        /// Settings only: nothing is written to the page.
        /// </summary>
        protected override void Render(HtmlTextWriter writer) { }
    }

    /// <summary>
    /// Category behaviour settings declared in a category template's markup.
    /// </summary>
    public sealed class CategorySettings : Control
    {
        public CategorySettings()
        {
            ShowNoneOption = true;
        }

        public bool ShowHelpIcon { get; set; }
        public bool AllowUploadLink { get; set; }
        public bool ConfirmOptionDeselect { get; set; }
        /// <summary>
        /// False drops the "none" option of a single-select category from the option list.
        /// </summary>
        public bool ShowNoneOption { get; set; }

        protected override void Render(HtmlTextWriter writer) { }
    }

    /// <summary>
    /// Option settings declared in a section template's markup; its ToolTip is the (Base64)
    /// custom tooltip shown over every option of the section.
    /// </summary>
    public sealed class OptionSettings : WebControl
    {
        protected override void Render(HtmlTextWriter writer) { }
    }
}
