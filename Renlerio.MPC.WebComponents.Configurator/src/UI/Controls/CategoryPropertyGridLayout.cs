/*
 * Wraps a property grid's XML layout and answers questions about one category through XPath
 * queries. A category's own setting wins; if it has none, the setting of the category with id
 * [DEFAULT] is used, and failing that a fixed value. Each query builds a fresh navigator from the
 * stored string, so no navigator state is kept between calls.
 */
using System.Xml.XPath;
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Xml;
using Renlerio.RegexLib.WebConfig;

namespace Renlerio.MPC.WebComponents.Configurator.UI.Controls
{
	public sealed class CategoryPropertyGridLayout
	{
		private readonly string _propGridXml;

		/// <summary>
		/// With this empty root no category node matches, so every lookup falls through to its
		/// fixed value; for example, GetLayoutType gives Flow.
		/// </summary>
		internal CategoryPropertyGridLayout() : this ("<gridLayout />")
		{ }
		internal CategoryPropertyGridLayout (string propGridXml)
		{
			_propGridXml = propGridXml;
		}
		public XPathNavigator GetNavigator()
		{
			return XmlCommon.GetNavigator(_propGridXml);
		}
		public XPathNavigator GetNavigator(string categoryId)
		{
			var nav = GetNavigator();
			// Returns the category element itself, or null when no category has that id;
			// UsesExplicitSequencing queries relative to this node.
			return nav.SelectSingleNode("//gridLayout/category[@id='" + categoryId + "']");
		}
		public DisplayLayoutType GetLayoutType(string categoryId)
		{
			var nav = GetNavigator();
			// check default...
			var defaultValue = XmlCommon.GetNodeValue(nav, "//gridLayout/category[@id='[DEFAULT]']/@layout", "Flow");
			// A missing @layout on the category falls back to the [DEFAULT] value, then Flow; text
			// that does not parse as DisplayLayoutType is also given Flow.
			var layout = XmlCommon.GetNodeValue(nav, "//gridLayout/category[@id='" + categoryId + "']/@layout", defaultValue);

			return layout.ToEnumValue<DisplayLayoutType>(DisplayLayoutType.Flow);
		}
		public string GetGridOrientation(string categoryId)
		{
			// get grid orientation
			const string XPATH = "//gridLayout/category[@id='{0}']/gridFields/gridSettings/@Orientation";

			var nav = GetNavigator();

			var defaultValue = XmlCommon.GetNodeValue(nav, string.Format(XPATH, "[DEFAULT]"), "Horizontal");
			return XmlCommon.GetNodeValue(nav, string.Format(XPATH, categoryId), defaultValue);
		}
		public bool UsesExplicitSequencing (string categoryId, DisplayLayoutType layoutType)
		{
			var nav = GetNavigator(categoryId);
			if (layoutType == DisplayLayoutType.Grid)
				return XmlCommon.GetNodeValue(nav, "./gridLayout/@explicitSequencing", false);

			return XmlCommon.GetNodeValue(nav, "./flowLayout/@explicitSequencing", false);
		}
	}
}
