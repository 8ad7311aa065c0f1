/*
 * Renders one configurator category as a page section. SetDataNode copies ids, names, popup, pin
 * and pop-out settings and visibility flags from a CategoryPageSection. It then fills the option
 * region with a ghosted prompt, flow data or grid data, and builds property-grid templates for the
 * category and its merged categories. InternalRender writes a fixed navigation container holding
 * the heading, an optional toolbar and a header pager, then the option region, an optional footer
 * pager and the base output. ChildControlTokenReplacement fills $-tokens from the values
 * SetDataNode stored. CodeBehind_Option calls CreatePropertyGridJavascript again for selected or
 * previewable options.
 */
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Collections;
using Renlerio.MPC.Common;
using static Renlerio.MPC.Common.Controls.CategorySorting;
using Renlerio.MPC.Common.Documents;
using Renlerio.MPC.Common.Features;
using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.UI;
using Renlerio.MPC.Common.Web;
using static Renlerio.MPC.WebComponents.Configurator.UI.Controls.PropertyGridBuilder;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;

namespace Renlerio.MPC.WebComponents.Configurator.UI.Controls
{
    public class CodeBehind_Category : CodeBehind_PageSectionBase
    {
        /// <summary>
        /// Settings objects that InternalInit creates when they are still null; SetDataNode and
        /// InternalRender then read ps, csb and pgs members without null checks.
        /// </summary>
        protected PopupSettings ps;
        protected PropertyGridSettings pgs;
        protected CategorySearchBox csb;
        private string _categoryId;
        private string _description;
        private string _seriesId;
        private string _seriesName;
        private string _modelId;
        private string _modelName;
        /// <summary>
        /// Set in SetDataNode from the section; the toolbar shows an upload link only when this and
        /// cs.AllowUploadLink are both true.
        /// </summary>
        private bool _hasWebUploadDefinition;
        private bool _allowSearchBoxSelection;
        /// <summary>
        /// Created anew on each SetDataNode call and null before it, so InternalRender reaches it
        /// only through null-conditional access.
        /// </summary>
        private OptionReorderingFeatureBond _reorderingFeatureBond;

        /// <summary>
        /// Maps each known $-token to a value stored by SetDataNode and passes any other token to
        /// the base class; when data matches "url" those values are URL-encoded, so a category id
        /// "A B" becomes "A+B".
        /// </summary>
        protected override string ChildControlTokenReplacement(string token, string data)
        {
            bool urlEncode = data.AreEqual("url");
            Func<string, string> encode = HttpContext.Current.Server.UrlEncode;
            string eval(string s) => urlEncode ? encode(s) : s;
            bool isToken(string t) => token.AreEqual(t);
            string result; //assigned in if-else chain

            if (isToken("$catid")) { result = eval(_categoryId); }
            else if (isToken("$catdesc")) { result = eval(_description); }
            else if (isToken("$clientid")) { result = eval(SectionId); }
            else if (isToken("$modelid")) { result = eval(_modelId); }
            else if (isToken("$modelname")) { result = eval(_modelName); }
            else if (isToken("$seriesid")) { result = eval(_seriesId); }
            else if (isToken("$seriesname")) { result = eval(_seriesName); }
            else if (isToken("$renlerioroot"))
            {
                result = WebPath.GetPath(WebPathEntry.Empty, WebPathType.Virtual);
                // Drops the last character of the virtual root, expected to be a trailing slash,
                // so templates can write "$renlerioroot/..." without doubling it; an empty path
                // here would throw.
                result = result.Substring(0, result.Length - 1);
            }
            else if (isToken("$sessionid"))
            {
                // Neither $renlerioroot nor $sessionid goes through eval, so the "url" flag never
                // encodes them.
                result = WebPath.GetSessionIdForUri();
            }
            else { result = base.ChildControlTokenReplacement(token, data); }

            return result;
        }

