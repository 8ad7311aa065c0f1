/*
 * Renders the parts of an option block on a configurator page: text labels for option, category,
 * series and model fields, prices, option images, composite images built from an imaging query,
 * and object links. Each child control finds its owning option through an assigned owner or its
 * direct parent. During Render it sets Text from that owner and hands off to base-class logic,
 * which applies casing, CSS, cursor and tooltip, then wraps the text in a div, a span or the
 * owner's own label or span. Tooltips are looked up through TooltipHelper under a key made of
 * "tf", a per-label token and the page section's client id. SectionBlockBase holds section display
 * state and forwards script registration to the nearest enclosing page section.
 */
using Renlerio.MPC.Common.Configurator;
using Renlerio.MPC.Common.StateManagement;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Renlerio.MPC.WebComponents.Configurator.UI.Controls
{
    internal static class WebControlUtil
    {
        /// <summary>
        /// Starts at ctl's parent rather than ctl itself and climbs until it reaches a
        /// CodeBehind_PageSectionRootBase. It returns null once the top of the control tree is
        /// reached.
        /// </summary>
        internal static CodeBehind_PageSectionRootBase GetParentPageSection(Control ctl)
        {
            while (true)
            {
                var parent = ctl.Parent;
                if (parent == null)
                    return null;
                var pageSection = parent as CodeBehind_PageSectionRootBase;
                if (pageSection != null)
                    return pageSection;
                ctl = parent;
            }
        }
    }
    public abstract class OptionBlockChildControlBase : WebControl
    {
        private CodeBehind_OptionRootBase _parent;

        protected internal CodeBehind_OptionRootBase OptionControl
        {
            // An assigned owner wins. Otherwise only the direct Parent is tried, so a label nested
            // inside another container gets null here unless its owner was set.
            get { return _parent ?? Parent as CodeBehind_OptionRootBase; }
            // Assigning also records the owner's ControlId, and clearing the owner resets
            // OptionControlId to null, which keeps the two in step when set through this property.
            internal set { OptionControlId = value == null ? null : value.ControlId; _parent = value; }
        }
        protected internal string OptionControlId { get; set; }

    }

    public abstract class SimpleLabelBase : OptionBlockChildControlBase
    {
        /// <summary>
        /// Null by default, so the tooltip key becomes "tf" followed by the page section client id.
        /// Subclasses return short tokens to keep their keys apart.
        /// </summary>
        protected internal virtual string TooltipKeyToken
        {
            get { return null; }
        }

        /// <summary>
        /// Text is written as-is with no HTML encoding, which is why image subclasses put finished
        /// markup into Text before calling this.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write(Text);
        }

        public string Text { get; set; }
        public bool Hidden { get; set; }

        /// <summary>
        /// Parses the string with the Color type converter, so color names such as "Red" are
        /// accepted, then formats the result for HTML. Named colors come back as their name and
        /// other colors as #RRGGBB.
        /// </summary>
        public static string GetHtmlColor(string colorValue)
        {
            var tc = TypeDescriptor.GetConverter(typeof(Color));
            var color = (Color)tc.ConvertFrom(colorValue);
            return System.Drawing.ColorTranslator.ToHtml(color);
        }
    }

    public abstract class FormattedLabelBase : SimpleLabelBase
    {
        protected override void Render(HtmlTextWriter writer)
        {
            var style = GetStyle();
            // When no formatting is set, GetStyle returns null and the casing-adjusted text is
            // written bare. Otherwise the text goes into a span that also carries any tooltip.
            writer.Write(style == null ? GetFormattedText() : WrapInSpan(GetFormattedText(), style));
        }

        protected internal string GetFormattedText()
        {
            // Invariant casing keeps the output independent of the server culture. A null Text
            // stays null in every branch.
            switch (Casing)
            {
                case CharacterCasing.Upper: return Text == null ? null : Text.ToUpperInvariant();
                case CharacterCasing.Lower: return Text == null ? null : Text.ToLowerInvariant();
                case CharacterCasing.Normal:
                default: return Text;
            }
        }

        protected StringBuilder GetStyle()
        {
            // Returning null instead of an empty builder signals that no formatting is set.
            // Callers use this to omit the style attribute, and SelectableLabelBase uses it to
            // choose the plain div.
            if (String.IsNullOrEmpty(ForegroundColor) && String.IsNullOrEmpty(FontFamily)
                && FontSize.IsEmpty && String.IsNullOrEmpty(Italic) && String.IsNullOrEmpty(Underline))
                return null;

            // Declarations come out in a fixed order: color, font-family, font-size, then italic
            // and underline. For example, ForegroundColor "Red" with FontSize 12px adds color and
            // then font-size through PropertyStyleBase.AddStyle.
            var sb = new StringBuilder();

            if (!String.IsNullOrEmpty(ForegroundColor))
            {
                PropertyStyleBase.AddStyle(sb, "color", GetHtmlColor(ForegroundColor));
            }

            if (!String.IsNullOrEmpty(FontFamily))
            {
                PropertyStyleBase.AddStyle(sb, "font-family", PropertyStyleBase.GetCssFont(FontFamily));
            }

            if (!FontSize.IsEmpty)
            {
                PropertyStyleBase.AddStyle(sb, "font-size", FontSize.ToString());
            }

            // Italic and Underline are flags: any non-empty value turns them on. Both set gives
            // "font-style: italic;text-decoration: underline;".
            if (!String.IsNullOrEmpty(Italic) || !String.IsNullOrEmpty(Underline))
            {
                if (!string.IsNullOrEmpty(Italic)) sb.Append("font-style: italic;");
                if (!string.IsNullOrEmpty(Underline)) sb.Append("text-decoration: underline;");
            }

            return sb;
        }

        /// <summary>
        /// Produces &lt;div ct="ID"&gt;text&lt;/div&gt; from the control's ID. The text is inserted
        /// without encoding, and no style or tooltip is written.
        /// </summary>
        protected string WrapInParagraph(string text, StringBuilder style)
        {
            var sb = new StringBuilder("<div");
            sb.Append(" ct=\"");
            sb.Append(this.ID);
            sb.Append("\"");
            sb.Append(">");
            sb.Append(text);
            sb.Append("</div>");
            return sb.ToString();
        }

        protected string WrapInSpan(string text, StringBuilder style)
        {
            var sb = new StringBuilder("<span");

            string encodedTooltip;
            // The key combines "tf", this label's TooltipKeyToken and the page section's ClientId;
            // for example, token "d" with client id "s3" gives "tfds3". The mouse handlers are
            // added only when TryCache yields an encoded tooltip.
            if (TooltipHelper.TryCache(() => "tf" + TooltipKeyToken + OptionControl.PageSection.ClientId,
                this, Renlerio.Common.Configuration.CustomTooltipEncoding.Base64, out encodedTooltip))
                sb.AppendFormat(" onmousemove=\"tip.show(event, '{0}');\" onmouseout=\"tip.hide();\"", encodedTooltip);

            // The style builder is appended between double quotes, so its declarations must not
            // contain a double quote.
            if (style != null)
            {
                sb.Append(" style=\"");
                sb.Append(style);
                sb.Append("\"");
            }
            sb.Append(">");
            sb.Append(text);
            sb.Append("</span>");
            return sb.ToString();
        }

        public CharacterCasing Casing { get; set; }
        public string ForegroundColor { get; set; }
        public string FontFamily { get; set; }
        public Unit FontSize { get; set; }
        public string Italic { get; set; }
        public string Underline { get; set; }
    }

    public abstract class SelectableLabelBase : FormattedLabelBase
    {
        protected SelectableLabelBase()
        {
            // Subclasses replace Default with their own emphasis during Render and leave
            // explicitly set values untouched.
            Emphasis = LabelEmphasis.Default;
            Cursor = CursorStyle.Auto;
        }

        public bool DoesSelect { get; set; }

        public bool CanFocus { get; set; }
        public CursorStyle Cursor { get; set; }
        public LabelEmphasis Emphasis { get; set; }
        public string NoneLabel { get; set; }

        protected override void Render(HtmlTextWriter writer)
        {
            // "_NOSEL" marks the no-selection entry. The text is replaced with NoneLabel resolved
            // through StringCache, or with the cached NONE_OPTION string when NoneLabel is null.
            // Subclasses set Text before calling this, so the check sees their value.
            if ("_NOSEL" == Text)
            {
                if(NoneLabel == null)
                    Text = Renlerio.MPC.Common.Web.StringCache.GetStrings()["NONE_OPTION"];
                else
                    Text = Renlerio.MPC.Common.Web.StringCache.ResolveString(NoneLabel);

            }
            var style = GetStyle();
            // Auto yields a pointer only for labels that select, Pointer always yields one, and
            // any other Cursor value yields none. A pointer forces a style builder to exist even
            // when GetStyle found no formatting.
            var cursor = Cursor == CursorStyle.Auto ? DoesSelect ? "pointer" : null : CursorStyle.Pointer == Cursor ? "pointer" : null;
            if (cursor != null)
            {
                if (style == null)
                    style = new StringBuilder();
                PropertyStyleBase.AddStyle(style, "cursor", cursor);
            }

            var owner = OptionControl;
            // There are three outputs. A selecting label with an owner is wrapped by the owner's
            // WrapInLabel. An unstyled label with no ToolTip, whose owner has
            // DisabledPublishRequired false, becomes a plain div. Everything else becomes a span,
            // drawn by the owner for OptionId, OptionDesc and OptionDescLong and by this label
            // otherwise. For example, OptionDescLong with default settings, no formatting and no
            // ToolTip has DoesSelect false and Cursor Auto, so it gets no cursor style and renders
            // as a div.
            if(DoesSelect && owner != null)
                writer.Write(owner.WrapInLabel(this, style, true));
            else if(style == null && String.IsNullOrWhiteSpace(ToolTip) && owner != null && !owner.DisabledPublishRequired)
                writer.Write(WrapInParagraph(GetFormattedText(), style));
            else
                writer.Write(owner != null && (this is OptionId || this is OptionDesc || this is OptionDescLong)
                    ? owner.WrapInSpan(this, style) : WrapInSpan(GetFormattedText(), style));
        }
    }

    /// <summary>
    /// Base for section-level blocks, rendered as a div unless another tag is passed. The virtual
    /// state properties are only stored here; this class does not read them.
    /// </summary>
    public abstract class SectionBlockBase : WebControl
    {
        bool _isSuppressed;

        protected SectionBlockBase()
            : base(HtmlTextWriterTag.Div)
        {
        }

        protected SectionBlockBase(HtmlTextWriterTag tag)
            : base(tag)
        {
        }

        protected internal virtual bool IsInErrorState { get; set; }

        protected internal virtual bool IsGhosted { get; set; }

        protected internal virtual bool IsMessage { get; set; }

        protected internal virtual bool IsSuppressed
        {
            get { return _isSuppressed; }
            // Setting true also forces Visible on; setting false leaves Visible as it was.
            set
            {
                _isSuppressed = value;
                if (_isSuppressed)
                    Visible = true;
            }
        }

        protected internal virtual bool IsHidden { get; set; }

        protected internal virtual bool IsConfirmOptionDeselect { get; set; }

        protected internal virtual SectionLockedState LockedState { get; set; }

        /// <remarks>
        /// Only for configurators that intend to use this state. 
        /// </remarks>
        protected internal virtual Renlerio.MPC.Common.ClientDisplayState DisplayState { get; set; }


        /// <summary>
        /// Identifies that this is for a pop out configurator.
        /// </summary>
        protected internal virtual bool IsForPopOutWindow { get; set; }


        /// <summary>
        /// From metadata requires metadata property 'PopOutProduct'
        /// </summary>
        protected internal virtual PopOutOption PopOut { get; set; }

        /// <summary>
        /// Start up behavior
        /// </summary>
        /// <remarks>
        /// Only for configurators that intend to use this state. 
        /// </remarks>
        protected internal virtual InitialPopOutState InitialPopOutState { get; set; }

        /// <summary>
        /// Current pop out state
        /// </summary>
        /// <remarks>
        /// Only for configurators that intend to use this state.
        /// </remarks>
        protected internal virtual PopOutState? CurrentPopOutState { get; set; }

        protected internal virtual string PopupJavascript { get; set; }

        /// <remarks>
        /// Only for configurators that intend to use this state. 
        /// </remarks>
        protected internal virtual PinOption Pin { get; set; }

        /// <summary>
        /// Start up behavior
        /// </summary>
        /// <remarks>
        /// Only for configurators that intend to use this state. 
        /// </remarks>
        protected internal virtual InitialPinState InitialPinState { get; set; }

        /// <summary>
        /// Current pin state
        /// </summary>
        /// <remarks>
        /// Only for configurators that intend to use this state.
        /// </remarks>
        protected internal virtual PinState? CurrentPinState { get; set; }

        protected internal virtual OptionDisplayOrientation DisplayOrientation { get; set; }

        protected internal virtual UserConfigTab ConfigTab { get; set; }


        /// <summary>
        /// Scripts are registered with the nearest enclosing page section, found by walking up the
        /// parent chain. A block outside any page section gets an ArgumentException.
        /// </summary>
        protected void RegisterScriptBlock(string key, string script)
        {
            var pageSection = WebControlUtil.GetParentPageSection(this);
            if (pageSection == null)
                throw new ArgumentException("Invalid parent for script registration.");

            pageSection.RegisterScriptBlock(key, script);
        }
    }

    #region Dynamic Labels
    public sealed class SeriesDesc : SelectableLabelBase
    {
        public SeriesDesc()
        {
            DoesSelect = true;
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // Default emphasis becomes ForceOn, while an explicit value is kept. The owner must be
            // a CodeBehind_LineItemOption, because the cast throws for any other owner type.
            if (Emphasis == LabelEmphasis.Default)
                Emphasis = LabelEmphasis.ForceOn;
            Text = ((CodeBehind_LineItemOption)OptionControl).SeriesDescription;
            base.Render(writer);
        }
    }

    public sealed class ModelDesc : SelectableLabelBase
    {
        public ModelDesc()
        {
            DoesSelect = true;
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // Same rule as SeriesDesc, but the text is the line item's model description.
            if (Emphasis == LabelEmphasis.Default)
                Emphasis = LabelEmphasis.ForceOn;
            Text = ((CodeBehind_LineItemOption)OptionControl).ModelDescription;
            base.Render(writer);
        }
    }

    public class OptionSelector : SimpleLabelBase, IActiveClientControl
    {
        /// <summary>
        /// The client id is the owner's SelectorControlIdPrefix as a single character followed by
        /// its ControlId; for example, prefix 's' with control id "o7" gives "so7".
        /// </summary>
        string IActiveClientControl.ClientControlId { get { return new string((char)OptionControl.SelectorControlIdPrefix, 1) + OptionControl.ControlId; } }
        /// <summary>
        /// Recomputed from the owner's Option on every read, so an owner must be set.
        /// </summary>
        public virtual string ClientActionJSFunction { get { return OptionControl.Option.ClientJS(); } }

        public bool AutoAdvance;
        public int PageSize = 10;
        public int SearchDelay = 200;
        public SearchBoxMatchType MatchType;
        /// <summary>
        /// Holds an IncompatibleOptionPickerBehavior value by its name and starts at that enum's
        /// default value.
        /// </summary>
        public string ExcludedOptions = default(Common.Picker.IncompatibleOptionPickerBehavior).ToString();
        public SearchBoxSortColumn SearchSort;
        public SearchBoxPrimaryField PrimaryField = SearchBoxPrimaryField.Description;
    }

    public class OptionImage : SimpleLabelBase
    {
        /// <summary>
        /// CompositeImage uses the same token "m", so both image kinds share one tooltip key per
        /// page section.
        /// </summary>
        internal const string TooltipKeyTokenValue = "m";

		public OptionImage()
        {
            // DoesSelect and Cursor here are this class's own properties, because it derives from
            // SimpleLabelBase. With these defaults the image selects on click and shows a pointer.
            ImageSourceType = OptionImageSourceType.Option;
            BackgroundColor = default(Color);
            Padding = null;
            Margin = null;
			DoesSelect = true;
            Cursor = CursorStyle.Auto;
        }

        protected string ImageUrl { get; private set; }

        public OptionImageSourceType ImageSourceType { get; set; }
        public Color BackgroundColor { get; set; }
        public string Padding { get; set; }
        public string Margin { get; set; }
		public bool DoesSelect { get; set; }
        public bool CanFocus { get; set; }
        public CursorStyle Cursor { get; set; }

        protected internal override string TooltipKeyToken
        {
            get { return TooltipKeyTokenValue; }
        }

        internal void SetImageUrl(string url)
        {
            // Null or empty clears ImageUrl, and Render then writes nothing. Any other value is
            // resolved through GetImagePath, which subclasses can override.
            ImageUrl = string.IsNullOrEmpty(url) ? null : GetImagePath(url);
        }

        protected virtual string GetImagePath(string url)
        {
            return Common.Integration.WebPath.GetPath(Common.Integration.WebPathEntry.OptionImage, url);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // Builds the whole img tag into Text and lets SimpleLabelBase.Render write it
            // unencoded. With defaults, no tooltip and no size, the result is <img oi src='URL'
            // alt="desc" style='cursor:pointer;' onclick="selOpt(event);"/>.
            if (ImageUrl != null)
            {
                var sb = new StringBuilder();

                sb.Append("<img oi src='");
                sb.Append(ImageUrl);
                sb.Append("' alt=\"");
                // The owner's Description is attribute-encoded so that quotes in it cannot end the
                // alt value. The URL above is inserted as given.
                sb.Append(System.Web.HttpUtility.HtmlAttributeEncode(OptionControl.Description));
                sb.Append("\"");

                string encodedTooltip;
                // The handlers here use single-quoted attributes with a double-quoted script
                // argument, the reverse of the quoting in FormattedLabelBase.WrapInSpan.
                if (TooltipHelper.TryCache(() => "tf" + TooltipKeyToken + OptionControl.PageSection.ClientId,
                    this, Renlerio.Common.Configuration.CustomTooltipEncoding.Base64, out encodedTooltip))
                    sb.AppendFormat(" onmousemove='tip.show(event, \"{0}\")' onmouseout='tip.hide()'", encodedTooltip);

                if(HasStyle())
                {
                    sb.Append(" style='");
                    if (!BorderColor.IsEmpty)
                        WriteStyle(sb, "border:solid 1px ", System.Drawing.ColorTranslator.ToHtml(BorderColor));
                    if (!BackgroundColor.IsEmpty)
                        WriteStyle(sb, "background-color:", System.Drawing.ColorTranslator.ToHtml(BackgroundColor));
                    if (!string.IsNullOrEmpty(Padding))
                        WriteStyle(sb, "padding:", Padding);
                    if (!String.IsNullOrEmpty(Margin))
                        WriteStyle(sb, "margin:", Margin);
                    // Same cursor rule as SelectableLabelBase: Auto gives a pointer only when
                    // DoesSelect is set.
                    var cursor = Cursor == CursorStyle.Auto ? DoesSelect ? "pointer" : null : CursorStyle.Pointer == Cursor ? "pointer" : null;
                    if (cursor != null)
                        WriteStyle(sb, "cursor:", cursor);
                    sb.Append("'");
                }

                // Width and Height use Unit's text form; for example, Unit.Pixel(40) writes
                // width='40px'.
                if(!Width.IsEmpty)
                {
                    sb.Append(" width='");
                    sb.Append(Width);
                    sb.Append("'");
                }

                if(!Height.IsEmpty)
                {
                    sb.Append(" height='");
                    sb.Append(Height);
                    sb.Append("'");
                }

                if (DoesSelect)
                    sb.Append(" onclick=\"selOpt(event);\"");

                // CanFocus puts the image in the keyboard tab order with tabindex=0 and routes key
                // presses to chgKey.
                if (CanFocus)
                    sb.Append(" tabindex=0 onkeydown=\"chgKey(event);\"");

                sb.Append("/>");
                Text = sb.ToString();
                base.Render(writer);
            }
        }

        protected bool HasStyle()
        {
            // True whenever any box style is set or the cursor rule applies, meaning DoesSelect
            // with Auto or any non-Auto Cursor. With the constructor defaults, a style attribute
            // is therefore always written.
            return !BorderColor.IsEmpty || !BackgroundColor.IsEmpty || !string.IsNullOrEmpty(Padding)
                || !String.IsNullOrEmpty(Margin) || (Cursor == CursorStyle.Auto && DoesSelect || Cursor != CursorStyle.Auto);
        }

        protected static void WriteStyle(StringBuilder sb, string style, string value)
        {
            sb.Append(style);
            sb.Append(value);
            sb.Append(";");
        }
    }

    public sealed class CompositeImage : SimpleLabelBase
    {
        internal const string TooltipKeyTokenValue = "m";
        private readonly Renlerio.MPC.Common.Imaging.ImagingQuery _imagingQuery;
        private readonly Renlerio.MPC.Common.Imaging.ImagingCompositionQuery _compositionQuery;
        private readonly Renlerio.MPC.Common.Imaging.ImagingRenderQuery _renderQuery;


        /// <summary>
        /// Builds a default imaging query and keeps its first composition query and that query's
        /// first render query. Every composition and crop property below reads and writes those two
        /// objects, and Render turns the whole query into the image URL.
        /// </summary>
        public CompositeImage()
        {
            _imagingQuery = new Common.Imaging.ImagingQuery();
            _imagingQuery.InitializeDefault();
            _compositionQuery = _imagingQuery.CompositionQueries.First();
            _renderQuery = _compositionQuery.RenderQueries.First(); //only one render query supported at this time
            BackgroundColor = default(Color);
            Padding = null;
            Margin = null;
            DoesSelect = true;
            Cursor = CursorStyle.Auto;
        }

        protected internal override string TooltipKeyToken
        {
            get { return TooltipKeyTokenValue; }
        }

        public Color BackgroundColor { get; set; }
        public string Padding { get; set; }
        public string Margin { get; set; }
        public bool DoesSelect { get; set; }
        public bool CanFocus { get; set; }
        public CursorStyle Cursor { get; set; }

        public string CompositionName {
            get { return _compositionQuery.CompositionName; }
            set { _compositionQuery.CompositionName = value; } }

        public string CatId
        {
            get { return _compositionQuery.CategoryId; }
            set { _compositionQuery.CategoryId = value; }
        }

        //first candidate since alternatives (empty/lst D/E are not relevant here)
        public string OptionId
        {
            get { return _compositionQuery.OptionId; }
            set { _compositionQuery.OptionId = value; }
        }

        public int? SelectionId
        {
            get { return _compositionQuery.SelectionId; }
            set { _compositionQuery.SelectionId = value; }
        }

        public string Variables
        {
            get { return _compositionQuery.GetVariablesString(); }
            // Stored through the composition query's own string parse and format methods, not as a
            // plain field.
            set { _compositionQuery.SetVariablesString(value); }
        }

        public bool SmartCrop
        {
            get { return _renderQuery.SmartCrop; }
            set { _renderQuery.SmartCrop = value; }
        }

        public double SmartCropThreshold
        {
            get { return _renderQuery.SmartCropThreshold; }
            set { _renderQuery.SmartCropThreshold = value; }
        }

        public Renlerio.Imaging.Lib.Core.Area? CropToArea
        {
            get { return _renderQuery.CropToArea; }
            set { _renderQuery.CropToArea = value; }
        }

        public string CropToElementName
        {
            get { return _renderQuery.CropToElementName; }
            set { _renderQuery.CropToElementName = value; }
        }

        public bool IsValid()
        {
            // CompositionName, CatId and OptionId must all be non-empty. SelectionId, the
            // variables and the crop settings are optional.
            return !string.IsNullOrEmpty(CompositionName) &&
                   !string.IsNullOrEmpty(CatId) &&
                   !string.IsNullOrEmpty(OptionId);
        }


        protected override void Render(HtmlTextWriter writer)
        {
            // An invalid query renders nothing. Otherwise the markup follows OptionImage.Render
            // with a ci marker and a composition attribute added, and it is written directly to
            // the writer instead of through base.Render.
            if (IsValid())
            {
                var sb = new StringBuilder();
                sb.Append("<img ci ");
                sb.Append("composition='");
                sb.Append(CompositionName);
                sb.Append("' ");
                sb.Append("src='");
                // The query is read at render time, so property changes made before rendering show
                // up in the URL.
                sb.Append(_imagingQuery.ToUrl());
                sb.Append("' alt=\"");
                sb.Append(System.Web.HttpUtility.HtmlAttributeEncode(OptionControl.Description));
                sb.Append("\"");

                string encodedTooltip;
                if (TooltipHelper.TryCache(() => "tf" + TooltipKeyToken + OptionControl.PageSection.ClientId,
                    this, Renlerio.Common.Configuration.CustomTooltipEncoding.Base64, out encodedTooltip))
                    sb.AppendFormat(" onmousemove='tip.show(event, \"{0}\")' onmouseout='tip.hide()'", encodedTooltip);

                if (hasStyle())
                {
                    sb.Append(" style='");
                    if (!BorderColor.IsEmpty)
                        writeStyle(sb, "border:solid 1px ", System.Drawing.ColorTranslator.ToHtml(BorderColor));
                    if (!BackgroundColor.IsEmpty)
                        writeStyle(sb, "background-color:", System.Drawing.ColorTranslator.ToHtml(BackgroundColor));
                    if (!string.IsNullOrEmpty(Padding))
                        writeStyle(sb, "padding:", Padding);
                    if (!String.IsNullOrEmpty(Margin))
                        writeStyle(sb, "margin:", Margin);
                    var cursor = Cursor == CursorStyle.Auto ? DoesSelect ? "pointer" : null : CursorStyle.Pointer == Cursor ? "pointer" : null;
                    if (cursor != null)
                        writeStyle(sb, "cursor:", cursor);
                    sb.Append("'");
                }

                if (!Width.IsEmpty)
                {
                    sb.Append(" width='");
                    sb.Append(Width);
                    sb.Append("'");
                }

                if (!Height.IsEmpty)
                {
                    sb.Append(" height='");
                    sb.Append(Height);
                    sb.Append("'");
                }

                if (DoesSelect)
                    sb.Append(" onclick=\"selOpt(event);\"");

                if (CanFocus)
                    sb.Append(" tabindex=0 onkeydown=\"chgKey(event);\"");

                sb.Append("/>");
                Text = sb.ToString();
                writer.Write(Text);
            }
        }

        private bool hasStyle()
        {
            // Same rule as OptionImage.HasStyle; with defaults it is true because DoesSelect is
            // set and Cursor is Auto.
            return !BorderColor.IsEmpty || !BackgroundColor.IsEmpty || !string.IsNullOrEmpty(Padding)
                    || !String.IsNullOrEmpty(Margin) || (Cursor == CursorStyle.Auto && DoesSelect || Cursor != CursorStyle.Auto);
        }

        private static void writeStyle(StringBuilder sb, string style, string value)
        {
            sb.Append(style);
            sb.Append(value);
            sb.Append(";");
        }
    }

    public sealed class ObjectLinkSet : SimpleLabelBase
    {
        public ObjectLinkSet()
        {
            Orientation = ObjectLinkOrientation.Horizontal;
            Visible = true;
        }

        public ObjectLinkOrientation Orientation { get; set; }

        protected override void Render(HtmlTextWriter writer)
        {
            // Visible starts true in the constructor, and when it is false nothing is written. The
            // link markup is built from the owner's OptionId with a flow layout and written as-is.
            if (Visible)
            {
                var optionId = ((CodeBehind_OptionBase)OptionControl).OptionId;
                Text = ObjectLinkHelper.BuildObjectLink(optionId, DisplayLayoutType.Flow);
                base.Render(writer);
            }
        }
    }

    public sealed class OptionDesc : SelectableLabelBase
    {
        internal const string TooltipKeyTokenValue = "d";
        public OptionDesc()
        {
            DoesSelect = true;
        }

        protected internal override string TooltipKeyToken
        {
            get { return TooltipKeyTokenValue; }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // Only this label checks for a missing owner; without one it keeps its current Text
            // and emphasis.
            if(OptionControl != null)
            {
                if (Emphasis == LabelEmphasis.Default)
                    Emphasis = OptionControl.FindControl("odl") == null ? LabelEmphasis.ForceOff : LabelEmphasis.ForceOn;
                Text = OptionControl.Description;
            }
            base.Render(writer);
        }
    }

    public sealed class OptionDescLong : SelectableLabelBase
    {
        internal const string TooltipKeyTokenValue = "l";

        public OptionDescLong()
        {
            // Because it does not select, SelectableLabelBase never routes it through the owner's
            // WrapInLabel, and its Auto cursor gives no pointer.
            DoesSelect = false;
        }

        protected internal override string TooltipKeyToken
        {
            get { return TooltipKeyTokenValue; }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            if (Emphasis == LabelEmphasis.Default)
                Emphasis = LabelEmphasis.ForceOff;
            Text = ((CodeBehind_OptionBase)OptionControl).LongDescription;
            base.Render(writer);
        }
    }

    public sealed class OptionId : SelectableLabelBase
    {
        internal const string TooltipKeyTokenValue = "i";

        public OptionId()
        {
			DoesSelect = true;
        }

        protected internal override string TooltipKeyToken
        {
            get { return TooltipKeyTokenValue; }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // An owner must be present here: it supplies both the emphasis lookup and the option
            // id text.
            if (Emphasis == LabelEmphasis.Default)
                Emphasis = OptionControl.FindControl("odl") == null ? LabelEmphasis.ForceOff : LabelEmphasis.ForceOn;
            Text = ((CodeBehind_OptionBase)OptionControl).OptionId;
            base.Render(writer);
        }
    }

    public sealed class OptionPrice : FormattedLabelBase
    {
        public string Format { get; set; }

        protected override void Render(HtmlTextWriter writer)
        {
            var value = OptionControl.Price;
            string price;
            // There are three routes. An explicit Format is used directly with CurrentUICulture;
            // for example, 12.5 with "N2" under an English culture gives "12.50". Without a
            // Format, a "Price" property in the option's property set formats the value with
            // getPriceFormatInfo. Otherwise the value is converted with plain ToString in
            // CurrentUICulture.
            if (string.IsNullOrEmpty(Format))
            {
                var propset = OptionControl.Option.PropertySet;
                if (propset != null)
                {
                    MasterProperty prop;
                    price = propset.TryGetProperty("Price", out prop)
                        ? prop.ApplyFormat<decimal>(value, getPriceFormatInfo(prop))
                        : value.ToString(System.Globalization.CultureInfo.CurrentUICulture);
                }
                else
                {
                    price = value.ToString(System.Globalization.CultureInfo.CurrentUICulture);
                }
            }
            else
            {
                price = value.ToString(Format, System.Globalization.CultureInfo.CurrentUICulture);
            }
            // The span markup becomes Text and then passes through FormattedLabelBase.Render,
            // which may wrap it in a styled span.
            Text = "<span class=xOP>" + price + "</span>";
            base.Render(writer);
        }

        private PropertyFormatBase getPriceFormatInfo(MasterProperty prop)
        {
            // Takes the first non-null format: the one stored for this line item in its
            // configuration XML (line-item owners only), then the engine's PriceFormat, then the
            // property's InternalFormat.
            PropertyFormatBase format = null;
            var lineItem = OptionControl as CodeBehind_LineItemOption;
            if (lineItem != null)
            {
                format = Renlerio.MPC.Common.Documents.Configuration.ExtractPriceFormat(lineItem.ConfigurationXml, lineItem.LineItemId);
            }
            return (format ?? OptionControl.Option.UIDefn.Engine.PriceFormat) ?? prop.InternalFormat;
        }
    }

    public sealed class CategoryId : SelectableLabelBase
    {
        internal const string TooltipKeyTokenValue = "ci";
        public CategoryId()
        {
            DoesSelect = true;
        }
        protected internal override string TooltipKeyToken
        {
            get { return TooltipKeyTokenValue; }
        }
        protected override void Render(HtmlTextWriter writer)
        {
            if (Emphasis == LabelEmphasis.Default)
                Emphasis = OptionControl.FindControl("odl") == null ? LabelEmphasis.ForceOff : LabelEmphasis.ForceOn;
            // The text is the owning page section's Id, and the "ci" token keeps this label's
            // tooltip key apart from the option labels.
            Text = ((CodeBehind_OptionBase)OptionControl).PageSection.Id;
            base.Render(writer);
        }
    }

    public sealed class CategoryDesc : SelectableLabelBase
    {
        internal const string TooltipKeyTokenValue = "cd";
        public CategoryDesc()
        {
            DoesSelect = true;
        }
        protected internal override string TooltipKeyToken
        {
            get { return TooltipKeyTokenValue; }
        }
        protected override void Render(HtmlTextWriter writer)
        {
            if (Emphasis == LabelEmphasis.Default)
                Emphasis = OptionControl.FindControl("odl") == null ? LabelEmphasis.ForceOff : LabelEmphasis.ForceOn;
            // The text is the owning page section's heading, with its own "cd" tooltip token.
            Text = ((CodeBehind_OptionBase)OptionControl).PageSection.HeadingText;
            base.Render(writer);
        }
    }

    #endregion
}
