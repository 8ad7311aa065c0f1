/*
 * Builds the display style of one property from an XML style sheet. Three XPath queries read the
 * global entry, the ".propertyId" entry and the "categoryId.propertyId" entry. fromNode parses
 * each into a new instance, and mergeStyles folds them together in that order. The merged object
 * then turns its raw string fields into CSS: GetControlStyle for the control, GetFullCellStyle for
 * the cell, and GetBreakHtml for a group separator div. ColumnBreak and GroupBreak tell callers
 * which kind of break, if any, follows the property.
 */
using System.Drawing;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Text;
using System.Xml.XPath;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common.UI;
using Renlerio.MPC.Common;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.Controls;
using Renlerio.MPC.WebComponents.Configurator.UI.Controls;

namespace Renlerio.MPC.WebComponents.Configurator.UI.Controls
{
	#region PropertyGridPropertyStyle

    /// <summary>
    /// Display style for one property, loaded from the XML style sheet.
    /// </summary>
    internal class PropertyGridPropertyStyle : PropertyRowStyle
    {
		/// <summary>
		/// The string fields declared in this class stay null on this instance, so every null check
		/// below skips its style and the result behaves as "no styling".
		/// </summary>
		internal static readonly PropertyGridPropertyStyle Empty = new PropertyGridPropertyStyle();

        /// <summary>
        /// Styles cascade from global, to ".propertyId", to "categoryId.propertyId". For each field
        /// the more specific value is merged over the generic one. Without a navigator the shared
        /// Empty instance is returned, so callers must not modify it.
        /// </summary>
        internal static PropertyGridPropertyStyle LoadForProperty(XPathNavigator styleNav, string categoryId, string propertyId)
        {
            // Stays the result only when no navigator is given. Otherwise it is replaced by a
            // freshly merged instance.
            PropertyGridPropertyStyle propStyle = Empty;

            if( null != styleNav )
            {
                // a new nav so we can evaluate complex xpaths with joins, etc.
                XPathNavigator nav = styleNav.Clone();

                // start with the global style
                XPathNodeIterator globalIterator = nav.Select("//propSet/prop[@name='(Global)']/*");                                
                // A query that matches nothing still yields a new instance from fromNode, so both
                // merges below always receive two non-null styles.
                PropertyGridPropertyStyle globalStyle = fromNode(globalIterator);
                
                // and merge with the specific property style
                XPathNodeIterator propIterator = nav.Select(string.Format("//propSet/prop[@name='.{0}']/*",  propertyId));                    
                // For example, propertyId "Color" selects the prop element whose name attribute is
                // ".Color".
                PropertyGridPropertyStyle propertyStyle = fromNode(propIterator);                                

                // and merge with specific category-property style
                XPathNodeIterator propCatIterator = nav.Select(string.Format("//propSet/prop[@name='{0}.{1}']/*", categoryId, propertyId));                    
                // For example, categoryId "Body" and propertyId "Color" select the prop named
                // "Body.Color".
                PropertyGridPropertyStyle catPropertyStyle = fromNode(propCatIterator);                                
                
                // The nesting sets the precedence: global first, then property over it, then
                // category-property over that. Swapping the arguments would let generic values
                // override specific ones.
                propStyle =  mergeStyles(mergeStyles(globalStyle, propertyStyle), catPropertyStyle);
            }            
            
            return propStyle;
        }