        /// <summary>
        /// Runs the base initialisation first, then supplies default settings objects (cs is
        /// inherited) so later steps always have something to read.
        /// </summary>
        protected internal override void InternalInit(bool categoriesOnly, UIDefnPageSectionBase secDefn)
        {
            base.InternalInit(categoriesOnly, secDefn);

            if (cs == null) { cs = new CategorySettings(); }
            if (ps == null) { ps = new PopupSettings(); }
            if (pgs == null) { pgs = new PropertyGridSettings(); }
            if (csb == null) { csb = new CategorySearchBox(); }
        }

        /// <summary>
        /// Falls back to Flow when pgs is null; otherwise the layout comes from the property-grid
        /// layout for this category's id.
        /// </summary>
        protected internal override DisplayLayoutType LayoutType => pgs?.Layout.GetLayoutType(CategoryUIDefn.Id) ?? DisplayLayoutType.Flow;

        protected override void InternalRender(HtmlTextWriter writer)
        {
            // A suppressed section writes nothing at all, not even the base rendering.
            if (IsSuppressed) { return; }

            // The nav container opened here holds the heading, toolbar and header pager, and is
            // closed right after the grid-header placeholder below.
            writer.Write("<div class='xRgnStickyGap'></div>");
            writer.Write("<div class='xRgnNavContainer fixed top'>");

            var allowAddOptionPopup = CategoryUIDefn.AllowAddOptionLink;
            var canEdit = UserAccess.CanEdit();

            // HeaderVisible set to Always shows the heading even when IsHeaderSuppressed is true.
            if (!IsHeaderSuppressed || PageSectionHeaderVisible.Always == pss.HeaderVisible)
            {
                PageSectionHeading.Render(writer, CategoryUIDefn, UserAccess, SectionId, IsGhosted, _description, allowAddOptionPopup, pss, cs, ps, csb, LocalizationData, canEdit);
            }

            //setup special category options
            IEnumerable<Common.UI.Components.FluentHtmlElement> gridMenuItems = null;

            // The reorder menu is offered only when reordering is enabled, its placement is the
            // action menu, the layout is Grid and the grid orientation is Horizontal; it both
            // forces the toolbar on and supplies gridMenuItems.
            var isOptionMenuAppropriate = (_reorderingFeatureBond?.IsEnabled ?? false)
                && _reorderingFeatureBond?.Settings?.ReorderMenuPlacement == ReorderingMenuPlacement.ActionMenu
                && this.LayoutType == DisplayLayoutType.Grid
                && GridLayoutWriter.GetGridSettingsStyle(_categoryId, pgs.Layout)?.Orientation == "Horizontal"; //only support horizontal grids for now

            //toolbar appropriate?
            bool shouldRenderToolbar()
            {
                if (isOptionMenuAppropriate) { return true; }
                // A ghosted section gets a toolbar only when EmptyPopupAllowToolbar allows it; an
                // ungated section always passes this first test.
                var ghostedAndAllowed = IsGhosted && ps.EmptyPopupAllowToolbar;
                var notGhosted = !IsGhosted;

                var firstSetOfConditions = notGhosted || ghostedAndAllowed;
                if (!firstSetOfConditions) { return false; }

                // Any one of these is enough: an editor with the add-option popup in Toolbar mode,
                // toolbar links or text, an editor with an upload link, or an editor with a
                // visible toolbar search box.
                var secondSetOfConditions = (canEdit && WebPopupDisplayMode.Toolbar == ps.DisplayMode && allowAddOptionPopup)
                    || tbs.LinkCount > 0
                    || !string.IsNullOrEmpty(tbs.ToolbarText)
                    || (canEdit && cs.AllowUploadLink && _hasWebUploadDefinition)
                    || (canEdit && SearchBoxPlacement.Toolbar == csb.Placement && csb.Visible);

                return secondSetOfConditions;
            }

            if (isOptionMenuAppropriate) { gridMenuItems = _reorderingFeatureBond?.GenerateFeatureMenu(); }
            if (shouldRenderToolbar())
            {
                // The popup settings are passed only when the category allows the add-option link,
                // so the toolbar gets null otherwise.
                PageSectionToolbar.Render(writer, CategoryUIDefn.UIDefn.Engine, UserState, UserAccess, allowAddOptionPopup ? ps : null, tbs, SectionId, FilePrefix,
                    LocalizationData, _categoryId, (cs.AllowUploadLink && _hasWebUploadDefinition), csb, pss.FixedHeaders.HasFlag(PageSectionFixedHeaders.Toolbar), gridMenuItems);
            }

            Common.Controls.CategoryPaging pagingSets = CategoryUIDefn.DisplaySettings.Paging;

            bool paging = false;

            int pageSize = 0;
            int totalVisOpts = 0;

            // Ghosted sections never page; with paging enabled, only the LoadAllStatic and
            // LoadAllDynamic mechanisms set paging, while other mechanisms still compute the size
            // and count but draw no pager.
            if (!IsGhosted && pagingSets != null && pagingSets.Enabled)
            {
                paging = pagingSets.Mechanism == Common.Controls.CatPagingMechanism.LoadAllStatic
                    || pagingSets.Mechanism == Common.Controls.CatPagingMechanism.LoadAllDynamic;

                pageSize = pagingSets.EffectivePageSize;
                // Counts the visible options, so 45 visible options with an effective page size of
                // 20 reach the pager as 20 and 45.
                totalVisOpts = CategoryUIDefn.EnumVisibleOptions().Count();
            }

            // The header pager sits inside the fixed top container and gets the column-header
            // fixed flag; the footer pager below always passes false.
            if (paging && pagingSets.Location.HasFlag(Common.Controls.CatPagingLocation.Header))
            {
                PageSectionPager.Render(writer, CategoryUIDefn.ClientId,
                    Common.Controls.CatPagingLocation.Header,
                    CategoryUIDefn.CurrentPageIndex,
                    pageSize, totalVisOpts,
                    pss.FixedHeaders.HasFlag(PageSectionFixedHeaders.ColumnHeader));
            }

            writer.Write("<div class=xRgnGridHeaderContainer></div>");
            writer.Write("</div>");

            // The option region renders between the top nav container and the optional bottom one.
            optionRegion.RenderControl(writer);

            //show footer?
            if ((paging && pagingSets.Location.HasFlag(Common.Controls.CatPagingLocation.Footer)))
            {
                writer.Write("<div class='xRgnNavContainer fixed bottom'>");

                PageSectionPager.Render(writer, CategoryUIDefn.ClientId,
                    Common.Controls.CatPagingLocation.Footer,
                    CategoryUIDefn.CurrentPageIndex,
                    pageSize, totalVisOpts,
                    false);

                writer.Write("</div>");
            }


            // Base rendering comes last, after all section markup.
            base.InternalRender(writer);
        }

