using System.Globalization;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Renlerio.MPC.Common.Web;

namespace Renlerio.MPC.WebComponents.Configurator.UI.Controls
{
    /// <summary>
    /// The search box of a category: declared in a category template's markup it searches the
    /// category's options from the section header or toolbar; built by an option control it
    /// selects the category's option. The client script sends its attributes to the search box
    /// handler: scope (the section), vr (rows per page), eo (excluded options behaviour) and s
    /// (sort).
    /// </summary>
    public sealed class CategorySearchBox : WebControl
    {
        public CategorySearchBox()
        {
            Placement = SearchBoxPlacement.None;
            PageSize = 10;
            SearchDelay = 200;
            ExcludedOptions = default(Common.Picker.IncompatibleOptionPickerBehavior).ToString();
            PrimaryField = SearchBoxPrimaryField.Description;
        }

        public SearchBoxPlacement Placement { get; set; }
        /// <summary>
        /// True when the box stands in for an option selector and selects the option it finds.
        /// </summary>
        public bool IsOptionSelector { get; set; }
        public LocalizableTokenStringData LocData { get; set; }
        public string Placeholder { get; set; }
        public bool AllowNone { get; set; }
        public bool AutoAdvance { get; set; }
        public string SelectedId { get; set; }
        public string SelectedText { get; set; }
        public int PageSize { get; set; }
        public int SearchDelay { get; set; }
        public string ExcludedOptions { get; set; }
        public SearchBoxPrimaryField PrimaryField { get; set; }
        public SearchBoxMatchType MatchType { get; set; }
        public SearchBoxSortColumn SearchSort { get; set; }

        /// <summary>
        /// Writes the search box of the given section; the placeholder may hold localizable
        /// tokens.
        /// </summary>
        public void EmitHtml(HtmlTextWriter writer, string sectionId, LocalizableTokenStringData locData)
        {
            string attr(string value) => HttpUtility.HtmlAttributeEncode(value ?? string.Empty);
            string placeholder = locData != null ? locData.Resolve(Placeholder) : Placeholder;

            writer.Write("<div class='xSearchBox{0}'", IsOptionSelector ? " xOptSel" : string.Empty);
            if (!Width.IsEmpty)
                writer.Write(" style='width:{0}'", Width.ToString(CultureInfo.InvariantCulture));
            writer.Write(">");

            writer.Write("<input type=text scope=\"{0}\" vr={1} delay={2} eo=\"{3}\" s={4} pf={5} match={6}",
                attr(sectionId), PageSize.ToString(CultureInfo.InvariantCulture), SearchDelay.ToString(CultureInfo.InvariantCulture),
                attr(ExcludedOptions), SearchSort, PrimaryField, MatchType);
            if (!string.IsNullOrEmpty(placeholder))
                writer.Write(" placeholder=\"{0}\"", attr(placeholder));
            if (IsOptionSelector)
            {
                writer.Write(" optsel");
                if (AllowNone) writer.Write(" allownone");
                if (AutoAdvance) writer.Write(" autoadvance");
                if (SelectedId != null) writer.Write(" selid=\"{0}\"", attr(SelectedId));
                if (SelectedText != null) writer.Write(" value=\"{0}\"", attr(SelectedText));
            }
            writer.Write(" autocomplete=off /></div>");
        }

        protected override void Render(HtmlTextWriter writer)
        {
            EmitHtml(writer, ID, LocData);
        }
    }
}
