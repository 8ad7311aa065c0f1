/*
 * Renders the preview HTML for one category of a property grid: an outer fieldset with an optional
 * legend around a table, and the rows that place each property according to the grid's layout XML.
 * buildPreviewPropsGrid_template reads the category's flowLayout r rows, which FlowLayoutWriter
 * rewrites first when a preceding flow break exists. It turns each c column into a cell holding an
 * inner table, and fills that table with decoration rows (sep, spc, txt) and property rows.
 * Properties are taken from the shared PropGridPropertySet through Consume and ConsumeNext, so its
 * consumption state advances as rows are built. When there are no layout rows, buildInnerColumn
 * lists the remaining properties in a single column, using the same caption and value templates
 * and m attribute codes.
 */
namespace Renlerio.MPC.WebComponents.Configurator.UI.Controls
{
    using Renlerio.Common.AbstractDataTypes;
    using Renlerio.Common.Configuration.Settings;
    using Renlerio.Core.Utility.Xml;
    using Renlerio.MPC.Common.UI.Components;
    using Renlerio.RegexLib;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web;
    using System.Xml;
    using System.Xml.XPath;

    using QuoteStyle = Common.UI.Components.QuoteStyle;

    /// <summary>
    /// The <see cref="PropertyGridBuilder"/> builds the HTML of property grids for configurator pages with a fluent API.
    /// </summary>
    /// <threadsafety instance="false" static="false"/>
    public sealed partial class PropertyGridBuilder
    {
        internal sealed partial class PreviewLayoutWriter : LayoutWriterBase
        {
            /// <summary>
            /// Builds the outer fieldset with id "G:$:", a valueless isPreview attribute, class
            /// xPGOuter and grid styling that depends on _visible. The If call applies to the whole
            /// legend element, so the legend is added only when Grid.PreviewTitle is non-empty, and
            /// its text goes through LocData.Resolve. The rows of the xPG table come from
            /// buildPreviewPropsGrid_grid through WithAllContent.
            /// </summary>
            private FluentHtmlElement buildGroupBoxGridElement(PropGridPropertySet props)
            {
                var fluent = new FluentHtmlElement("fieldset")
                    .Having(new FluentXmlAttribute("id", "G:$:").UsingQuoteStyle(Common.UI.Components.QuoteStyle.SingleQuote))
                    .Having(new FluentXmlAttribute("isPreview"))
                    .Having(new FluentXmlAttribute("class", "xPGOuter").UsingQuoteStyle(Common.UI.Components.QuoteStyle.SingleQuote))
                    .Having(getCustomPreviewPropGridStyleFluent(Grid, false, _visible))
                    .WithContent(new FluentHtmlElement("legend")
                        .Having(new FluentXmlAttribute("title"))
                        .Having(getCustomPreviewPropGridStyleFluent(Grid, true, true))
                        .WithContent(LocData.Resolve(Grid.PreviewTitle))
                        .If(!string.IsNullOrEmpty(Grid.PreviewTitle)))
                    .WithContent(new FluentHtmlElement("table")
                        .Having(new FluentXmlAttribute("class", "xPG").UsingQuoteStyle(Common.UI.Components.QuoteStyle.SingleQuote))
                        .WithAllContent(buildPreviewPropsGrid_grid(props)));
                return fluent;
            }

