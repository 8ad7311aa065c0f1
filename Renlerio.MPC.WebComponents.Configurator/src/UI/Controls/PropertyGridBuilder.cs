/*
 * Collects property definitions for a configurator property grid and turns them into markup,
 * either as finished HTML for one saved line item or as JavaScript template strings produced by
 * layout writer classes. AddProperty appends to a list and clears a cached array; GetProperties
 * and getPreviewProperties rebuild that array when needed and then filter it or pair it with
 * preview flags. GetGridHtmlForLineItem walks a layout XML and a configuration XML, reads a value
 * for each listed property, formats it through the series' master properties and writes nested
 * tables or a fieldset. The template methods choose PropertySetWriter, FlowLayoutWriter,
 * GridLayoutWriter or PreviewLayoutWriter and return what that writer produced. The style helpers
 * turn the grid's colors, margin and visibility into an inline style attribute.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Web;
using System.Xml.XPath;
using Renlerio.Common.AbstractDataTypes;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Collections;
using Renlerio.Core.Utility.Xml;
using Renlerio.MPC.Common;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.UI;
using Renlerio.MPC.Common.UI.Components;
using Renlerio.MPC.Common.Utility;
using Renlerio.MPC.Common.Web;
using Renlerio.RegexLib;

namespace Renlerio.MPC.WebComponents.Configurator.UI.Controls
{
    public sealed partial class PropertyGridBuilder
    {
        /// <summary>
        /// Array snapshot of _defnList, built on first read by GetProperties or
        /// getPreviewProperties and reset to null by AddProperty, so the next read sees every
        /// property added since.
        /// </summary>
        private PropertyBase[] _arrDefns;
        /// <summary>
        /// Property definitions in the order they were added; AddProperty does not reject
        /// duplicates, so callers use HasProperty to check first.
        /// </summary>
        private readonly List<PropertyBase> _defnList = new List<PropertyBase>();

        internal PropertyGridBuilder()
        {
        }

        /// <summary>
        /// Counts the list rather than the cached array, so it is current even right after
        /// AddProperty.
        /// </summary>
        internal int PropertyCount => _defnList.Count;

        /// <summary>
        /// A null or empty catId returns every property; otherwise only properties whose CatId
        /// matches via AreEqual, in their original order. For properties in categories A, B, A and
        /// catId "A", the set holds the first and third.
        /// </summary>
        internal PropGridPropertySet GetProperties(string catId = null)
        {
            PropertyBase[] props = _arrDefns ?? (_arrDefns = _defnList.ToArray());
            if (String.IsNullOrEmpty(catId))
                return new PropGridPropertySet(props);
            var subset = props.Where(x => x.CatId.AreEqual(catId));
            return new PropGridPropertySet(subset.ToArray());
        }

        /// <summary>
        /// Returns all properties, not only one category's, together with a parallel array that
        /// marks which of them the option lists as previewable.
        /// </summary>
        private PropGridPropertySet getPreviewProperties(CategoryOption catOption)
        {
            PropertyBase[] props = _arrDefns ?? (_arrDefns = _defnList.ToArray());
            // This group join yields one flag per property, in the order of props, so the flag
            // array stays index-aligned with it; properties the option doesn't list get false.
            var joiner = props.GroupJoin(catOption.EnumProps(), p => p.ClientId, cp => cp.ClientId, (p, cps) => cps.Any(cp => cp.IsPreviewable));
            // Example: for props P1, P2, P3, where the option lists P2 as previewable and P3 as
            // not previewable, the flags are false, true, false.
            return new PropGridPropertySet(props.ToArray(), joiner.ToArray());
        }

        internal void AddProperty(PropertyBase prop)
        {
            _defnList.Add(prop);
            // Clearing the snapshot forces the next read to copy the list again; without this,
            // reads would keep returning the old array.
            _arrDefns = null;
        }

        /// <summary>
        /// Scans the list rather than the snapshot, so it sees properties added after the last
        /// GetProperties call.
        /// </summary>
        internal bool HasProperty(string catId, string propId)
        {
            return _defnList.Any(x => x.CatId.AreEqual(catId) && x.PropId.AreEqual(propId));
        }

        internal bool HasCategory(string catId)
        {
            return _defnList.Any(x => x.CatId.AreEqual(catId));
        }

        /// <summary>
        /// Builds read-only HTML for one line item of a saved configuration. It returns an empty
        /// string when the layout has no navigator, the configuration XML is null, or the line item
        /// has no seriesid attribute.
        /// </summary>
        public static string GetGridHtmlForLineItem(LineItemPropertyGrid grid, int lineItemId, string xmlConfiguration)
        {
            var nav = grid.Layout.GetNavigator() ;
            if (nav == null)
                return string.Empty;

            var navShell = xmlConfiguration == null ? null : xmlConfiguration.GetNavigator();
            if (navShell == null)
                return string.Empty;
            
            // The integer line item id goes straight into the XPath; the seriesid picks the master
            // properties used later to format values.
            string seriesId = navShell.GetNodeValue($"//mpcconfiguration/lineitem[@id='{lineItemId}']/@seriesid", null);
            if (seriesId == null)
                return string.Empty;
            
            SeriesIdentifier series = Renlerio.MPC.Common.StateManagement.IdentifiersUtil.GetSeriesFromCache(seriesId, false);
            // masterProperties may be null; the formatting step checks it before any lookup.
            MasterPropertySet masterProperties = MasterCacheUtil.GetProperties(series);

            // A second navigator over the same layout goes to the per-property style loader, so
            // nav is left for walking the prop nodes.
            var gridNav = grid.Layout.GetNavigator();
            var sb = new StringBuilder();
            // Opening shell. GroupBox gives a fieldset with an optional legend around an xPG
            // table. The default style with a title gives an xPGOuter table with a title row and a
            // second row holding a nested xPG table; without a title it is just an xPG table. The
            // closing switch below must mirror this nesting.
            switch (grid.GridBorderStyle)
            {
                case GridBorderStyle.GroupBox:
                    sb.Append("<fieldset class=xPGOuter");
                    sb.Append(getCustomPropGridStyle(grid, false, true));
                    sb.Append('>');
                    if (!String.IsNullOrEmpty(grid.Title))
                    {
                        sb.Append("<legend title");
                        sb.Append(getCustomPropGridStyle(grid, true, true));
                        sb.Append('>');
                        sb.Append(grid.Title);
                        sb.Append("</legend>");
                    }
                    sb.Append("<table class=xPG>");
                    break;

                default:
                    var hasTitle = !String.IsNullOrEmpty(grid.Title);
                    sb.Append("<table class=");
                    sb.Append(hasTitle ? "xPGOuter" : "xPG");
                    sb.Append(getCustomPropGridStyle(grid, false, true));
                    sb.Append('>');
                    if (hasTitle)
                    {
                        sb.Append("<tr><td title");
                        sb.Append(getCustomPropGridStyle(grid, true, true));
                        sb.Append('>');
                        sb.Append(grid.Title);
                        sb.Append("</td></tr>");
                        sb.Append("<tr><td style='vertical-align:top'><table class=xPG>");
                    }
                    break;
            }
            // Null when the padding is the default; appending null to a StringBuilder adds
            // nothing. The same string is reused for every column cell opened at a column break.
            var paddingInnerStyle = getCustomPropGridInnerPaddingStyle(grid);
            sb.Append("<tr><td");
            sb.Append(paddingInnerStyle);
            sb.Append("><table class=xP>");

            var serverUtility = HttpContext.Current.Server;
            // Rows come out in the order of prop elements under propSet/orderSeq in the layout.
            var propNodes = nav.Select("//propSet/orderSeq/prop");
            while (propNodes.MoveNext())
            {
                var propNav = propNodes.Current;
                string qualifiedPropId = propNav.GetAttributeValue("name");
                // Each name must contain a period. The text before the first period is the
                // category id and the rest is the property id, so "FRAME.Color" gives "FRAME" and
                // "Color".
                int period = qualifiedPropId.IndexOf('.');
                string catId = qualifiedPropId.Substring(0, period);
                string propId = qualifiedPropId.Substring(period + 1);
                string label;
                string value;
                // Four built-in ids, matched in any letter case, map to fixed labels and to fields
                // of the selected option; every other id reads the option's property element with
                // that id.
                switch (propId.ToLower())
                {
                    case "salescode":
                        label = "Sales Code";
                        value = navShell.GetNodeValue($"//mpcconfiguration/lineitem[@id='{lineItemId}']/category[@id='{catId}']/option/@id");
                        break;
                    case "description":
                        label = "Description";
                        value = navShell.GetNodeValue($"//mpcconfiguration/lineitem[@id='{lineItemId}']/category[@id='{catId}']/option/description");
                        break;
                    case "quantity":
                        label = "Quantity";
                        value = navShell.GetNodeValue($"//mpcconfiguration/lineitem[@id='{lineItemId}']/category[@id='{catId}']/option/quantity");
                        break;
                    case "price":
                        label = "Price";
                        value = navShell.GetNodeValue($"//mpcconfiguration/lineitem[@id='{lineItemId}']/category[@id='{catId}']/option/unitprice");
                        break;
                    default:
                        var propValPath = $"//mpcconfiguration/lineitem[@id='{lineItemId}']/category[@id='{catId}']/option/property[@id='{propId}']";
                        // The label is the property's own @label attribute, or else the line
                        // item's shared label with the same id, and it is HTML-encoded because it
                        // comes from the configuration data.
                        label = serverUtility.HtmlEncode(navShell.GetNodeValue(propValPath + "/@label") ??
                            navShell.GetNodeValue($"//mpcconfiguration/lineitem[@id='{lineItemId}']/labels/label[@id='{propId}']"));
                        value = navShell.GetNodeValue(propValPath);
                        break;
                }
                

                // Breaks are written before the empty-value check, so a property with no value can
                // still start a new group or column.
                var propStyle = PropertyGridPropertyStyle.LoadForProperty(gridNav, catId, propId);
                if (propStyle.GroupBreak)
                {
                    sb.Append("<tr><td colspan='2'>");
                    sb.Append(propStyle.GetBreakHtml());
                    sb.Append("</td></tr>");
                }
                else if (propStyle.ColumnBreak)
                {
                    sb.Append("</table></td><td");
                    sb.Append(paddingInnerStyle);
                    sb.Append("><table class=xP style='margin-left:");
                    sb.Append(propStyle.GetColumnBreakWidth());
                    sb.Append("'>");
                }
                // A property with a null or empty value produces no row.
                if (!String.IsNullOrEmpty(value))
                {
                    // With a label, the row has a label cell (ct=c) followed by a value cell
                    // (ct=p); without one, the value cell spans both columns.
                    if (propStyle.IncludeLabel)
                    {
                        sb.Append("<tr><td ct=c>");
                        sb.Append(String.IsNullOrEmpty(propStyle.LabelOverride) ? label : propStyle.LabelOverride);
                        if (!String.IsNullOrEmpty(grid.LabelDelimiter))
                            sb.Append(grid.LabelDelimiter);
                        sb.Append("</td><td ct=p");
                    }
                    else
                        sb.Append("<tr><td colspan=2 ct=p");
                    if (propStyle.HasControlStyle(ControlType.None))
                    {
                        sb.Append(" style='");
                        sb.Append(propStyle.GetFullCellStyle());
                        sb.Append('\'');
                    }
                    sb.Append('>');

                    // The value stays HTML-encoded unless a master format marks its output as
                    // HTML.
                    bool isHtml = false;
                    string cellVal = value;
                    MasterProperty masterProp;
                    if (masterProperties != null && masterProperties.TryGetProperty(propId, out masterProp))
                    {
                        // to re-format value from DB - if it's not already formatted
                        //      it's a boolean - being stored as "Yes"/"No"/etc.
                        bool chkIsAlreadyFormatted = masterProp.DataType == PropertyDataType.Boolean && masterProp.HasFormat
                            && masterProp.InternalFormat.Category == NamedBooleanFormat.Custom.ToString();
                        // When chkIsAlreadyFormatted is true, or the property has no format, the
                        // raw value is written apart from HTML encoding.
                        if (!chkIsAlreadyFormatted && masterProp.HasFormat)
                        {
                            isHtml = masterProp.InternalFormat.IsHtmlFormat;
                            // DateTime formats: time-zone-independent values are parsed as
                            // invariant-culture UTC, and if parsing fails the raw text is kept;
                            // other values are converted to the current user's time zone before
                            // formatting.
                            if (masterProp.InternalFormat.Category == NamedNumberFormat.DateTime.ToStringValue())
                            {
                                // The cast expects a format in the DateTime category to be a
                                // NumberDateTimePropertyFormat.
                                var numDateTimeFormat = masterProp.InternalFormat as NumberDateTimePropertyFormat;
                                if (numDateTimeFormat.TimeZoneIndependent)
                                {
                                    if (DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out DateTime dt))
                                        cellVal = masterProp.ApplyFormat(value: dt);
                                }
                                else
                                {
                                    var userZoneValue = DateTimeUtil.GetUserLocalDateTime(value, UserState.Get().TimeZone);
                                    cellVal = masterProp.ApplyFormat(value: userZoneValue);
                                }
                            }
                            else
                                cellVal = masterProp.ApplyFormat(value: value);
                        }
                    }

                    if (!isHtml)
                        cellVal = serverUtility.HtmlEncode(cellVal);
                    
                    sb.Append(cellVal);
                    sb.Append("</td></tr>");
                }
            }

            // Closes the last xP table, which may be one opened by a column break.
            sb.Append("</table>");
            // Mirrors the opening. GroupBox closes the cell, the row and the xPG table, then the
            // fieldset. With a title, the default style closes the nested xPG table first and then
            // the xPGOuter table; without a title it closes only the xPG table.
            switch (grid.GridBorderStyle)
            {
                case GridBorderStyle.GroupBox:
                    sb.Append("</td></tr></table>");
                    sb.Append("</fieldset>");
                    break;

                default:
                    if (!String.IsNullOrEmpty(grid.Title))
                        sb.Append("</td></tr></table>");
                    sb.Append("</td></tr></table>");
                    break;
            }
            return sb.ToString();
        }

        internal string GetGridTemplateStringForCache(PropertyGridSettings grid, IUserCategory cat, LocalizableTokenStringData locData)
        {
            // Shorthand that uses the category's ClientId as the grid id, passes no values and
            // renders the grid visible.
            return GetGridTemplateStringForCache(grid, cat.ClientId, cat, locData, null, true);
        }

        internal string GetGridTemplateStringForCache(PropertyGridSettings grid, string gridId, IUserCategory cat,
            LocalizableTokenStringData locData, CaseInsensitiveDictionary<PropertyGridValue> values, bool visible)
        {
            // Returns empty only when the builder has no properties at all; a category with no
            // matching properties still reaches the writer with an empty set.
            if (PropertyCount == 0)
                return string.Empty;
            
            var props = GetProperties(cat.Id);
            var jsw = new JavascriptStringWriter();
            LayoutWriterBase layout;
            // OldPropertySetSource wins over the layout type; otherwise a Flow layout uses
            // FlowLayoutWriter and any other layout uses GridLayoutWriter. Only the flow writer
            // receives the visible flag.
            if (grid.OldPropertySetSource)
                layout = new PropertySetWriter(jsw, grid, gridId, cat, values, locData);
            else if (grid.Layout.GetLayoutType(cat.Id) == DisplayLayoutType.Flow)
                layout = new FlowLayoutWriter(jsw, grid, gridId, cat, values, locData, visible);
            else
                layout = new GridLayoutWriter(jsw, grid, gridId, cat, values, locData);

            layout.Render(props);

            return jsw.ToString();
        }

        /// <summary>
        /// Preview template: a Flow layout uses PreviewLayoutWriter, always visible, with settings
        /// adjusted by setPreviewGridPropertyValues; any other layout uses GridLayoutWriter with
        /// the original settings. In both cases the properties come from getPreviewProperties,
        /// unfiltered by category and carrying previewable flags.
        /// </summary>
        internal string GetGridPreviewTemplateStringForCache(CategoryOption catOption, PropertyGridSettings grid, string gridId, IUserCategory cat,
            CaseInsensitiveDictionary<PropertyGridValue> values, LocalizableTokenStringData locData)
        {
            if (PropertyCount == 0)
                return string.Empty;

            var jsw = new JavascriptStringWriter();
            LayoutWriterBase layout;
            if (grid.Layout.GetLayoutType(cat.Id) == DisplayLayoutType.Flow)
            {
                var previewGrid = setPreviewGridPropertyValues(grid); // replace appropriate properties when force override is disabled
                layout = new PreviewLayoutWriter(jsw, previewGrid, gridId, cat, values, true, locData);
            }
            else
                layout = new GridLayoutWriter(jsw, grid, gridId, cat, values, locData);
            
            layout.Render(getPreviewProperties(catOption));

            return jsw.ToString();
        }

        /// <summary>
        /// When preview overrides are allowed, the same settings object is returned. Otherwise the
        /// main grid's colors, border style, padding, delimiter, margin and title are copied into
        /// the Preview fields of the object returned by GetClone, so the preview looks like the
        /// main grid.
        /// </summary>
        private PropertyGridSettings setPreviewGridPropertyValues(PropertyGridSettings grid)
        {
            if (grid.AllowPreviewStyleOverrides)
                return grid;

            var previewGrid = grid.GetClone();

            previewGrid.PreviewBackgroundColor = grid.BackgroundColor;
            previewGrid.PreviewBorderColor = grid.BorderColor;
            previewGrid.PreviewGridBorderStyle = grid.GridBorderStyle;
            previewGrid.PreviewInnerPadding = grid.InnerPadding;
            previewGrid.PreviewLabelDelimiter = grid.LabelDelimiter;
            previewGrid.PreviewMargin = grid.Margin;
            previewGrid.PreviewTitle = grid.Title;
            previewGrid.PreviewTitleBackgroundColor = grid.TitleBackgroundColor;
            previewGrid.PreviewTitleForegroundColor = grid.TitleForegroundColor;

            return previewGrid;
        }

        /// <summary>
        /// Only Grid layouts produce a shell table; any other layout returns an empty string.
        /// </summary>
        internal string GetGridLayoutTable(PropertyGridSettings grid, UserCategory cat, LocalizableTokenStringData locData,
            IEnumerable<CategoryOption> options, PropGridRenderSettings settings)
        {
            var props = GetProperties();
            var jsw = new JavascriptStringWriter();
            if (DisplayLayoutType.Grid != grid.Layout.GetLayoutType(cat.Id))
                return string.Empty;
            
            var layout = new GridLayoutWriter(jsw, grid, cat.ClientId, cat, null, locData);

            layout.RenderShell(options, props, settings);

            return jsw.ToString();
        }

        /// <summary>
        /// Returns a leading-space style attribute, or null when there is nothing to set. For a
        /// title, the background falls back to the grid background, and the foreground color is
        /// used only for titles. The grid gets a full border, while a title gets only a bottom
        /// border, and only with the Default border style. Margin applies only to the grid.
        /// Example: no colors, margin "4px" and visible false give "
        /// style='margin:4px;display:none;'".
        /// </summary>
        private static string getCustomPropGridStyle(PropertyGridSettings grid, bool forTitle, bool visible)
        {
            var backColor = forTitle ? (grid.TitleBackgroundColor == Color.Empty ? grid.BackgroundColor : grid.TitleBackgroundColor) : grid.BackgroundColor;
            var foreColor = forTitle ? (grid.TitleForegroundColor == Color.Empty ? Color.Empty : grid.TitleForegroundColor) : Color.Empty;
            if (Color.Empty != backColor || "Default" != grid.Margin || Color.Empty != grid.BorderColor || Color.Empty != foreColor || !visible)
            {
                var builder = new StringBuilder();
                builder.Append(" style='");
                if (Color.Empty != foreColor)
                {
                    builder.Append("color:");
                    builder.Append(ColorTranslator.ToHtml(foreColor));
                    builder.Append(';');
                }
                if (Color.Empty != backColor)
                {
                    builder.Append("background-color:");
                    builder.Append(ColorTranslator.ToHtml(backColor));
                    builder.Append(';');
                }
                if (Color.Empty != grid.BorderColor)
                {
                    if (!forTitle || GridBorderStyle.Default == grid.GridBorderStyle)
                    {
                        builder.Append(!forTitle ? "border:solid 1px " : "border-bottom:solid 1px ");
                        builder.Append(ColorTranslator.ToHtml(grid.BorderColor));
                        builder.Append(';');
                    }
                }
                if (!forTitle && "Default" != grid.Margin)
                {
                    builder.Append("margin:");
                    builder.Append(grid.Margin);
                    builder.Append(';');
                }
                if (!visible)
                {
                    builder.Append("display:none");
                    builder.Append(';');
                }
                builder.Append('\'');
                return builder.ToString();
            }
            return null;
        }

        /// <summary>
        /// Same rules as getCustomPropGridStyle, but read from the Preview settings.
        /// </summary>
        private static string getCustomPreviewPropGridStyle(PropertyGridSettings grid, bool forPreviewTitle, bool visible)
        {
            var previewBackColor = forPreviewTitle
                ? (grid.PreviewTitleBackgroundColor == Color.Empty ? grid.PreviewBackgroundColor : grid.PreviewTitleBackgroundColor)
                : grid.PreviewBackgroundColor;
            var previewForeColor = forPreviewTitle
                ? (grid.PreviewTitleForegroundColor == Color.Empty ? Color.Empty : grid.PreviewTitleForegroundColor)
                : Color.Empty;

            if (Color.Empty != previewBackColor || "Default" != grid.PreviewMargin ||
                Color.Empty != grid.PreviewBorderColor || Color.Empty != previewForeColor || !visible)
            {
                var builder = new StringBuilder();
                builder.Append(" style='");
                if (Color.Empty != previewForeColor)
                {
                    builder.Append("color:");
                    builder.Append(ColorTranslator.ToHtml(previewForeColor));
                    builder.Append(';');
                }
                if (Color.Empty != previewBackColor)
                {
                    builder.Append("background-color:");
                    builder.Append(ColorTranslator.ToHtml(previewBackColor));
                    builder.Append(';');
                }
                if (Color.Empty != grid.PreviewBorderColor)
                {
                    if (!forPreviewTitle || GridBorderStyle.Default == grid.PreviewGridBorderStyle)
                    {
                        builder.Append(forPreviewTitle ? "border-bottom:solid 1px " : "border:solid 1px ");
                        builder.Append(ColorTranslator.ToHtml(grid.PreviewBorderColor));
                        builder.Append(';');
                    }
                }
                if (!forPreviewTitle && "Default" != grid.PreviewMargin)
                {
                    builder.Append("margin:");
                    builder.Append(grid.PreviewMargin);
                    builder.Append(';');
                }
                if (!visible)
                {
                    builder.Append("display:none");
                    builder.Append(';');
                }
                builder.Append('\'');
                return builder.ToString();
            }
            return null;
        }

        /// <summary>
        /// Same rules as getCustomPreviewPropGridStyle, written as a fluent attribute in which each
        /// part is merged only when its If condition holds. It always returns an attribute object,
        /// never null.
        /// </summary>
        private static FluentHtmlStyleAttribute getCustomPreviewPropGridStyleFluent(PropertyGridSettings grid, bool forPreviewTitle, bool visible)
        {
            var previewBackColor = forPreviewTitle
                ? (grid.PreviewTitleBackgroundColor == Color.Empty ? grid.PreviewBackgroundColor : grid.PreviewTitleBackgroundColor)
                : grid.PreviewBackgroundColor;
            var previewForeColor = forPreviewTitle
                ? (grid.PreviewTitleForegroundColor == Color.Empty ? Color.Empty : grid.PreviewTitleForegroundColor)
                : Color.Empty;
            var previewStyle = new FluentHtmlStyleAttribute();
            previewStyle
                .UsingQuoteStyle(QuoteStyle.SingleQuote)
                .MergeWith(FluentExtensions.InStyle("color", ColorTranslator.ToHtml(previewForeColor)).If(Color.Empty != previewForeColor))
                .MergeWith(FluentExtensions.InStyle("background-color", ColorTranslator.ToHtml(previewBackColor)).If(Color.Empty != previewBackColor))
                .MergeWith(FluentExtensions.InStyle("border-bottom", "solid 1px " + ColorTranslator.ToHtml(grid.PreviewBorderColor)).If(forPreviewTitle && Color.Empty != grid.PreviewBorderColor && GridBorderStyle.Default == grid.PreviewGridBorderStyle))
                .MergeWith(FluentExtensions.InStyle("border", "solid 1px " + ColorTranslator.ToHtml(grid.PreviewBorderColor)).If(!forPreviewTitle && Color.Empty != grid.PreviewBorderColor))
                .MergeWith(FluentExtensions.InStyle("margin", grid.PreviewMargin).If(!forPreviewTitle && "Default" != grid.PreviewMargin))
                .MergeWith(FluentExtensions.InStyle("display", "none").If(!visible));
            return previewStyle;
        }

        /// <summary>
        /// Example: InnerPadding "6px" gives " style='padding:6px'"; the default padding gives
        /// null.
        /// </summary>
        private static string getCustomPropGridInnerPaddingStyle(PropertyGridSettings grid)
        {
            return PropertyGridSettings.DefaultInnerPadding != grid.InnerPadding ? " style='padding:" + grid.InnerPadding + "'" : null;
        }

        internal sealed partial class PreviewLayoutWriter : LayoutWriterBase
        {
            /// <summary>
            /// Hides only the outer preview table; the title cell is always rendered visible.
            /// </summary>
            private readonly bool _visible;
            private readonly string _labelMergedCode = "2";
            private readonly string _labelPositionRightCode = "1";
            private readonly string _labelPositionAboveCode = "3";
            private readonly string _labelPositionBelowCode = "4";
            private readonly string[] _cellId = new string[] { "c", "p", "cp" };

            public PreviewLayoutWriter(JavascriptStringWriter jsw, PropertyGridSettings grid, string gridId, IUserCategory cat,
                CaseInsensitiveDictionary<PropertyGridValue> values, bool visible, LocalizableTokenStringData locData)
                : base(jsw, grid, gridId, cat, values, locData)
            {
                _visible = visible;
            }

            /// <summary>
            /// The GroupBox preview style uses its own element builder and returns early; every
            /// other style goes through buildGridElement.
            /// </summary>
            public override void Render(PropGridPropertySet props)
            {
                if(Grid.PreviewGridBorderStyle == GridBorderStyle.GroupBox)
                {
                    Jsw.RenderElement(buildGroupBoxGridElement(props));
                    return;
                }

                Jsw.RenderElement(buildGridElement(props));
            }

            /// <summary>
            /// With a title, an xPGOuter table with id "G:$:" and an isPreview attribute holds a
            /// title row, whose text is resolved through LocData, and a second row with an inner
            /// xPG table of property rows. Without a title, the rows sit directly in a single xPG
            /// table that has the same id and attribute.
            /// </summary>
            private FluentHtmlElement buildGridElement(PropGridPropertySet props)
            {
                var hasTitle = !String.IsNullOrEmpty(Grid.PreviewTitle);
                FluentHtmlElement grid;

                // The property rows come from the template builder or the grid builder depending
                // on PreviewUsesTemplate, and they are built once before the title choice.
                IEnumerable<FluentHtmlElement> previewProps = Grid.PreviewUsesTemplate ? buildPreviewPropsGrid_template(props) : buildPreviewPropsGrid_grid(props);
                if (hasTitle)
                {
                    grid = FluentExtensions.AsHtmlElement("table")
                            .Having(FluentExtensions.AsAttribute("id", "G:$:").UsingQuoteStyle(QuoteStyle.SingleQuote))
                            .Having(FluentExtensions.AsAttribute("isPreview"))
                            .Having(FluentExtensions.AsAttribute("class", "xPGOuter").UsingQuoteStyle(QuoteStyle.SingleQuote))
                            .Having(getCustomPreviewPropGridStyleFluent(Grid, false, _visible))
                            .WithContent(
                                FluentExtensions.AsHtmlElement("tr").WithContent(
                                    FluentExtensions.AsHtmlElement("td")
                                        .Having(FluentExtensions.AsAttribute("title"))
                                        .Having(getCustomPreviewPropGridStyleFluent(Grid, true, true))
                                        .WithContent(LocData.Resolve(Grid.PreviewTitle))))
                            .WithContent(
                                FluentExtensions.AsHtmlElement("tr").WithContent(
                                    FluentExtensions.AsHtmlElement("td").WithContent(
                                        FluentExtensions.AsHtmlElement("table")
                                            .Having(FluentExtensions.AsAttribute("class", "xPG").UsingQuoteStyle(QuoteStyle.SingleQuote))
                                            .WithAllContent(previewProps))));
                }
                else
                {
                    grid = FluentExtensions.AsHtmlElement("table")
                            .Having(FluentExtensions.AsAttribute("id", "G:$:").UsingQuoteStyle(QuoteStyle.SingleQuote))
                            .Having(FluentExtensions.AsAttribute("isPreview"))
                            .Having(FluentExtensions.AsAttribute("class", "xPG").UsingQuoteStyle(QuoteStyle.SingleQuote))
                            .Having(getCustomPreviewPropGridStyleFluent(Grid, false, _visible))
                            .WithAllContent(previewProps);
                }
                return grid;
            }
        }
    }
}
