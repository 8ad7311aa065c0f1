/*
 * Builds the option area of a configurator page section as nested HTML tables inside a persistent
 * option region control. The base init adds that region to the control tree. Flow sections get
 * their options from GetOptions, optionally split by group, then reordered by a display iterator.
 * initListData then loads one user-control template per option and deals them round-robin into
 * column placeholders made by initListColumns and createCatRgnTable. Grid sections instead put one
 * generated HTML grid into the first column. Ghosted and message sections put a single literal
 * cell into the same region.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Renlerio.Common.Utility;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common;
using Renlerio.MPC.Common.Controls;
using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.Common.UI;
using Renlerio.MPC.Common.Web;

namespace Renlerio.MPC.WebComponents.Configurator.UI.Controls
{
    /// <summary>
    /// Derived sections must supply SetDataNode, and they choose among the flow, grid, ghosted and
    /// message population paths shown here.
    /// </summary>
    public abstract class CodeBehind_PageSectionBase : CodeBehind_PageSectionRootBase
    {
        /// <summary>
        /// Created in the constructor so it exists before InternalInit adds it to Controls. Every
        /// region table is built under it, either directly or inside a wrapping div. Its
        /// ColumnCount, ColumnWidth and orientation are copied from the section settings at the
        /// start of PopulateOptionRegionFlowData and drive all later column layout.
        /// </summary>
        protected OptionRegion optionRegion;

        protected CodeBehind_PageSectionBase()
        {
            optionRegion = new OptionRegion();
        }

        /// <summary>
        /// The base init runs first, then the option region is added as a child control, so content
        /// built into it later becomes part of this section's control tree.
        /// </summary>
        protected internal override void InternalInit(bool categoriesOnly, UIDefnPageSectionBase secDefn)
        {
            base.InternalInit(categoriesOnly, secDefn);
            this.Controls.Add(optionRegion);
        }

        /// <summary>
        /// Populate the option control region
        /// </summary>
        internal abstract void SetDataNode(UIDefnOptionPageSectionBase secDefn);

        /// <summary>
        /// Defaults to false, so search-box selection stays off unless a subclass overrides this to
        /// opt in.
        /// </summary>
        internal virtual bool AllowSearchBoxSelection
        {
            get { return false; }
        }

        /// <summary>
        /// Both switches must be on: the subclass must allow it, and the section settings must
        /// request it.
        /// </summary>
        internal bool UseSearchBoxSelection
        {
            get { return AllowSearchBoxSelection && this.pss.UseSearchBoxSelection; }
        }

        /// <summary>
        /// Passed to SetOptionData for every option except none-options, which get
        /// ControlIdPrefix.NoneOption instead.
        /// </summary>
        internal ControlIdPrefix OptionControlPrefix { get; set; }

        /// <summary>
        /// Wraps region tables in a div that carries the section margin as padding and, when a
        /// height is set, a fixed height. For example, padding "4px" and height 200px give
        /// style='padding:4px;height:200px' with the extra scrollable attribute. It is only used
        /// when the section is not ghosted.
        /// </summary>
        private class RegionContentWrapping : global::System.Web.UI.WebControls.WebControl
        {
            private readonly string _padding;
            private readonly Unit _height;

            internal RegionContentWrapping(string padding, Unit height)
            {
                _padding = padding;
                _height = height;
            }

            /// <summary>
            /// Each style is added to the ";"-delimited list only when its value is present. A null
            /// padding or an empty height therefore leaves that style out.
            /// </summary>
            public override void RenderBeginTag(HtmlTextWriter writer)
            {
                var styles = new DelimitedString(";");
                styles.AppendIfTrue(_padding != null, "padding:" + _padding);
                styles.AppendIfTrue(Unit.Empty != _height, "height:" + _height);

                writer.Write("<div class='xInnerMargin' style='");
                writer.Write(styles);
                writer.Write("'");

                // Written as a bare attribute after the closing quote of style, and only when a
                // height constrains the div.
                if (Unit.Empty != _height)
                {
                    writer.Write(" scrollable");
                }

                writer.Write(">");
            }

            public override void RenderEndTag(HtmlTextWriter writer)
            {
                writer.Write("</div>");
            }
        }

        /// <summary>
        /// Null until InitPropertyGridInfo runs. PopulateOptionRegionGridData dereferences it, so
        /// that init must come first.
        /// </summary>
        protected PropertyGridBuilder PropGrid
        {
            get { return _propGrid; }
        }

        private PropertyGridBuilder _propGrid;

        protected void InitPropertyGridInfo()
        {
            _propGrid = new PropertyGridBuilder();
        }

        /// <summary>
        /// The result becomes part of the .ascx file name in initListData. For example, "Radio"
        /// gives "Option_Radio". Overriding this changes which template files are looked up.
        /// </summary>
        protected virtual string GetOptionTemplateName(string optionTemplate)
        {
            return "Option_" + optionTemplate;
        }

        /// <summary>
        /// Builds one region table under rgnContainer and returns its body row for the caller to
        /// fill with cells. The table's Visible value is copied from the option region at creation
        /// time. Its ID is "rgn" or "rgn_" plus id, so callers need distinct ids to keep sibling
        /// IDs apart.
        /// </summary>
        private TableRow createCatRgnTable(Control rgnContainer, string id, string linkId, string title, int columnCount, Unit height)
        {
            Table rgnTableContainer = new Table
            {
                ID = (id == null ? "rgn" : "rgn_" + id),
                Visible = this.optionRegion.Visible
            };
            // A non-empty height becomes an inline height style. initListColumns always passes
            // Unit.Empty, so only message regions set it.
            if (!Unit.Empty.Equals(height))
            {
                rgnTableContainer.Style.Add("height", height.ToString());
            }
            // When column clipping is off, table-layout:auto lets the columns size to their
            // content.
            if (!this.pss.AllowColumnClipping)
            {
                rgnTableContainer.Style.Add("table-layout", "auto");
            }
            rgnContainer.Controls.Add(rgnTableContainer);

            TableRow rgnBodyRow;

            // A null title means no header row. An empty title still creates a header row with an
            // empty cell, which the grouping code uses as a plain separator between groups.
            if (title != null)
            {
                TableRow rgnTitleRow = new TableRow()
                {
                    ID = "hdr",
                    CssClass = "xSubHdr"
                };
                rgnTableContainer.Rows.Add(rgnTitleRow);
                TableCell rgnTitleCol = new TableCell();
                if (columnCount > 0)
                {
                    rgnTitleCol.ColumnSpan = columnCount;
                }

                // Only a non-empty title is resolved through StringCache. A span is set only for a
                // positive column count.
                if (title.Length > 0)
                {
                    rgnTitleCol.Text = StringCache.ResolveString(title);
                }
                rgnTitleRow.Cells.Add(rgnTitleCol);

                // Appends an empty anchor with id "c" plus linkId, giving client script a target
                // in the group header.
                if (linkId != null)
                {
                    rgnTitleCol.Text = rgnTitleCol.Text + "<a id='c" + linkId + "'></a>";
                }
            }

            // The body row is always added after any header row, so it is the last row of the
            // table.
            rgnBodyRow = new TableRow();
            rgnTableContainer.Rows.Add(rgnBodyRow);
            rgnTableContainer.CssClass = "xInner";
            return rgnBodyRow;
        }

        /// <summary>
        /// Cells from this overload get an explicit width. The overload below leaves width to the
        /// table layout, which initListColumns uses when clipping is allowed.
        /// </summary>
        private static TableCell addCell(TableRow row, Unit cellWidth)
        {
            TableCell cell = new TableCell
            {
                Width = cellWidth,
                CssClass = "col"
            };
            row.Cells.Add(cell);
            return cell;
        }

        private static TableCell addCell(TableRow row)
        {
            TableCell cell = new TableCell
            {
                CssClass = "col"
            };
            row.Cells.Add(cell);
            return cell;
        }

        /// <summary>
        /// Marks the section ghosted whether or not a prompt is given. With an empty prompt nothing
        /// is rendered.
        /// </summary>
        internal void CreateGhostedOptionRegion(string promptText, Unit height)
        {
            // This must be set before createMessageOptionRegionImpl runs so that the section is
            // not also flagged as a message section.
            this.IsGhosted = true;

            // Make the question/help text for the invalid selection a pull-down popup category menu
            if (!String.IsNullOrEmpty(promptText))
            {
                // The resolved prompt becomes a link whose click calls the client-side
                // expInvokeCategoryPopup with this section's id.
                string optionHtml = String.Format("<a onclick=\"return expInvokeCategoryPopup('{0}');\">{1}</a>",
                    SectionId,
                    StringCache.ResolveString(promptText));

                createMessageOptionRegionImpl(optionHtml, height);
            }
        }

        /// <summary>
        /// Null or empty messages add nothing and leave IsMessage unchanged.
        /// </summary>
        internal void CreateMessageOptionRegion(string message)
        {
            if (String.IsNullOrEmpty(message))
            {
                return;
            }

            createMessageOptionRegionImpl(StringCache.ResolveString(message), Unit.Empty);
        }

        /// <summary>
        /// Puts the given HTML into a one-column region table with no title. The HTML is added as a
        /// literal and is not encoded here.
        /// </summary>
        private void createMessageOptionRegionImpl(string message, Unit height)
        {
            if (!this.IsGhosted)
            {
                this.IsMessage = true;
            }

            TableRow subRgnContainer = createCatRgnTable(optionRegion, null, null, null, 1, height);
            TableCell col = addCell(subRgnContainer, Unit.Empty);
            col.Controls.Add(new LiteralControl(message));
        }

        /// <summary>
        /// The flow layout has three paths: search-box selection, grouped sections, and a single
        /// flat list. Each path ends in initListData, which creates one region table per call.
        /// </summary>
        internal void PopulateOptionRegionFlowData(UIDefnOptionPageSectionBase secDefn, PopupSettings ps = null, string xmlConfiguration = null, LocalizableTokenStringData locData = null)
        {
            string ctlItemTemplate = secDefn.ItemTemplate;
            CategoryPageSection cps = secDefn as CategoryPageSection;
            string catClientId = cps?.ClientId;
            Control rgnContainer;
            // The wrapping div is added only when a margin or section height exists and the
            // section is not ghosted. Otherwise tables go straight into the option region.
            if (pss.Margin != null || pss.SectionHeight != Unit.Empty)
            {
                if (!IsGhosted)
                {
                    rgnContainer = new RegionContentWrapping(pss.Margin, pss.SectionHeight);
                    this.optionRegion.Controls.Add(rgnContainer);
                }
                else
                {
                    rgnContainer = this.optionRegion;
                }
            }
            else
            {
                rgnContainer = this.optionRegion;
            }
            optionRegion.ColumnCount = pss.ColumnCount;
            this.optionRegion.ColumnWidth = pss.ColumnWidth;
            optionRegion.OptionDisplayOrientation = pss.OptionDisplayOrientation;

            // Checkboxes are used for multi-select, for any non-Classic select mode, and for
            // sections that have joined merge categories.
            bool useCheckboxes = secDefn.IsMultiSelect || CategorySelectMode.Classic != secDefn.SelectMode || (cps?.JoinedMergeCats.Count > 0);
            string ctlGroupName = secDefn.Id;

            if (this.UseSearchBoxSelection)
            {
                // When the section has no options, a single CategoryOption with id "_NOSEL" is
                // rendered so the search box still has something to render. Note that cps may be
                // null here.
                IEnumerable<UIOptionBase> options = secDefn.HasOptions
                    ? this.GetOptions(secDefn)
                    : new CategoryOption(cps, cps?.Category, "_NOSEL", this.ClientID).ToEnumerable();

                OptionDisplayIteratorBase items = OptionDisplayIteratorBase.GetOptionDisplayIterator(options, optionRegion.ColumnCount, optionRegion.OptionDisplayOrientation);
                // This path passes secDefn.IsMultiSelect rather than the wider useCheckboxes rule,
                // and uses no titles or sub-ids.
                initListData(rgnContainer, null, null, null, items, this.FilePrefix, cps, ctlItemTemplate, catClientId, secDefn.IsMultiSelect, secDefn.Id, ps, xmlConfiguration, locData);

            }
            else
            {
                // Grouping needs both groups in the definition and AllowGrouping in the settings.
                // Otherwise the flat list below is used.
                if (secDefn.HasGroups && this.pss.AllowGrouping)
                {
                    // Renders the options that match the predicate as one titled sub-region. It
                    // returns false without creating a table when no option matches, so empty
                    // groups leave no markup.
                    Func<string, string, Func<UIOptionBase, bool>, string, bool> group = (subId, linkId, groupPredicate, groupDesc) =>
                    {
                        var options = this.GetOptions(secDefn).Where(groupPredicate);
                        OptionDisplayIteratorBase items = OptionDisplayIteratorBase.GetOptionDisplayIterator(options, optionRegion.ColumnCount, optionRegion.OptionDisplayOrientation);
                        if (items.Count == 0)
                            return false;

                        this.initListData(rgnContainer, subId, linkId, groupDesc, items, this.FilePrefix, cps, ctlItemTemplate, catClientId, useCheckboxes, ctlGroupName, ps, xmlConfiguration, locData);
                        return true;
                    };

                    // Counts only the named groups that actually rendered. It supplies the
                    // two-digit sub-ids "00", "01" and so on.
                    var i = 0;
                    var byGroup = CategoryOptionHelper.ByGroup(this.GetOptions(secDefn));
                    // Options in the "_NOSEL" group come first, without a title.
                    group("00", "00", o => o.Group.AreEqual("_NOSEL"), null);

                    // Counts only named groups, leaving out the "_NOSEL" and "_NOGROUP" buckets.
                    // For example, keys {_NOSEL, A, B, _NOGROUP} give 2.
                    var groupCount = byGroup.Count - (byGroup.ContainsKey("_NOSEL") ? 1 : 0) - (byGroup.ContainsKey("_NOGROUP") ? 1 : 0);
                    // Headings appear unless the style is Hide. With exactly one named group they
                    // also need the SingShowHeading flag. For example, one group and no such flag
                    // means no headings.
                    var showGroupHeadings = pss.GroupHeadingStyle != GroupHeadingDisplayStyle.Hide &&
                                            (groupCount != 1 ||
                                             (pss.GroupHeadingStyle & GroupHeadingDisplayStyle.SingShowHeading) == GroupHeadingDisplayStyle.SingShowHeading);

                    IEnumerable<UIDefnOptionPageSectionBase.SectionGroup> groups;
                    // Consolidated publish sets keep their enumeration order. Otherwise groups are
                    // sorted by root sequence, then publish set, then their own sequence.
                    if (secDefn.HasConsolidatedPubSets)
                        groups = secDefn.EnumGroups().Where(g => g.Id != "_NOGROUP");
                    else
                        groups = secDefn.EnumGroups().Where(g => g.Id != "_NOGROUP")
                            .OrderBy(x => x.Root.SeqNo)
                            .ThenBy(x => x.PublishSetId)
                            .ThenBy(x => x.SeqNo);
                    foreach (var g in groups)
                    {
                        if (byGroup.ContainsKey(g.Id) && byGroup[g.Id] != null)
                        {
                            var groupId = g.Id;
                            // A group renders only if it has options in byGroup. Its heading is
                            // the description, or the id when the description is null, and only
                            // when headings are shown.
                            if (group(i.ToString("00"), g.ClientId, o => o.Group.AreEqual(groupId), showGroupHeadings ? (g.Description ?? g.Id) : null))
                            {
                                i++;
                            }
                        }
                    }

                    // The uncategorized heading is controlled by a separate flag pair.
                    // MultShowUncategorized applies when any named group exists, and
                    // SingShowUncategorized applies when none does.
                    showGroupHeadings = groupCount >= 1
                        ? (pss.GroupHeadingStyle & GroupHeadingDisplayStyle.MultShowUncategorized) ==
                          GroupHeadingDisplayStyle.MultShowUncategorized
                        : (pss.GroupHeadingStyle & GroupHeadingDisplayStyle.SingShowUncategorized) ==
                          GroupHeadingDisplayStyle.SingShowUncategorized;
                    // If the uncategorized heading is hidden but named groups rendered, an empty
                    // title (a separator row) is used unless the style is Hide, which gives null
                    // and no header. If the heading is shown, the settings' NoGroupHeadingText is
                    // used.
                    var groupTitle = showGroupHeadings == false && i > 0
                        ? (pss.GroupHeadingStyle != GroupHeadingDisplayStyle.Hide ? String.Empty : null)
                        : (showGroupHeadings ? pss.NoGroupHeadingText : null);

                    var ng = secDefn.EnumGroups().FirstOrDefault(g => g.Id == "_NOGROUP");
                    // Options with a null group or "_NOGROUP" come last. The link id is the real
                    // "_NOGROUP" entry's ClientId when one exists, else the counter.
                    group(i.ToString("00"), ng == null ? i.ToString("00") : ng.ClientId, o => o.Group == null || o.Group == "_NOGROUP", groupTitle);
                }
                else
                {
                    IEnumerable<UIOptionBase> options = this.GetOptions(secDefn);
                    OptionDisplayIteratorBase items = OptionDisplayIteratorBase.GetOptionDisplayIterator(options, optionRegion.ColumnCount, optionRegion.OptionDisplayOrientation);

                    initListData(rgnContainer, null, null, null, items, FilePrefix, cps, ctlItemTemplate, catClientId, useCheckboxes, ctlGroupName, ps, xmlConfiguration, locData);
                }
            }
        }

        /// <summary>
        /// Renders the whole category as one generated HTML grid in the first column of a single
        /// region table, instead of one template per option.
        /// </summary>
        internal void PopulateOptionRegionGridData(CategoryPageSection secDefn, PopupSettings ps, string xmlConfiguration, LocalizableTokenStringData locData, PropertyGridSettings pgs)
        {
            // Falls back to "Horizontal" when there are no grid settings or no orientation is
            // returned. A null CategoryId is looked up as an empty string.
            string orientation = pgs?.Layout.GetGridOrientation(secDefn.CategoryId ?? String.Empty) ?? "Horizontal";

            Unit regionHeight = secDefn.HasGroups && "Horizontal" == orientation
                ? Unit.Empty
                : pss.SectionHeight;   // Disable clipping: category groups and grid section clipping don't mix

            Control rgnContainer;
            if (pss.Margin != null || regionHeight != Unit.Empty)
            {
                if (!IsGhosted)
                {
                    rgnContainer = new RegionContentWrapping(pss.Margin, regionHeight);
                    this.optionRegion.Controls.Add(rgnContainer);
                }
                else
                {
                    rgnContainer = this.optionRegion;
                }
            }
            else
            {
                rgnContainer = this.optionRegion;
            }

            // No title or sub-id is given, so the table gets ID "rgn" and no header row.
            var cols = initListColumns(rgnContainer, null, null, null);

            CategoryPaging paging = secDefn.DisplaySettings.Paging;
            // With paging enabled, GetOptions already returns one page, and Take caps the result
            // at the page size again. Every option is cast to CategoryOption, so any other option
            // type would make enumeration throw.
            var options = paging != null && paging.Enabled
                ? GetOptions(secDefn).Cast<CategoryOption>().Take(paging.EffectivePageSize)
                : GetOptions(secDefn).Cast<CategoryOption>();

            // The container is the TableCell that holds the first column placeholder.
            var settings = new PropGridRenderSettings()
            {
                CatSection = secDefn,
                CatSectionSettings = pss,
                UserAccess = UserAccess,
                Container = (TableCell)cols[0].Parent
            };
            string html = PropGrid.GetGridLayoutTable(pgs, secDefn.Category, LocalizationData, options, settings);

            var gridLiteral = new LiteralControl(html);
            cols[0].Controls.Add(gridLiteral);
        }

        /// <summary>
        /// Returns the options to render. When paging is enabled it uses the visible options of the
        /// current page only. Otherwise it uses all options of the definition.
        /// </summary>
        protected virtual IEnumerable<UIOptionBase> GetOptions(UIDefnOptionPageSectionBase secDefn)
        {
            var catSection = secDefn as CategoryPageSection;
            var paging = catSection?.DisplaySettings.Paging;
            // Paging only applies to CategoryPageSection definitions, since for other types
            // catSection and paging are null.
            if (paging != null && paging.Enabled)
            {
                var options = catSection.EnumVisibleOptions();
                // The "_NOSEL" option is dropped only for single-select sections whose cs settings
                // turn the none option off. A null cs keeps it.
                if (catSection != null && cs != null && !catSection.IsMultiSelect && !cs.ShowNoneOption)
                {
                    options = options.Where(x => x.Id != "_NOSEL");
                }
                // Filtering happens before paging, so pages are counted without the none option.
                // For example, page index 2 with page size 10 yields items 20 to 29.
                return options
                    .Skip(catSection.CurrentPageIndex * paging.EffectivePageSize)
                    .Take(paging.EffectivePageSize);
            }
            else
            {
                var options = secDefn.EnumOptions();
                if (catSection != null && cs != null && !catSection.IsMultiSelect && !cs.ShowNoneOption)
                {
                    options = options.Where(x => x.Id != "_NOSEL");
                }
                return options;
            }
        }

        /// <summary>
        /// Creates a region table for one option list, loads a template control per option and
        /// places it round-robin across the column placeholders. It also adds Classic-mode popup
        /// entries at the start or end when the popup settings ask for them.
        /// </summary>
        private void initListData(Control rgnContainer, string subId, string linkId, string title, OptionDisplayIteratorBase optIter, string filePrefix, CategoryPageSection catPageSection, string defaultOptionTemplate, string categoryId, bool isMultiSelect, string optionGroupName, PopupSettings ps, string xmlConfiguration, LocalizableTokenStringData locData)
        {
            PlaceHolder[] cols = initListColumns(rgnContainer, subId, linkId, title);

            int currCol;

            // A popup at the beginning occupies column 0, so the first option then lands in column
            // 1.
            if (CategorySelectMode.Classic == SelectMode && null != ps && ps.ShowOptionAtPosition(WebPopupOptionPosition.Beginning))
            {
                currCol = 0;
                cols[currCol].Controls.Add(new PopupOption(ps, SectionId, locData));
            }
            else
            {
                // Starting at -1 makes the first pre-increment place the first option in column 0.
                currCol = -1;
            }

            // The section-level template is "{base virtual path}/{filePrefix}{option template
            // name}.ascx", with a "_None" variant below. A category-specific OptionTemplate wins
            // over the passed default.
            string templateName = String.Format("{0}/{1}{2}.ascx",
                WebPath.GetPath(Renlerio.MPC.Common.Integration.WebPathEntry.BaseConfigurator, WebPathType.Virtual),
                filePrefix,
                GetOptionTemplateName(catPageSection?.Category?.OptionTemplate ?? defaultOptionTemplate));

            string unspecTemplateName = String.Format("{0}/{1}{2}_None.ascx",
                WebPath.GetPath(Renlerio.MPC.Common.Integration.WebPathEntry.BaseConfigurator, WebPathType.Virtual),
                filePrefix,
                GetOptionTemplateName(catPageSection?.Category?.OptionTemplate ?? defaultOptionTemplate));

            HttpRequest r = HttpContext.Current.Request;

            // If the section template file is missing, only a fallback control is added and the
            // method returns, so no options and no end popup are rendered.
            if (!File.Exists(r.MapPath(templateName)))
            {
                cols[0].Controls.Add(LoadControl(typeof(FallbackOptionControl), null));
                Renlerio.Common.Utility.Log.WriteError(
                    $"The option template \"{templateName}\" cannot be found or is inaccessible; the missing option template will be displayed instead.");
                return;
            }

            // Without a separate none-template file, none-options reuse the main template.
            if (!File.Exists(r.MapPath(unspecTemplateName)))
            {
                unspecTemplateName = templateName;
            }

            // Iterate through the options and populate the option customer control list
            foreach (var opt in optIter.EnumOptions())
            {
                string thisOptionTemplateName = templateName;
                string thisUnspecTemplateName = unspecTemplateName;
                // Category options may name their own template. A missing file falls back to the
                // section templates, logging only for the main template.
                if (opt is CategoryOption categoryOption)
                {
                    // Determine which custom option template should be used
                    thisOptionTemplateName = String.Format("{0}/{1}{2}.ascx",
                        WebPath.GetPath(Renlerio.MPC.Common.Integration.WebPathEntry.BaseConfigurator, WebPathType.Virtual),
                        filePrefix,
                        GetOptionTemplateName(categoryOption.Category?.OptionTemplate ?? defaultOptionTemplate));

                    if (!File.Exists(r.MapPath(thisOptionTemplateName)))
                    {
                        thisOptionTemplateName = templateName;
                        Renlerio.Common.Utility.Log.WriteError(
                            $"The option template \"{thisOptionTemplateName}\" cannot be found or is inaccessible; the default option template will be displayed instead.");
                    }

                    thisUnspecTemplateName = String.Format("{0}/{1}{2}_None.ascx",
                        WebPath.GetPath(Renlerio.MPC.Common.Integration.WebPathEntry.BaseConfigurator, WebPathType.Virtual),
                        filePrefix,
                        GetOptionTemplateName(categoryOption.Category?.OptionTemplate ?? defaultOptionTemplate));

                    if (!File.Exists(r.MapPath(thisUnspecTemplateName)))
                    {
                        thisUnspecTemplateName = unspecTemplateName;
                    }
                }

                // Instantiate the category option user control
                if ((++currCol) == optionRegion.ColumnCount)
                {
                    // Wraps back to column 0 once the last column is passed. For example, with 3
                    // columns the options go to columns 0, 1, 2, 0, 1 and so on.
                    currCol = 0;
                }

                // None-options use the "_None" template and get the NoneOption prefix instead of
                // OptionControlPrefix.
                CodeBehind_OptionRootBase controlRoot = null;   // For proper error reporting - we loaded it so we're responsible for capturing errors
                // None-options use the "_None" template and get the NoneOption prefix
                // instead of OptionControlPrefix.
                string thisTemplateName = opt.IsNoneOption
                    ? thisUnspecTemplateName
                    : thisOptionTemplateName;
                try
                {
                    // A load, cast or SetOptionData failure is caught below. That option is then
                    // shown as a fallback control in the same column and the exception is logged.
                    controlRoot = (CodeBehind_OptionRootBase)LoadControl(thisTemplateName);
                    cols[currCol].Controls.Add(controlRoot);

                    controlRoot.SetOptionData(opt,
                        UserAccess,
                        opt.IsNoneOption ? ControlIdPrefix.NoneOption : OptionControlPrefix,
                        isMultiSelect,
                        optionGroupName,
                        locData,
                        this.opt);
                }
                catch (Exception ex)
                {
                    // controlRoot is still null when loading or the cast failed, so the type
                    // checks below skip that option. If only SetOptionData failed, the loaded
                    // control stays in the column next to the fallback.
                    FallbackOptionControl fallbackOptionControl = (FallbackOptionControl)LoadControl(typeof(FallbackOptionControl), null);
                    fallbackOptionControl.DisplayText = "Unable to display option template; error in template";
                    cols[currCol].Controls.Add(fallbackOptionControl);

                    Log.WriteException(ex, "An error occurred loading the option template '" + thisTemplateName + "'.");
                }

                // Option controls receive the section id for property grid info, whether or not
                // SetOptionData succeeded.
                if (controlRoot is CodeBehind_Option option)
                {
                    option.SetPropertyGridInfo(SectionId);
                }

                // Line item controls require the option to be a LineItemOption whose Id parses as
                // an integer.
                if (controlRoot is CodeBehind_LineItemOption lio)
                {
                    // Set the line item ID
                    var lineItemOption = (LineItemOption)opt;
                    // This parse is outside the try block, so a non-numeric Id throws out of
                    // initListData.
                    lio.LineItemId = Int32.Parse(lineItemOption.Id);
                    lio.ConfigurationXml = xmlConfiguration;
                }
            }

            // Add pull-down
            if (CategorySelectMode.Classic == SelectMode && null != ps && ps.ShowOptionAtPosition(WebPopupOptionPosition.End))
            {
                // The end popup takes the next round-robin column after the last option.
                if (++currCol == optionRegion.ColumnCount)
                {
                    currCol = 0;
                }
                cols[currCol].Controls.Add(new PopupOption(ps, SectionId, locData));
            }
        }

        /// <summary>
        /// Creates the region table and one cell per configured column, and returns the
        /// placeholders that receive the option controls. Array index n is the n-th cell in the
        /// body row.
        /// </summary>
        private PlaceHolder[] initListColumns(Control rgnContainer, string subId, string linkId, string title)
        {
            PlaceHolder[] cols = new PlaceHolder[optionRegion.ColumnCount];

            TableRow rgnBodyRow = createCatRgnTable(rgnContainer, subId, linkId, title, optionRegion.ColumnCount, Unit.Empty);
            int colCount = optionRegion.ColumnCount;

            Unit checkColWidth;
            // With clipping allowed, cells get no width and the table layout decides.
            if (pss.AllowColumnClipping)
            {
                for (int colN = 0; colN < colCount; colN++)
                {
                    TableCell col = addCell(rgnBodyRow);
                    PlaceHolder ph = new PlaceHolder();
                    col.Controls.Add(ph);
                    rgnBodyRow.Cells.Add(col);
                    cols[colN] = ph;
                }
            }
            else
            {
                // Without an explicit width, columns share 100% equally, truncated to whole
                // percent. For example, 3 columns give 33% each.
                Unit colWidth = optionRegion.ColumnWidth.IsEmpty
                    ? Unit.Percentage(Math.Truncate(100d / colCount))
                    : optionRegion.ColumnWidth;
                for (int colN = 0; colN < colCount; colN++)
                {
                    checkColWidth = colWidth;
                    TableCell col = addCell(rgnBodyRow, checkColWidth);
                    PlaceHolder ph = new PlaceHolder();
                    col.Controls.Add(ph);
                    rgnBodyRow.Cells.Add(col);
                    cols[colN] = ph;
                }

                // Only percentage widths are balanced. Any truncation remainder above 0.1% goes to
                // the last cell. For example, 3 x 33% leaves 1%, so the last cell becomes 34%.
                if (UnitType.Percentage == colWidth.Type)
                {
                    var useWidth = colCount * colWidth.Value;
                    var extra = 100 - useWidth;
                    if (extra > .1)
                    {
                        rgnBodyRow.Cells[rgnBodyRow.Cells.Count - 1].Width = Unit.Percentage(colWidth.Value + Math.Truncate(extra));
                    }
                }
            }

            return cols;
        }

        /// <summary>
        /// Takes a snapshot of the options and decides the order in which they are dealt to
        /// columns. Because initListData assigns columns round-robin, this order determines whether
        /// options read across or down.
        /// </summary>
        private abstract class OptionDisplayIteratorBase
        {
            /// <summary>
            /// A vertical order is used only for DownThenAcross with more than one column. Every
            /// other case uses plain list order.
            /// </summary>
            public static OptionDisplayIteratorBase GetOptionDisplayIterator(IEnumerable<UIOptionBase> options, int columnCount, OptionDisplayOrientation orientation)
            {
                return orientation == OptionDisplayOrientation.DownThenAcross && columnCount > 1 ? new OptionDisplayIteratorVert(options, columnCount) : new OptionDisplayIteratorHorz(options) as OptionDisplayIteratorBase;
            }
            /// <summary>
            /// Materialized once, so Count and enumeration agree even when the source is a lazy
            /// LINQ query.
            /// </summary>
            protected readonly List<UIOptionBase> Options;

            protected OptionDisplayIteratorBase(IEnumerable<UIOptionBase> options)
            {
                Options = options.ToList();
            }

            public virtual IEnumerable<UIOptionBase> EnumOptions()
            {
                return Options;
            }

            public int Count
            {
                get
                {
                    return Options.Count;
                }
            }
        }

        /// <summary>
        /// Yields the options in list order, which round-robin placement turns into rows read left
        /// to right.
        /// </summary>
        private sealed class OptionDisplayIteratorHorz : OptionDisplayIteratorBase
        {
            internal OptionDisplayIteratorHorz(IEnumerable<UIOptionBase> options) : base(options)
            {
            }
        }

        /// <summary>
        /// Reorders options so that round-robin placement fills each column top to bottom before
        /// moving on to the next.
        /// </summary>
        private sealed class OptionDisplayIteratorVert : OptionDisplayIteratorBase
        {
            private readonly int _colCount;

            internal OptionDisplayIteratorVert(IEnumerable<UIOptionBase> options, int colCount)
                : base(options)
            {
                _colCount = colCount;
            }

            /// <summary>
            /// Row r yields the option at the top of each column's run in turn. For example, 7
            /// options in 3 columns give steps [3, 2, 2] and the order 0, 3, 5, 1, 4, 6, 2. Dealt
            /// round-robin, this puts 0–2 in column 0, 3–4 in column 1 and 5–6 in column 2.
            /// </summary>
            public override IEnumerable<UIOptionBase> EnumOptions()
            {
                int optionCount = Count;
                // Only the first partialRow columns get an extra row, so earlier columns are never
                // shorter than later ones.
                int fullNumberOfRows = optionCount / _colCount;
                int partialRow = optionCount % _colCount;
                int rowCnt = fullNumberOfRows + ((partialRow > 0) ? 1 : 0);

                // colStep[c] is the number of options in column c, which is the index jump from
                // column c's item to the next column's item in the same row.
                int[] colStep = new int[_colCount];
                for (int c = 0; c < _colCount; c++)
                {
                    // Where partialRow extends into the current column then we will have one more
                    // row of options for that column
                    colStep[c] = ((partialRow > c) ? rowCnt : fullNumberOfRows);
                }

                // Keeps track of the number of items rendered to the region
                // (for conditionally including the pull-down in the last column)
                int itemCount = 0;

                // itemCount stops the last, partial row once every option has been yielded.
                // Without it that row would go on into later columns' items.
                for (int r = 0; r < rowCnt; r++)
                {
                    int c = 0;
                    // The steps of one row add up to optionCount at most, so the index moves past
                    // the end before c can run past the last column.
                    for (int i = r; ((i < optionCount) && (itemCount < optionCount)); i += colStep[c++])
                    {
                        yield return Options[i];
                        itemCount++;
                    }
                }
            }
        }
    }
}
