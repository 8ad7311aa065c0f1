/*
 * Writes the opening div of a configurator section, and leaves the closing tag to a separate block
 * such as EndSectionBlock. Render first gathers the inherited flag and state values into one
 * attribute string. It then writes either a hidden empty div when suppressed, or a full opening
 * tag. That tag gets an inline style built from PageSectionSettings, with ControlHelper turning
 * image, position and repeat settings into CSS. Collapse and join markers come last. The internal
 * properties are read only during Render, so they must be set before rendering.
 */
using System.Drawing;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Renlerio.Common.Configuration.Settings;
using Renlerio.Common.Utility;
using Renlerio.MPC.Common;
using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.Common.StateManagement;

namespace Renlerio.MPC.WebComponents.Configurator.UI.Controls
{
    /// <summary>
    /// StartSectionBlock is used to to specify the begining of a section.
    /// </summary>
    public sealed class StartSectionBlock : SectionBlockBase // control is sealed for performance
    {
        /// <summary>
        /// Written after "c" as the div id, e.g. "12" gives id=c12.
        /// </summary>
        internal string SectionId { get; set; }
        /// <summary>
        /// Passed to ControlHelper.GetImageUrl as the publish set prefix for relative background
        /// image paths.
        /// </summary>
        internal string FilePrefix { get; set; }
        /// <summary>
        /// Used only for background image URLs containing "://", whose tokens it replaces.
        /// </summary>
        internal TokenStringCallback TokenReplacementCallback;
        /// <summary>
        /// When null, no style attribute is written and the section is never marked collapsed.
        /// </summary>
        internal PageSectionSettings PageSectionSettings { get; set; }
        /// <summary>
        /// Written as layout=&lt;enum name&gt;; Column also adds displayOrientation.
        /// </summary>
        internal DisplayLayoutType LayoutType { get; set; }
        /// <summary>
        /// When set, a section that is neither tied to a config tab nor rendered for a pop-out
        /// window is never marked collapsed.
        /// </summary>
        internal bool CategoriesOnly { get; set; }
        /// <summary>
        /// Non-empty values become rgnid=&lt;value&gt; in the opening tag.
        /// </summary>
        internal string RegionId { get; set; }
        /// <summary>
        /// Append adds joinprev=&lt;numeric value&gt;; other values add nothing.
        /// </summary>
        internal JoinBehavior JoinBehavior { get; set; }

        /// <summary>
        /// StartSectionBlock render the opening of a section.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            // Each attribute begins with a space, so it can follow the class or layout value
            // directly.
            StringBuilder renderAttributes = new StringBuilder();
            if (IsInErrorState)
                renderAttributes.Append(" err");
            if (IsGhosted)
                renderAttributes.Append(" ghost");
            if (IsMessage)
                renderAttributes.Append(" msg");
            if (IsHidden)
                renderAttributes.Append(" hide");
            if (IsConfirmOptionDeselect)
                renderAttributes.Append(" confirmOptDeselect");
            // The script goes inside double quotes as is, so it must not contain an unescaped
            // double quote if the attribute is to stay intact.
            if (PopupJavascript != null)
            {
                renderAttributes.Append(" popup=\"");
                renderAttributes.Append(PopupJavascript);
                renderAttributes.Append("\"");
            }

            // Only the three listed lock states add a locked attribute; any other value adds
            // nothing.
            if (LockedState != SectionLockedState.None)
                switch (LockedState)
                {
                    case SectionLockedState.Options:
                        renderAttributes.Append(" locked=opt");
                        break;
                    case SectionLockedState.Properties:
                        renderAttributes.Append(" locked=prop");
                        break;
                    case SectionLockedState.Full:
                        renderAttributes.Append(" locked=cat");
                        break;
                }

            // Only non-Enabled states are written, as the enum's numeric value.
            if (DisplayState != ClientDisplayState.Enabled)
            {
                renderAttributes.Append(" s=");
                renderAttributes.Append((int)DisplayState);
            }

            // Pop-out option and initial state are written as enum names; the current state is
            // written only when it has a value.
            if (PopOut != PopOutOption.Disallow)
            {
                renderAttributes.Append(" popOut=");
                renderAttributes.Append(PopOut);
                renderAttributes.Append(" initialPopOutState=");
                renderAttributes.Append(InitialPopOutState);
                if (CurrentPopOutState != null)
                {
                    renderAttributes.Append(" currentPopOutState=");
                    renderAttributes.Append(CurrentPopOutState.Value);
                }
            }

            // Same pattern as pop-out: the pin option and initial state are always written, and
            // the current state only when it has a value.
            if (Pin != PinOption.Disallow)
            {
                renderAttributes.Append(" pin=");
                renderAttributes.Append(Pin);
                renderAttributes.Append(" initialPinState=");
                renderAttributes.Append(InitialPinState);
                if (CurrentPinState != null)
                {
                    renderAttributes.Append(" currentPinState=");
                    renderAttributes.Append(CurrentPinState.Value);
                }
            }

