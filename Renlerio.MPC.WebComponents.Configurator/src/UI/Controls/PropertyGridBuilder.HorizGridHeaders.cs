/*
 * Builds the column definitions and the table head of a horizontal property grid for one category.
 * A colgroup is built first. It holds optional leading columns for the reorder menu, line numbers
 * and selectors, then one col per property in render order. The thead then gets a caption row,
 * whose leading cells mirror those optional columns, and one template row per merged category. The
 * same gridStyle and reordering flags decide the leading cells of the colgroup, the caption row
 * and every template row, so these three must change together or cells land under the wrong
 * columns.
 */
using Renlerio.Common.Configurator;
using Renlerio.MPC.Common;
using Renlerio.MPC.Common.Controls;
using Renlerio.MPC.Common.UI;
using Renlerio.MPC.WebComponents.Configurator.Controls;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Web.UI;
using Renlerio.Common.AbstractDataTypes;
using System.Runtime.InteropServices;
using System.IO;
using Renlerio.MPC.Common.Features;
using Renlerio.Common.Web;
using Renlerio.MPC.Common.Web;
using Renlerio.MPC.Common.UI.Components;
using System.IO.Compression;
using System.Collections;

namespace Renlerio.MPC.WebComponents.Configurator.UI.Controls
{
    /// <summary>
    /// Provides static methods for creating and rendering PropertyGrid instances.
    /// </summary>
    public sealed partial class PropertyGridBuilder
    {