        /// <summary>
        /// Each child element of a matched prop sets one field. Repeated elements overwrite earlier
        /// ones, so the last one in document order wins.
        /// </summary>
        private static PropertyGridPropertyStyle fromNode(XPathNodeIterator node)
        {
            PropertyGridPropertyStyle style = new PropertyGridPropertyStyle();
            
            // Current is read before the first MoveNext, so the iterator's starting position is
            // examined too. Only element nodes are matched by name, and unknown names are ignored.
            do
            {
                XPathNavigator nav = node.Current;
                if (XPathNodeType.Element == nav.NodeType)
                {
                    // Names are matched case-sensitively, so "ControlWidth" would be ignored like
                    // any unknown element.
                    switch (nav.Name)
                    {
                        case "controlWidth":
                            style._ctlWidth = nav.Value;
                            break;

                        case "textColor":                            
                            style._ctlColor = nav.Value;
                            break;

                        case "textCasing":
                            style._ctlCase = nav.Value;
                            break;

                        case "textAlignment":
                            style._ctlAlign = nav.Value;
                            break;

                        case "break":
                            style._break = nav.Value;
                            break;

                        case "font":
                            style._ctlFont = nav.Value;
                            break;

                        case "bold":
                            style._ctlBold = nav.Value;
                            break;

                        case "breakWidth":
                            style._breakWidth = nav.Value;
                            break;

                        case "breakThickness":
                            style._breakThickness = nav.Value;
                            break;

                        case "breakColor":
                            style._breakColor = nav.Value;
                            break;

                        case "includeLabel":
                            style._includeLabel = nav.Value;
                            break;

                        case "labelOverride":
                            style._labelOverride = nav.Value;
                            break;

                        case "mergeRow":
                            style._mergeRow = nav.Value;
                            break;

                        case "labelPosition":
                            style._labelPosition = nav.Value;
                            break;

                        // The stored text is what PropDateTime writes out as calInterval.
                        case "timeInterval":
                            style.TimeInterval = nav.Value;
                            break;

                        case "displayFormat":
                            style.DisplayFormat = nav.Value;
                            break;

                        // cellAlign is separate from textAlignment. It is only read by
                        // GetFullCellStyle for the cell's text-align.
                        case "cellAlign":
                            style._cellAlign = nav.Value;
                            break;
                    }
                }
            }
            while (node.MoveNext());
            
            return style;
        }

        /// <summary>
        /// A field left out of this list is lost from the merged style.
        /// </summary>
        private static PropertyGridPropertyStyle mergeStyles(PropertyGridPropertyStyle generic, PropertyGridPropertyStyle specific)
        {
            // A new instance is built, so neither input is modified. This matters because either
            // input may be reused by the caller.
            PropertyGridPropertyStyle merged = new PropertyGridPropertyStyle();
            merged._ctlWidth = PropertyStyleBase.Merge(generic._ctlWidth, specific._ctlWidth);
            merged._ctlColor = PropertyStyleBase.Merge(generic._ctlColor, specific._ctlColor);
            merged._ctlCase = PropertyStyleBase.Merge(generic._ctlCase, specific._ctlCase);
            merged._ctlAlign = PropertyStyleBase.Merge(generic._ctlAlign, specific._ctlAlign);
            merged._cellAlign = PropertyStyleBase.Merge(generic._cellAlign, specific._cellAlign);
            merged._break = PropertyStyleBase.Merge(generic._break, specific._break);
            merged._ctlBold = PropertyStyleBase.Merge(generic._ctlBold, specific._ctlBold);
            merged._breakWidth = PropertyStyleBase.Merge(generic._breakWidth, specific._breakWidth);
            merged._breakThickness = PropertyStyleBase.Merge(generic._breakThickness, specific._breakThickness);
            merged._breakColor = PropertyStyleBase.Merge(generic._breakColor, specific._breakColor);
            merged._includeLabel = PropertyStyleBase.Merge(generic._includeLabel, specific._includeLabel);
            merged._labelOverride = PropertyStyleBase.Merge(generic._labelOverride, specific._labelOverride);
            merged._mergeRow = PropertyStyleBase.Merge(generic._mergeRow, specific._mergeRow);
            merged._labelPosition = PropertyStyleBase.Merge(generic._labelPosition, specific._labelPosition);
            // TimeInterval and DisplayFormat go through their properties rather than fields, but
            // they follow the same merge rule.
            merged.TimeInterval = PropertyStyleBase.Merge(generic.TimeInterval, specific.TimeInterval);
            merged.DisplayFormat = PropertyStyleBase.Merge(generic.DisplayFormat, specific.DisplayFormat);
            merged._ctlFont = PropertyStyleBase.Merge(generic._ctlFont, specific._ctlFont);
            return merged;
        }
        
        /// <summary>
        /// Only "Column" and "Group" are recognised, and both are compared case-sensitively. Any
        /// other value means no break.
        /// </summary>
        string _break;