            /// <summary>
            /// Returns an iterator over the r row elements of this category's flowLayout, or null.
            /// When the style collection reports a preceding flow break, the flowLayout node is
            /// first passed to FlowLayoutWriter.RewriteFlowLayoutXml, and rows are taken from the
            /// rewritten tree; a null rewrite gives null. Otherwise rows are selected straight from
            /// the layout, and a null navigator gives null, so callers must handle a null result.
            /// </summary>
            private System.Xml.XPath.XPathNodeIterator selectInnerTableRows(System.Xml.XPath.XPathNavigator gridLayoutNav, 
                FlowLayoutWriter.FlowPropertyStyleCollection propStyles, PropGridPropertySet props)
            {
                // rewrite the flow layout if it has a preceding flow break

                XPathNodeIterator result = (propStyles.HasPrecedingFlowBreak)
                    ? new Func<XPathNodeIterator>(() =>
                    {
                        // CatId is placed inside a double-quoted XPath predicate, and
                        // SelectSingleNode returns the first flowLayout under the category whose
                        // id matches.
                        var gridLayout = gridLayoutNav.SelectSingleNode(string.Concat("//gridLayout/category[@id=\"", CatId, "\"]/flowLayout"));
                        var rewritten = FlowLayoutWriter.RewriteFlowLayoutXml(gridLayout, CatId, props, propStyles);
                        // The rewritten tree is rooted at flowLayout, so the absolute path
                        // /flowLayout/r is used here instead of the //gridLayout path in the other
                        // branch.
                        return (rewritten != null) ? rewritten.Select("/flowLayout/r") : null;

                    }).Invoke()
                    : gridLayoutNav?.Select(string.Concat("//gridLayout/category[@id=\"", CatId, "\"]/flowLayout/r"));
                return result;
            }

            /// <summary>
            /// Turns a non-property layout child into a table row spanning both columns. sep gives
            /// a centered xSep divider, spc an empty spacer cell, and txt a cell holding text. Each
            /// style attribute is written only when the FlowLayoutPropertyStyle loaded from the
            /// node reports that style.
            /// </summary>
            private FluentHtmlElement buildDecorItem(XPathNavigator fldNode)
            {
                // The style is loaded before the node name is checked, so this also runs for nodes
                // that end up returning null.
                var tdStyle = FlowLayoutPropertyStyle.LoadForLayoutElement(fldNode);
                switch (fldNode.Name)
                {
                    case "sep":
                        // <tr><td colspan="2" style="text-align:center;"><div class="xSep"<% if (sepStyle != null) { %> style="<%= sepStyle %>"<% } %>></div></td></tr>
                        {
                            // A null value means there is no style; the If on the attribute then
                            // drops it instead of writing an empty style attribute.
                            var sepStyle = (tdStyle.HasSepStyle) ? tdStyle.GetSepStyle() : null;
                            var result = new FluentHtmlElement("tr")
                                .WithContent(new FluentHtmlElement("td")
                                    .Having(new FluentXmlAttribute("colspan", "2").UsingQuoteStyle(QuoteStyle.SingleQuote))
                                    .Having(new FluentHtmlStyleAttribute("text-align", "center").UsingQuoteStyle(QuoteStyle.SingleQuote))
                                    .WithContent(new FluentHtmlElement("div")
                                    .Having(new FluentXmlAttribute("class", "xSep").UsingQuoteStyle(QuoteStyle.SingleQuote))
                                        .Having(new FluentXmlAttribute("style", sepStyle).UsingQuoteStyle(QuoteStyle.SingleQuote)
                                            .If(sepStyle != null))));
                            return result;
                        }
                    case "spc":
                        {
                            // <tr><td colspan="2"<% if (spcStyle != null) { %> style="<%= spcStyle %>"<% } %>></td></tr>
                            var spcStyle = (tdStyle.HasSpcStyle) ? tdStyle.GetSpcStyle() : null;
                            var result = new FluentHtmlElement("tr")
                                .WithContent(new FluentHtmlElement("td")
                                    .Having(new FluentXmlAttribute("colspan", "2").UsingQuoteStyle(QuoteStyle.SingleQuote))
                                        .Having(new FluentXmlAttribute("style", spcStyle).UsingQuoteStyle(QuoteStyle.SingleQuote)
                                            .If(spcStyle != null)));
                            return result;
                        }
                    case "txt":
                        {
                            // <tr><td colspan="2"<% if (txtStyle != null) { %> style="<%= txtStyle %>"<% } %>><%= txtContents %></td></tr>
                            var txtStyle = (tdStyle.HasTxtStyle) ? tdStyle.GetTxtStyle() : null;
                            // The cell text comes from the node through GetTxtText with LocData,
                            // so a txt item can carry localized text as well as its optional
                            // style.
                            var result = new FluentHtmlElement("tr")
                                .WithContent(new FluentHtmlElement("td")
                                    .Having(new FluentXmlAttribute("colspan", "2").UsingQuoteStyle(QuoteStyle.SingleQuote))
                                        .Having(new FluentXmlAttribute("style", txtStyle).UsingQuoteStyle(QuoteStyle.SingleQuote)
                                            .If(txtStyle != null))
                                        .WithContent(tdStyle.GetTxtText(LocData)));
                            return result;
                        }
                }
                // Reached for any name other than sep, spc or txt, including unnamed text or
                // comment nodes that SelectChildren(All) hands over from the caller.
                return null;
            }

