/*
 * Turns a category's property set and its grid-layout XML into HTML written through a
 * JavascriptStringWriter. The tabular writer's nested collection resolves per-property grid
 * styles. FlowLayoutWriter renders the flow form: it loads flow styles, rewrites the flowLayout
 * XML when Tab, Row or Column breaks are present, writes a tab strip, and then writes the outer
 * grid with one table row per layout row and one cell per column. Properties are consumed from the
 * shared set as fields are written, and whatever is left lands in the last column of the last row.
 * PropertyRowWriter writes each property's label and control cells.
 */
using System.Linq;
namespace Renlerio.MPC.WebComponents.Configurator.UI.Controls
{
	using Renlerio.Core.Utility.Collections;
	using Renlerio.Common.Configuration;
	using Renlerio.MPC.Common;
	using System;
	using System.Collections.Generic;
	using System.Text;
	using System.Text.RegularExpressions;
	using Renlerio.MPC.Common.Web;

	using System.Xml.XPath;
	using static Renlerio.Core.Utility.StringExt;
	using static Renlerio.Core.Utility.Xml.XmlCommon;
	using Renlerio.Common.Configuration.Settings;

	public sealed partial class PropertyGridBuilder
	{
		/// <summary>
		/// This encapsulates the physical/HTML-layout of a grid laid out in a tabular manner.
		/// </summary>
		internal sealed partial class
			GridLayoutWriter : LayoutWriterBase
		{
			#region Local types
			/// <summary>
			/// Using dual-indexing on catId + propId so that we can cache one extra level of information
			/// not presently persisted in the GL.xml file and to cache the possibility of not having that
			/// information so not to do duplicate work when a property doesn't exist in the file at all
			/// </summary>
			internal sealed class GridPropertyStyleCollection
			{
				/// <summary>
				/// Keyed by category id and property id joined with no separator, so one collection
				/// can hold entries for several categories; filled once by the constructor and read
				/// through the two indexers.
				/// </summary>
				private readonly CaseInsensitiveDictionary<GridLayoutPropertyStyle> _propStyles =
					new CaseInsensitiveDictionary<GridLayoutPropertyStyle>();

				/// <summary>
				/// Property entries are added first, then '$' special fields from the category's
				/// own gridFields, then those from the [DEFAULT] category. Because Add never
				/// overwrites, a '$' pid listed in both places is stored only once.
				/// </summary>
				public GridPropertyStyleCollection(XPathNavigator gridLayoutNav, PropGridPropertySet props, string catId)
				{
					const string xPathTemplate = "//gridLayout/category[@id=\"{0}\"]/gridFields";
					// Either lookup is null when there is no layout navigator or no matching node;
					// both are still handed together to every LoadForProperty call.
					XPathNavigator defaultCategoryGridLayoutNav = gridLayoutNav?.SelectSingleNode("//gridLayout/category[@id='[DEFAULT]']/gridFields");
					XPathNavigator specificCategoryGridLayoutNav = gridLayoutNav?.SelectSingleNode(string.Format(xPathTemplate, catId));

					for (int i = 0; i < props.Count; ++i)
					{
						PropertyBase prop = props.Peek(i);
						this.Add(prop, GridLayoutPropertyStyle.LoadForProperty(defaultCategoryGridLayoutNav, specificCategoryGridLayoutNav, catId, prop.PropId));
					}

					if (specificCategoryGridLayoutNav != null)
					{

						// Special fields are not properties in the set, so they are found by a pid
						// attribute starting with '$' and stored under the collection's catId.
						XPathNodeIterator nodes = specificCategoryGridLayoutNav.Select("./field[starts-with(@pid, '$')]/@pid");

						while (nodes.MoveNext())
						{
							string key = nodes.Current.Value;
							this.Add(catId, key, GridLayoutPropertyStyle.LoadForProperty(defaultCategoryGridLayoutNav, specificCategoryGridLayoutNav, catId, key));
						}
					}

					if (defaultCategoryGridLayoutNav != null)
					{

						XPathNodeIterator nodes = defaultCategoryGridLayoutNav.Select("./field[starts-with(@pid, '$')]/@pid");

						while (nodes.MoveNext())
						{
							string key = nodes.Current.Value;
							this.Add(catId, key, GridLayoutPropertyStyle.LoadForProperty(defaultCategoryGridLayoutNav, specificCategoryGridLayoutNav, catId, key));
						}
					}
				}

				/// <summary>
				/// A property with no stored style yields GridLayoutPropertyStyle.Empty rather than
				/// null.
				/// </summary>
				public GridLayoutPropertyStyle this[PropertyBase prop]
					=> this._propStyles.TryGetValue(getPropertyKey(prop), out GridLayoutPropertyStyle style)
					? style
					: GridLayoutPropertyStyle.Empty;

				/// <summary>
				/// Looks up special fields by category and pid, for example a catId paired with
				/// SpecialGridField.OptionPrice.
				/// </summary>
				public GridLayoutPropertyStyle this[string catId, string propId]
					=> this._propStyles.TryGetValue(getPropertyKey(catId, propId), out GridLayoutPropertyStyle style)
					? style
					: GridLayoutPropertyStyle.Empty;

				public void Add(PropertyBase prop, GridLayoutPropertyStyle value)
					=> this.Add(prop.CatId, prop.PropId, value);

				/// <summary>
				/// Keeps the first value stored for a key; later adds for the same category and
				/// property id are ignored.
				/// </summary>
				private void Add(string catId, string propId, GridLayoutPropertyStyle value)
				{
					string key = getPropertyKey(catId, propId);

					if (!this._propStyles.ContainsKey(key))
					{
						this._propStyles.Add(key, value);
					}
				}

				private string getPropertyKey(PropertyBase prop)
					=> getPropertyKey(prop.CatId, prop.PropId);

				/// <summary>
				/// Example: catId "Cat1" and propId "Width" give the key "Cat1Width".
				/// </summary>
				private string getPropertyKey(string catId, string propId)
					=> catId + propId;
			}
			#endregion

			/// <summary>
			/// Reserved pids for grid columns that are not ordinary properties; each begins with
			/// '$', the prefix the style collection's constructor selects on.
			/// </summary>
			public static class SpecialGridField
			{
				public const string OptionID = "$OptionID",
					OptionDesc = "$OptionDesc",
					OptionLongDesc = "$OptionLongDesc",
					OptionImage = "$OptionImage",
					OptionPrice = "$OptionPrice",
					ChildConfigControls = "$ChildConfigControls",
					OptionInfoLink = "$OptionInfoLink",
					CloneOptionLink = "$CloneOptionLink",
					NewOptionLink = "$NewOptionLink",
					ObjectLinkSetOld = "$ObjectLink",
					ObjectLinkSet = "$ObjectLinkSet";
			}

			/// <summary>
			/// Inherit is pinned to zero, so it is the value of a default FieldColumnPositioning;
			/// the rest follow as 1, 2 and 3.
			/// </summary>
			public enum FieldColumnPositioning
			{
				Inherit = 0,
				Prepend,
				Explicit,
				Append
			}
		}