        /// <summary>
        /// Provides a common facility for writing property grid layouts.
        /// </summary>
        internal sealed partial class GridLayoutWriter : LayoutWriterBase
        {
            /// <summary>
            /// Provides a mechanism for rendering a category in a Horizontal layout.
            /// </summary>
            private partial class HorizGrid
            {
                /// <summary>
                /// Creates a set of elements which define the headers for a HorizontalGrid.
                /// </summary>
                private (FluentHtmlElement columns, FluentHtmlElement headers) createTableHeaders(
                    List<PropToRender> propsToRender,
                    PropGridRenderSettings settings,
                    GridLayoutPropertyStyle gridStyle,
                    PropGridPropertySet props,
                    GridPropertyStyleCollection propStyles,
                    BrowserType browser,
                    OptionReorderingFeatureBond optionReordering)
                {
                    // The reorder column is 44px only when the settings place the menu on the
                    // Left. Null settings or any other placement give 30px. Each leading col is
                    // omitted entirely when its flag is off.
                    var columns =
                        "colgroup".AsHtmlElement().WithContent(
                            "col".AsHtmlElement().Having("width".InStyle(optionReordering.Settings?.ReorderMenuPlacement==CategorySorting.ReorderingMenuPlacement.Left ? "44px" : "30px")).If(optionReordering.IsEnabled)).WithContent(
                            "col".AsHtmlElement().Having("width".InStyle("30px")).If(gridStyle.ShowLineNumbers)).WithContent(
                            "col".AsHtmlElement().Having("width".InStyle("30px")).If(gridStyle.ShowSelectors)
                        );

                    // Adds one col per property, in the same order the caption row and template
                    // rows use below.
                    foreach(var propToRender in propsToRender)
                    {
                        
                        var propId = propToRender.PropId;
                        // The lookup result is ignored, so prop can be null for ids the set does
                        // not hold, such as "$" system columns. The following line then falls back
                        // to ControlType.None.
                        props.TryPeek(propId, out var prop);
                        var controlType = prop?.ControlType ?? ControlType.None;
                        var style = propStyles[_catId, propId];
                        // Example for a dynamic input with no explicit width. Under auto layout
                        // with a non-fixed style, it gets width 166px and no max-width. With a
                        // fixed style, it gets both width and max-width of 166px. The column style
                        // is merged only when HasColumnStyle reports one, and GetColumnStyle runs
                        // lazily.
                        columns.WithContent(
                            "col".AsHtmlElement().Having("sys".AsAttribute().If(
                                propId.StartsWith("$"))).Having(
                            new FluentHtmlStyleAttribute().MergeWith(
                                    Conditional.From<FluentHtmlStyleAttribute>(() => style.GetColumnStyle(propId, controlType, optionReordering.IsEnabled)).If(
                                    style.HasColumnStyle(propId, controlType))
                            )
                            .WithProp("width", "166px".If(hasAutoLayout(gridStyle.GridSizeMode) && !style.HasSetWidth() && isDynamicInput(prop) || style.IsFixed && !style.HasSetWidth() && isDynamicInput(prop)))
                            .WithProp("max-width", "166px".If(style.IsFixed && !style.HasSetWidth() && isDynamicInput(prop)))
                            ));
                    }
                    var headers = "thead".AsHtmlElement();

                    // The header row is also needed when headers are hidden, as long as the
                    // reorder menu sits on the Left, because that menu is rendered inside the
                    // row's first cell.
                    if(gridStyle.ShowPropertyHeaders || (optionReordering.IsEnabled && optionReordering.Settings?.ReorderMenuPlacement == CategorySorting.ReorderingMenuPlacement.Left))
                    {
                        var str = StringCache.GetStrings(null, null);

                        FluentHtmlElement headerRow;
                        FluentHtmlElement sortHeader = null;
                        // Only the first header found with a real sort direction gets a sortdir
                        // attribute. This flag stops later headers from being marked too.
                        var sortHeaderApplied = false;
                        // headerRow is assigned inside this expression so that the property
                        // captions below can be appended to the same row.
                        headers.WithContent(
                            headerRow = "tr".AsHtmlElement().WithContent(
                                "th".AsHtmlElement().Having("class".AsAttribute("xSort fixed")).Having("tabindex".AsAttribute("0"))
                                .Having("onfocusin".AsAttribute("expEnterCell(this);")).Having("onfocusout".AsAttribute("expLeaveCell(event, this);"))
                                    .WithContent("div".AsHtmlElement().WithAllContent(
                                        Conditional.From<IEnumerable<FluentHtmlElement>>(optionReordering.GenerateFeatureMenu).If(optionReordering.Settings?.ReorderMenuPlacement==CategorySorting.ReorderingMenuPlacement.Left))).If(optionReordering.IsEnabled)).WithContent(
                                "th".AsHtmlElement().Having("class".AsAttribute("xNum fixed")).If(gridStyle.ShowLineNumbers)).WithContent(
                                "th".AsHtmlElement().Having("class".AsAttribute("xSel fixed")).Having("display".InStyle("none").If(!gridStyle.ShowSelectors)).If(gridStyle.ShowSelectors)
                            ));

                        var section = settings.CatSection;
                        // The index is kept so that the last entry of propsToRender can be tagged
                        // with the "last" attribute.
                        for(var ix=0; ix<propsToRender.Count; ix++)
                        {
                            var propToRender = propsToRender[ix];
                            var propId = propToRender.PropId;
                            var style = propStyles[_catId, propId];
                            props.TryPeek(propId, out var prop);
                            // A property with no caption gets no header cell. In that case the
                            // caption row can hold fewer cells than the colgroup has columns.
                            if(tryGetPropertyCaption(propId, prop, style, str, out var caption))
                            {
                                var sortId = getSortId(propId, prop);
                                // For "$" ids, the client id is the id itself. For other ids it
                                // comes from prop, which may be null. The title is the
                                // HTML-encoded caption, added only when the caption is not empty.
                                sortHeader=
                                    "th".AsHtmlElement().Having("class".AsAttribute("fixed").If(propToRender.IsFixed)).Having("data-propertyclientid".AsAttribute(propId.StartsWith("$")?propId:prop?.ClientId))
                                    .Having("data-propertyid".AsAttribute(propId)).Having("title".AsAttribute().WithValue(() => System.Web.HttpUtility.HtmlEncode(caption)).If(!string.IsNullOrEmpty(caption))).Having("required".AsAttribute().If(prop != null && prop.IsRequired)).Having(
                                        Conditional.From<FluentHtmlStyleAttribute>(() => style.GetColumnHeaderStyle(browser)).If(
                                            style.HasColumnHeaderStyle(browser))).Having("last".AsAttribute().If(ix == propsToRender.Count - 1)).WithContent(caption);
                                headerRow.WithContent(sortHeader);

                                
                                // Sorting hooks are attached only when the grid allows user
                                // sorting and getSortId yields an id. Captioned headers without
                                // one stay inert.
                                if(gridStyle.AllowUserSort&&sortId!=null)
                                {
                                    sortHeader.Having("cid".AsAttribute(sortId)).Having("onclick".AsAttribute("expSortCat(event);"));
                                    // Sort state is shown only when the section records a user
                                    // sort and no earlier header has already taken it.
                                    if(section.IsSortedByUser&&!sortHeaderApplied)
                                    {
                                        // The section is queried by the property's own id when one
                                        // was found, else by the sort id.
                                        if(section.TryGetSortInfo(prop?.PropId??sortId, false, out var info))
                                        {
                                            if(info!=null&&info.SortDirection!=OptionSortDirection.Nonsorted)
                                            {
                                                sortHeaderApplied=true;
                                                // The direction is written as its integer enum
                                                // value, not its name.
                                                sortHeader.Having("sortdir".AsAttribute(Convert.ToString((int)info.SortDirection)));
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // The own category comes first, then each joined merge category, so each of
                    // them gets its own template row in this order.
                    var mergedCats = new List<IUserCategory>(){_cat};
                    mergedCats.AddRange(_cat.JoinedMergeCats);

                    foreach(var category in mergedCats)
                    {
                        // The id follows the pattern "G" + client id + "_template". For a category
                        // with client id 7, that gives "G7_template". The leading skip cells
                        // mirror the optional columns built above.
                        var templateRow=
                            "tr".AsHtmlElement().Having("class".AsAttribute("template")).Having("id".AsAttribute("G"+category.ClientId+"_template")).WithContent(
                                "td".AsHtmlElement().Having("skip".AsAttribute()).If(optionReordering.IsEnabled)).WithContent(
                                "td".AsHtmlElement().Having("skip".AsAttribute()).If(gridStyle.ShowLineNumbers)).WithContent(
                                "td".AsHtmlElement().Having("skip".AsAttribute()).If(gridStyle.ShowSelectors));

                        foreach(var prop in propsToRender)
                        {
                            var propId = prop.PropId;
                            // Styles here are looked up by the merged category's id, whereas the
                            // header row used _catId.
                            var style = propStyles[category.Id, propId];
                            // System "$" columns never render a control in the template row, only
                            // a skip cell that keeps the column count.
                            if(propId.StartsWith("$"))
                            {
                                templateRow.WithContent("td".AsHtmlElement().Having("skip".AsAttribute()));
                            }
                            else
                            {
                                // Template cells look the property up by the merged category's id,
                                // not _catId. A property that category lacks gets an empty skip
                                // cell, so the template row stays as long as the column list.
                                if(props.TryPeek(category.Id, propId, out var property))
                                {                               
                                    templateRow.WithContent("td".AsHtmlElement().WithPureContent(new Action<TextWriter>(_ =>
                                    {
                                        // The delegate ignores the writer it is given and renders
                                        // through _jsw. The control is written when the delegate
                                        // runs, not when the cell is built.
                                        property.RenderControl(_jsw, null, style, getPropCustomAttributes(property,null), false, null, false, PropGridType.Horizontal,null);
                                    })));
                                }
                                else
                                {
                                    templateRow.WithContent("td".AsHtmlElement().Having("skip".AsAttribute()));
                                }
                            }
                        }

                        // Template rows go into the same thead after the caption row, whether or
                        // not a caption row was built.
                        headers.WithContent(templateRow);
                    }
                    // The colgroup and the thead are returned as separate elements, and the caller
                    // places them in the table.
                    return (columns, headers);
                }
            }

        }

    }
}