            // A missing tab or a blank tab id skips tabId.
            if (!string.IsNullOrWhiteSpace(ConfigTab?.Id))
            {
                renderAttributes.Append(" tabId=");
                renderAttributes.Append(ConfigTab.Id);
            }

            if (LayoutType == DisplayLayoutType.Column)
            {
                renderAttributes.Append(" displayOrientation=");
                renderAttributes.Append((int)DisplayOrientation);
            }

            // A suppressed section is written as a complete, empty, hidden div that keeps its
            // attributes but has no region or layout. EndSectionBlock writes </div> unless its own
            // IsSuppressed is set, so both blocks must be suppressed together to keep the tags
            // balanced.
            if (IsSuppressed)
            {
                writer.Write("<div id=c{0} class=xRgn{1} style='display:none'></div>", SectionId, renderAttributes);
                return;
            }

            // Stays null without settings. It becomes an empty string when the settings add no
            // styles; in both cases no style attribute is written.
            string sectionStyle = null;
            var settings = this.PageSectionSettings;
            if (settings != null)
            {
                StringBuilder styles = new StringBuilder();
                // An empty color means none is configured.
                if (!settings.BackgroundColor.IsEmpty)
                {
                    styles.Append("background-color:");
                    styles.Append(ColorTranslator.ToHtml(settings.BackgroundColor));
                    styles.Append(';');
                }

                // Position and repeat are written only along with an image. NotConfigured leaves
                // the browser default.
                if (!string.IsNullOrEmpty(settings.BackgroundImage))
                {
                    styles.Append("background-image:url(");
                    styles.Append(ControlHelper.GetImageUrl(settings.BackgroundImage, FilePrefix, TokenReplacementCallback));
                    styles.Append(");");

                    if (settings.BackgroundImagePosition != BackgroundImagePosition.NotConfigured)
                    {
                        styles.Append("background-position:");
                        styles.Append(ControlHelper.GetBackgroundImagePosition(settings.BackgroundImagePosition));
                        styles.Append(";");
                    }

                    if (settings.BackgroundImageRepeat != BackgroundImageRepeat.NotConfigured)
                    {
                        styles.Append("background-repeat:");
                        styles.Append(ControlHelper.GetBackgroundImageRepeat(settings.BackgroundImageRepeat));
                        styles.Append(";");
                    }
                }

                // A pop-out window forces full opacity. Otherwise the site's empty popup category
                // mode picks half opacity or display:none, and other modes add nothing. These
                // styles apply only when settings exist.
                if (IsGhosted)
                {
                    Renlerio.Common.Configuration.Settings.SiteSettings.UserInterfaceSettings uiSettings = ExpSettings.Site.UserInterface;
                    if (IsForPopOutWindow)
                        styles.Append("filter:alpha(opacity=100);opacity:1;");
                    else if (uiSettings.EmptyPopupCategoryDisplayMode == EmptyPopupCategoryDisplayMode.Ghost)
                        styles.Append("filter:alpha(opacity=50);opacity:.5;");
                    else if (EmptyPopupCategoryDisplayMode.Hide == uiSettings.EmptyPopupCategoryDisplayMode)
                        styles.Append("display:none;");
                }

                sectionStyle = styles.ToString();
            }

            // A section counts as a pseudo section when it belongs to a config tab or is rendered
            // for a pop-out window.
            bool isPseudoSection = null != ConfigTab || IsForPopOutWindow;
            // Collapsed is left off when settings are missing, the section is ghosted, the state
            // is Expanded, or a categories-only section is not a pseudo section.
            string renderExpandCollapsed = (CategoriesOnly && !isPseudoSection) || (settings == null || IsGhosted || settings.ExpandCollapseState == CategoryExpandCollapseState.Expanded) ? null : " collapsed";
            // The join marker shares the collapse string, so it appears even when the section is
            // not collapsed, giving " joinprev=N" on its own.
            if (JoinBehavior == JoinBehavior.Append)
                renderExpandCollapsed = $"{renderExpandCollapsed} joinprev={(int)JoinBehavior}";
            // No leading space here, because the format strings supply it; an empty region leaves
            // two spaces after xRgn.
            string renderRegion = string.IsNullOrEmpty(RegionId) ? string.Empty : "rgnid=" + RegionId;
            // Example: SectionId "7", RegionId "main", Column layout, IsHidden, a style and
            // collapsed state give <div id=c7 class=xRgn rgnid=main layout=Column hide
            // displayOrientation=N style='...' collapsed>.
            if (!string.IsNullOrEmpty(sectionStyle))
                writer.Write("<div id=c{0} class=xRgn {1} layout={2}{3} style='{4}'{5}>", SectionId, renderRegion, LayoutType, renderAttributes, sectionStyle, renderExpandCollapsed);
            else
                writer.Write("<div id=c{0} class=xRgn {1} layout={2}{3}{4}>", SectionId, renderRegion, LayoutType, renderAttributes, renderExpandCollapsed);
        }
    }
}
