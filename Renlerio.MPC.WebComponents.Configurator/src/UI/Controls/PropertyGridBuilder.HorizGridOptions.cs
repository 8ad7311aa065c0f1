/*
 * Renders the options of a horizontal property grid section as HTML table rows built with the
 * fluent element API. createOptions walks the options in order and emits one "tr" per option, with
 * leading cells for reordering, the line number and the selector input as the grid style and
 * section allow. A normal option then gets one cell per visible property to render. System
 * properties whose id starts with "$" take their content from the option itself, while other
 * properties render an editor control from a PropertyGridValue. A "none" option instead gets a
 * single clickable cell that spans the property columns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

using Renlerio.Common.Configuration;
using Renlerio.Common.Configuration.Settings;
using Renlerio.Common.AbstractDataTypes;
using Renlerio.Core.Network;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.UI;
using Renlerio.MPC.Common.Web;
using Renlerio.MPC.Common.Features;
using Renlerio.MPC.Common.UI.Components;
using Renlerio.MPC.WebComponents.Configurator.UI;

namespace Renlerio.MPC.WebComponents.Configurator.UI.Controls
{
    public sealed partial class PropertyGridBuilder
    {
        internal sealed partial class GridLayoutWriter : LayoutWriterBase
        {
            private partial class HorizGrid
            {
                /// <summary>
                /// Returns a fully built list of rows, one per option and in input order. rowNum is
                /// passed by reference so numbering carries on across calls. The increment sits
                /// inside the line-number cell's argument, which is evaluated before .If is
                /// applied, so rowNum advances by one for every option, including none options and
                /// grids that hide line numbers. Example: entering with rowNum 4 and three options
                /// leaves it at 7, and the visible numbers would be "5.", "6." and "7.".
                /// </summary>
                private IEnumerable<FluentHtmlElement> createOptions(IEnumerable<CategoryOption> options, List<PropToRender> propsToRender, GridLayoutPropertyStyle gridStyle, PropGridPropertySet props, GridPropertyStyleCollection propStyles, PropGridRenderSettings settings, Boolean hasUserProps, Boolean isEditable, String groupIdentifier, OptionReorderingFeatureBond optionReordering, ref Int32 rowNum)
                {
                    var secDefn = settings.CatSection;
                    // Checkboxes are used when more than one choice can stand at once:
                    // multi-select sections, popup select mode, or sections with joined merge
                    // categories. Otherwise the selector is a radio, and the shared name attribute
                    // set later from secDefn.Id groups the radios so that one is checked per
                    // section.
                    var checkVisibleScalarCheckbox = secDefn.IsMultiSelect || CategorySelectMode.Popup == secDefn.SelectMode || secDefn.JoinedMergeCats.Count > 0;
                    var hg = new List<FluentHtmlElement>();
                    // When the site's debug-id setting includes properties, every property cell
                    // gets a propid attribute. Otherwise a cell gets it only when its style asks
                    // for it through EmitPropertyId.
                    var isPropIdExist = ExpSettings.Site.CPQ.DebugIds.HasFlag(DebugIdInclusion.Property);
                    // Cell order in each row is fixed: the reorder controls cell when reordering
                    // is enabled, then the line number cell, then the selector cell, then the
                    // property cells or the single none cell. The selector input exists only when
                    // the grid is editable. It is disabled when the option is locked, or when it
                    // is disabled without an error and without AllowIncompat, because && binds
                    // tighter than ||. Its id is the option client id with a '~' prefix for the
                    // none option, or the section's OptionIdPrefix character otherwise.
                    foreach (var option in options)
                    {
                        // Only real options are registered with the template cache, and only when
                        // the grid has user properties and the option is selected. The cache is
                        // resolved per user state and engine.
                        if (hasUserProps && !option.IsNoneOption)
                        {
                            if (option.Selected)
                            {
                                PropertyGridTemplateCache.Current(option.UIDefn.UserState,option.UIDefn.Engine).AddSelectedOption(option);
                            }
                        }

                        // Row state is carried as bare flag attributes: std, bstd, vstd, selected,
                        // error and hide. Disabled options get excl, plus hideincompat when
                        // HideIncompat is set, while allow is added only for a disabled option
                        // that still permits incompatibility. data-explicitsort-unsaved marks rows
                        // whose explicit sort index differs from the draft index while reordering
                        // is on.
                        hg.Add(FluentExtensions.AsHtmlElement("tr")
                            .Having(FluentExtensions.AsAttribute("id", option.ClientId))
                            .Having(FluentExtensions.AsAttribute("onmouseenter", "expRowMouseOver(this);"))
                            .Having(FluentExtensions.AsAttribute("onmouseleave", "expRowMouseOver(this);"))
                            .Having(FluentExtensions.AsAttribute("std").If(option.IsStandard))
                            .Having(FluentExtensions.AsAttribute("bstd").If(option.IsBaseStandard))
                            .Having(FluentExtensions.AsAttribute("vstd").If(option.IsVariantStandard))
                            .Having(FluentExtensions.AsAttribute("isconfigurable").If(option.PageSection.IsConfigurable && !option.IsNoneOption))
                            .Having(FluentExtensions.AsAttribute("class", "xGridNone").If(option.IsNoneOption))
                            .Having(gridStyle.GetRowStyle)
                            .Having(FluentExtensions.AsAttribute("data-isnoneoption", option.IsNoneOption.ToString().ToLowerInvariant()))
                            .Having(FluentExtensions.AsAttribute("data-groupid", groupIdentifier))
                            .Having(FluentExtensions.AsAttribute("selected").If(option.Selected))
                            .Having(FluentExtensions.AsAttribute("error").If(option.Error))
                            .Having(FluentExtensions.AsAttribute("allow").If(option.AllowIncompat && option.Disabled))
                            .Having(FluentExtensions.AsAttribute("hide").If(option.Hidden))
                            .Having(FluentExtensions.AsAttribute("data-explicitsort-unsaved").If(optionReordering.IsEnabled && option.ExplicitSortIndex != option.DraftExplicitSortIndex))
                            .Having(FluentExtensions.AsAttribute("obid", option.DebugId).If(!String.IsNullOrEmpty(option.DebugId)))
                            .MergeWith(FluentExtensions.AsHtmlElement("")
                                    .Having(FluentExtensions.AsAttribute("excl"))
                                    .Having(FluentExtensions.AsAttribute("hideincompat").If(option.HideIncompat))
                                    .If(option.Disabled))
                            .WithContent(FluentExtensions.AsHtmlElement("td")
                                        .Having(FluentExtensions.AsAttribute("class", "xSort fixed"))
                                        .Having(FluentExtensions.AsAttribute("tabindex", "0"))
                                        .Having(FluentExtensions.AsAttribute("onfocusin", "expEnterCell(this);"))
                                        .Having(FluentExtensions.AsAttribute("onfocusout", "expLeaveCell(event, this);"))
                                        .WithContent(FluentExtensions.AsHtmlElement("div")
                                            .Having(FluentExtensions.AsAttribute("class", "xSort-controls"))
                                            .WithAllContent(optionReordering.GenerateFeatureControls))
                                        .If(optionReordering.IsEnabled))
                            .WithContent(FluentExtensions.AsHtmlElement("td")
                                        .Having(FluentExtensions.AsAttribute("class", "xNum fixed"))
                                        .Having(FluentExtensions.AsAttribute("tabindex", "-1"))
                                        .WithContent(String.Format("{0:0}.", ++rowNum))
                                        .If(gridStyle.ShowLineNumbers))
                            .WithContent(FluentExtensions.AsHtmlElement("td")
                                        .Having(FluentExtensions.AsAttribute("class", "xSel fixed"))
                                        .Having(FluentExtensions.InStyle("display", "none").If(!gridStyle.ShowSelectors))
                                        .Having(FluentExtensions.AsAttribute("tabindex", "0"))
                                        .Having(FluentExtensions.AsAttribute("onfocusin", "expEnterCell(this);"))
                                        .Having(FluentExtensions.AsAttribute("onfocusout", "expLeaveCell(event, this);"))
                                        .WithContent(FluentExtensions.AsHtmlElement("input")
                                            .Having(FluentExtensions.AsAttribute("id").WithValue(() => (option.IsNoneOption ? '~' : (char)secDefn.OptionIdPrefix) + option.ClientId))
                                            .Having(FluentExtensions.AsAttribute("type", checkVisibleScalarCheckbox ? "CHECKBOX" : "RADIO"))
                                            .Having(FluentExtensions.AsAttribute("name", secDefn.Id).If(!checkVisibleScalarCheckbox))
                                            .Having(FluentExtensions.AsAttribute("onclick", "chg(event, this);"))
                                            .Having(FluentExtensions.AsAttribute("checked").If(option.Selected))
                                            .Having(FluentExtensions.AsAttribute("disabled").If(option.Locked || option.Disabled && !option.Error && !option.AllowIncompat))
                                            .If(isEditable))
                                        .If(gridStyle.ShowSelectors)));
                        String tooltipText;
                        // The row tooltip key is built from "tgho" plus the category client id, so
                        // every option of a category shares one cached tooltip. The handlers are
                        // attached only when TryCache succeeds, and the result is embedded in a
                        // JavaScript string literal.
                        if (TooltipHelper.TryCache(() => "tgho" + option.Category.ClientId, gridStyle.Tooltip, CustomTooltipSupport.Template, CustomTooltipEncoding.Base64, out tooltipText))
                        {
                            hg.Last().Having(FluentExtensions.AsAttribute("onmousemove", "tip.show(event, \"" + tooltipText + "\");"))
                                .Having(FluentExtensions.AsAttribute("onmouseout", "tip.hide();"));
                        }

                        // None options skip the property cells entirely and fall through to the
                        // spanning cell after the loop.
                        if (!option.IsNoneOption)
                        {
                            foreach (var ptr in propsToRender)
                            {
                                var propId = ptr.PropId;
                                // Styles are looked up per category and property, so the same
                                // property can be shown in one category and hidden in another. An
                                // invisible style produces no cell at all.
                                var style = propStyles[option.CategoryId, propId];
                                if (style.Visible)
                                {
                                    // Ids beginning with "$" denote system columns that read
                                    // option fields directly instead of a property value.
                                    if (propId.StartsWith("$"))
                                    {
                                        String tt = null, cssClass = null, bo = null;
                                        Object obj = null;
                                        PropertyFormatBase pfb = null;
                                        // In each case, tt becomes part of the tooltip key,
                                        // cssClass sets the cell class, bo names the master
                                        // property used for lookup and formatting, and obj holds
                                        // the content. An id not listed here leaves all four null
                                        // and yields an empty cell that still has its attributes.
                                        switch (propId)
                                        {
                                            case "$OptionID": tt = "i"; cssClass = "xSys"; bo = "SalesCode"; obj = option.Id; break;
                                            case "$OptionDesc": tt = "d"; cssClass = "xSys"; bo = "Description"; obj = option.Description; break;
                                            case "$OptionLongDesc": tt = "l"; cssClass = "xSys"; obj = option.LongDescription; break;
                                            case "$OptionImage": tt = "m"; cssClass = "xSys"; obj = GridHelper.BuildImageTag(option, style); break;
                                            case "$OptionPrice": cssClass = "xSys"; bo = "Price"; obj = option.Price; pfb = option.UIDefn.Engine.PriceFormat; break;
                                            // In a read-only grid, the clone and new-option link
                                            // cases break before obj is set, so the cell stays
                                            // empty but remains in place to keep the columns
                                            // aligned.
                                            case "$CloneOptionLink": cssClass = "xBtn"; if (!isEditable) { break; } obj = style.GetCloneOptionLink(optionReordering.IsEnabled); break;
                                            case "$OptionInfoLink": cssClass = "xBtn"; obj = style.GetOptionInfoLink(); break;
                                            case "$NewOptionLink": cssClass = "xBtn"; if (!isEditable) { break; } obj = style.GetNewOptionLink(optionReordering.IsEnabled); break;
                                            case "$ChildConfigControls":
                                                cssClass = "xCCfgOpt";
                                                obj = style.GetChildConfigControls(option);
                                                break;
                                            // Both object-link ids share one builder and set no
                                            // css class, so the class attribute carries at most "
                                            // fixed".
                                            case "$ObjectLink":
                                            case "$ObjectLinkSet":
                                                obj = ObjectLinkHelper.BuildObjectLinks(option, DisplayLayoutType.Grid);
                                                break;

                                        }
                                        // The property is looked up by the master name held in bo,
                                        // and only to add data-propertyclientid. When no property
                                        // is found, that attribute is left out.
                                        props.TryPeek(bo, out var prop);
                                        FluentHtmlElement cell;
                                        hg.Last().WithContent(cell = FluentExtensions.AsHtmlElement("td")
                                            .Having(FluentExtensions.AsAttribute("class")
                                                .UnlessNoValues()
                                                .WithValue(cssClass + (ptr.IsFixed ? " fixed" : String.Empty)))
                                            .Having(Conditional.From<FluentHtmlStyleAttribute>(() => style.GetCellStyle(ControlType.None, true))
                                                .If(style.HasCellStyle(ControlType.None)))
                                            .Having(FluentExtensions.AsAttribute("propid", propId).If(isPropIdExist || style.EmitPropertyId))
                                            .Having(FluentExtensions.AsAttribute("data-propertyname", propId))
                                            .Having(FluentExtensions.AsAttribute("data-propertyclientid", prop?.ClientId).If(prop != null))
                                            .Having(FluentExtensions.AsAttribute("tabindex", "0"))
                                            .Having(FluentExtensions.AsAttribute("onfocusin", "expEnterCell(this);"))
                                            .Having(FluentExtensions.AsAttribute("onfocusout", "expLeaveCell(event, this);"))
                                            .Having(FluentExtensions.AsAttribute("onclick", "selOpt(event);").If(style.DoesSelect(propId))));
                                        String tooltipKey;
                                        // A null tt adds nothing to the concatenation, so the
                                        // price, link and object-link columns share the key "tgh"
                                        // plus the section client id.
                                        if (TooltipHelper.TryCache(() => "tgh" + tt + settings.CatSection.ClientId, style.Tooltip, CustomTooltipSupport.Template, CustomTooltipEncoding.Base64, out tooltipKey))
                                        {
                                            cell.Having(FluentExtensions.AsAttribute("onmousemove", "tip.show(event, \"" + tooltipKey + "\");"))
                                                .Having(FluentExtensions.AsAttribute("onmouseout", "tip.hide();"));
                                        }
                                        // Content named by a master property is formatted through
                                        // it, using the engine price format for prices. If the
                                        // master property is missing, ToString is used instead.
                                        // Example: "$OptionPrice" with a master "Price" property
                                        // gives the formatted price, not the raw number.
                                        if (bo != null && obj != null)
                                        {
                                            cell.WithContent(_masterProperties.TryGetProperty(bo, out var mp) ? mp.ApplyFormat(obj, pfb, null) : obj.ToString());
                                        }
                                        else if (obj != null)
                                        {
                                            // Without a master name the content is supplied
                                            // through a callback, so ToString runs only when the
                                            // cell is written.
                                            cell.WithPureContent(() => obj.ToString());
                                        }
                                    }
                                    else
                                    {
                                        PropertyGridValue pgv;
                                        // The category-specific property is tried first, then the
                                        // property by id alone. If neither exists, no cell is
                                        // added for this column, so the row has fewer cells than
                                        // the header.
                                        if (props.TryPeek(option.CategoryId, propId, out var prop) ||
                                            props.TryPeek(propId, out prop))
                                        {
                                            pgv = null;
                                            // Only a selected option contributes its own value for
                                            // the property: the first enumerated property whose id
                                            // matches.
                                            if (option.Selected)
                                            {
                                                var an = option.EnumProps().FirstOrDefault(p => StringExt.AreEqual(p.PropertyId, prop.PropId));
                                                if (an != null)
                                                {
                                                    pgv = new PropertyGridValue(an);
                                                }
                                            }

                                            // If the section allows previews and no selected value
                                            // was found, the first matching previewable value is
                                            // used instead. This lets unselected options show a
                                            // value.
                                            var pur = settings.CatSection.HasPreviewableProperty;
                                            if (pgv == null)
                                            {
                                                if (pur)
                                                {
                                                    var fi = option.EnumProps().FirstOrDefault(p =>
                                                        StringExt.AreEqual(p.PropertyId, prop.PropId) && p.IsPreviewable);
                                                    if (fi != null)
                                                    {
                                                        pgv = new PropertyGridValue(fi);
                                                    }
                                                }
                                            }
                                            FluentHtmlElement cell;
                                            // The cell id joins the property and option client
                                            // ids, which makes it unique per row and column. When
                                            // the option is unselected and the section has no
                                            // previewable property, the cell is marked noSel.
                                            // Otherwise hide, err and proplocked reflect the
                                            // value, provided one was found. The pv attribute
                                            // carries the HTML-encoded static display value only
                                            // for previewable values that are not null.
                                            hg.Last().WithContent(cell = FluentExtensions.AsHtmlElement("td")
                                                            .Having(FluentExtensions.AsAttribute("id")
                                                                .WithValue(prop.ClientId + option.ClientId))
                                                            .Having(FluentExtensions.AsAttribute("propid", propId)
                                                                .If(isPropIdExist || style.EmitPropertyId))
                                                            .Having(FluentExtensions.AsAttribute("data-propertyclientid", prop.ClientId))
                                                            .Having(FluentExtensions.AsAttribute("data-propertyid", propId))
                                                            .Having(FluentExtensions.AsAttribute("class", prop.ControlType == ControlType.Label ? "xStatic" : "xCtl") + (ptr.IsFixed ? " fixed" : String.Empty))
                                                            .Having(Conditional.From<FluentHtmlStyleAttribute>(() => style.GetCellStyle(prop.ControlType, false)).If(style.HasCellStyle(prop.ControlType)))
                                                            .Having(FluentExtensions.AsAttribute("tabindex", "0"))
                                                            .Having(FluentExtensions.AsAttribute("onfocusin", "expEnterCell(this);"))
                                                            .Having(FluentExtensions.AsAttribute("onfocusout", "expLeaveCell(event, this);"))
                                                            .MergeWith(Conditional.From<FluentHtmlElement>(() => FluentExtensions.AsHtmlElement("")
                                                                        .Having(FluentExtensions.AsAttribute("noSel")))
                                                                        .If(!option.Selected && !pur)
                                                                        .Else(Conditional.From<FluentHtmlElement>(() => FluentExtensions.AsHtmlElement("")
                                                                        .Having(FluentExtensions.AsAttribute("hide").If(pgv.IsHidden))
                                                                        .Having(FluentExtensions.AsAttribute("err").If(pgv.IsError))
                                                                        .Having(FluentExtensions.AsAttribute("proplocked").If(pgv.IsReadOnly)))
                                                                        .If(pgv != null)))
                                                            .Having(FluentExtensions.AsAttribute("pv").WithValue(() => HttpUtility.HtmlEncode(prop.GetStaticDisplayValue(pgv, true, pgv.RenderContext, true)))
                                                                .If(pgv != null && pgv.IsPreviewable && pgv.Value != null)));
                                            String tooltipKey;
                                            // Property cell tooltips are keyed by section and
                                            // property client ids, so each column shares one
                                            // tooltip across all options.
                                            if (TooltipHelper.TryCache(() => "tgh" + settings.CatSection.ClientId + prop.ClientId, style.Tooltip, CustomTooltipSupport.Template, CustomTooltipEncoding.Base64, out tooltipKey))
                                            {
                                                cell.Having(FluentExtensions.AsAttribute("onmousemove", "tip.show(event, \"" + tooltipKey + "\");"))
                                                    .Having(FluentExtensions.AsAttribute("onmouseout", "tip.hide();"));
                                            }
                                            if (pgv != null)
                                            {
                                                // A control is rendered only when a value exists and
                                                // the option is selected or the value is
                                                // previewable. Any other cell keeps its attributes
                                                // but has no content.
                                                if (option.Selected || pgv.IsPreviewable)
                                                {
                                                    // A hidden value that has no list is passed as null
                                                    // rather than as pgv. !option.Selected is passed so
                                                    // that previewed-only values render differently from
                                                    // selected ones. Rendering is deferred to the
                                                    // callback, which receives the writer.
                                                    cell.WithPureContent(_ => prop.RenderControl(_jsw, option.ClientId, style, getPropCustomAttributes(prop, pgv), false, pgv.IsHidden && !pgv.HasList ? null : pgv, !option.Selected, PropGridType.Horizontal, pgv.RenderContext));
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // Skips the none cell, which belongs only to none options.
                            continue;
                        }

                        // The none cell spans one column per property to render, and clicking
                        // anywhere in it selects the option. Its label comes from the grid style's
                        // NoneLabel when that is set, otherwise from the "NONE_OPTION" string.
                        hg.Last().WithContent(FluentExtensions.AsHtmlElement("td")
                                    .Having(FluentExtensions.AsAttribute("class", "xSys"))
                                    .Having(FluentExtensions.InStyle("cursor", "pointer"))
                                    .Having(FluentExtensions.AsAttribute("colspan", $"{propsToRender.Count}"))
                                    .Having(FluentExtensions.AsAttribute("onclick", "selOpt(event);"))
                                    .Having(FluentExtensions.AsAttribute("onfocusin", "expEnterCell(this);"))
                                    .Having(FluentExtensions.AsAttribute("onfocusout", "expLeaveCell(event, this);"))
                                    .Having(FluentExtensions.AsAttribute("data-noneoption"))
                                    .WithContent(String.IsNullOrEmpty(gridStyle.NoneLabel) ? StringCache.GetStrings(null, null)["NONE_OPTION"] : StringCache.ResolveString(gridStyle.NoneLabel))
                        );
                    }

                    // The list is complete here, so the caller gets every row already built.
                    return hg;
                }
            }
        }
  }
}
