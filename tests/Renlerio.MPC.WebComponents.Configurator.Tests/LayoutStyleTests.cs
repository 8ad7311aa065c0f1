/*
 * Tests grid layout styles, an internal type reached only by reflection. The load helper parses an
 * XML string, selects its root element and hands that navigator to the type's non-public static
 * LoadForLayoutElement. The tests read the object link column from grid settings, read a
 * category's own grid settings through a nested writer type, and merge a default style with a
 * property's own style.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml.XPath;
using Renlerio.MPC.Common.Controls;
using Renlerio.MPC.WebComponents.Configurator.UI.Controls;
using Xunit;

namespace Renlerio.MPC.WebComponents.Configurator.Tests
{
    /// <summary>The grid layout styles read from a category's layout XML (internal, reached by reflection).</summary>
    public class LayoutStyleTests
    {
        /// <summary>
        /// Assembly.GetType returns null if the type name no longer matches, and then every test
        /// here fails on that null.
        /// </summary>
        private static readonly Type GridStyle = typeof(PropertyGridBuilder).Assembly.GetType("Renlerio.MPC.WebComponents.Configurator.UI.Controls.GridLayoutPropertyStyle");

        private static object load(string xml)
        {
            XPathNavigator nav = new XPathDocument(new StringReader(xml)).CreateNavigator().SelectSingleNode("/*");
            return GridStyle.GetMethod("LoadForLayoutElement", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { nav });
        }

        [Fact]
        public void GridSettingsReadTheObjectLinkColumn()
        {
            object style = load("<gridSettings ObjectLinkIndex=\"2\" />");
            // ObjectLinkIndex is kept as the attribute's text "2", not parsed into a number.
            Assert.Equal("2", GridStyle.GetProperty("ObjectLinkIndex").GetValue(style));
        }

        [Fact]
        public void ACategorysOwnGridSettingsAreReadBesideItsOrientation()
        {
            // The layout type's non-public constructor takes the whole layout XML; the category id
            // "CAT" then selects that category's gridSettings element.
            var layout = (CategoryPropertyGridLayout)Activator.CreateInstance(typeof(CategoryPropertyGridLayout), BindingFlags.Instance | BindingFlags.NonPublic, null,
                new object[] { "<gridLayout><category id=\"CAT\"><gridFields><gridSettings Orientation=\"Vertical\" ObjectLinkIndex=\"3\" /></gridFields></category></gridLayout>" }, null);
            Assert.Equal("Vertical", layout.GetGridOrientation("CAT"));
            object style = typeof(PropertyGridBuilder).GetNestedType("GridLayoutWriter", BindingFlags.NonPublic).GetMethod("GetGridSettingsStyle").Invoke(null, new object[] { "CAT", layout });
            Assert.Equal("3", GridStyle.GetProperty("ObjectLinkIndex").GetValue(style));
        }

        [Fact]
        public void APropertysOwnInputHelperWinsOverTheDefault()
        {
            object generic = load("<field InputHelper='{\"url\":\"default.aspx\"}' />");
            object specific = load("<field InputHelper='{\"url\":\"own.aspx\"}' />");
            // The generic style is passed first and the specific one second, and the specific
            // style's InputHelper wins the merge.
            object merged = GridStyle.GetMethod("MergeStyles", BindingFlags.Static | BindingFlags.Public).Invoke(null, new[] { generic, specific });
            Assert.Equal("own.aspx", ((InputHelperValueDialog)GridStyle.GetProperty("InputHelper").GetValue(merged)).Url);
        }
    }
}
