using System;
using System.Web.UI;

namespace Renlerio.MPC.WebComponents.Configurator.UI.Controls
{
	public sealed partial class PropertyGridBuilder
	{
		private partial class PropertyRowWriter
		{
			private string getCellStyle(CellType cellType, bool merged)
			{
				string cellStyle = null;

				if (CellType.Property == cellType || CellType.Merged == cellType)
				{
					// control cell style...
					string style = _style.HasCellStyle ? _style.GetCellStyle (_pb.ControlType) : string.Empty;

					// see if we need to overwrite width for labels merged into caption ...
					string lblOverwrite = (CellType.Merged != cellType) && _pb is PropLabel ?
						(_style.HasControlStyle(ControlType.Label) ? _style.GetControlStyle (ControlType.Label, KnownControlProperty.None) : string.Empty) : string.Empty;

					cellStyle = style + lblOverwrite;
				}
				else if (CellType.Caption == cellType && !merged)
				{
					cellStyle = _style.GetExtraCellStyle(_labelColWidth);
				}

				return cellStyle;
			}
			private void endCell ()
			{
				_jsw.Write ("</td>");
			}

			// types ...
			private enum CellType
			{
				Caption,
				Property,
				Merged
			}
			private delegate void ElementWriter (bool wrapInCell, PropertyGridValue value);
		}

		internal abstract class LayoutWriterBase
		{
			protected readonly Renlerio.MPC.Common.Web.LocalizableTokenStringData LocData;
			protected readonly JavascriptStringWriter Jsw;
			protected readonly PropertyGridSettings Grid;
			protected readonly string GridId;
			protected readonly Renlerio.MPC.Common.IUserCategory Category;
			private readonly Renlerio.Core.Utility.Collections.CaseInsensitiveDictionary<PropertyGridValue> _values;

			/// <summary>
			/// implemented in the derived class(es)
			/// </summary>
			/// <param name="props"></param>
			public abstract void Render (PropGridPropertySet props);

			/// <param name="jsw"></param>
			/// <param name="grid"></param>
			/// <param name="gridId"></param>
			/// <param name="cat"></param>
			/// <param name="values"></param>
			/// <param name="locData"></param>
			protected LayoutWriterBase (JavascriptStringWriter jsw, PropertyGridSettings grid, string gridId,
				Renlerio.MPC.Common.IUserCategory cat, Renlerio.Core.Utility.Collections.CaseInsensitiveDictionary<PropertyGridValue> values, Renlerio.MPC.Common.Web.LocalizableTokenStringData locData)
			{
				this.Jsw = jsw;
				this.Grid = grid;
				this.GridId = gridId;
				this.Category = cat;
				_values = values;
				LocData = locData;
			}

			protected PropertyGridValue GetPropertyValue(string propClientId)
			{
				PropertyGridValue val = null;

				if (hasPropertyValues)
					_values.TryGetValue(propClientId, out val);

				return val;
			}

			private bool hasPropertyValues { get { return _values != null; } }
			protected string CatId { get { return this.Category.Id; } }
			protected string CatClientId { get { return this.Category.ClientId; } }
		}

		private sealed class PropertySetWriter : LayoutWriterBase
		{
			public PropertySetWriter (Renlerio.MPC.WebComponents.Configurator.UI.Controls.JavascriptStringWriter jsw, PropertyGridSettings grid, string gridId, Renlerio.MPC.Common.IUserCategory cat, Renlerio.Core.Utility.Collections.CaseInsensitiveDictionary<PropertyGridValue> values, Renlerio.MPC.Common.Web.LocalizableTokenStringData locData)
				: base(jsw, grid, gridId, cat, values, locData)
			{ }

			public override void Render (PropGridPropertySet props)
			{
				// write the opening table tags ...
				string style = getCustomPropGridInnerPaddingStyle (base.Grid);
				Jsw.Write("<table id=G:$: class=xPG>");
				Jsw.Write("<tr><td");
				Jsw.Write(style);
				Jsw.Write("><table class=xP>");

				// proc started for properties ...
				System.Diagnostics.Debug.WriteLine(string.Format("{0} started ... {1}", "Render Up Groups", DateTime.Now));
#if DEBUG
				System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
#endif
				// get navigator into grid layout ...
				var layout = base.Grid.Layout.GetNavigator ();

				PropertyBase pb;
				while (props.ConsumeNext(out pb))
				{
					PropertyGridPropertyStyle pgpStyle = PropertyGridPropertyStyle.LoadForProperty (layout, base.CatId, pb.PropId);

					// load/cache input helper...
					if (pgpStyle.InputHelper != null)
						Renlerio.MPC.Common.StateManagement.UserState.Util.GetEngineDirect (null).SetUITemplateCacheItem (base.CatId, pb.PropId, pgpStyle.InputHelper);

					if (pgpStyle.GroupBreak)
					{
						// need a group break, we need two cells...
						Jsw.Write("<tr><td colspan='2'>");
						Jsw.Write(pgpStyle.GetBreakHtml());
						Jsw.Write("</td></tr>");
					}
					else if (pgpStyle.ColumnBreak)
					{
						Jsw.Write("</table></td><td"); // close table and open td
						Jsw.Write(style);
						Jsw.Write("><table class=xP style='margin-left:"); // open table
						Jsw.Write(pgpStyle.GetColumnBreakWidth());
						Jsw.Write("'>");
					}

					new PropertyGridBuilder.PropertyRowWriter(Jsw, pgpStyle, pb, base.Grid.LabelDelimiter, base.GridId, base.CatClientId)
						.WriteRow (pb.ClientId, GetPropertyValue( pb.ClientId ), null, pb);
				}

				Jsw.Write("</table></td></tr></table>");
				// only if debugging ...
#if DEBUG
				System.Diagnostics.Debug.WriteLine(string.Format("{0} completed in {1} ms", "Render Up Groups", watch.ElapsedMilliseconds));
#endif
			}
		}
	}
}