            /// <summary>
            /// Yields the preview rows for one category. With layout rows, each r becomes an outer
            /// tr/td/table wrapper around a single tr whose cells are that r's c columns. Without
            /// rows, one wrapper holds every property still left in props. Because this is an
            /// iterator, the layout read and all property consumption happen only when the caller
            /// enumerates the result.
            /// </summary>
            private IEnumerable<FluentHtmlElement> buildPreviewPropsGrid_template(PropGridPropertySet props)
            {
                // Read once per call; when the Property flag is set in the debug-id setting, each
                // property row also gets a propid attribute.
                bool shouldEmitPropertyId = ExpSettings.Site.CPQ.DebugIds.HasFlag(DebugIdInclusion.Property);

                var gridLayoutNav = Grid.Layout.GetNavigator();
                // Built from a separate navigator over the same layout. It supplies per-property
                // styles and the flow-break check used by selectInnerTableRows.
                var propStyles = new FlowLayoutWriter.FlowPropertyStyleCollection(Grid.Layout.GetNavigator(), props, CatId);
                var rowsNodeIter = selectInnerTableRows(gridLayoutNav, propStyles, props);

                // A null iterator from selectInnerTableRows counts as zero rows, which sends
                // control to the no-layout branch.
                var numRowsLeftToProcess = rowsNodeIter?.Count ?? 0;

                if (numRowsLeftToProcess > 0)
                {
                    while (rowsNodeIter.MoveNext())
                    {
                        var rowHtmlElement = new FluentHtmlElement("tr");
                        var tdMasterPropertyContainer = rowsNodeIter.Current;

                        var tdCount = 0;
                        var tpropCount = 0;

                        System.Xml.XPath.XPathNodeIterator tdIter = null;

                        if (tdMasterPropertyContainer != null)
                        {
                            // Each c child of the row is one column cell; tpropCount counts down
                            // as cells are visited so each cell's position can be worked out.
                            tdIter = tdMasterPropertyContainer.Select("c");
                            tdCount = tpropCount = tdIter.Count;
                        }

                        if (tpropCount > 0 && tdIter != null)
                        {
                            while (tdIter.MoveNext())
                            {
                                --tpropCount;

                                var tdNav = tdIter.Current;
                                // Example with three cells: tpropCount becomes 2, 1 and 0 in turn.
                                // The first cell then has only following siblings, the middle cell
                                // has both, and the last has only prior ones. A lone cell has
                                // neither.
                                bool hasPriorSiblings = (tdCount > 1) && tpropCount < (tdCount - 1);
                                bool hasFollowingSiblings = (tdCount > 1) && tpropCount != 0;

                                var paddingLeftStr = tdNav.GetAttributeValue("PaddingLeft", (string)null);
                                var paddingRightStr = tdNav.GetAttributeValue("PaddingRight", (string)null);
                                var tdWidthStr = tdNav.GetAttributeValue("Width", (string)null);

                                // An explicit PaddingLeft wins. Otherwise only cells after the
                                // first get 5px, which spaces adjacent cells without padding the
                                // row's outer left edge.
                                var paddingLeft = string.IsNullOrWhiteSpace(paddingLeftStr)
                                    ? hasPriorSiblings ? "5px" : null
                                    : paddingLeftStr;

                                // Mirrors the left rule: every cell except the last gets 5px on
                                // its right unless PaddingRight is given.
                                var paddingRight = string.IsNullOrWhiteSpace(paddingRightStr)
                                    ? hasFollowingSiblings ? "5px" : null
                                    : paddingRightStr;

                                // A width that is whitespace only is treated as absent. A set
                                // width is written as both width and max-width, so the cell is
                                // held to that size.
                                var width = string.IsNullOrWhiteSpace(tdWidthStr)
                                    ? null
                                    : tdWidthStr;

                                var columnHtmlElement = new FluentHtmlElement("td")
                                    .Having(new FluentHtmlStyleAttribute("vertical-align", "top").UsingQuoteStyle(QuoteStyle.SingleQuote))
                                    .Having(new FluentHtmlStyleAttribute("padding-left", paddingLeft).If(paddingLeft != null))
                                    .Having(new FluentHtmlStyleAttribute("padding-right", paddingRight).If(paddingRight != null))
                                    .Having(new FluentHtmlStyleAttribute("width", width).If(width != null))
                                    .Having(new FluentHtmlStyleAttribute("max-width", width).If(width != null));

                                var innerTableHtmlElement = new FluentHtmlElement("table")
                                    .Having(new FluentXmlAttribute("class", "xP").UsingQuoteStyle(QuoteStyle.SingleQuote));

                                // Child nodes are visited in document order, so decoration items
                                // and f property slots appear in the cell in the order the layout
                                // lists them.
                                var fldNodeIter = tdNav.SelectChildren(System.Xml.XPath.XPathNodeType.All);
                                while (fldNodeIter.MoveNext())
                                {
                                    var fldNode = fldNodeIter.Current;
                                    if (fldNode.Name != "f")
                                    {
                                        innerTableHtmlElement.WithContent(buildDecorItem(fldNode));
                                    }
                                    else
                                    {
                                        PropertyBase prop = null;
                                        FlowLayoutPropertyStyle propStyle = null;
                                        var propId = XmlCommon.GetAttributeValue(fldNode, "pid", (string)null);
                                        // A pid is tried first against this category. If the pid
                                        // is missing or Consume fails, the next unconsumed
                                        // property is taken instead. When neither succeeds, the
                                        // slot emits nothing.
                                        var consumed = (propId != null && props.Consume(CatId, propId, out prop)) || props.ConsumeNext(out prop);
                                        if (consumed)
                                        {
                                            // property grid layout xml for each property may
                                            // optionally specify an associated label position 
                                            // and/or inclusion w/ generous value, in additional
                                            // to standard presentational layout styling. 
                                            //
                                            propStyle = propStyles[prop];

                                            // Without a style entry the property falls back to no
                                            // merge and a Left label, which takes the single-row
                                            // branch.
                                            var mergeRowLayout = propStyle?.MergeRow ?? false;
                                            var labelPositionLayout = propStyle?.LabelPosition ?? LabelPositionLocation.Left;
                                            // handle merge options which allow caption and value to be 
                                            // shown in one row and side by side as default
                                            //
                                            if (mergeRowLayout || (labelPositionLayout != LabelPositionLocation.Above && labelPositionLayout != LabelPositionLocation.Below))
                                            {
                                                // Merged rows and Left or Right labels share one tr
                                                // whose id is the property's ClientId plus ":$:".
                                                // Merge takes precedence for the m attribute because
                                                // the right code requires mergeRowLayout to be
                                                // false. A Left label gets no m attribute.
                                                var trInnerRow = new FluentHtmlElement("tr")
                                                    .Having(new FluentXmlAttribute("id", prop.ClientId + ":$:").UsingQuoteStyle(QuoteStyle.SingleQuote))
                                                    .Having(new FluentXmlAttribute("propid", prop.PropId).UsingQuoteStyle(QuoteStyle.SingleQuote).If(shouldEmitPropertyId && !string.IsNullOrEmpty(prop.PropId)))
                                                    .Having(new FluentXmlAttribute("m", _labelMergedCode).UsingQuoteStyle(QuoteStyle.SingleQuote).If(mergeRowLayout))
                                                    .Having(new FluentXmlAttribute("m", _labelPositionRightCode).UsingQuoteStyle(QuoteStyle.SingleQuote).If(!mergeRowLayout && labelPositionLayout == LabelPositionLocation.Right))
                                                    // make the full grid preview use the same property template 
                                                    // as the preview run-time property grid for visual consistency.
                                                    //
                                                    .WithAllContent(buildCaptionValueElements(prop, Grid.PreviewLabelDelimiter, propStyle));

                                                innerTableHtmlElement.WithContent(trInnerRow);
                                            }
                                            else
                                            {
                                                // handle label above or below value options
                                                //
                                                var fluentPropCaption = new FluentHtmlElement("tr").WithContent(buildCaptionElement(prop, Grid.PreviewLabelDelimiter, propStyle));
                                                // Only the value row carries the id, propid and m
                                                // attributes; the caption row is a bare tr around
                                                // the caption element.
                                                var fluentPropValue = new FluentHtmlElement("tr")
                                                    .Having(new FluentXmlAttribute("id", prop.ClientId + ":$:").UsingQuoteStyle(QuoteStyle.SingleQuote))
                                                    .Having(new FluentXmlAttribute("propid", prop.PropId).UsingQuoteStyle(QuoteStyle.SingleQuote).If(shouldEmitPropertyId && !string.IsNullOrEmpty(prop.PropId)))
                                                    .Having(new FluentXmlAttribute("m", _labelPositionBelowCode).UsingQuoteStyle(QuoteStyle.SingleQuote).If(labelPositionLayout == LabelPositionLocation.Below))
                                                    .Having(new FluentXmlAttribute("m", _labelPositionAboveCode).UsingQuoteStyle(QuoteStyle.SingleQuote).If(labelPositionLayout == LabelPositionLocation.Above))
                                                    .WithContent(buildValueElement(prop, propStyle));


                                                // Above puts the caption row first. Below, the only
                                                // other value that reaches this branch, puts the
                                                // value row first.
                                                if (labelPositionLayout == LabelPositionLocation.Above)
                                                {
                                                    innerTableHtmlElement.WithContent(fluentPropCaption);
                                                    innerTableHtmlElement.WithContent(fluentPropValue);
                                                }
                                                else
                                                {
                                                    innerTableHtmlElement.WithContent(fluentPropValue);
                                                    innerTableHtmlElement.WithContent(fluentPropCaption);

                                                }
                                            }
                                        }
                                    }
                                }

                                // The inner table is added even when the cell produced no rows, so
                                // an empty c still takes up a column.
                                columnHtmlElement.WithContent(innerTableHtmlElement);
                                rowHtmlElement.WithContent(columnHtmlElement);
                            }
                        }

                        --numRowsLeftToProcess;

                        // Each layout row is wrapped in its own tr/td/table, so the cells of one r
                        // line up only with each other and not with the cells of other rows.
                        var fluent = new FluentHtmlElement("tr")
                            .WithContent(new FluentHtmlElement("td")
                                .WithContent(new FluentHtmlElement("table")
                                    .WithContent(rowHtmlElement)));

                        yield return fluent;
                    }
                }
                else
                {
                    // automatically show all props not consumed (in their solution order) inside a single 
                    // generated row/column when no layout is specified.
                    //
                    var innerColHtml = new FluentHtmlElement("tr") // htmlRow
                        .WithContent(new FluentHtmlElement("td") // htmlCol
                            .Having(new FluentHtmlStyleAttribute("vertical-align", "top").UsingQuoteStyle(QuoteStyle.SingleQuote))
                            .WithContent(new FluentHtmlElement("table") // htmlInnerTable
                                .Having(new FluentXmlAttribute("class", "xP").UsingQuoteStyle(QuoteStyle.SingleQuote))
                                .WithAllContent(buildInnerColumn(props, propStyles, shouldEmitPropertyId))));

                    // The generated column gets the same tr/td/table wrapper as a layout row, so
                    // the caller receives one outer row either way.
                    var result = new FluentHtmlElement("tr")
                        .WithContent(new FluentHtmlElement("td")
                            .WithContent(new FluentHtmlElement("table")
                                .WithContent(innerColHtml)));

                    yield return result;
                }
            }

