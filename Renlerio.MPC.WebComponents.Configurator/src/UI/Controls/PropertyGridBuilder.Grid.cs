/*
 * Works out which columns a category's property grid shows and in what order, then passes
 * rendering to a horizontal or vertical grid writer. Grid-wide settings come from the layout XML,
 * with the category's own entry combined with a "[DEFAULT]" entry. The column list is built by
 * walking the layout's field elements and taking properties from the property set. System columns
 * (ids starting with "$") are then inserted at their configured indexes. Both the property styles
 * and the finished column list are cached on the writer, so the first call's arguments decide what
 * later calls get.
 */
#pragma warning disable 1591

namespace Renlerio.MPC.WebComponents.Configurator.UI.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Xml.XPath;
    using ConditionalExtensions = Renlerio.Common.AbstractDataTypes.ConditionalExtensions;
    using Common;
    using Renlerio.Common.Configuration.Settings;
    using Common.StateManagement;
    using Common.UI;
    using Common.UI.Components;
    using Common.Web;
    using Core.Mpc.DataAccess.Identifiers;
    using Core.Utility.Collections;
    using Core.Utility.Xml;
    public sealed partial class PropertyGridBuilder
    {
		internal sealed partial class GridLayoutWriter : LayoutWriterBase
		{
			private readonly MasterPropertySet _masterProperties;
			/// <summary>
			/// Cached column ids; null until the first calcDisplayProps call, after which that
			/// call's result is returned whatever arguments later calls pass.
			/// </summary>
			private List<string> _displayProps;
			/// <summary>
			/// Cached per-property styles, filled lazily by getPropStyles from the first property
			/// set it is given.
			/// </summary>
			private GridPropertyStyleCollection _propStyles;

			public GridLayoutWriter(JavascriptStringWriter jsw, PropertyGridSettings grid, string gridId, IUserCategory cat, CaseInsensitiveDictionary<PropertyGridValue> values, LocalizableTokenStringData locData)
				: base(jsw, grid, gridId, cat, values, locData)
			{
				// Loaded once per writer, from the series of the engine returned by
				// UserState.Util.GetEngineDirect(null).
				this._masterProperties = MasterCacheUtil.GetProperties(UserState.Util.GetEngineDirect(null).Series);
			}

			#region RenderShell
			public void RenderShell(IEnumerable<CategoryOption> options, PropGridPropertySet props, PropGridRenderSettings settings)
			{
				GridLayoutPropertyStyle gridStyle = this.getGridSettingsStyle();
				var propStyles = this.getPropStyles(props);
				var displayProps = this.calcDisplayProps(props, gridStyle, propStyles, settings.CatSection);
				// The comparison is case-sensitive, so any other value, including null, renders a
				// vertical grid.
				if ("Horizontal" == gridStyle.Orientation)
					new HorizGrid(this).RenderShell(options, props, displayProps, settings, propStyles, gridStyle);
				else
					new VertGrid(this).RenderShell(options, props, displayProps, settings, propStyles, gridStyle);
			}
			#endregion // RenderShell

			#region Render
			public override void Render(PropGridPropertySet props)
			{
				// Grid layouts produce output only through RenderShell; this override writes just
				// a fixed marker.
				this.Jsw.Write("NO-TEMPLATE");
			}
			#endregion // Render

			#region Display Properties
			private GridPropertyStyleCollection getPropStyles(PropGridPropertySet props)
			{
				return this._propStyles
					?? (this._propStyles = GetPropStyles(this.CatId, this.Grid.Layout, props));
			}

			public static GridPropertyStyleCollection GetPropStyles(string categoryId, CategoryPropertyGridLayout gridLayout, PropGridPropertySet props)
			{
				var layoutDoc = gridLayout.GetNavigator();
				return new GridPropertyStyleCollection(layoutDoc, props, categoryId);
			}

			private GridLayoutPropertyStyle getGridSettingsStyle()
			{
				return GetGridSettingsStyle(this.CatId, this.Grid.Layout);
			}

			public static GridLayoutPropertyStyle GetGridSettingsStyle(string categoryId, CategoryPropertyGridLayout gridLayout)
			{
				// Stays Empty when the navigator is null or neither the category entry nor the
				// default entry exists.
				GridLayoutPropertyStyle result = GridLayoutPropertyStyle.Empty;
				var layoutDoc = gridLayout.GetNavigator();
				var defaultSetting = layoutDoc?.SelectSingleNode("//gridLayout/category[@id='[DEFAULT]']/gridFields/gridSettings");
				var nonDefaultSetting = layoutDoc?.SelectSingleNode($"//gridLayout/category[@id=\"{categoryId}\"]/gridFields/gridSettings");
				if (nonDefaultSetting != null)
				{
					result = GridLayoutPropertyStyle.LoadForLayoutElement(nonDefaultSetting);
					if (defaultSetting != null)
					{
						var styleDef = GridLayoutPropertyStyle.LoadForLayoutElement(defaultSetting);
						// The default settings are passed first and the category settings second,
						// so both entries contribute to the result.
						result = GridLayoutPropertyStyle.MergeStyles(styleDef, result);
					}
				}
				else if (defaultSetting != null)
				{
					result = GridLayoutPropertyStyle.LoadForLayoutElement(defaultSetting);
				}
				return result;
			}

			private List<string> calcDisplayProps(PropGridPropertySet props, GridLayoutPropertyStyle gridStyle, GridPropertyStyleCollection propStyles, CategoryPageSection categoryOptions)
			{
				// A column counts as visible if its style is visible for at least one visible
				// option of the section; with no visible options, nothing passes.
				bool checkVisible(string pid, CategoryPageSection options, GridPropertyStyleCollection styles) => options.EnumVisibleOptions().Any(x => styles[x.CategoryId, pid].Visible);
				// When set, field elements without a pid take the next unconsumed property, and
				// any properties left over are appended after the layout fields.
				bool parseAllProps = gridStyle.ShowProperties;
				if (this._displayProps == null)
				{
					var displayProps = new List<string>();
					var layoutDoc = this.Grid.Layout.GetNavigator(this.CatId);
					if (layoutDoc != null)
					{
						// Field elements are read in document order, and that order becomes the
						// column order.
						var fields = layoutDoc.Select("./gridLayout/f");
						while (fields.MoveNext())
						{
							string pid = XmlCommon.GetAttributeValue(fields.Current, "pid", null);
							if (pid == null)
							{
								if (parseAllProps)
								{
									if (props.ConsumeNext(out var p))
									{
										if (checkVisible(p.PropId, categoryOptions, propStyles))
										{
											// Add to active list.
											displayProps.Add(p.PropId);
										}
									}
								}
							}
							else if (!pid.StartsWith("$"))
							{
								// The pid is added only when Consume reports a match and that
								// property passes the visibility check.
								if (props.Consume(pid, out var p))
								{
									if (checkVisible(p.PropId, categoryOptions, propStyles))
									{
										// Add to active list.
										displayProps.Add(pid);
									}
								}
							}
							else
							{
								// "$" ids are system columns that are not in the property set, so
								// only the visibility check applies.
								if (checkVisible(pid, categoryOptions, propStyles))
								{
									// The clone and new-option links are kept only when the
									// section allows multiple instances of an option.
									if ("$CloneOptionLink" != pid && "$NewOptionLink" != pid || OptionSelectability.MultipleInstances == categoryOptions.OptionSelectability)
									{
										displayProps.Add(pid);
									}
								}
							}
						}
					}
					// Properties not claimed by any layout field are appended in the set's own
					// order.
					while (parseAllProps && props.ConsumeNext(out var p))
					{
						if (checkVisible(p.PropId, categoryOptions, propStyles))
						{
							displayProps.Add(p.PropId);
						}
					}
					// Skips a system column whose index is missing or -1, and also one already
					// placed by a layout field. A missing positioning defaults to Explicit.
					Action<Dictionary<string, ColumnPosition>, string, string> addToPositionDictionary = (dictionary, id, value) =>
					{
						ParseColumnPosition(value, out int? index, out FieldColumnPositioning? positioning);
						if (!positioning.HasValue)
						{
							positioning = FieldColumnPositioning.Explicit;
						}
						if (!index.HasValue || -1 == index)
						{
							return;
						}
						if (displayProps.Any(x => string.Equals(x, id, StringComparison.OrdinalIgnoreCase)))
						{
							//DEDUP (in case of false duplicates within the XML)
							return;
						}
						// Each id is passed at most once below, so Add does not meet a duplicate
						// key.
						dictionary.Add(id, new ColumnPosition(index.Value, positioning.Value));
						return;
					};
					Dictionary<string, ColumnPosition> systemColumnPositions = new Dictionary<string, ColumnPosition>();
					addToPositionDictionary(systemColumnPositions, "$OptionID", gridStyle.OptionIdIndex);
					addToPositionDictionary(systemColumnPositions, "$OptionDesc", gridStyle.OptionDescriptionIndex);
					addToPositionDictionary(systemColumnPositions, "$OptionLongDesc", gridStyle.OptionLongDescriptionIndex);
					addToPositionDictionary(systemColumnPositions, "$OptionImage", gridStyle.OptionImageIndex);
					addToPositionDictionary(systemColumnPositions, "$OptionPrice", gridStyle.OptionPriceIndex);
					if (categoryOptions.IsConfigurable)
						addToPositionDictionary(systemColumnPositions, "$ChildConfigControls", gridStyle.ChildConfigControlsIndex);
					addToPositionDictionary(systemColumnPositions, "$OptionInfoLink", gridStyle.OptionInfoLinkIndex);
					if (OptionSelectability.MultipleInstances == categoryOptions.OptionSelectability)
					{
						addToPositionDictionary(systemColumnPositions, "$CloneOptionLink", gridStyle.CloneOptionLinkIndex);
						addToPositionDictionary(systemColumnPositions, "$NewOptionLink", gridStyle.NewOptionLinkIndex);
					}
					addToPositionDictionary(systemColumnPositions, "$ObjectLinkSet", gridStyle.ObjectLinkIndex);

					int offset = 0;
					// Groups are handled in ascending enum order of Positioning. The offset counts
					// every insertion so far, across groups as well as within one.
					foreach (var grp in systemColumnPositions.OrderBy(x => x.Value.Positioning).GroupBy(x => x.Value.Positioning))
					{
						int start;
						IOrderedEnumerable<KeyValuePair<string, ColumnPosition>> order;
						switch (grp.Key)
						{
							case FieldColumnPositioning.Prepend:
								// int.MinValue plus a small index clamps to 0, so every prepended
								// column goes to the front. Descending order leaves them
								// ascending: indexes 2 then 1 give [$1, $2, ...].
								start = int.MinValue;
								order = grp.OrderByDescending(x => x.Value.Index);
								break;
							case FieldColumnPositioning.Append:
								// The start is the list length when the group begins. With 5
								// columns, indexes 0 and 1 give i=5, then i=5+1+1=7, which clamps
								// to 6, so both land at the end in index order.
								start = displayProps.Count;
								order = grp.OrderBy(x => x.Value.Index);
								break;
							case FieldColumnPositioning.Explicit:
							default:
								// Explicit indexes count from the start of the list, shifted by
								// earlier insertions. For [a,b,c] with $x at index 0 and $y at
								// index 2, $x goes to 0, then $y to 0+2+1=3, giving [$x,a,b,$y,c].
								start = 0;
								order = grp.OrderBy(x => x.Value.Index);
								break;
						};
						foreach (KeyValuePair<string, ColumnPosition> item in order)
						{
							int i = start + item.Value.Index + offset;
							// Clamping keeps the insert position within 0..Count, so out-of-range
							// indexes go to the front or the end.
							i = Math.Min(Math.Max(0, i), displayProps.Count);
							displayProps.Insert(i, item.Key);
							++offset;
						}
					}
					// The walk above consumed entries from the property set; Reset rewinds it for
					// later readers.
					props.Reset();

					// Distinct removes duplicates using the default case-sensitive string
					// comparison.
					this._displayProps = displayProps.Distinct().ToList();
				}
				return this._displayProps;
			}
			#endregion // Display Properties
		}
    }
}
#pragma warning restore 1591
