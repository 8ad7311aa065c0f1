/*
 * Builds the read-only preview of a property set as HTML table rows. Preview properties are spread
 * over Grid.PreviewColumnCount columns, each a nested table, and filled column by column or in one
 * running sequence, depending on PreviewOrientation. A property's flow-layout style decides the
 * cell arrangement: one merged cell, caption and value side by side, or caption and value in
 * separate rows. Every cell gets a "ct" attribute taken from _cellId and indexed by CellType.
 * Values come from each property's static display text for its current value.
 */
#pragma warning disable 1591

namespace Renlerio.MPC.WebComponents.Configurator.UI.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Web.UI.WebControls;
    using System.Xml.XPath;
    using static Renlerio.Common.AbstractDataTypes.ConditionalExtensions;
    using Common;
    using Renlerio.Common.Configuration.Settings;
    using Common.StateManagement;
    using Common.UI;
    using Common.Web;
    using Common.UI.Components;
    using Core.Mpc.DataAccess.Identifiers;
    using Core.Utility.Xml;
    public sealed partial class PropertyGridBuilder
    {
		internal sealed partial class PreviewLayoutWriter : LayoutWriterBase
		{
			/// <summary>
			/// The enum values serve as indexes into _cellId; Merged is 2, which matches the
			/// literal index used in buildMergedElement.
			/// </summary>
			private enum CellType
			{
				Caption,
				Property,
				Merged
			}

			private IEnumerable<FluentHtmlElement> buildPreviewPropsGrid_grid(PropGridPropertySet props)
			{
				// A zero column count yields no rows at all and also avoids dividing by zero
				// below.
				if (Grid.PreviewColumnCount == 0)
				{
					yield break;
				}

				int cols = Grid.PreviewColumnCount;
				// Rows per column round up: 7 preview properties in 3 columns gives 3 rows.
				int rows = (int) Math.Ceiling((decimal) props.PreviewCount/cols);

				// The propid debug attribute is emitted only when the site's debug-id setting
				// includes properties.
				bool helpID = Renlerio.Common.Configuration.Settings.ExpSettings.Site.CPQ.DebugIds.HasFlag(DebugIdInclusion.Property);

				FlowLayoutWriter.FlowPropertyStyleCollection layout = new FlowLayoutWriter.FlowPropertyStyleCollection(Grid.Layout.GetNavigator(), props, CatId);
				OptionDisplayOrientation layoutDirection = Grid.PreviewOrientation;
				// In running mode the index carries over from one column into the next, so each
				// column continues where the previous one stopped.
				int index = 0;

				var columnsRow = "tr".AsHtmlElement();
				for (int c = 0; c < cols; c++)
				{
					var td = "td".AsHtmlElement()
						.Having("vertical-align".InStyle("top").UsingQuoteStyle(QuoteStyle.SingleQuote))
						.Having("padding-left".InStyle("5px").If(c > 0))
						.Having("padding-right".InStyle("5px").If(c < cols - 1));
					var table = "table".AsHtmlElement().Having("class".AsAttribute("xP").UsingQuoteStyle(QuoteStyle.SingleQuote));
					if (layoutDirection == OptionDisplayOrientation.VerticalThenHorz)
					{
						// In this mode column c starts at item c and steps by the column count.
						// With 7 items and 3 columns, the columns hold 0,3,6 / 1,4 / 2,5. The
						// other mode gives 0,1,2 / 3,4,5 / 6.
						index = c;
					}

					for (int r = 0; r < rows; r++)
					{
						// Slots past the last preview property add no row, so a column can be
						// shorter than the others.
						if (index < props.PreviewCount)
						{
							PropertyBase p = props.PreviewPeek(index);

							// The style lookup may return null; in that case the row is not merged
							// and the label sits on the left.
							FlowLayoutPropertyStyle propStyle = layout[p];
							bool mergeRow = propStyle?.MergeRow ?? false;
							LabelPositionLocation labelPos = propStyle?.LabelPosition ?? LabelPositionLocation.Left;

							// Merged and right-label properties take a single row, tagged with the
							// matching "m" code.
							if (mergeRow || labelPos == LabelPositionLocation.Right)
							{
								var row = "tr".AsHtmlElement()
									.Having("id".AsAttribute(p.ClientId + ":$:").UsingQuoteStyle(QuoteStyle.SingleQuote))
								    .Having("propid".AsAttribute(p.PropId).UsingQuoteStyle(QuoteStyle.SingleQuote).If(helpID && !string.IsNullOrEmpty(p.PropId)))
								    .Having("m".AsAttribute(this._labelMergedCode).UsingQuoteStyle(QuoteStyle.SingleQuote).If(mergeRow))
									.Having("m".AsAttribute(this._labelPositionRightCode).UsingQuoteStyle(QuoteStyle.SingleQuote).If(!mergeRow && labelPos == LabelPositionLocation.Right))
									.WithAllContent(buildCaptionValueElements(p, Grid.PreviewLabelDelimiter, propStyle));
								table.WithContent(row);
							}
							else
							{
								// Above and below labels use two rows, and only the value row
								// carries the id, propid and "m" attributes.
								if (labelPos == LabelPositionLocation.Above || labelPos == LabelPositionLocation.Below)
								{
									FluentHtmlElement captionRow = "tr".AsHtmlElement().WithContent(buildCaptionElement(p, Grid.PreviewLabelDelimiter, propStyle));
									FluentHtmlElement valueRow = "tr".AsHtmlElement()
										.Having("id".AsAttribute(p.ClientId + ":$:").UsingQuoteStyle(QuoteStyle.SingleQuote))
										.Having("propid".AsAttribute(p.PropId).UsingQuoteStyle(QuoteStyle.SingleQuote).If(helpID && !string.IsNullOrEmpty(p.PropId)))
										.Having("m".AsAttribute(this._labelPositionBelowCode).UsingQuoteStyle(QuoteStyle.SingleQuote).If(labelPos == LabelPositionLocation.Below))
										.Having("m".AsAttribute(this._labelPositionAboveCode).UsingQuoteStyle(QuoteStyle.SingleQuote).If(labelPos == LabelPositionLocation.Above))
										.WithContent(buildValueElement(p, propStyle));

									if (labelPos == LabelPositionLocation.Above)
									{
										table.WithContent(captionRow);
										table.WithContent(valueRow);
									}
									else
									{
										table.WithContent(valueRow);
										table.WithContent(captionRow);
									}

								}
								else
								{
									// Left labels, and any other position not handled above, give
									// one row with the caption cell first and the value cell
									// second.
									var row = "tr".AsHtmlElement()
										.Having("id".AsAttribute(p.ClientId + ":$:").UsingQuoteStyle(QuoteStyle.SingleQuote))
										.Having("propid".AsAttribute(p.PropId).UsingQuoteStyle(QuoteStyle.SingleQuote).If(helpID && !string.IsNullOrEmpty(p.PropId)))
										.Having("m".AsAttribute(this._labelMergedCode).UsingQuoteStyle(QuoteStyle.SingleQuote).If(mergeRow))
										.Having("m".AsAttribute(this._labelPositionRightCode).UsingQuoteStyle(QuoteStyle.SingleQuote).If(!mergeRow && labelPos == LabelPositionLocation.Right))
										.WithAllContent(buildCaptionValueElements(p, Grid.PreviewLabelDelimiter, propStyle));
									table.WithContent(row);
								}
							}
						}

						if (layoutDirection == OptionDisplayOrientation.VerticalThenHorz)
						{
							index += cols;
						}
						else
						{
							index += 1;
						}
					}

					td.WithContent(table);
					columnsRow.WithContent(td);
				}

				// Exactly one outer row is yielded; it wraps a single cell whose table holds the
				// row of columns.
				yield return "tr".AsHtmlElement()
				   .WithContent("td".AsHtmlElement()
					.WithContent("table".AsHtmlElement()
						 .WithContent(columnsRow)));
			}

			/// <summary>
			/// Yields either one merged cell or two cells. For Left, the caption comes before the
			/// value; for every other position, the value comes first.
			/// </summary>
			private IEnumerable<FluentHtmlElement> buildCaptionValueElements(PropertyBase prop, string labelDelimiter, FlowLayoutPropertyStyle propStyle)
			{
				bool mergeRow = propStyle?.MergeRow ?? false;
				var labelPos = propStyle?.LabelPosition ?? LabelPositionLocation.Left;
				if (mergeRow)
				{
					yield return this.buildMergedElement(prop, labelDelimiter, propStyle);
				}
				else if (labelPos == LabelPositionLocation.Left)
				{
					yield return this.buildCaptionElement(prop, labelDelimiter, propStyle);
					yield return this.buildValueElement(prop, propStyle);
				}
				else
				{
					yield return this.buildValueElement(prop, propStyle);
					yield return this.buildCaptionElement(prop, labelDelimiter, propStyle);
				}

			}

			private FluentHtmlElement buildMergedElement(PropertyBase prop, string labelDelimiter, FlowLayoutPropertyStyle propStyle)
			{
				string hStyle = this.getValueCellStyle(prop, propStyle);
				bool includeLabel = propStyle?.IncludeLabel ?? true;
				var labelPos = propStyle?.LabelPosition ?? LabelPositionLocation.Left;
				// A non-breaking space is added on the side of the delimiter that faces the value,
				// so ":" becomes ":&nbsp;" for Left and "&nbsp;:" otherwise.
				labelDelimiter = labelPos == LabelPositionLocation.Left ? labelDelimiter + "&nbsp;" : "&nbsp;" + labelDelimiter;
				string cap = includeLabel ? this.getCaption(prop, labelDelimiter, propStyle) : string.Empty;
				var val = prop.GetStaticDisplayValue(this.GetPropertyValue(prop.ClientId));

				// colspan 2 lets the merged cell fill both the caption column and the value
				// column.
				var td = "td".AsHtmlElement()
					.Having("ct".AsAttribute(this._cellId[2]).UsingQuoteStyle(QuoteStyle.SingleQuote))
					.Having("req".AsAttribute().If(prop.IsRequired))
					.Having("colspan".AsAttribute("2").UsingQuoteStyle(QuoteStyle.SingleQuote));
				// Only a left label wraps the value in a span carrying the value style. Otherwise
				// the value and caption are written raw, one after the other.
				if (labelPos == LabelPositionLocation.Left)
				{
					td.WithPureContent(cap);

					var span = "span".AsHtmlElement()
						.Having("style".AsAttribute(hStyle).UsingQuoteStyle(QuoteStyle.SingleQuote).If(!string.IsNullOrEmpty(hStyle)))
						.WithPureContent(val);
					td.WithContent(span);
				}
				else
				{
					td.WithPureContent(val);
					td.WithPureContent(cap);
				}

				return td;
			}

			private FluentHtmlElement buildCaptionElement(PropertyBase prop, string labelDelimiter, FlowLayoutPropertyStyle propStyle)
			{
				bool labelBold = propStyle?.BoldLabel ?? false;
				bool includeLabel = propStyle?.IncludeLabel ?? true;
				// With IncludeLabel false the caption cell is still emitted, just empty.
				string cap = includeLabel ? this.getCaption(prop, labelDelimiter, propStyle) : string.Empty;
				return "td".AsHtmlElement()
					.Having("ct".AsAttribute(this._cellId[(int) CellType.Caption]).UsingQuoteStyle(QuoteStyle.SingleQuote))
					.Having("req".AsAttribute().If(prop.IsRequired))
					.Having("b".AsAttribute().If(labelBold))
					.WithContent(cap);
			}

			private FluentHtmlElement buildValueElement(PropertyBase prop, FlowLayoutPropertyStyle propStyle)
			{
				string hStyle = this.getValueCellStyle(prop, propStyle);
				return "td".AsHtmlElement()
					.Having("ct".AsAttribute(this._cellId[(int) CellType.Property]).UsingQuoteStyle(QuoteStyle.SingleQuote))
					.Having("style".AsAttribute(hStyle).UsingQuoteStyle(QuoteStyle.SingleQuote).If(!string.IsNullOrEmpty(hStyle)))
					.WithPureContent(prop.GetStaticDisplayValue(this.GetPropertyValue(prop.ClientId)));
			}

			private string getCaption(PropertyBase prop, string labelDelimiter, FlowLayoutPropertyStyle propStyle)
			{
				LabelPositionLocation labelPos = propStyle?.LabelPosition ?? LabelPositionLocation.Left;
				// For Left the delimiter goes after the caption text; for any other position it
				// goes before.
				var leftDelimiter = labelPos == LabelPositionLocation.Left ? string.Empty : labelDelimiter;
				var rightDelimiter = labelPos == LabelPositionLocation.Left ? labelDelimiter : string.Empty;
				string overrideLabel = propStyle?.LabelOverride;
				// The caption is rendered into a fresh writer and returned as markup text.
				JavascriptStringWriter writer = new JavascriptStringWriter();
				prop.RenderCaption(writer, leftDelimiter, rightDelimiter, overrideLabel);
				return writer.ToString();
			}

			/// <summary>
			/// A property with no layout style gets an empty value cell style.
			/// </summary>
			private string getValueCellStyle(PropertyBase prop, FlowLayoutPropertyStyle propStyle)
			{
				if (propStyle == null)
				{
					return string.Empty;
				}

				// The cell style and the control style for the property's control type are joined
				// with no separator; either part is empty when the style lacks it.
				string capStyle = propStyle.HasCellStyle ? propStyle.GetCellStyle(prop.ControlType) : string.Empty;
				string ctlStyle = propStyle.HasControlStyle(prop.ControlType) ? propStyle.GetControlStyle(prop.ControlType, KnownControlProperty.None) : string.Empty;
				string hStyleWithCtl = capStyle + ctlStyle;
				return hStyleWithCtl;
			}

			private string getCaptionStyle(FlowLayoutPropertyStyle propStyle)
			{
				// Returns the extra cell style that the style object derives from its label column
				// width.
				string result = propStyle.GetExtraCellStyle(propStyle.LabelColumnWidth);
				return result;
			}
		}
    }
}
#pragma warning restore 1591