            /// <summary>
            /// Yields inner-table rows for every property left in props, in the order ConsumeNext
            /// returns them, using the same merge and label-position rules as the layout path. Each
            /// property gives one row, or two when its label is Above or Below. Properties are
            /// consumed only as the caller enumerates the sequence.
            /// </summary>
            private IEnumerable<FluentHtmlElement> buildInnerColumn(PropGridPropertySet props, FlowLayoutWriter.FlowPropertyStyleCollection propStyles, bool shouldEmitPropertyId)
            {
                PropertyBase propertyInstance;

                while (props.ConsumeNext(out propertyInstance))
                {
                    // property grid layout xml for each property may
                    // optionally specify an associated label position 
                    // and/or inclusion w/ generous value, in additional
                    // to standard presentational layout styling. 
                    //
                    var propStyle = propStyles[propertyInstance];
                    // A property with no style entry defaults to no merge and a Left label, giving
                    // a single side-by-side row.
                    var mergeRowLayout = propStyle?.MergeRow ?? false;
                    var labelPositionLayout = propStyle?.LabelPosition ?? LabelPositionLocation.Left;

                    // handle merge options which allow caption and value to be 
                    // shown in one row and side by side as default
                    //
                    if (mergeRowLayout || (labelPositionLayout != LabelPositionLocation.Above && labelPositionLayout != LabelPositionLocation.Below))
                    {
                        // Carries the same attributes as the layout path: an id of ClientId plus
                        // ":$:", an optional propid, and an m code for merged or right-hand
                        // labels.
                        var trInnerRow_prop = new FluentHtmlElement("tr")
                            .Having(new FluentXmlAttribute("id", propertyInstance.ClientId + ":$:").UsingQuoteStyle(QuoteStyle.SingleQuote))
                            .Having(new FluentXmlAttribute("propid", propertyInstance.PropId).UsingQuoteStyle(QuoteStyle.SingleQuote).If(shouldEmitPropertyId && !string.IsNullOrEmpty(propertyInstance.PropId)))
                            .Having(new FluentXmlAttribute("m", _labelMergedCode).UsingQuoteStyle(QuoteStyle.SingleQuote).If(mergeRowLayout))
                            .Having(new FluentXmlAttribute("m", _labelPositionRightCode).UsingQuoteStyle(QuoteStyle.SingleQuote).If(!mergeRowLayout && labelPositionLayout == LabelPositionLocation.Right))
                        // make the full grid preview use the same property template 
                        // as the preview run-time property grid for visual consistency.
                        //
                        .WithAllContent(buildCaptionValueElements(propertyInstance, Grid.PreviewLabelDelimiter, propStyle));

                        // yield return a single row holding the caption and value;
                        // the caller is responsible for grouping the row inside a <table>.
                        //
                        yield return trInnerRow_prop;
                    }
                    else
                    {
                        // handle label above or below value options
                        //
                        var fluentPropCaption = new FluentHtmlElement("tr").WithContent(buildCaptionElement(propertyInstance, Grid.PreviewLabelDelimiter, propStyle));
                        // As in the layout path, only the value row gets id, propid and the above
                        // or below m code.
                        var fluentPropValue = new FluentHtmlElement("tr")
                            .Having(new FluentXmlAttribute("id", propertyInstance.ClientId + ":$:").UsingQuoteStyle(QuoteStyle.SingleQuote))
                            .Having(new FluentXmlAttribute("propid", propertyInstance.PropId).UsingQuoteStyle(QuoteStyle.SingleQuote).If(shouldEmitPropertyId && !string.IsNullOrEmpty(propertyInstance.PropId)))
                            .Having(new FluentXmlAttribute("m", _labelPositionBelowCode).UsingQuoteStyle(QuoteStyle.SingleQuote).If(labelPositionLayout == LabelPositionLocation.Below))
                            .Having(new FluentXmlAttribute("m", _labelPositionAboveCode).UsingQuoteStyle(QuoteStyle.SingleQuote).If(labelPositionLayout == LabelPositionLocation.Above))
                            .WithContent(buildValueElement(propertyInstance, propStyle));


                        // Above yields the caption row and then the value row; Below yields them
                        // in the reverse order.
                        if (labelPositionLayout == LabelPositionLocation.Above)
                        {
                            yield return fluentPropCaption;
                            yield return fluentPropValue;
                        }
                        else
                        {
                            yield return fluentPropValue;
                            yield return fluentPropCaption;
                        }
                    }
                }
            }
        }
    }
}