        internal override bool AllowSearchBoxSelection => _allowSearchBoxSelection;

        /// <summary>
        /// Any exception, including the one raised when secDefn is not a CategoryPageSection and
        /// sec is null, is rethrown wrapped with the section id.
        /// </summary>
        internal override void SetDataNode(UIDefnOptionPageSectionBase secDefn)
        {
            try
            {
                var sec = secDefn as CategoryPageSection;

                FilePrefix = sec.FilePrefix;

                SectionId = sec.ClientId;
                // The control ID is "C" plus the client id, so client id "12" gives "C12".
                this.ID = "C" + SectionId;
                _categoryId = sec.Id;
                _description = sec.HeadingText;
                SelectMode = sec.SelectMode;
                IsConfirmOptionDeselect = this.cs.ConfirmOptionDeselect;
                IsForPopOutWindow = sec.IsForPopOutWindow;
                PopOut = sec.PopOut;
                InitialPopOutState = sec.InitialPopOutState;
                CurrentPopOutState = sec.CurrentPopOutState;

                // Collects the category itself when it is a popup category plus each merged
                // category that is one; their client ids go to ps.GetJavascript, and the popup
                // script stays null unless the add-option link or the action menu is shown.
                var popupPageSecsClientIds = new List<UserCategory>();
                if (sec.Category.IsPopupCategory) { popupPageSecsClientIds.Add(sec.Category); }
                popupPageSecsClientIds.AddRange(from x in sec.Category.JoinedMergeCats where x.IsPopupCategory select x);
                var clientIds = popupPageSecsClientIds.Select(x => x.ClientId).ToList();
                this.PopupJavascript = sec.AllowAddOptionLink || pss.ShowActionMenu ? ps.GetJavascript(sec.ClientId, clientIds, secDefn.IsRuntimeCategory, LocalizationData) : null;
                Pin = sec.Pin;
                InitialPinState = sec.InitialPinState;
                // An initial pin state of Collapsed starts the section Pinned; every other initial
                // state starts Unpinned.
                CurrentPinState = InitialPinState == InitialPinState.Collapsed ? PinState.Pinned : PinState.Unpinned;
                DisplayOrientation = pss.OptionDisplayOrientation;
                ConfigTab = sec.ConfigTab;

                // Stored only for the $series and $model tokens in ChildControlTokenReplacement.
                this._seriesId = secDefn.UIDefn.SeriesMetadata.Id;
                this._seriesName = secDefn.UIDefn.SeriesMetadata.Description;
                this._modelId = secDefn.UIDefn.ModelMetadata.Id;
                this._modelName = secDefn.UIDefn.ModelMetadata.Description;

                this._hasWebUploadDefinition = sec.HasWebUploadDefinition;
                // Search-box selection applies only to single-select popup sections.
                this._allowSearchBoxSelection = sec.IsMultiSelect == false && SelectMode == CategorySelectMode.Popup;

                this._reorderingFeatureBond = new OptionReorderingFeatureBond(sec.Category, sec.UserAccess);
                
                // InitPropertyGridInfo runs before any template is built; templates are then made
                // for the section's own category and for each joined merge category.
                InitPropertyGridInfo();
                CreatePropertyGridJavascript(sec.Category);
                foreach (var cat in sec.JoinedMergeCats) { CreatePropertyGridJavascript(cat); }

                IsInErrorState = sec.Error;
                // A section merged into another (JoinBehavior.Merge) is suppressed, as is one
                // hidden or suppressed in the main window by its pop-out.
                IsSuppressed = sec.Hidden
                    || (!IsForPopOutWindow && sec.IsSuppressedInMainWinByPopOut)
                    || (sec.JoinBehavior == JoinBehavior.Merge);
                IsHeaderSuppressed = sec.HideHeading
                    || (!IsForPopOutWindow && sec.IsSuppressedInMainWinByPopOut);
                // Because && binds tighter than ||, the pop-out hidden clause applies even to
                // sections that are in error or suppressed, while the disabled/hidden-state clause
                // needs neither.
                IsHidden = !IsInErrorState && !IsSuppressed &&
                    ((sec.Disabled && sec.HideIncompatOption) || sec.DisplayState == ClientDisplayState.Hidden)
                    || (!IsForPopOutWindow && sec.IsHiddenInMainWinByPopOut);
                // Suppressed sections hide the option region and skip population entirely.
                if (IsSuppressed) { this.optionRegion.Visible = false; }

                else
                {
                    // A popup section without options starts ghosted; a search box then
                    // replaces the empty prompt.
                    IsGhosted = sec.HasOptions == false && SelectMode == CategorySelectMode.Popup;
                    // Single-select popup sections are populated unless still ghosted; other
                    // sections show the ghost prompt only with an add-option link and otherwise
                    // populate only when they have options, so a ghosted section without that link
                    // gets an empty region.
                    if (SelectMode == CategorySelectMode.Popup && !secDefn.IsMultiSelect)
                    {
                        if (this.UseSearchBoxSelection) { IsGhosted = false; }
                        if (IsGhosted) { CreateGhostedOptionRegion(ps.EmptyPopupPromptText, ps.EmptyPopupHeight); }
                        else if (LayoutType == DisplayLayoutType.Flow)
                        {
                            // Popup settings go to the option region only for users who can edit.
                            this.PopulateOptionRegionFlowData(sec, UserAccess.CanEdit() ? this.ps : null, null, LocalizationData);
                        }
                        else
                        {
                            this.PopulateOptionRegionGridData(sec, UserAccess.CanEdit() ? this.ps : null, null, LocalizationData, this.pgs);
                        }
                    }
                    else if (IsGhosted && sec.AllowAddOptionLink) { CreateGhostedOptionRegion(ps.EmptyPopupPromptText, ps.EmptyPopupHeight); }
                    else if (sec.HasOptions)
                    {
                        if (LayoutType == DisplayLayoutType.Flow)
                        {
                            this.PopulateOptionRegionFlowData(sec, UserAccess.CanEdit() ? this.ps : null, null, LocalizationData);
                        }
                        else
                        {
                            this.PopulateOptionRegionGridData(sec, UserAccess.CanEdit() ? this.ps : null, null, LocalizationData, this.pgs);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("An error occurred in initializing data for section " + secDefn.Id + ".", ex);
            }
        }

        /// <summary>
        /// Registers each property control of the category in PropGrid and in the cache, then
        /// stores a template under cacheKey. With no option this is the category template; with an
        /// option it is a template filled from that option's property values, plus a preview
        /// template when the category has a previewable property.
        /// </summary>
        internal void CreatePropertyGridJavascript(IUserCategory cat, CategoryOption forOption = null)
        {
            var cache = PropertyGridTemplateCache.Current(UserState, cat.CompatEngine);
            string templateHtml;
            // Option-level entries are kept apart from category ones by the "V:" prefix, so option
            // client id "O7" gives "V:O7".
            var cacheKey = forOption == null ? cat.ClientId : "V:" + forOption.ClientId;

            foreach (UIPropDefn propDefn in CategoryUIDefn.PropGridPropDefn.EnumProps(cat.Id))
            {
                var propControl = PropertyFactory.CreatePropertyControl(propDefn, UserAccess);
                // Repeated calls for the same category add each property control to PropGrid only
                // once.
                if (!PropGrid.HasProperty(cat.Id, propDefn.PropId)) { PropGrid.AddProperty(propControl); }

                if (!cache.HasClientInitializedControlId(cacheKey, propControl.ClientId))
                {
                    // Only DateTime, ComboBox and Slider controls are recorded as needing
                    // client-side initialisation, once per cache key.
                    switch (propControl.ControlType)
                    {
                        case ControlType.DateTime:
                        case ControlType.ComboBox:
                        case ControlType.Slider:
                            cache.AddClientInitializedControlId(cacheKey, propControl.ClientId);
                            break;
                    }
                }

                if (!cache.HasProp(cacheKey, propControl.ClientId)) { cache.AddProp(cacheKey, propControl.ClientId); }
            }

            var locData = LocalizationData;
            if (forOption == null)
            {
                templateHtml = PropGrid.GetGridTemplateStringForCache(pgs, cat, locData);
            }
            else
            {
                // Property values keyed by client id, looked up case-insensitively, feed the
                // option template and the preview.
                var propValues = forOption.EnumProps().ToCaseInsensitiveDictionary(p => p.ClientId, p => new PropertyGridValue(p));
                // False when the option has no properties or all of them are hidden.
                var hasVisibleProps = forOption.EnumProps().Any(p => !p.Hidden);
                templateHtml = PropGrid.GetGridTemplateStringForCache(pgs, cacheKey, cat, locData, propValues, hasVisibleProps);
                if (CategoryUIDefn.HasPreviewableProperty)
                {
                    var previewHtml = PropGrid.GetGridPreviewTemplateStringForCache(forOption, pgs, cacheKey, cat, propValues, locData);
                    cache.AddPreview(cacheKey, previewHtml);
                }
            }

            // Both branches store their template under the same cacheKey they used for props and
            // previews.
            cache.AddTemplate(cacheKey, templateHtml);
        }
    }
}
