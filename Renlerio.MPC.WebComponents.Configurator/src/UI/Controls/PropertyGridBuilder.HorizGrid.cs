/*
 * Renders a configurator category's options as a horizontal property grid in HTML and JavaScript,
 * with helper pieces for the vertical grid. HorizGrid copies the JavaScript writer, grid id,
 * category and localization data from its GridLayoutWriter once, when it is built. RenderShell
 * builds the outer container and the scrolling table through createGrid, adds the column headers,
 * and then fills the table with option rows. Grouped sections get one tbody per option group;
 * other sections get a single tbody. The finished element tree is written in one RenderElement
 * call at the end. The VertGrid helpers write selector inputs and none-option rows straight to the
 * writer, map reserved "$" column ids to captions, and supply control attributes for combo boxes
 * and sliders.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Renlerio.Common;
using Renlerio.Common.AbstractDataTypes;
using Renlerio.Common.Messaging;
using Renlerio.Common.Web;
using Renlerio.Common.Web.Controls;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common;
using Renlerio.MPC.Common.Features;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.UI;
using Renlerio.MPC.Common.UI.Components;
using Renlerio.MPC.Common.Web;
using Renlerio.MPC.WebComponents.Configurator.UI.Controls.Properties;
using static Renlerio.Common.AbstractDataTypes.ConditionalExtensions;
using static Renlerio.MPC.Common.UI.Components.FluentExtensions;

namespace Renlerio.MPC.WebComponents.Configurator.UI.Controls
{
    /// <summary>
    /// PropertyGridBuilder.
    /// </summary>
    public sealed partial class PropertyGridBuilder
    {

        /// <summary>
        /// GridLayoutWriter.
        /// </summary>
        /// <seealso cref="Renlerio.MPC.WebComponents.Configurator.UI.Controls.PropertyGridBuilder.LayoutWriterBase" />
        internal sealed partial class GridLayoutWriter : LayoutWriterBase
        {

            /// <summary>
            /// VertGrid.
            /// </summary>
            private partial class VertGrid
            {

                /// <summary>
                /// Renders the selector.
                /// </summary>
                /// <param name="option">The option.</param>
                /// <param name="gridStyle">The grid style.</param>
                /// <param name="settings">The settings.</param>
                /// <param name="isEditable">if set to <c>true</c> [is editable].</param>
                private void renderSelector(CategoryOption option, GridLayoutPropertyStyle gridStyle, PropGridRenderSettings settings, bool isEditable)
                {
                    // Nothing is written when editing is not allowed. renderNoneOptionRow passes
                    // UserAccess.CanEdit() as this flag.
                    if (isEditable)
                    {
                        CategoryPageSection catSection = settings.CatSection;
                        // The id is one prefix character followed by the option's ClientId. For
                        // example, prefix character 'X' with ClientId "o12" gives "Xo12". A none
                        // option takes a fixed character instead of the section's OptionIdPrefix.
                        string uniqueId = ((char)(option.IsNoneOption ?
                            126 :
                            (ushort)catSection.OptionIdPrefix)).ToString() + option.ClientId;

                        // Multi-select sections, the Popup select mode and sections with joined
                        // merge categories all render checkboxes; any one of them is enough to
                        // drop the radio grouping.
                        bool asCheckbox = catSection.IsMultiSelect ||
                            CategorySelectMode.Popup == catSection.SelectMode ||
                            catSection.JoinedMergeCats.Count > 0;
                        // Radio inputs take the section id as their name, so the browser allows
                        // only one checked radio per section.
                        string groupName = catSection.Id;

                        // The id, type and name values are written without quotes around them.
                        _jsw.Write("<input id=");
                        _jsw.Write(uniqueId);
                        _jsw.Write(" type=");

                        if (asCheckbox)
                        {
                            _jsw.Write("CHECKBOX");
                        }
                        else
                        {
                            _jsw.Write("RADIO");
                            _jsw.Write(" name=");
                            _jsw.Write(groupName);
                        }

                        // Every selector, checkbox or radio, reports its clicks to the page
                        // function chg.
                        _jsw.Write(" onclick='chg(event)'");

                        if (option.Selected)
                        {
                            _jsw.Write(" checked");
                        }

                        // A locked option is always disabled. An excluded (Disabled) option stays
                        // clickable when it is in error or allows incompatible choices. For
                        // example, Disabled=true, Error=false and AllowIncompat=false gives a
                        // disabled input.
                        if (option.Locked || (option.Disabled && !option.Error && !option.AllowIncompat))
                        {
                            _jsw.Write(" disabled");
                        }

                        // When selectors are turned off, the input is still written and keeps its
                        // checked state; it is only hidden.
                        if (!gridStyle.ShowSelectors)
                        {
                            _jsw.Write(" style='display:none;'");
                        }

                        _jsw.Write(" />");
                    }
                }


                /// <summary>
                /// Gets the prop custom attributes.
                /// </summary>
                /// <param name="prop">The prop.</param>
                /// <param name="pgv">The property grid value.</param>
                /// <returns>List&lt;StringPair&gt;.</returns>
                private List<StringPair> getPropCustomAttributes(PropertyBase prop, PropertyGridValue pgv = null)
                {
                    // Any property type other than a combo box or range slider gets an empty list.
                    List<StringPair> attrs = new List<StringPair>();
                    if (prop is PropComboBox)
                    {
                        attrs.Add(new StringPair("cboBorderless", "true"));
                        attrs.Add(new StringPair("cboDropDownGap", "0"));
                        attrs.Add(new StringPair("cboWidth", "100%"));

                        // The preview attribute is added only when a grid value is passed and is
                        // previewable. Its text is HTML-encoded because it is placed in an
                        // attribute.
                        if (pgv != null && pgv.IsPreviewable)
                        {
                            attrs.Add(new StringPair("pv", HttpUtility.HtmlEncode(prop.GetStaticDisplayValue(pgv))));
                        }
                    }
                    else if (prop is PropRangeSlider)
                    {
                        attrs.Add(new StringPair("sliderWidth", "100%"));
                    }
                    return attrs;
                }

                /// <summary>
                /// Returns true when the column can be shown: either a recognized "$" pseudo-column
                /// or a non-null property. Header text from the style takes precedence as the
                /// caption. For example, "$OptionPrice" with no header text returns true with
                /// strings["CG_OPTIONPRICE"]. "$ObjectLink" with no header text returns true with a
                /// null caption. "$Foo" returns false.
                /// </summary>
                private bool tryGetPropertyCaption(string propId, PropertyBase prop, GridLayoutPropertyStyle style, StringCacheEntry strings, out string result)
                {
                    bool isValid = false;
                    result = null;

                    if (style.HasHeaderText)
                    {
                        result = style.GetHeaderText(_locData);
                    }

                    // A "$" id is handled here even when prop is non-null, so a property is never
                    // consulted for a reserved id.
                    if (propId.StartsWith("$"))
                    {
                        string id = null;
                        switch (propId)
                        {
                            case "$OptionID": id = "CG_OPTIONID"; break;
                            case "$OptionDesc": id = "CG_OPTIONDESC"; break;
                            case "$OptionLongDesc": id = "CG_OPTIONLONGDESC"; break;
                            case "$OptionImage": id = "CG_OPTIONIMAGE"; break;
                            case "$OptionPrice": id = "CG_OPTIONPRICE"; break;
                            case "$OptionInfoLink": isValid = true; break;
                            case "$CloneOptionLink": isValid = true; break;
                            case "$NewOptionLink": isValid = true; break;
                            case "$ChildConfigControls": isValid = true; break;
                            case "$ObjectLink": isValid = true; break;
                            case "$ObjectLinkSet": isValid = true; break;
                        }

                        // Only the five option columns map to a string-cache key; a cached string
                        // is used only when the style gave no header text.
                        if (id != null)
                        {
                            isValid = true;

                            if (result == null)
                            {
                                result = strings[id];
                            }
                        }
                    }
                    else if (prop != null)
                    {
                        isValid = true;

                        if (result == null)
                        {
                            // When there is no header text, the property's own Caption becomes the
                            // caption.
                            result = style.HasHeaderText ?
                                style.GetHeaderText(_locData) :
                                prop.Caption;
                        }
                    }

                    return isValid;
                }

                /// <summary>
                /// Writes one xGridNone row whose id is the option's ClientId. Its single cell
                /// holds the selector and a clickable label showing the none text.
                /// </summary>
                private void renderNoneOptionRow(CategoryOption option, ref VertRenderContext context)
                {
                    _jsw.Write("<tr class='xGridNone' id='");
                    _jsw.Write(option.ClientId);
                    _jsw.Write("'");

                    // Here a disabled option counts as locked unless it is in error. AllowIncompat
                    // does not unlock it; it only adds the allow flag.
                    bool locked = option.Locked || (option.Disabled && !option.Error);


                    // The row's state is marked by the bare attributes excl, allow and
                    // hideincompat on the tr.
                    if (option.Disabled)
                    {
                        _jsw.Write(" excl");
                    }
                    if (option.AllowIncompat)
                    {
                        _jsw.Write(" allow");
                    }
                    if (locked && option.HideIncompat)
                    {
                        _jsw.Write(" hideincompat");
                    }

                    _jsw.Write("><td class=xSys>");
                    // Whether the selector appears depends on the user's edit access from the UI
                    // definition.
                    renderSelector(option, context.gridStyle, context.settings, context.uiDefn.UserAccess.CanEdit());

                    _jsw.Write("<label for='~" + option.ClientId + "' style='cursor: pointer;'>");
                    // A custom NoneLabel is resolved through StringCache; when it is empty, the
                    // cached NONE_OPTION string is used.
                    _jsw.Write(string.IsNullOrEmpty(context.gridStyle.NoneLabel) ?
                        StringCache.GetStrings()["NONE_OPTION"] :
                        StringCache.ResolveString(context.gridStyle.NoneLabel));
                    _jsw.Write("</label>");
                    _jsw.Write("</td></tr>");
                }

                /// <summary>
                /// Bundles per-render values so they can be passed by ref to row renderers.
                /// renderNoneOptionRow reads gridStyle, settings and uiDefn from it.
                /// </summary>
                internal struct VertRenderContext
                {
                    public VertGrid grid;
                    public GridLayoutPropertyStyle gridStyle;
                    public PropGridRenderSettings settings;
                    public UIDefn uiDefn;
                    public bool hasUserProps;
                    public List<string> propsToRender;
                    public PropGridPropertySet props;
                    public GridPropertyStyleCollection propStyles;

                }

            }

            /// <summary>
            /// HorizGrid.
            /// </summary>
            private partial class HorizGrid
            {
                /// <summary>
                /// The renderer.
                /// </summary>
                private readonly JavascriptStringWriter _jsw;
                /// <summary>
                /// The grid unique identifier
                /// </summary>
                private readonly string _gridId;
                /// <summary>
                /// The cat unique identifier
                /// </summary>
                private readonly string _catId;
                /// <summary>
                /// The category
                /// </summary>
                private readonly IUserCategory _cat;
                /// <summary>
                /// The loc data
                /// </summary>
                private readonly LocalizableTokenStringData _locData;
                /// <summary>
                /// The master properties
                /// </summary>
                private readonly MasterPropertySet _masterProperties;

                /// <summary>
                /// Every field is taken from the owning writer here and never reassigned, because
                /// they are all readonly.
                /// </summary>
                internal HorizGrid(GridLayoutWriter writer)
                {
                    _jsw = writer.Jsw;
                    _gridId = writer.GridId;
                    _catId = writer.Category.Id;
                    _cat = writer.Category;
                    _masterProperties = writer._masterProperties;
                    _locData = writer.LocData;
                }


                [SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Missing Test")]
                [SuppressMessage("Style", "IDE0060:Remove unused parameter", Justification = "May use in later version")]
                [SuppressMessage("CodeQuality", "IDE0052:Remove unread private members", Justification = "<Pending>")]
                public void RenderShell(IEnumerable<CategoryOption> options, PropGridPropertySet props, List<string> propsToRender, PropGridRenderSettings settings, GridPropertyStyleCollection propStyles, GridLayoutPropertyStyle gridStyle)
                {
                    PageSectionSettings catSettings = settings.CatSectionSettings;
                    // True when at least one column is a real property id rather than a "$"
                    // pseudo-column.
                    bool hasUserProps = propsToRender.Any(p => !p.StartsWith("$"));
                    UIDefn uiDefn = settings.CatSection.UIDefn;
                    var allPropsToRender = new List<PropToRender>();
                    // A column found in props takes IsFixed from its style. Pseudo-columns and ids
                    // not in props are never fixed.
                    foreach (var p in propsToRender)
                    {
                        if (props.TryPeek(p, out var prop))
                        {
                            allPropsToRender.Add(new PropToRender(p, propStyles[prop].IsFixed));
                        }
                        else
                        {
                            allPropsToRender.Add(new PropToRender(p, false));
                        }
                    }
                    // OrderByDescending is a stable sort, so fixed columns move to the front and
                    // each part keeps its configured order. For example, [A, B(fixed), C] becomes
                    // [B, A, C].
                    allPropsToRender = allPropsToRender
                        .OrderByDescending(p => p.IsFixed)
                        .ToList();

                    // When option reordering is enabled, a client action is queued for table id
                    // "G" + _gridId. This is the same id createScrollContainer gives the table.
                    var optionReordering = new OptionReorderingFeatureBond(settings.CatSection.Category, settings.UserAccess);
                    if (optionReordering.IsEnabled)
                    {
                        uiDefn.UiActionQueue.Enqueue(OptionReorderingFeature.ApplyToGridId("G" + _gridId));
                    }

                    // Only properties with a display-state formula can be hidden, and Distinct
                    // keeps one entry per property id. When hiding is not allowed, the array is
                    // empty.
                    var hideableProps = gridStyle.AllowPropertiesToHide ?
                        settings.CatSection.PropGridPropDefn
                            .EnumAllProps()
                            .Where(p => p.HasPropDisplayStateFormula)
                            .Select(p => p.PropId)
                            .Distinct()
                            .ToArray() :
                        new string[0];

                    bool fixedColHeader = settings.CatSectionSettings.FixedHeaders.HasFlag(PageSectionFixedHeaders.ColumnHeader);
                    // Grouped sections pass Unit.Empty, so createGrid writes no height style on
                    // the xHGLeft div. Other sections use the section height.
                    Unit fixedColHeaderThresh = settings.CatSection.HasGroups ? Unit.Empty : catSettings.SectionHeight;
                    var (container, scrollContainer) = createGrid(gridStyle, hideableProps, fixedColHeader, optionReordering, fixedColHeaderThresh,
                        uiDefn.Browser);

                    // The headers go into the table before any tbody, so they come first in the
                    // markup.
                    var (fixedDivs, scrollDivs) = createTableHeaders(allPropsToRender, settings, gridStyle, props, propStyles, uiDefn.Browser, optionReordering);
                    scrollContainer.WithContent(fixedDivs).WithContent(scrollDivs);

                    // rowNum is passed by ref into every createOptions call, so numbering
                    // continues across groups unless ResetNumberingOnSubCategory resets it.
                    int rowNum = 0;

                    // The grouped path needs both grouping allowed and groups present. Otherwise
                    // all options go into one tbody.
                    if (catSettings.AllowGrouping && settings.CatSection.HasGroups)
                    {
                        // True when any fixed left column is shown: the reorder handle, line
                        // numbers or selectors.
                        bool defaultFixedColsVisible = optionReordering.IsEnabled ||
                            gridStyle.ShowSelectors || gridStyle.ShowLineNumbers;

                        var sortedOptions = options.ByGroup();

                        // The "_NOSEL" bucket is rendered first, with group id "none", no heading
                        // and the nosel attribute.
                        if (sortedOptions.TryGetValue("_NOSEL", out var opts) && opts.Any())
                        {
                            scrollContainer.WithAllContent(renderGroup(opts, "none", null, true, ref defaultFixedColsVisible));
                        }

                        // Counts real groups only, leaving out the two reserved buckets. For
                        // example, buckets _NOSEL, _NOGROUP and G1 give 1.
                        int groupCount = sortedOptions.Count
                            - (sortedOptions.ContainsKey("_NOSEL") ? 1 : 0)
                            - (sortedOptions.ContainsKey("_NOGROUP") ? 1 : 0);

                        // Headings are never shown under Never. With exactly one real group, they
                        // are shown only when SingShowHeading is set. For example, groupCount 1
                        // without that flag gives no headings.
                        bool renderHeadings = catSettings.GroupHeadingStyle != GroupHeadingDisplayStyle.Never &&
                            (groupCount != 1 || (catSettings.GroupHeadingStyle & GroupHeadingDisplayStyle.SingShowHeading) == GroupHeadingDisplayStyle.SingShowHeading);

                        // Groups follow the section's EnumGroups order, not dictionary order. A
                        // group with no options produces no tbody but still resets rowNum when
                        // resetting is on.
                        foreach (UIDefnOptionPageSectionBase.SectionGroup group in settings.CatSection.EnumGroups())
                        {
                            if (gridStyle.ResetNumberingOnSubCategory)
                            {
                                rowNum = 0;
                            }

                            if (sortedOptions.TryGetValue(group.Id, out opts) && opts.Any())
                            {
                                scrollContainer.WithAllContent(renderGroup(opts, group.ClientId, renderHeadings ? group.Description : null, false,
                                    ref defaultFixedColsVisible));
                            }
                        }

                        // The uncategorized heading uses the Mult flag when at least one real
                        // group exists, and the Sing flag when none exists.
                        renderHeadings = groupCount >= 1 ?
                            (catSettings.GroupHeadingStyle & GroupHeadingDisplayStyle.MultShowUncategorized) == GroupHeadingDisplayStyle.MultShowUncategorized :
                            (catSettings.GroupHeadingStyle & GroupHeadingDisplayStyle.SingShowUncategorized) == GroupHeadingDisplayStyle.SingShowUncategorized;

                        string uncategorizedText = renderHeadings ? catSettings.NoGroupHeadingText : null;

                        if (gridStyle.ResetNumberingOnSubCategory)
                        {
                            rowNum = 0;
                        }

                        // Uncategorized options come last, under the section's ClientId.
                        if (sortedOptions.TryGetValue("_NOGROUP", out opts) && opts.Any())
                        {
                            scrollContainer.WithAllContent(renderGroup(opts, settings.CatSection.ClientId, uncategorizedText, false, ref defaultFixedColsVisible));
                        }
                    }
                    else
                    {
                        // The options are materialized once because they are enumerated for the
                        // rows and again for previews. Index i pairs each option with its preview
                        // text.
                        var opts = options.ToArray();
                        scrollContainer.WithAllContent(renderOptions(opts, settings.CatSection.ClientId, false, string.Empty));

                        if (gridStyle.ShowPreviews)
                        {
                            // $PreviewDetails takes precedence over $PreviewText. An option with
                            // neither gets null.
                            string[] previewTexts = opts
                                .Select(o => o.ResolvePropertyValue("$PreviewDetails")?.Value?.ToString()
                                    ?? o.ResolvePropertyValue("$PreviewText")?.Value?.ToString())
                                .ToArray();

                            // The rvw calls are written only if at least one text is non-blank.
                            // Then every option gets a call, and blank ones pass an empty string.
                            if (previewTexts.Any(pt => !string.IsNullOrWhiteSpace(pt)))
                            {
                                for (int i = 0; i < opts.Length; i++)
                                {
                                    var optId = opts[i].Id;
                                    // The id must match the selector id from renderSelector; with
                                    // a null Id the prefix becomes '\0'. The text is
                                    // JavaScript-encoded since it sits in a quoted literal.
                                    _jsw.Write(@"rvw('{0}{1}','{2}');", optId != null ? (char)(ushort)settings.CatSection.OptionIdPrefix : '\0', opts[i].ClientId, HttpUtility.JavaScriptStringEncode(previewTexts[i] ?? ""));
                                }
                            }
                        }
                    }

                    // The rvw calls were already written to _jsw, so they come before the grid
                    // markup in the output.
                    _jsw.RenderElement(container);

                    // One tbody per group of options: a heading row when there is heading text, then
                    // the option rows, numbered on from rowNum.
                    IEnumerable<FluentHtmlElement> renderOptions(IEnumerable<CategoryOption> groupOptions, string groupId, bool isNoSelection, string heading)
                    {
                        // The heading cell must span the whole row. For example, 3 property
                        // columns with selectors and line numbers on but no reordering give 5.
                        int columnCount = allPropsToRender.Count + (optionReordering.IsEnabled ? 1 : 0) + (gridStyle.ShowLineNumbers ? 1 : 0) + (gridStyle.ShowSelectors ? 1 : 0);
                        // The heading row is included only when the heading is non-empty, and its
                        // text is HTML-encoded.
                        FluentHtmlElement body = "tbody".AsHtmlElement()
                            .Having("data-groupid".AsAttribute(groupId))
                            .Having("nosel".AsAttribute().If(isNoSelection))
                            .WithContent("tr".AsHtmlElement()
                                .Having("class".AsAttribute("xGrpHdr"))
                                .WithContent("td".AsHtmlElement()
                                    .Having("colspan".AsAttribute(columnCount.ToString()))
                                    .WithContent(HttpUtility.HtmlEncode(heading ?? string.Empty)))
                                .If(!string.IsNullOrEmpty(heading)))
                            .WithAllContent(createOptions(groupOptions, allPropsToRender, gridStyle, props, propStyles, settings, hasUserProps,
                                uiDefn.UserAccess.CanEdit(), groupId, optionReordering, ref rowNum));
                        return new[] { body };
                    }

                    // A group's rows; its tbody is marked when the fixed left columns (reorder, number,
                    // selector) show beside it.
                    IEnumerable<FluentHtmlElement> renderGroup(IEnumerable<CategoryOption> groupOptions, string groupId, string heading, bool isNoSelection, ref bool fixedColsVisible)
                    {
                        // The fixedcols attribute is set on each returned tbody when
                        // fixedColsVisible is true. The ref flag is only read here.
                        var bodies = renderOptions(groupOptions, groupId, isNoSelection, heading);
                        foreach (FluentHtmlElement body in bodies)
                        {
                            body.Having("fixedcols".AsAttribute().If(fixedColsVisible));
                        }
                        return bodies;
                    }
                }


                [SuppressMessage("CodeQuality", "IDE0052:Remove unread private members", Justification = "<Pending>")]
                private (FluentHtmlElement container, FluentHtmlElement scrollContainer) createGrid(GridLayoutPropertyStyle gridStyle,
                    string[] hideableProps, bool fixedColHeader, OptionReorderingFeatureBond optionReordering,
                    Unit sectionHeight, BrowserType browser)
                {
                    Padding gridMargin = gridStyle.GetGridMargin();

                    // The header div appears only when grid headers are allowed and one of these
                    // holds: it is forced, header text exists, or a table header style applies for
                    // this browser.
                    bool hasHeader = gridStyle.AllowGridHeader &&
                        (gridStyle.ForceShowGridHeader || gridStyle.HasHeaderText || gridStyle.HasTableHeaderStyle(browser));

                    // Padding is written in top, right, bottom, left order in pixels, and only
                    // when the margin's All value is non-zero.
                    FluentHtmlElement contDiv = "div".AsHtmlElement()
                        .Having("class".AsAttribute("xHGOuter"))
                        .Having("fixed-col-header".AsAttribute().If(fixedColHeader))
                        .Having("padding".InStyle($"{gridMargin.Top}px {gridMargin.Right}px {gridMargin.Bottom}px {gridMargin.Left}px;")
                            .If(gridMargin.All != 0))
                        .WithContent(
                            "div".AsHtmlElement()
                                .Having("class".AsAttribute("xTableHdr"))
                                .Having(Conditional.From(gridStyle.GetTableHeaderStyle).If(gridStyle.HasTableHeaderStyle(browser)))
                                .WithContent(
                                    "span".AsHtmlElement()
                                        .WithContent(gridStyle.HasHeaderText ?
                                            gridStyle.GetHeaderText(_locData) :
                                            _locData.Callback("$catdesc", null))
                                )
                            .If(hasHeader))
                        .WithContent(
                            "div".AsHtmlElement()
                                .Having("class".AsAttribute("xHGLeft"))
                                .Having("height".InStyle(sectionHeight.ToString()).If(Unit.Empty != sectionHeight))
                                .WithContent(createScrollContainer(out FluentHtmlElement scrollContainer))
                    );
                    // The scroll table is returned separately so RenderShell can add headers and
                    // rows to it even though it is nested deep inside contDiv.
                    return (contDiv, scrollContainer);
                }

                /// <summary>
                /// The scrolling part of the grid: a div holding the grid table ("G" + grid id), into
                /// which the column headers and option rows go.
                /// </summary>
                private FluentHtmlElement createScrollContainer(out FluentHtmlElement scrollContainer)
                {
                    // The table is handed back through the out parameter while the wrapping
                    // xHGScroll div is returned for placement inside xHGLeft.
                    scrollContainer = "table".AsHtmlElement()
                        .Having("id".AsAttribute("G" + _gridId))
                        .Having("class".AsAttribute("xHGTable"));
                    return "div".AsHtmlElement()
                        .Having("class".AsAttribute("xHGScroll"))
                        .WithContent(scrollContainer);
                }
            }

        }

    }

}