		/// <summary>
		/// This encapsulates the physical/HTML-layout of a grid laid out as a flow.
		/// </summary>
		internal sealed class
			FlowLayoutWriter : LayoutWriterBase
		{
			#region Local types

			/// <summary>
			/// Flow-layout counterpart of the grid style collection: it stores one style per
			/// property, keyed the same way, and records whether any property asks for a structural
			/// break.
			/// </summary>
			internal sealed class FlowPropertyStyleCollection
			{
				/// <summary>
				/// Unlike the grid collection, entries are assigned through the indexer, so a later
				/// property with the same key replaces an earlier one. Only Column, Row and Tab
				/// breaks set HasPrecedingFlowBreak; a Separator break leaves it false because
				/// renderField draws it inline and the layout XML is not rewritten for it.
				/// </summary>
				public FlowPropertyStyleCollection(XPathNavigator gridLayoutNav, PropGridPropertySet props, string catId)
				{
					const string xPathTemplate = "//gridLayout/category[@id=\"{0}\"]/fields";
					XPathNavigator defaultFlowCategory = gridLayoutNav?.SelectSingleNode("//gridLayout/category[@id='[DEFAULT]']/fields");
					XPathNavigator currFlowCategory = gridLayoutNav?.SelectSingleNode(string.Format(xPathTemplate, catId));

					for (int i = 0; i < props.Count; ++i)
					{
						PropertyBase prop = props.Peek(i);
						string key = this.getPropertyKey(prop);
						FlowLayoutPropertyStyle style = FlowLayoutPropertyStyle.LoadForProperty(defaultFlowCategory, currFlowCategory, catId, prop.PropId);
						this._propStyles[key] = style;
						if ("Column" == style.BreakType || "Row" == style.BreakType || "Tab" == style.BreakType)
						{
							HasPrecedingFlowBreak = true;
						}
					}
				}

				/// <summary>
				/// Returns null, not an empty style, when the property was not in the set given to
				/// the constructor.
				/// </summary>
				public FlowLayoutPropertyStyle this[PropertyBase prop]
				{
					get
					{
						string key = this.getPropertyKey(prop);
						return this._propStyles.TryGetValue(key, out FlowLayoutPropertyStyle style)
							? style
							: null;
					}
				}

				private string getPropertyKey(PropertyBase prop)
					=> prop.CatId + prop.PropId;

				/// <summary>
				/// When true, selectInnerTableRows rebuilds the layout XML with
				/// RewriteFlowLayoutXml instead of reading the stored rows directly.
				/// </summary>
				public bool HasPrecedingFlowBreak { get; private set; }

				private readonly CaseInsensitiveDictionary<FlowLayoutPropertyStyle> _propStyles
					= new CaseInsensitiveDictionary<FlowLayoutPropertyStyle>();
			}

			#endregion

			#region Fields

			/// <summary>
			/// Matches every tag, whether opening, closing or self-closing; RewriteFlowLayoutXml
			/// rebuilds the XML from these matches alone, so text between tags is not carried over.
			/// </summary>
			private static readonly Regex _xmlNode = new Regex(@"<[^>]*>", RegexOptions.ExplicitCapture);
			/// <summary>
			/// Captures the pid value only when the tag begins exactly with &lt;f pid="..."&gt;; an
			/// f tag in any other form is handled as an unnamed field.
			/// </summary>
			private static readonly Regex _xmlField = new Regex(@"\<f pid=\""(?'PID'[^\""]+)\""", RegexOptions.ExplicitCapture | RegexOptions.Singleline);

			/// <summary>
			/// Passed as the last argument of getCustomPropGridStyle when the outer table or
			/// fieldset is opened.
			/// </summary>
			private readonly bool _visible;
			/// <summary>
			/// Set by renderCol from each column's LabelColumnWidth and read by renderField for
			/// every field written afterwards. Fields in an implied column therefore reuse the
			/// width of the last column rendered, or null if no column has been rendered yet.
			/// </summary>
			private string _labelColWidth;

			#endregion

			public FlowLayoutWriter(JavascriptStringWriter jsw, PropertyGridSettings grid, string gridId, IUserCategory cat,
				CaseInsensitiveDictionary<PropertyGridValue> values, LocalizableTokenStringData locData, bool visible)
				: base(jsw, grid, gridId, cat, values, locData) => this._visible = visible;

			/// <summary>
			/// Order matters: the tab strip is written before the grid so it sits above it. Its
			/// returned ids, one per row that has fields, are what renderInnerTable uses to tag and
			/// hide rows. beginGrid and endGrid must bracket the rows because they open and close
			/// the same elements.
			/// </summary>
			public override void Render(PropGridPropertySet props)
			{
				XPathNavigator gridLayoutNav = this.Grid.Layout.GetNavigator();
				FlowPropertyStyleCollection propStyles = new FlowPropertyStyleCollection(this.Grid.Layout.GetNavigator(), props, this.CatId);
				string[] tabIds = this.renderTabControl(props, propStyles, gridLayoutNav);
				this.beginGrid();
				this.renderInnerTable(props, propStyles, gridLayoutNav, tabIds);
				this.endGrid();
			}

			private string[] renderTabControl(PropGridPropertySet props, FlowPropertyStyleCollection propStyles, XPathNavigator layoutNav)
			{
				// Selects the same rows that renderInnerTable will walk, so the ids gathered here
				// line up with the rows rendered there.
				XPathNodeIterator rows = selectInnerTableRows(layoutNav, propStyles, props);

				IList<string> tabIds = new List<string>(rows.Count);

				bool gridHasTabs = false;
				bool otherTabIsNeeded = false;
				int tabId = 0;

				// Each row that has fields gets one entry: its own tab index if it starts a tab,
				// "other" if it comes before any tab, or otherwise the index of the most recent
				// tab. Example: rows (plain, tab, plain, empty, tab) give "other", "0", "0", "1";
				// the empty row is skipped, and an Other tab is appended at the end.
				while (rows.MoveNext())
				{
					XPathNavigator currRow = rows.Current;
					FlowLayoutPropertyStyle rowStyle = FlowLayoutPropertyStyle.LoadForLayoutElement(currRow);
					XPathNodeIterator fieldNodes = currRow.Select("descendant::f");
					if (fieldNodes.Count == 0)
					{
						// If there are no fields in the row, there is no reason to
						// have a tab that goes to it
						continue;
					}
					if (rowStyle != null && rowStyle.StartNewTab)
					{

						string selTabClass = string.Empty;
						// The container div is opened only when the first tab row is reached, and
						// that first tab is the one marked selected.
						if (!gridHasTabs)
						{
							this.Jsw.Write("<div id='GT:$:' class='tab-control' style='display:table;'>");
							selTabClass = " selected";
						}
						string tabStyleAttribute = rowStyle.HasTabStyle ? $" style='{rowStyle.GetTabStyle()}'" : null;
						// An empty label becomes a non-breaking space so the anchor still has
						// content.
						string tabText = string.IsNullOrEmpty(rowStyle.TabText) ? "&nbsp;" : rowStyle.TabText;
						this.Jsw.Write($"<a id='GTI:$:-{tabId}' class='tab-item tab-item-top{selTabClass}'{tabStyleAttribute}>{tabText}</a>");

						gridHasTabs = true;
						tabIds.Add((tabId).ToString());
						tabId++;
					}
					else if (!gridHasTabs)
					{
						otherTabIsNeeded = true;
						tabIds.Add("other");
					}
					else
					{
						tabIds.Add((tabId - 1).ToString());
					}

				}

				// With no tab rows nothing has been written and null is returned, which turns off
				// tab tagging in beginRow and empty-row skipping in renderRow.
				if (gridHasTabs)
				{
					if (otherTabIsNeeded)
					{
						this.Jsw.Write("<a id='GTI:$:-other' class='tab-item tab-item-top'>Other</a>");
					}
					this.Jsw.Write($"</div>");
					return tabIds.ToArray();
				}
				return null;
			}

			private void beginGrid()
			{
				// A title adds wrapping. In the default style the titled table becomes xPGOuter
				// with a title row and a nested xPG table that holds the flow rows; in the
				// group-box style the title becomes a legend.
				bool gridHasTitle = !string.IsNullOrEmpty(this.Grid.Title);

				switch (this.Grid.GridBorderStyle)
				{
					case GridBorderStyle.Default:
					default:
						this.Jsw.Write("<table id=G:$: class=");
						this.Jsw.Write(gridHasTitle ? "xPGOuter" : "xPG");
						this.Jsw.Write(getCustomPropGridStyle(this.Grid,
							/*innerStyle*/ false, this._visible));
						this.Jsw.Write(this.Grid.MaximizeGridWidth ? " maxgridwidth" : "");
						this.Jsw.Write(">");
						if (gridHasTitle)
						{
							this.Jsw.Write("<tr><td title");
							this.Jsw.Write(getCustomPropGridStyle(this.Grid,
								 /*innerStyle*/ true, /*includeHidden*/ true));
							this.Jsw.Write('>');
							this.Jsw.Write(this.Grid.Title);
							this.Jsw.Write("</td></tr>");
							this.Jsw.Write("<tr><td><table class=xPG>");
						}
						break;

					case GridBorderStyle.GroupBox:
						this.Jsw.Write("<fieldset id=G:$: class=xPGOuter");
						this.Jsw.Write(getCustomPropGridStyle(this.Grid,
							/*innerStyle*/ false, this._visible));
						this.Jsw.Write(this.Grid.MaximizeGridWidth ? " maxgridwidth" : "");
						this.Jsw.Write('>');
						if (gridHasTitle)
						{
							this.Jsw.Write("<legend title");
							this.Jsw.Write(getCustomPropGridStyle(this.Grid,
								 /*innerStyle*/ true, /*includeHidden*/ true));
							this.Jsw.Write('>');
							this.Jsw.Write(this.Grid.Title);
							this.Jsw.Write("</legend>");
						}
						this.Jsw.Write("<table class=xPG>");
						break;
				}
			}

			/// <summary>
			/// Closes what beginGrid opened, including the extra nested table and row of a titled
			/// default grid, so both must see the same Title and GridBorderStyle.
			/// </summary>
			private void endGrid()
			{
				switch (this.Grid.GridBorderStyle)
				{
					case GridBorderStyle.Default:
					default:
						if (!string.IsNullOrEmpty(this.Grid.Title))
						{
							this.Jsw.Write("</table></td></tr>");
						}
						this.Jsw.Write("</table>");
						break;

					case GridBorderStyle.GroupBox:
						this.Jsw.Write("</table>");
						this.Jsw.Write("</fieldset>");
						break;
				}
			}

			private XPathNodeIterator selectInnerTableRows(XPathNavigator gridLayoutNav, FlowPropertyStyleCollection propStyles, PropGridPropertySet props)
			{
				XPathNodeIterator rows;
				// Break styles move fields into new rows, columns or tabs, and that can only be
				// expressed by rewriting the layout XML. Without them the stored flowLayout rows
				// are used as they are, and the result is null when there is no layout navigator.
				if (propStyles.HasPrecedingFlowBreak)
				{
					XPathNavigator navFlowLayout = gridLayoutNav.SelectSingleNode($"//gridLayout/category[@id=\"{this.CatId}\"]/flowLayout");
					XPathNavigator modifiedFlowLayout = RewriteFlowLayoutXml(navFlowLayout, this.CatId, props, propStyles);
					rows = modifiedFlowLayout?.Select("/flowLayout/r");
				}
				else
				{
					rows = gridLayoutNav?.Select($"//gridLayout/category[@id=\"{this.CatId}\"]/flowLayout/r");
				}
				return rows;
			}


			private void renderInnerTable(PropGridPropertySet props, FlowPropertyStyleCollection propStyles, XPathNavigator layoutNav, string[] tabIds)
			{
				XPathNodeIterator rows = selectInnerTableRows(layoutNav, propStyles, props);

				// rowCount drops only when a row is rendered, while rowsLeft drops for every row,
				// so rowCount - rowsLeft counts the skipped rows. Example: four rows with the
				// second skipped. At the third row rowCount is 3, rowsLeft is 2 and rowIndex is 1,
				// so renderRow gets 2 and 3. beginRow then takes 3 - 2 = 1, the number of rows
				// already rendered, as the index into tabIds.
				int rowCount = rows != null ? rows.Count : 0;
				if (rowCount > 0)
				{
					int rowsLeft = rowCount;
					while (rows.MoveNext())
					{
						int rowIndex = rowCount - rowsLeft;
						if (this.renderRow(rows.Current, propStyles, props, rowCount - rowIndex, rows.Count - rowIndex, tabIds))
						{
							--rowCount;
						}
						--rowsLeft;
					}
				}
				else
				{
					// With no layout rows, a single row with an implied column holds every
					// property.
					this.renderRow(null, propStyles, props, rowCount, rowCount, tabIds);
				}
			}

			/// <summary>
			/// Returns false only when it writes nothing, which tells renderInnerTable that the row
			/// was skipped.
			/// </summary>
			private bool renderRow(XPathNavigator rowNode, FlowPropertyStyleCollection propStyles, PropGridPropertySet props, int rowsLeft, int rowCount, string[] tabIds)
			{
				if (tabIds != null && tabIds.Length > 0)
				{
					XPathNodeIterator fieldNodes = rowNode.Select("descendant::f");
					// Empty rows are dropped only when tabs are in use, matching renderTabControl,
					// which gave them no tab id. The last row is kept if properties remain; a
					// clone of the set is probed so the check consumes nothing.
					if (fieldNodes.Count == 0 && (rowsLeft != 1 || !props.GetClone().ConsumeNext(out _)))
					{
						// If there are no fields in the row, there is no reason to
						// render it at all, unless it is the last row and there are leftovers to write.
						return false;
					}
				}

				FlowLayoutPropertyStyle rowStyle = rowNode != null ? FlowLayoutPropertyStyle.LoadForLayoutElement(rowNode) : null;

				this.beginRow(rowStyle, rowsLeft, rowCount, tabIds);

				int count = 0;
				int left = 0;
				XPathNodeIterator cols = null;

				if (rowNode != null)
				{
					cols = rowNode.Select("c");
					count = left = cols.Count;
				}

				// Without c children, the whole remaining property set goes into one implied
				// column.
				if (left > 0 && cols != null)
				{
					while (cols.MoveNext())
					{
						--left;
						// Padding goes only between columns. Example with three columns: left
						// counts 2, 1, 0, so the first gets right padding only, the middle gets
						// both sides and the last gets left padding only; a single column gets
						// none.
						bool padLeft = count > 1 && left < count - 1;
						bool padRight = count > 1 && left != 0;
						// Only the last column of the last row sweeps up properties the layout
						// never placed.
						this.renderCol(cols.Current, propStyles, props, left == 0 && rowsLeft == 1, padLeft, padRight);
					}
				}
				else
				{
					this.renderImpliedCol(propStyles, props);
				}

				this.endRow();

				return true;
			}

			private void beginRow(FlowLayoutPropertyStyle rowStyle, int rowsLeft, int rowCount, string[] tabIds)
			{
				string tabIdAttribute = string.Empty;
				string styleAttribute = string.Empty;
				string styleCssText = string.Empty;
				if (tabIds != null && tabIds.Length > 0)
				{
					// This difference is the number of rows rendered before this one, which is the
					// index of this row's entry in tabIds.
					int fieldId = rowCount - rowsLeft;
					if (fieldId >= 0 && fieldId < tabIds.Length)
					{
						tabIdAttribute = $" tid='GTITR:$:-{tabIds[fieldId]}'";
						// Rows not belonging to tab "0", including "other" rows, start hidden.
						if (!string.Equals(tabIds[fieldId], "0"))
						{
							styleCssText = "display:none;";
							styleAttribute = $" style='{styleCssText}'";
						}
					}
				}

				if (rowStyle != null)
				{
					// A header row is written before the row when there is header text or a header
					// style, and it carries the same tab id and hiding as the row itself.
					string hdrText = rowStyle.GetHdrText(this.LocData);
					string hdrStyleAttr = rowStyle.HasHdrStyle ? $" style='{rowStyle.GetHdrStyle()}{styleCssText}'" : null;
					if (!string.IsNullOrEmpty(hdrText) || !string.IsNullOrEmpty(hdrStyleAttr))
					{
						this.Jsw.Write("<tr flow-row-header{2} {3}><td{0}>{1}</td></tr>", hdrStyleAttr, rowStyle.GetHdrText(this.LocData), tabIdAttribute, styleAttribute);
					}
					this.Jsw.Write("<tr flow-row " + tabIdAttribute + styleAttribute);
					if (rowStyle.HasRowTrStyle)
						this.Jsw.Write(" style='{0}'", rowStyle.GetRowTrStyle());
					this.Jsw.Write("><td");
					if (rowStyle.HasRowTdStyle)
						this.Jsw.Write(" style='{0}'", rowStyle.GetRowTdStyle());
					this.Jsw.Write(">");
				}
				else
				{
					this.Jsw.Write("<tr flow-row " + tabIdAttribute + styleAttribute + ">" + "<td>");
				}

				// Each flow row is a single cell wrapping an inner table whose one row holds the
				// columns; endRow closes these four elements in reverse order.
				this.Jsw.Write("<table");
				if (rowStyle != null && rowStyle.HasRowInnerTableStyle)
					this.Jsw.Write(" style='{0}'", rowStyle.GetRowInnerTableStyle());
				this.Jsw.Write("><tr>");
			}

			private void endRow()
			{
				this.Jsw.Write("</tr></table></td></tr>");
			}

			private void renderCol(XPathNavigator colNode, FlowPropertyStyleCollection propStyles, PropGridPropertySet props,
				bool leftOverCheck, bool padLeft, bool padRight)
			{
				if (colNode != null)
				{

					FlowLayoutPropertyStyle colStyle = FlowLayoutPropertyStyle.LoadForLayoutElement(colNode);

					// A padding set on the column wins; otherwise the default 5px applies on the
					// sides that face another column.
					string leftPad = string.IsNullOrEmpty(colStyle.PaddingLeft) ? (padLeft ? "5px" : null) : colStyle.PaddingLeft;
					string rightPad = string.IsNullOrEmpty(colStyle.PaddingRight) ? (padRight ? "5px" : null) : colStyle.PaddingRight;

					this.beginCol(colStyle.HasColStyle ? colStyle.GetColStyle() : null, leftPad, rightPad);

					this._labelColWidth = colStyle.LabelColumnWidth;

					string hdrText = colStyle.GetHdrText(this.LocData);
					string hdrStyleAttr = colStyle.HasHdrStyle ? $" style='{colStyle.GetHdrStyle()}'" : null;
					if (!string.IsNullOrEmpty(hdrText) || !string.IsNullOrEmpty(hdrStyleAttr))
					{
						this.Jsw.Write("<tr flow-col-header><td colspan='2'{0}>{1}</td></tr>", hdrStyleAttr, hdrText);
					}

					PropertyBase pb;
					// Children are walked in document order, so fields and decorations appear in
					// the order they are listed.
					XPathNodeIterator it = colNode.SelectChildren(XPathNodeType.All);
					while (it.MoveNext())
					{
						XPathNavigator nav = it.Current;

						if (nav.Name == "f")
						{
							string pid = nav.GetAttributeValue("pid", null);
							// A named pid takes that property if it is still unconsumed.
							// Otherwise, and for unnamed f elements, the next unconsumed property
							// is taken; when none remain, no field is written.
							if ((pid != null && props.Consume(this.CatId, pid, out pb)) || props.ConsumeNext(out pb))
								this.renderField(pb, propStyles[pb]);
						}
						else
						{
							// Any non-f child goes to renderDecorItem, which writes output only
							// for sep, spc and txt.
							this.renderDecorItem(nav);
						}
					}

					// Leftover properties are written after the column's listed content.
					if (leftOverCheck)
					{
						while (props.ConsumeNext(out pb))
						{
							this.renderField(pb, propStyles[pb]);
						}
					}

					this.endCol();
				}
			}

			private void beginCol(string colStyle, string leftPad, string rightPad)
			{
				this.Jsw.Write("<td flow-col style='vertical-align:top;");
				if (leftPad != null)
					this.Jsw.Write("padding-left:" + leftPad + ";");
				if (rightPad != null)
					this.Jsw.Write("padding-right:" + rightPad + ";");
				if (!string.IsNullOrEmpty(colStyle))
					this.Jsw.Write(colStyle);
				this.Jsw.Write("'>");
				this.Jsw.Write("<table class=xP");
				if (this.Grid.MaximizeGridWidth)
					this.Jsw.Write(" cellpadding='0'");
				this.Jsw.Write(">");
			}

			private void endCol()
			{
				this.Jsw.Write("</table></td>");
			}

			/// <summary>
			/// Consumes every remaining property, with no column style or padding.
			/// </summary>
			private void renderImpliedCol(FlowPropertyStyleCollection propStyles, PropGridPropertySet props)
			{
				this.beginCol(null, null, null);

				PropertyBase pb;
				while (props.ConsumeNext(out pb))
				{
					this.renderField(pb, propStyles[pb]);
				}

				this.endCol();
			}

			#region Flow Break Xml Manipulation
			/// <summary>
			/// Rebuilds the flow layout as a string, inserting closing and opening tags in front of
			/// each field whose property has a Tab, Row or Column break, and returns a navigator
			/// over the result. Example:
			/// &lt;flowLayout&gt;&lt;r&gt;&lt;c&gt;&lt;f/&gt;&lt;f/&gt;&lt;/c&gt;&lt;/r&gt;&lt;/flowLayout&gt;
			/// with a Row break on the second property becomes
			/// &lt;flowLayout&gt;&lt;r&gt;&lt;c&gt;&lt;f/&gt;&lt;/c&gt;&lt;/r&gt;&lt;r&gt;&lt;c&gt;&lt;f/&gt;&lt;/c&gt;&lt;/r&gt;&lt;/flowLayout&gt;.
			/// </summary>
			internal static XPathNavigator RewriteFlowLayoutXml(XPathNavigator navFlowLayout, string catId, PropGridPropertySet props, FlowPropertyStyleCollection propStyles)
			{
				if (navFlowLayout == null)
				{
					// With no stored layout, the code assumes one row and one column holding an
					// unnamed f for each property, so breaks can still split them.
					string defaultFlowLayout = "<f/>".Repeat(props.Count);
					string variableFlowLayout = "<flowLayout><r><c>" + defaultFlowLayout + "</c></r></flowLayout>";
					navFlowLayout = variableFlowLayout.GetNavigator();
				}

				StringBuilder flowXml = new StringBuilder();
				// i counts unnamed f tags and picks the property each one stands for by position;
				// named tags don't advance it.
				int i = 0;
				MatchCollection nodesInFlowXml = _xmlNode.Matches(navFlowLayout.OuterXml);
				foreach (Match m in nodesInFlowXml)
				{
					string nodeSubstring = m.Value;
					if ((nodeSubstring.StartsWith("<f "))
						|| (nodeSubstring == "<f/>"))
					{
						// Once i reaches the property count, later f tags, named or not, are
						// copied without breaks.
						if (i < props.Count)
						{
							Match fl = _xmlField.Match(nodeSubstring);
							PropertyBase pb;
							if (fl.Success)
							{
								string propertyId = fl.Groups["PID"].Value;
								if (props.TryPeek(catId, propertyId, out pb))
								{
									//Do nothing as we already have the pb
								}
								else
								{
									// A pid that is not in the set skips the append below, so that
									// tag is dropped from the rebuilt XML.
									continue;
								}
							}
							else
							{
								pb = props.Peek(i++);
							}

							FlowLayoutPropertyStyle style = propStyles[pb];
							if (style.HasBrkStyle)
							{
								switch (style.BreakType)
								{
									case "Tab":
										// BreakLabel is escaped because it is placed inside a
										// quoted XML attribute.
										flowXml.Append("</c></r><r StartNewTab='True' TabText='" + System.Security.SecurityElement.Escape(style.BreakLabel) + "'><c>");
										break;
									case "Row":
										flowXml.Append("</c></r><r><c>");
										break;
									case "Column":
										string padLeft = !string.IsNullOrWhiteSpace(style.BreakPaddingLeft) ? " PaddingLeft=\"" + style.BreakPaddingLeft + "\"" : string.Empty;
										string padRight = !string.IsNullOrWhiteSpace(style.BreakPaddingRight) ? " PaddingRight=\"" + style.BreakPaddingRight + "\"" : string.Empty;
										string width = !string.IsNullOrWhiteSpace(style.BreakWidth) ? " Width=\"" + style.BreakWidth + "\"" : string.Empty;
										// Only non-blank padding and width values become
										// attributes on the new c element.
										flowXml.Append("</c><c" + padLeft + padRight + width + ">");
										break;
								}
							}
						}
					}
					flowXml.Append(m.Value);
				}

				return flowXml.ToString().GetNavigator();
			}
			#endregion //Flow Break Xml Rewrites

			private void renderDecorItem(XPathNavigator fldNode)
			{
				FlowLayoutPropertyStyle itemStyle = FlowLayoutPropertyStyle.LoadForLayoutElement(fldNode);
				switch (fldNode.Name)
				{
					case "sep":
						this.renderSeparator(itemStyle);
						break;
					case "spc":
						this.renderSpacer(itemStyle);
						break;
					case "txt":
						this.renderTextBlock(itemStyle);
						break;
				}
			}

			private void renderSeparator(string style)
			{
				// Writes a full-width row holding a centred xSep div.
				this.Jsw.Write("<tr><td colspan='2' style='text-align:center;'><div class='xSep'");
				if (!string.IsNullOrEmpty(style))
					this.Jsw.Write(" style='{0}'", style);
				this.Jsw.Write("></div></td></tr>");
			}

			private void renderSeparator(FlowLayoutPropertyStyle style)
			{
				this.renderSeparator(style.HasSepStyle ? style.GetSepStyle() : null);
			}

			private void renderSpacer(FlowLayoutPropertyStyle style)
			{
				this.Jsw.Write("<tr><td colspan='2'");
				if (style.HasSpcStyle)
					this.Jsw.Write(" style='{0}'", style.GetSpcStyle());
				this.Jsw.Write("></td></tr>");
			}

			private void renderTextBlock(FlowLayoutPropertyStyle style)
			{
				this.Jsw.Write("<tr><td colspan='2'");
				if (style.HasTxtStyle)
					this.Jsw.Write(" style='{0}'", style.GetTxtStyle());
				this.Jsw.Write(">{0}</td></tr>", style.GetTxtText(this.LocData));
			}

			/// <summary>
			/// Separator breaks are drawn here, just before the field, since RewriteFlowLayoutXml
			/// turns only Tab, Row and Column breaks into layout.
			/// </summary>
			private void renderField(PropertyBase prop, FlowLayoutPropertyStyle propStyle)
			{
				if (propStyle.HasBrkStyle)
				{
					this.injectPrecedingBreak(propStyle);
				}
				// A new writer is made for each field and carries the label column width current
				// at that moment.
				PropertyRowWriter rowWriter = new PropertyRowWriter(this.Jsw, propStyle, prop, this.Grid.LabelDelimiter,
					this.GridId, this.CatClientId, this._labelColWidth);
				rowWriter.WriteRow(prop.ClientId, GetPropertyValue(prop.ClientId), propStyle, prop);
			}

			private void injectPrecedingBreak(FlowLayoutPropertyStyle brkStyle)
			{
				string brkType = brkStyle.BreakType;
				switch (brkType)
				{
					case "Separator":
						renderSeparator(brkStyle.HasBrkSepStyle ? brkStyle.GetBrkSepStyle() : null);
						break;
				}
			}
		}

		private partial class PropertyRowWriter
		{
			#region Constants

			/// <summary>
			/// Padding added beside the delimiter when label and control share a merged cell.
			/// </summary>
			private const string _labelDelimiterMergedPadding = "&nbsp;";

			#endregion

			#region Instance Data

			private readonly JavascriptStringWriter _jsw;
			private readonly PropertyRowStyle _style;
			private readonly PropertyBase _pb;
			private readonly string _labelDelimiter;
			private readonly string _gridId;
			private readonly string _catClientId;
			private readonly string _labelColWidth;
			/// <summary>
			/// Convenience overload that passes an empty label column width.
			/// </summary>
			internal PropertyRowWriter(JavascriptStringWriter jsw, PropertyRowStyle style, PropertyBase pb,
				string labelDelimiter, string gridId, string catClientId)
					: this(jsw, style, pb, labelDelimiter, gridId, catClientId, string.Empty) { }

			#endregion

			#region Constants/Fields

			/// <summary>
			/// Indexed by the integer value of CellType in beginCell, so the order here must follow
			/// that enum.
			/// </summary>
			private readonly string[] _cellId = { "c", "p", "cp" }; //cell for caption, property, caption+property

			#endregion Constants/Fields

			#region Constructor

			/// <summary>
			/// Worked example of the delimiter rule below: with ":" and a merged row, a Left label
			/// gets ":&amp;nbsp;" and a Right label gets "&amp;nbsp;:"; an empty delimiter becomes
			/// just "&amp;nbsp;", and unmerged rows keep ":".
			/// </summary>
			internal PropertyRowWriter(JavascriptStringWriter jsw, PropertyRowStyle style, PropertyBase pb,
				string labelDelimiter, string gridId, string catClientId, string labelColWidth)
			{
				this._jsw = jsw;
				this._style = style;
				this._pb = pb;
				this._gridId = gridId;
				this._catClientId = catClientId;
				this._labelColWidth = labelColWidth;

				// Represents the string between/preceding the caption and the "control".  This is usually
				// a colon, so we "automatically" abstract it into its own place.  The spaces may only
				// happen for the merged layout.
				this._labelDelimiter = !style.MergeRow ? labelDelimiter :
					(string.IsNullOrEmpty(labelDelimiter) ? _labelDelimiterMergedPadding :
					(style.LabelPosition == LabelPositionLocation.Right ? _labelDelimiterMergedPadding + labelDelimiter : labelDelimiter + _labelDelimiterMergedPadding));
			}

			#endregion Constructor

			#region Methods

			/// <summary>
			/// Unmerged rows give the label and the control their own cells, and an Above or Below
			/// label gets a whole table row of its own before or after the control row. Merged rows
			/// put everything in the single cell opened by beginRow.
			/// </summary>
			internal void WriteRow(string cid, PropertyGridValue value, FlowLayoutPropertyStyle propStyle = null, PropertyBase prop = null)
			{
				bool mergeProp = this._style.MergeRow;
				bool wrapInCell = !mergeProp;
				if (!mergeProp && this._style.LabelPosition == LabelPositionLocation.Above)
				{
					this._jsw.Write("<tr>");
					this.writeLabel(wrapInCell, value);
					this._jsw.Write("</tr>");
				}

				this.beginRow(cid, value, propStyle, prop);
				if (this._style.LabelPosition == LabelPositionLocation.Left)
					this.writeLabel(wrapInCell, value);
				this.writeControl(wrapInCell, value);
				if (this._style.LabelPosition == LabelPositionLocation.Right)
					this.writeLabel(wrapInCell, value);
				this.endRow();

				if (!mergeProp && this._style.LabelPosition == LabelPositionLocation.Below)
				{
					this._jsw.Write("<tr>");
					this.writeLabel(wrapInCell, value);
					this._jsw.Write("</tr>");
				}
			}

			private void beginRow(string cid, PropertyGridValue value, FlowLayoutPropertyStyle propStyle = null, PropertyBase prop = null)
			{
				this._jsw.Write("<tr id='{0}:$:'", cid);

				// propid prefers the value's PropertyId and falls back to the property's PropId.
				// It is written when the field style asks for it or the site's debug id setting
				// includes properties.
				if (value != null || prop != null)
				{
					if ((propStyle != null && propStyle.EmitPropertyId) || ExpSettings.Site.CPQ.DebugIds.HasFlag(DebugIdInclusion.Property))
						this._jsw.Write(" propid='" + (value?.PropertyId ?? prop?.PropId) + "'");
				}

				// Hiding has two sources; only the style's visibility also adds the hide marker,
				// so a row hidden by its value can be told apart.
				if (!this._style.Visible || value != null && value.IsHidden)
					this._jsw.Write(" style='display:none;'");

				if (!this._style.Visible)
					this._jsw.Write(" hide='1'");

				if (value != null && value.IsReadOnly)
					this._jsw.Write(" proplocked");

				// The tooltip is registered under a key built from "tf", the category client id
				// and cid; the handler is written only when TryCache returns true, and it uses the
				// id TryCache hands back.
				if (TooltipHelper.TryCache(() => "tf" + this._catClientId + cid, this._style.Tooltip, CustomTooltipSupport.Template, CustomTooltipEncoding.Base64, out string tipNid))
				{
					this._jsw.Write(" onmousemove='tip.show(event, ");
					this._jsw.WriteQuotedText(tipNid);
					this._jsw.Write(");' onmouseout='tip.hide();'");
				}

				// Records the label layout in m, using the Merged value when the row is merged; m
				// is omitted when that value is zero or less.
				int mergePos = this._style.MergeRow ? (int)LabelPositionLocation.Merged : (int)this._style.LabelPosition;
				this._jsw.Write(mergePos > 0 ? $" m='{mergePos}'>" : ">");

				if (this._style.MergeRow)
					this.beginCell(CellType.Merged, merged: true, value: value);
			}

			private void endRow()
			{
				if (this._style.MergeRow)
					this.endCell();
				this._jsw.Write("</tr>");
			}

			private void writeLabel(bool wrapInCell, PropertyGridValue value)
			{
				if (wrapInCell)
					this.beginCell(CellType.Caption, merged: false, value: value);

				if (this._style.IncludeLabel)
				{
					// For a Left label the delimiter goes in the third argument of RenderCaption,
					// for a Right label in the second, and for Above or Below in neither.
					bool prefix = (this._style.LabelPosition == LabelPositionLocation.Left);
					bool postfix = (this._style.LabelPosition == LabelPositionLocation.Right);
					// Merged cells bold the caption with a b element; unmerged caption cells get
					// the b attribute in beginCell instead.
					bool emitBold = this._style.MergeRow && this._style.BoldLabel;
					if (emitBold)
						this._jsw.Write("<b>");
					this._pb.RenderCaption(this._jsw, postfix ? this._labelDelimiter : string.Empty, prefix ? this._labelDelimiter : string.Empty, this._style.LabelOverride);
					if (emitBold)
						this._jsw.Write("</b>");
				}

				if (wrapInCell)
					this.endCell();
			}

			private void writeControl(bool wrapInCell, PropertyGridValue value)
			{
				if (wrapInCell)
					this.beginCell(CellType.Property, merged: false, value: value);

				// Passes true for the merged case, when the control shares one cell with its
				// label.
				this._pb.RenderControl(this._jsw, null, this._style, null, !wrapInCell, value,
					 gridLayout: PropGridType.Flow, renderContext: value?.RenderContext);

				if (wrapInCell)
					this.endCell();
			}

			private void beginCell(CellType cellType, bool merged, PropertyGridValue value)
			{
				this._jsw.Write("<td ct={0}", this._cellId[(int)cellType]);
				// Required and error markers go on the cell that holds the caption, whether that
				// is its own cell or the merged one; the error class is set when either the
				// property or the value reports an error.
				if (CellType.Caption == cellType || CellType.Merged == cellType)
				{
					if (this._pb.IsRequired)
						this._jsw.Write(" req");

					if (this._pb.IsError || (value?.IsError ?? false))
						this._jsw.WriteSingleQuotedValuePair(" class", "err");
				}
				if (CellType.Caption == cellType && CellType.Merged != cellType && this._style.BoldLabel)
					this._jsw.Write(" b");
				// The max marker is written only for text boxes in their own property cell whose
				// style has dynamic width.
				if (CellType.Property == cellType && ControlType.TextBox == this._pb.ControlType && this._style.HasDynamicWidth)
					this._jsw.Write(" max");
				string cellStyle = this.getCellStyle(cellType, merged);
				if (!string.IsNullOrEmpty(cellStyle))
					this._jsw.WriteSingleQuotedValuePair(" style", cellStyle);
				// A merged cell spans the two columns that separate caption and property cells
				// use.
				if (merged)
					this._jsw.Write(" colspan=2");
				this._jsw.Write(">");
			}

			#endregion Methods
		}
	}
}