        public override string GetControlStyle(ControlType controlType, KnownControlProperty excludedPropertyStyles)
        {
            // The bold rule is appended after the base style text, so the base rules come first in
            // the result.
            StringBuilder ctlStyleSb = new StringBuilder(base.GetControlStyle(controlType, excludedPropertyStyles));            
            if( null != _ctlBold ) {
                // Any value other than "Not Bold" renders as bold.
                AddStyle(ctlStyleSb, "font-weight", "Not Bold" == _ctlBold ? "normal" : "bold");
            }
            return ctlStyleSb.ToString();
        }

        /// <summary>
        /// Of these three, _breakWidth is also read by GetColumnBreakWidth. The other two only
        /// affect the Group separator markup.
        /// </summary>
        string _breakWidth;
        string _breakThickness;
        string _breakColor;

        /// <summary>
        /// True if at least one of the three break fields is set. This decides whether a style
        /// attribute is written on the separator at all.
        /// </summary>
        private bool hasBreakStyle
        {
            get
            {
                return null != _breakWidth || null != _breakThickness || null != _breakColor;
            }
        }

        /// <summary>
        /// The comparison is exact, so "column" does not count as a column break.
        /// </summary>
        internal bool ColumnBreak
        {
            get
            {
                return "Column" == _break;
            }
        }

        /// <summary>
        /// For example, a breakWidth of "20px" is returned unchanged, and a null width gives
        /// "10px".
        /// </summary>
        internal string GetColumnBreakWidth()
        {
            // A column break without a width defaults to 10px.
            return null != _breakWidth ? _breakWidth : "10px";
        }

        /// <summary>
        /// Uses the same exact comparison as ColumnBreak, so at most one of the two can be true.
        /// </summary>
        internal bool GroupBreak
        {
            get
            {
                return "Group" == _break;
            }
        }

        internal string GetBreakHtml()
        {
            // Only Group breaks produce markup. Column breaks are reported through ColumnBreak,
            // and any other value gives an empty string.
            if ("Group" == _break)
            {
                StringBuilder b = new StringBuilder();
                // For example, width "100%", thickness "2" and colour "Red" produce a div with
                // class xSep and a style attribute holding the width, "height:2px" and the
                // background colour.
                b.Append("<div class='xSep'");
                if( this.hasBreakStyle )
                {
                    b.Append(" style='");
                    if( null != _breakWidth )
                        AddStyle(b, "width", _breakWidth);
                    // Thickness is stored as a bare number and gets "px" added, e.g. "2" gives
                    // "height:2px". A "Default" colour writes no background.
                    if( null != _breakThickness )
                        AddStyle(b, "height", _breakThickness + "px");
                    if( null != _breakColor && "Default" != _breakColor )
                        AddStyle(b, "background-color", _breakColor);
                    // Closes the single-quoted style attribute. Style values containing a single
                    // quote would end it early in the output.
                    b.Append("'");
                }
                b.Append("></div>");
                return b.ToString();
            }
            else
                return string.Empty;
        }

        /// <summary>
        /// Unlike GetControlStyle, this does not start from the base style. It uses _cellAlign
        /// instead of _ctlAlign, and it leaves out width.
        /// </summary>
        internal string GetFullCellStyle( )
        {
            StringBuilder sb = new StringBuilder();

            // "Default" colour means the cell inherits its colour.
            if( null != _ctlColor && "Default" != _ctlColor )
                AddStyle(sb, "color", _ctlColor);

            // The casing text is passed straight through as the CSS text-transform value.
            if (null != _ctlCase)
                AddStyle(sb, "text-transform", _ctlCase);                        

            if (null != _cellAlign)
                AddStyle(sb, "text-align", _cellAlign);            

            if( null != _ctlBold )
            {
                AddStyle( sb, "font-weight", "Not Bold" == _ctlBold ? "normal" : "bold" );
            }

            // "Use Style Font" keeps the inherited font family.
            if( null != _ctlFont && "Use Style Font" != _ctlFont  )
            {
                // The stored font name is converted by GetCssFont before being written as
                // font-family.
                AddStyle(sb, "font-family", GetCssFont(_ctlFont));
            }
            // An empty string is returned when no field applies, for example for the Empty
            // instance.
            return sb.ToString();
        }        
    }

    #endregion

}
