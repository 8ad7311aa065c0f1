/*
 * Emits the HTML for a vertically oriented property grid, with options as columns and properties
 * as rows, all written through one shared JavascriptStringWriter. ParseColumnPosition turns an
 * "index:positioning" setting into a nullable column index and positioning. VertGrid copies its
 * state from a GridLayoutWriter, and RenderShell drives the output in a fixed order: beginGrid
 * opens the outer table, options are grouped and then cut into chunks, each chunk becomes a nested
 * table from renderTableHead and renderProperties, and endGrid closes the outer table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Renlerio.Common;
using Renlerio.Common.Configuration;
using Renlerio.Common.Web;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.UI;
using Renlerio.MPC.Common.Web;

namespace Renlerio.MPC.WebComponents.Configurator.UI.Controls {
    public sealed partial class PropertyGridBuilder {
        internal sealed partial class GridLayoutWriter : LayoutWriterBase {
            /// <summary>
            /// Splits the value on ':' and reads the second token as a case-insensitive positioning
            /// and the first as the index. A null value leaves both outputs null. For example
            /// "2:Inherit" gives 2 and Inherit, "x:Inherit" gives a null index and Inherit, and
            /// "-1:Inherit" gives -1 with the positioning cleared to null.
            /// </summary>
            public static void ParseColumnPosition(string value, out int? index, out FieldColumnPositioning? positioning) {
                index = null; positioning = null;
                string[] tokens = value?.Split(':'); if (tokens == null || tokens.Length == 0) { return; }
                if (tokens.Length >= 2 && Enum.TryParse(tokens[1], true, out FieldColumnPositioning posit)) {
                    positioning = posit;
                }
                // A non-numeric index still yields column 0 when a positioning other than Inherit
                // was parsed. With no positioning, or with Inherit, the index stays null.
                if (!int.TryParse(tokens[0], out int ind)) { if (positioning != null && positioning != FieldColumnPositioning.Inherit) { index = 0; } return; }
                // -1 is the lower bound passed to ToRange, and it is the one negative index the
                // next line tests for.
                index = ind.ToRange(-1, int.MaxValue);
                if (index == -1) { positioning = null; return; }
            }
            private partial class VertGrid {
                private readonly JavascriptStringWriter _jsw;
                private readonly string _gridId, _catId;
                private readonly IUserCategory _cat;
                private readonly LocalizableTokenStringData _locData;
                private readonly MasterPropertySet _masterProperties;
                /// <summary>
                /// _gridId feeds element ids and tooltip cache keys, and _catId is used to look up
                /// property styles.
                /// </summary>
                internal VertGrid(GridLayoutWriter writer) {
                    _jsw = writer.Jsw; _gridId = writer.GridId;
                    _catId = writer.Category.Id; _cat = writer.Category;
                    _masterProperties = writer._masterProperties; _locData = writer.LocData;
                }
                /// <summary>
                /// propsToRender fixes the row order for every chunk. Ids beginning with "$" are
                /// built-in option fields, and hasUserProps becomes true once any id lacks that
                /// prefix. It later decides whether selected options are added to the template
                /// cache.
                /// </summary>
                public void RenderShell(IEnumerable<CategoryOption> options, PropGridPropertySet props, List<string> propsToRender, PropGridRenderSettings settings, GridPropertyStyleCollection propStyles, GridLayoutPropertyStyle gridStyle) {
                    PageSectionSettings catSettings = settings.CatSectionSettings;
                    bool hasUserProps = propsToRender.Any(p => !p.StartsWith("$"));
                    var uiDefn = settings.CatSection.UIDefn;
                    // Writes the none option as a full-width row with a selector and a label
                    // rather than as a column. The row counts as grayed when the option is locked,
                    // or disabled without an error. Only a grayed row gets hideincompat, while
                    // excl and allow follow the option's flags directly.
                    void fnRenderNoneOption(CategoryOption option) {
                        _jsw.Write("<tr class='xGridNone' id='"); _jsw.Write(option.ClientId); _jsw.Write("'");
                        bool grayOption = option.Locked || (option.Disabled && !option.Error);
                        if (option.Disabled) { _jsw.Write(" excl"); } if (option.AllowIncompat) { _jsw.Write(" allow"); } if (grayOption && option.HideIncompat) { _jsw.Write(" hideincompat"); }
                        _jsw.Write("><td class=xSys>");
                        renderSelector(option, gridStyle, settings, uiDefn.UserAccess.CanEdit());
                        _jsw.Write("<label for='~" + option.ClientId + "' style='cursor: pointer;'>");
                        _jsw.Write(string.IsNullOrEmpty(gridStyle.NoneLabel) ? StringCache.GetStrings(null, null)["NONE_OPTION"] : StringCache.ResolveString(gridStyle.NoneLabel, null));
                        _jsw.Write("</label>");
                        _jsw.Write("</td></tr>");
                    }
                    // Cuts the options into rows of OptionsAcross, each a nested table with its
                    // own column group, header and property rows. A leading none option is taken
                    // out first, and chunking starts at 1. For example, 7 options with
                    // OptionsAcross 3 give chunks at 0, 3 and 6 of sizes 3, 3 and 1. The empty
                    // chunk at 9 ends the loop. With an OptionsAcross of 0 the first chunk is
                    // already empty.
                    void fnRender(List<CategoryOption> optionsToRender) {
                        int optIndex = 0;
                        if (optionsToRender.FirstOrDefault() is CategoryOption fo && fo.IsNoneOption) { fnRenderNoneOption(fo); optIndex = 1; }
                        for (; ; optIndex += gridStyle.OptionsAcross) {
                            var optionsForRow = optionsToRender.Skip(optIndex).Take(gridStyle.OptionsAcross).ToList(); if (optionsForRow.Count == 0) { break; }
                            _jsw.Write("<tr hasInnerContent><td><table class=xCatGridInner>");
                            // Only a chunk starting at index 0 counts as first, and later ones get
                            // the xWrapped header class. When a none option was taken out, the
                            // first chunk starts at 1 and is marked wrapped as well.
                            var notLimitingRow = optIndex == 0;
                            renderTableHead(optionsForRow, gridStyle, settings, uiDefn.Browser, notLimitingRow, hasUserProps, uiDefn.UserAccess.CanEdit());
                            renderProperties(optionsForRow, propsToRender, props, propStyles, gridStyle, settings);
                            _jsw.Write("</table></td></tr>");
                        }
                    }
                    // A null or empty list writes nothing and returns false. A null title writes
                    // the options without a heading row.
                    bool fnRenderSubCategory(List<CategoryOption> subCatOptions, string subCatTitle) {
                        if (subCatOptions == null || subCatOptions.Count == 0) { return false; }
                        if (subCatTitle != null) {
                            _jsw.Write("<tr><td class=xSubCat");
                            if (gridStyle.HasSubCategoryHeaderStyle()) { _jsw.Write(" " + gridStyle.GetSubCategoryHeaderStyle().Write()); }
                            _jsw.Write(">"); _jsw.Write(subCatTitle); _jsw.Write("</td></tr>");
                        }
                        fnRender(subCatOptions);
                        return true;
                    }
                    beginGrid(gridStyle, settings, uiDefn.Browser);
                    if (catSettings.AllowGrouping && settings.CatSection.HasGroups) {
                        // ByGroup keys the options by group id, with "_NOSEL" and "_NOGROUP" as
                        // special keys. Only the first _NOSEL option is rendered, as the none row
                        // ahead of every group.
                        var groupedOptions = CategoryOptionHelper.ByGroup(options);
                        if (groupedOptions.TryGetValue("_NOSEL", out var noNoneSel) && noNoneSel != null && noNoneSel.Count > 0) {
                            fnRenderNoneOption(noNoneSel[0]);
                        }
                        // Counts the real groups by leaving out both special keys. For example,
                        // keys {_NOSEL, A, _NOGROUP} give 1. Headings then show only if the
                        // SingShowHeading flag is set. With 0 or 2+ groups, headings show whenever
                        // the style is not None.
                        var groupCount = groupedOptions.Count - (groupedOptions.ContainsKey("_NOSEL") ? 1 : 0) - (groupedOptions.ContainsKey("_NOGROUP") ? 1 : 0);
                        var showGroupHeadings = catSettings.GroupHeadingStyle != GroupHeadingDisplayStyle.None
                            && (groupCount != 1 || (catSettings.GroupHeadingStyle & GroupHeadingDisplayStyle.SingShowHeading) == GroupHeadingDisplayStyle.SingShowHeading);
                        // Groups are written in the section's EnumGroups order, not in dictionary
                        // order. A group without options is skipped by fnRenderSubCategory.
                        foreach (var section in settings.CatSection.EnumGroups()) {
                            groupedOptions.TryGetValue(section.Id, out var grpOptions);
                            fnRenderSubCategory(grpOptions, showGroupHeadings ? section.Description : null);
                        }
                        // Ungrouped options come last, under NoGroupHeadingText. That heading is
                        // controlled by MultShowUncategorized when at least one real group exists,
                        // and by SingShowUncategorized when none does.
                        var showUncategorizedHeading = groupCount >= 1
                            ? (catSettings.GroupHeadingStyle & GroupHeadingDisplayStyle.MultShowUncategorized) == GroupHeadingDisplayStyle.MultShowUncategorized
                            : (catSettings.GroupHeadingStyle & GroupHeadingDisplayStyle.SingShowUncategorized) == GroupHeadingDisplayStyle.SingShowUncategorized;
                        var heading = showUncategorizedHeading ? catSettings.NoGroupHeadingText : null;
                        groupedOptions.TryGetValue("_NOGROUP", out var noGrpOptions);
                        fnRenderSubCategory(noGrpOptions, heading);
                    } else { fnRender(options.ToList()); }
                    endGrid();
                }
                /// <summary>
                /// Opens the scrolling div and the outer table. Padding is written only when the
                /// margin's All value is not 0. The grid id appears twice, as id G&lt;gridId&gt;
                /// and as catId. The thead holds at most one caption row, and endGrid must later
                /// close both the table and the div.
                /// </summary>
                private void beginGrid(GridLayoutPropertyStyle gridStyle, PropGridRenderSettings settings, BrowserType browser) {
                    _jsw.Write("<div style='overflow:auto");
                    var pad = gridStyle.GetGridMargin(); if (pad.All != 0) { _jsw.Write($";padding:{pad.Top}px {pad.Right}px {pad.Bottom}px {pad.Left}px"); }
                    _jsw.Write("'>");
                    _jsw.Write("<table id=G"); _jsw.Write(_gridId);
                    _jsw.Write(" catId="); _jsw.Write(_gridId);
                    _jsw.Write(" class='"); _jsw.Write(gridStyle.GetClasses()); _jsw.Write("' orientation='vertical'");
                    // canHide lists, comma-separated, the id of every property whose display state
                    // has a formula. The attribute is omitted when the list is empty.
                    if (gridStyle.AllowPropertiesToHide) {
                        var propsToHide = settings.CatSection.PropGridPropDefn.EnumAllProps().Where(p => p.HasPropDisplayStateFormula).Select(p => p.PropId).ToArray();
                        if (propsToHide.Length > 0) {
                            _jsw.Write(" canHide='"); _jsw.Write(string.Join(",", propsToHide)); _jsw.Write("'");
                        }
                    }
                    _jsw.Write(gridStyle.IsBanded ? " banded=true" : " banded=false");
                    _jsw.Write(" "); _jsw.Write(gridStyle.GetGridStyle().Write());
                    _jsw.Write(">");
                    _jsw.Write("<thead>");
                    // The caption row needs AllowGridHeader plus one of these:
                    // ForceShowGridHeader, header text, or a header style for the browser. Without
                    // header text, the row shows the $catdesc localization callback.
                    var showTableHeader = gridStyle.AllowGridHeader && (gridStyle.ForceShowGridHeader || (gridStyle.HasHeaderText || gridStyle.HasTableHeaderStyle(browser)));
                    if (showTableHeader) {
                        _jsw.Write("<tr><th class=xTableHdr");
                        if (gridStyle.HasTableHeaderStyle(browser)) { _jsw.Write(" "); _jsw.Write(gridStyle.GetTableHeaderStyle().Write()); }
                        _jsw.Write(">"); _jsw.Write(gridStyle.HasHeaderText ? gridStyle.GetHeaderText(_locData) : _locData.Callback("$catdesc", null)); _jsw.Write("</th>");
                        _jsw.Write("</tr>");
                    }
                    _jsw.Write("</thead>");
                }
                private void endGrid() {
                    _jsw.Write("</table>");
                    _jsw.Write("</div>");
                }
                /// <summary>
                /// Declares exactly OptionsAcross option columns, with bare col elements for empty
                /// slots, so a short last chunk keeps the same column layout. The header row is
                /// likewise padded with xFiller cells. Each header holds the option's selector,
                /// then a title built from the IncludeWithSelector setting, or from $OptionID when
                /// that setting is absent.
                /// </summary>
                private void renderTableHead(List<CategoryOption> options, GridLayoutPropertyStyle gridStyle, PropGridRenderSettings settings, BrowserType browser, bool firstSubset, bool hasUserProps, bool isEditable) {
                    _jsw.Write("<colgroup>");
                    if (gridStyle.ShowPropertyHeaders) { _jsw.Write("<col>"); }
                    var optionColStyle = gridStyle.HasOptionWidthForCol(browser) ? gridStyle.GetOptionWidthForCol(browser) : null;
                    for (var r = 0; r < gridStyle.OptionsAcross; r++) {
                        var option = r < options.Count ? options[r] : null;
                        if (option == null) { _jsw.Write("<col>"); continue; }
                        _jsw.Write("<col id='"); _jsw.Write(option.ClientId); _jsw.Write("'");
                        if (optionColStyle != null) { _jsw.Write(" style='" + optionColStyle + "'"); }
                        if (option.Selected) { _jsw.Write(" selected"); }
                        if (option.PageSection.IsConfigurable && !option.IsNoneOption) { _jsw.Write(" isconfigurable"); }
                        _jsw.Write(">");
                    }
                    _jsw.Write("</colgroup>");
                    _jsw.Write("<thead>");
                    _jsw.Write("<tr"); if (!firstSubset) { _jsw.Write(" class=xWrapped"); } _jsw.Write(">");
                    var optionHdrStyle = gridStyle.HasOptionHeaderStyle(browser) ? gridStyle.GetOptionHeaderStyle(browser) : null;
                    if (gridStyle.ShowPropertyHeaders) { _jsw.Write("<th width="); _jsw.Write(gridStyle.GetSetting("PropertyHeaderWidth")); _jsw.Write("/>"); }
                    for (var x = 0; x < options.Count; x++) {
                        var option = options[x];
                        // Selected options are added to the template cache for their user state
                        // and engine, but only when user properties are present.
                        if (hasUserProps && option.Selected) { PropertyGridTemplateCache.Current(option.UIDefn.UserState, option.UIDefn.Engine).AddSelectedOption(option); }
                        var title = getPropertyValue(option, gridStyle.GetSetting("IncludeWithSelector") ?? "$OptionID", null, isEditable);
                        _jsw.Write("<th id=col"); _jsw.Write(option.ClientId);
                        if (option.Disabled) {
                            _jsw.Write(" excl"); if (option.AllowIncompat) { _jsw.Write(" allow"); } if (option.HideIncompat) { _jsw.Write(" hideincompat"); }
                        }
                        // The cache key, "tgvo" plus the grid id, is the same for every option
                        // header in this grid. When a tooltip is returned, the plain title
                        // attribute below is not written.
                        if (TooltipHelper.TryCache(() => "tgvo" + _gridId, gridStyle.Tooltip, CustomTooltipSupport.None, CustomTooltipEncoding.Base64, out var tooltip)) {
                            _jsw.Write($" onmousemove='tip.show(event, \"{tooltip}\");' onmouseout='tip.hide();'");
                        }
                        if (!gridStyle.ShowSelectors) { _jsw.Write(" noSel"); }
                        if (optionHdrStyle != null) { _jsw.Write(" style='"); _jsw.Write(optionHdrStyle); _jsw.Write("'"); }
                        if (!string.IsNullOrEmpty(title) && tooltip == null) { _jsw.Write(" title='"); _jsw.Write(title.Replace("'", "&apos;")); _jsw.Write("'"); }
                        // last is written only for an option that fills the final slot of a full
                        // row. With OptionsAcross 3, the third option of a 3-option chunk gets it,
                        // but no option in a 2-option chunk does.
                        if (x == options.Count - 1 && x == gridStyle.OptionsAcross - 1) { _jsw.Write(" last"); }
                        _jsw.Write(">");
                        renderSelector(option, gridStyle, settings, isEditable);
                        if (!string.IsNullOrEmpty(title)) { _jsw.Write(title); }
                        _jsw.Write("</th>");
                    }
                    for (var x = options.Count; x < gridStyle.OptionsAcross; x++) { _jsw.Write("<th class=xFiller />"); }
                    _jsw.Write("</tr>");
                    _jsw.Write("</thead>");
                }
                /// <summary>
                /// Writes one row per property: the template cells, an optional caption cell, then
                /// one cell per option. A property whose caption lookup fails gets no row at all.
                /// "$" ids give built-in cells from getPropertyValue, and the other ids give
                /// control cells filled from the option's own values.
                /// </summary>
                private void renderProperties(List<CategoryOption> optionsToRender, List<string> propsToRender, PropGridPropertySet props, GridPropertyStyleCollection propStyles, GridLayoutPropertyStyle gridStyle, PropGridRenderSettings settings) {
                    var strCache = StringCache.GetStrings(null, null);
                    bool isEditable = settings.CatSection.UIDefn.UserAccess.CanEdit();
                    bool debugIds = Renlerio.Common.Configuration.Settings.ExpSettings.Site.CPQ.DebugIds.HasFlag(Renlerio.Common.Configuration.Settings.DebugIdInclusion.Property);
                    for (int y = 0; y < propsToRender.Count; y++) {
                        var pd = propsToRender[y]; props.TryPeek(pd, out var prop); var propStyle = propStyles[_catId, pd]; string cap;
                        if (!tryGetPropertyCaption(pd, prop, propStyle, strCache, out cap)) { continue; }
                        _jsw.Write("<tr");
                        if (!string.IsNullOrEmpty(pd) && debugIds) { _jsw.Write(" propid='" + pd + "'"); }
                        _jsw.Write(">");
                        renderPropertyTemplateCell(pd, props, propStyles);
                        //draw property caption
                        if (gridStyle.ShowPropertyHeaders) { renderPropertyHeaderCell(cap, y == propsToRender.Count - 1); }
                        foreach (var option in optionsToRender) {
                            // The property is looked up first for the option's own category and
                            // then in the general set, and the result replaces prop. If neither
                            // has it and the id is not a "$" id, no cell is written for this
                            // option.
                            if (props.TryPeek(option.CategoryId, pd, out prop) || props.TryPeek(pd, out prop) || pd.StartsWith("$")) {
                                if (pd.StartsWith("$")) {
                                    _jsw.Write("<td class=");
                                    // The one-letter token gives each built-in field its own
                                    // tooltip cache key. Price and link cells leave the token
                                    // empty, so their key is "tgv" plus the grid id.
                                    string tooltipKeyToken = string.Empty;
                                    switch (pd) {
                                    case "$OptionID": { tooltipKeyToken = "i"; _jsw.Write("xSys"); } break;
                                    case "$OptionDesc": { tooltipKeyToken = "d"; _jsw.Write("xSys"); } break;
                                    case "$OptionLongDesc": { tooltipKeyToken = "l"; _jsw.Write("xSys"); } break;
                                    case "$OptionImage": { tooltipKeyToken = "m"; _jsw.Write("xSys"); } break;
                                    case "$OptionPrice": { _jsw.Write("xSys"); } break;
                                    case "$OptionInfoLink":
                                    case "$CloneOptionLink":
                                    case "$NewOptionLink": { _jsw.Write("xBtn"); } break;
                                    case "$ChildConfigControls": _jsw.Write("xCCfgOpt"); break;
                                    }
                                    if (propStyle.HasVertCellStyle(ControlType.None) || gridStyle.IsBanded) { _jsw.Write(" style='" + propStyle.GetVertCellStyle(ControlType.None, true) + gridStyle.GetBandedVertCellStyle() + "'"); }
                                    if (propStyle.DoesSelect(pd)) { _jsw.Write(" onclick='selOpt(event);'"); }
                                    if (option.Disabled) { _jsw.Write(" excl"); if (option.HideIncompat) { _jsw.Write($" hideincompat"); } }
                                    if (TooltipHelper.TryCache(() => "tgv" + tooltipKeyToken + _gridId, propStyle.Tooltip, CustomTooltipSupport.None, CustomTooltipEncoding.Base64, out var propTooltip)) {
                                        _jsw.Write($" onmousemove='tip.show(event, \"{propTooltip}\");' onmouseout='tip.hide();'");
                                    }
                                    _jsw.Write(">");
                                    _jsw.Write(getPropertyValue(option, pd, propStyle, isEditable));
                                    _jsw.Write("</td>");
                                } else {
                                    // A selected option supplies its own value for this property
                                    // id. Otherwise, when the section has any previewable
                                    // property, the option's previewable value is used, so
                                    // unselected columns can still show a preview.
                                    PropertyGridValue propVal = null;
                                    if (option.Selected) {
                                        var oprop = option.EnumProps().FirstOrDefault(x => x.PropertyId.AreEqual(prop.PropId));
                                        if (oprop != null) { propVal = new PropertyGridValue(oprop); }
                                    }
                                    var hasPreviousOption = settings.CatSection.HasPreviewableProperty;
                                    if (propVal == null) {
                                        if (hasPreviousOption) {
                                            var oprop = option.EnumProps().FirstOrDefault(prev => prev.PropertyId.AreEqual(prop.PropId) && prev.IsPreviewable);
                                            if (oprop != null) { propVal = new PropertyGridValue(oprop); }
                                        }
                                    }
                                    _jsw.Write("<td");
                                    _jsw.Write(" id=" + prop.ClientId + option.ClientId);
                                    _jsw.Write(" data-propertyid=" + pd);
                                    _jsw.Write(" data-propertyclientid=" + prop.ClientId);
                                    _jsw.Write(prop.ControlType == ControlType.Label ? " class=xStatic" : " class=xCtl");
                                    if (propStyle.HasVertCellStyle(prop.ControlType) || gridStyle.IsBanded) { _jsw.Write(" style='" + propStyle.GetVertCellStyle(prop.ControlType, false) + gridStyle.GetBandedVertCellStyle() + "'"); }
                                    // noSel is written for an unselected option only when the
                                    // section has no previewable properties. In every other case
                                    // the hide, err and proplocked markers come from the value
                                    // found, if there is one.
                                    if (!option.Selected && !hasPreviousOption) { _jsw.Write(" noSel"); }
                                    else if (propVal != null) {
                                        if (propVal.IsHidden) { _jsw.Write(" hide"); }
                                        if (propVal.IsError) { _jsw.Write(" err"); }
                                        if (propVal.IsReadOnly) { _jsw.Write(" proplocked"); }
                                    }
                                    // A previewable non-null value is also stored in pv as
                                    // HTML-encoded static display text.
                                    if (propVal != null && propVal.IsPreviewable && propVal.Value != null) {
                                        _jsw.Write(" pv='");
                                        var sval = HttpUtility.HtmlEncode(prop.GetStaticDisplayValue(propVal, true, propVal.RenderContext, true));
                                        _jsw.Write(sval);
                                        _jsw.Write("'");
                                    }
                                    if (TooltipHelper.TryCache(() => "tgv" + _gridId + prop.ClientId, propStyle.Tooltip, CustomTooltipSupport.None, CustomTooltipEncoding.Base64, out var popTooltip)) {
                                        _jsw.Write($" onmousemove='tip.show(event, \"{popTooltip}\");' onmouseout='tip.hide();'");
                                    }
                                    _jsw.Write(">");
                                    // A control is rendered only for a selected option or a
                                    // previewable value. A hidden value without a list is passed
                                    // as null, and whether the option is unselected is passed
                                    // along with it.
                                    if (propVal != null) {
                                        if (option.Selected || propVal.IsPreviewable) {
                                            prop.RenderControl(_jsw, option.ClientId, propStyle, getPropCustomAttributes(prop, propVal), false, propVal.IsHidden && !propVal.HasList ? null : propVal, !option.Selected, PropGridType.Vertical, propVal.RenderContext);
                                        }
                                    }
                                    _jsw.Write("</td>");
                                }
                            }
                        }
                        _jsw.Write("</tr>");
                    }
                }
                /// <summary>
                /// Maps a built-in "$" id to text. ID, description and price are formatted through
                /// the master property SalesCode, Description or Price when that property exists,
                /// with price using the engine's PriceFormat. Otherwise they fall back to ToString.
                /// For example, "$OptionPrice" without a master Price property returns
                /// option.Price.ToString(). An unknown id, a null raw value, or a clone or
                /// new-option link requested while not editable gives null.
                /// </summary>
                private string getPropertyValue(CategoryOption option, string propId, GridLayoutPropertyStyle style, bool isEditable) {
                    string value;
                    string masterPropId = null; object printVal = null; PropertyFormatBase propFormat = null;
                    switch (propId) {
                    case "$OptionID": { masterPropId = "SalesCode"; printVal = option.Id; } break;
                    case "$OptionDesc": { masterPropId = "Description"; printVal = option.Description; } break;
                    case "$OptionLongDesc": { printVal = option.LongDescription; } break;
                    case "$OptionImage": printVal = GridHelper.BuildImageTag(option, style); break;
                    case "$OptionPrice": { masterPropId = "Price"; printVal = option.Price; propFormat = option.UIDefn.Engine.PriceFormat; } break;
                    case "$CloneOptionLink": if (isEditable) { printVal = style.GetCloneOptionLink(false); } break;
                    case "$NewOptionLink": if (isEditable) { printVal = style.GetNewOptionLink(false); } break;
                    case "$OptionInfoLink": printVal = style.GetOptionInfoLink(); break;
                    case "$ChildConfigControls": printVal = style.GetChildConfigControls(option); break;
                    case "$ObjectLink":
                    case "$ObjectLinkSet": printVal = ObjectLinkHelper.BuildObjectLinks(option, DisplayLayoutType.Grid); break;
                    }
                    if (masterPropId != null && printVal != null) {
                        value = _masterProperties.TryGetProperty(masterPropId, out var propObj) ? propObj.ApplyFormat(printVal, propFormat, null) : printVal.ToString();
                    } else { value = (string)printVal; }
                    return value;
                }
                /// <summary>
                /// An empty caption gives an empty self-closing propHdr cell. Otherwise the caption
                /// is used as both the cell text and its title.
                /// </summary>
                private void renderPropertyHeaderCell(string caption, bool lastProperty) {
                    if (string.IsNullOrEmpty(caption)) {
                        _jsw.Write("<td class=propHdr");
                        if (lastProperty) { _jsw.Write(" last"); }
                        _jsw.Write(" />");
                        return;
                    }
                    _jsw.Write("<td class=propHdr");
                    if (lastProperty) { _jsw.Write(" last"); }
                    _jsw.Write(" title='" + caption + "'");
                    _jsw.Write(">");
                    _jsw.Write(caption);
                    _jsw.Write("</td>");
                }
                /// <summary>
                /// Writes one template cell per category: the current category, then each joined
                /// merge category, each with id G plus that category's client id. "$" ids get an
                /// empty cell marked skip. For other ids, the property found in that category is
                /// rendered with no option id and no value.
                /// </summary>
                private void renderPropertyTemplateCell(string propId, PropGridPropertySet props, GridPropertyStyleCollection propStyles) { //renders grid templates
                    var catHier = new List<IUserCategory>() { _cat }; catHier.AddRange(_cat.JoinedMergeCats);
                    foreach (var catItem in catHier) {
                        _jsw.Write("<td class=template id=G" + catItem.ClientId);
                        if (propId.StartsWith("$")) { _jsw.Write(" skip>"); }
                        else {
                            _jsw.Write(">");
                            if (!props.TryPeek(catItem.Id, propId, out var prop)) { continue; }
                            var style = propStyles[catItem.Id, propId];
                            prop.RenderControl(_jsw, null, style, getPropCustomAttributes(prop, null), false, null, false, PropGridType.Vertical, null);
                        }
                        _jsw.Write("</td>");
                    }
                }
            }
        }
    }
}
