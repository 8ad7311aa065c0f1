/*
 * Reads style settings from the attributes of XML "field" elements and turns them into inline CSS
 * for the flow-layout configurator UI. LoadForProperty reads up to three such elements, keyed by
 * pid, from the global and property style navigators, parses each one with fromNode, and folds
 * them together pairwise with mergeStyles. The result is an immutable-looking bag of raw attribute
 * strings, apart from SetControlWidth. Renderers then ask the Has... properties whether a given
 * element (column, tab, row, header, separator, spacer, text, break) needs a style, and call the
 * matching Get...Style method to build the CSS text through the base class's AddStyle.
 */
namespace Renlerio.MPC.WebComponents.Configurator.UI.Controls
{
    using Renlerio.Core.Utility;
    using Renlerio.Core.Utility.Xml;
    using Renlerio.MPC.Common;
    using Renlerio.MPC.Common.StateManagement;
    using Renlerio.MPC.Common.Web;
    using System.Text;
    using System.Xml.XPath;

    /// <summary>
    /// Represents control/style-related properties for a given property. Apply within a
    /// PropertyStyle or within a PropertyStyleGlobal, so the list of styles given here can be
    /// overriden as needed. If applied within a PropertyStyleGlobal, all controls will receive the
    /// given style by default.
    /// 
    /// Styles that can be overriden, in the order of precedence: 
    ///     PropertyStyle.._ctlAlign
    ///     PropertyStyle.._ctlBold
    ///     PropertyStyle.._ctlCase
    ///     PropertyStyle.._ctlColor    
    ///     PropertyStyle.._ctlFont
    ///     PropertyStyle.._ctlWidth
    ///     PropertyStyle.._wordWrap
    ///     
    ///     PropertyStyleGlobal.._ctlAlign
    ///     PropertyStyleGlobal.._ctlBold
    ///     PropertyStyleGlobal.._ctlCase
    ///     PropertyStyleGlobal.._ctlColor    
    ///     PropertyStyleGlobal.._ctlFont
    ///     PropertyStyleGlobal.._ctlWidth
    ///     PropertyStyleGlobal.._wordWrap
    /// </summary>
    internal class FlowLayoutPropertyStyle : PropertyRowStyle
    {
        // Textbox-specific
        string _maxLength;
        /// <summary>
        /// Every field holds the attribute text exactly as fromNode read it, with no parsing. Null
        /// means the attribute was absent in every merged layer, and most Has... and Get... members
        /// test for null before they emit anything.
        /// </summary>
        string _autoFixRange;
        /// <summary>
        /// Read as a flag through AreEqual against bool.TrueString in AllowReset, not with the ==
        /// test that several other flags use.
        /// </summary>
        string _allowReset;
        string _watermarkText;
        string _displayCharacterCount;
        string _emitPropertyId;

        // Overrides base class...
        string _backColor;
        /// <summary>
        /// Shared by GetColStyle and GetRowInnerTableStyle, which both emit it as a "solid 1px"
        /// border, and by HasColStyle and HasRowInnerTableStyle.
        /// </summary>
        string _borderColor;

        // Column Header-specific
        string _hdrText;
        /// <summary>
        /// Filled from the HeaderForeColor attribute rather than from an attribute named after the
        /// field, so search fromNode by attribute name when tracing it.
        /// </summary>
        string _hdrColor;
        string _hdrBackColor;
        string _hdrFont;
        string _hdrBold;
        string _hdrAlign;

        // Row-specific
        string _colAlign;
        /// <summary>
        /// Emitted unchanged as margin-left by GetRowInnerTableStyle, so the attribute must already
        /// carry a CSS unit.
        /// </summary>
        string _colIndent;

        // Tab-specific
        string _startNewTab;
        string _tabBackColor;
        string _tabBold;
        string _tabForeColor;
        string _tabText;

        // Section-specific
        string _labelColWidth;
        /// <summary>
        /// Filled from the PaddingLeft attribute and only exposed raw through PaddingLeft; no
        /// styler in this class emits it.
        /// </summary>
        string _paddingLeft;
        string _paddingRight;

        // Separator-specific
        string _thickness;

        // Spacer-specific
        string _height;

        // Text-specific
        string _multiline;
        /// <summary>
        /// Only ever read through the WordWrap property, which is true for the exact text "True".
        /// </summary>
        string _wordWrap;
        string _text;

        // Break-specific
        string _boldLabel;
        /// <summary>
        /// Holds a LineBreakType member name; HasBrkStyle treats null and "None" alike as no break.
        /// </summary>
        string _brkType;
        string _brkLabel;
        string _brkColor;
        /// <summary>
        /// Holds a LineBreakThickness member name such as "Two", not a pixel count;
        /// interpretBreakThickness turns it into CSS.
        /// </summary>
        string _brkThickness;
        string _brkWidth;
        string _brkPaddingLeft;
        string _brkPaddingRight;

        /// <summary>
        /// Shared instance with every field null, so its flags take their defaults (IncludeLabel
        /// true, the others false). Because SetControlWidth mutates the object it is called on,
        /// calling it on this instance would change the style every caller sees.
        /// </summary>
        internal static readonly FlowLayoutPropertyStyle Empty = new FlowLayoutPropertyStyle();

        /// <summary>
        /// Builds the effective style for one property of one category by layering three field
        /// elements and merging them in order: the pid 'global' entry first, then '.propertyId'
        /// from the same global navigator, then 'categoryId.propertyId' from the property
        /// navigator. Either navigator may be null; each missing layer becomes an all-null style,
        /// so the method still returns a usable object. When the blended style carries an
        /// InputHelper, it is also pushed into the engine's UI template cache as a side effect.
        /// </summary>
        internal static FlowLayoutPropertyStyle LoadForProperty(
            XPathNavigator globalStyleNav, XPathNavigator propStyleNav, string categoryId, string propertyId)
        {
            // Cloning keeps the SelectSingleNode calls below from moving the caller's navigator,
            // and the null-conditional lets a null navigator flow through as a null layer.
            var globalNav = globalStyleNav?.Clone();

            var propertySpecificNav = propStyleNav?.Clone();

            // Get global settings...
            var globalWide = globalNav?.SelectSingleNode("field[@pid='global']");
            // A null node (no global entry, or a null navigator) gives an all-null style, so the
            // merges below keep only the values from the other layers.
            var globalWideStyle = fromNode(globalWide);

            // Get settings for this property...
            var specificNav = globalNav?.SelectSingleNode(string.Format("field[@pid='.{0}']", propertyId));
            // The pid here is the property id prefixed by a dot, for example ".Color" for
            // propertyId "Color". It is looked up in the global navigator, not the property one.
            var specificStyle = fromNode(specificNav);

            // Get category and property-specific settings...
            var specNav = propertySpecificNav?.SelectSingleNode(string.Format("field[@pid='{0}.{1}']", categoryId, propertyId));
            // The category-qualified pid, for example "Main.Color" for category "Main" and
            // property "Color". It is the last value passed as the specific side of mergeStyles,
            // so whatever precedence Merge gives the specific argument goes to this layer.
            var catPropStyle = fromNode(specNav);

            //Blend Global + Specific Tried to do this functionally with .ToDictionary() but it blows up when multiples are used from Global..IE brkpaddingleft + brkpaddingright
            var blended = mergeStyles(
                mergeStyles(
                    globalWideStyle,
                    specificStyle),
                catPropStyle);

            // KLUDGE: There is no central location to perform this operation, so doing it here.  
            if (blended.InputHelper != null)
            {                
                // Runs on every call that yields an InputHelper, keyed by category and property
                // id. The engine is obtained by passing null to GetEngineDirect.
                UserState.Util.GetEngineDirect(null).SetUITemplateCacheItem(categoryId, propertyId, blended.InputHelper);
            }

            // A new object built by mergeStyles, never one of the three parsed layers, so the
            // caller can mutate it with SetControlWidth without affecting anything else.
            return blended;
        }

        /// <summary>
        /// Parses a single style node with no layering. Unlike LoadForProperty, styleNav must not
        /// be null, because Clone is called on it directly and would throw a
        /// NullReferenceException.
        /// </summary>
        internal static FlowLayoutPropertyStyle LoadForLayoutElement(XPathNavigator styleNav)
        {
            return fromNode(styleNav.Clone());
        }

        /// <summary>For a given style xml node (field)</summary>
        private static FlowLayoutPropertyStyle fromNode(XPathNavigator nav)
        {
            // Starts from an all-null style, so any attribute the node lacks stays null and
            // remains distinguishable from an empty value.
            var result = new FlowLayoutPropertyStyle();

            // search for attribute with name and assign that name to the field

            if (nav != null)
            {                
                // Attributes come back as pairs whose First is the attribute name and whose Second
                // is its text; only these two parts are used.
                var attrPairs = nav.GetAttributes();

                foreach (var kvp in attrPairs)
                {
                    // Names are matched by the case-sensitive, exact string comparison of a C#
                    // switch. An attribute named "bold" or any unlisted name falls through
                    // silently and leaves its field null.
                    switch (kvp.First)
                    {
                        // The only attribute that is not stored as raw text; it is handed to
                        // LoadTwoColumnProp together with the key "width".
                        case "ComboBoxDropDown":
                            result.ComboBoxDropDown = LoadTwoColumnProp(kvp.Second, "width");
                            break;

                        case "ShowComboBoxValue":
                            result.ShowComboBoxValue = kvp.Second;
                            break;
                        // The attribute name differs from the member it fills: DateFormat goes to
                        // DisplayFormat, and likewise ForeColor goes to _ctlColor and Width goes
                        // to _ctlWidth.
                        case "DateFormat":
                            result.DisplayFormat = kvp.Second;
                            break;
                        case "TimeInterval":
                            result.TimeInterval = kvp.Second;
                            break;
                        case "ToolTip":
                            result.Tooltip = kvp.Second;
                            break;

                        // The attribute value is JSON, deserialised into an
                        // InputHelperValueDialog. This is the value that LoadForProperty later
                        // puts in the template cache.
                        case "InputHelper":
                        	result.InputHelper = LoadFromJson<Common.Controls.InputHelperValueDialog>(kvp.Second);
                            break;

                        case "Alignment":
                            result._ctlAlign = kvp.Second;
                            break;
                        case "BackColor":
                            result._backColor = kvp.Second;
                            break;
                        case "BorderColor":
                            result._borderColor = kvp.Second;
                            break;
                        case "Bold":
                            result._ctlBold = kvp.Second;
                            break;
                        case "BoldLabel":
                            result._boldLabel = kvp.Second;
                            break;
                        case "BreakColor":
                            result._brkColor = kvp.Second;
                            break;
                        case "BreakThickness":
                            result._brkThickness = kvp.Second;
                            break;
                        case "BreakType":
                            result._brkType = kvp.Second;
                            break;
                        case "BreakLabel":
                            result._brkLabel = kvp.Second;
                            break;
                        case "BreakWidth":
                            result._brkWidth = kvp.Second;
                            break;
                        case "BreakPaddingLeft":
                            result._brkPaddingLeft = kvp.Second;
                            break;
                        case "BreakPaddingRight":
                            result._brkPaddingRight = kvp.Second;
                            break;
                        case "Case":
                            result._ctlCase = kvp.Second;
                            break;
                        case "CellAlignment":
                            result._cellAlign = kvp.Second;
                            break;
                        case "ColumnAlignment":
                            result._colAlign = kvp.Second;
                            break;
                        case "ColumnIndent":
                            result._colIndent = kvp.Second;
                            break;
                        case "Font":
                            result._ctlFont = kvp.Second;
                            break;
                        case "ForeColor":
                            result._ctlColor = kvp.Second;
                            break;
                        case "HeaderAlignment":
                            result._hdrAlign = kvp.Second;
                            break;
                        case "HeaderBackColor":
                            result._hdrBackColor = kvp.Second;
                            break;
                        case "HeaderBold":
                            result._hdrBold = kvp.Second;
                            break;
                        case "HeaderFont":
                            result._hdrFont = kvp.Second;
                            break;
                        case "HeaderForeColor":
                            result._hdrColor = kvp.Second;
                            break;
                        case "HeaderText":
                            result._hdrText = kvp.Second;
                            break;
                        case "Height":
                            result._height = kvp.Second;
                            break;
                        // Kept as raw text; the IncludeLabel override reads anything other than
                        // "False", including absence, as true.
                        case "IncludeLabel":
                            result._includeLabel = kvp.Second;
                            break;
                        case "LabelColumnWidth":
                            result._labelColWidth = kvp.Second;
                            break;
                        case "PaddingLeft":
                            result._paddingLeft = kvp.Second;
                            break;
                        case "PaddingRight":
                            result._paddingRight = kvp.Second;
                            break;
                        case "LabelOverride":
                            result._labelOverride = kvp.Second;
                            break;
                        case "LabelPosition":
                            result._labelPosition = kvp.Second;
                            break;
                        case "MaxLength":
                            result._maxLength = kvp.Second;
                            break;
                        case "WatermarkText":
                            result._watermarkText = kvp.Second;
                            break;
                        case "DisplayCharacterCount":
                            result._displayCharacterCount = kvp.Second;
                            break;
                        case "EmitPropertyId":
                            result._emitPropertyId = kvp.Second;
                            break;
                        case "AutoFixRange":
                            result._autoFixRange = kvp.Second;
                            break;
                        case "AllowReset":
                            result._allowReset = kvp.Second;
                            break;
                        case "MergeRow":
                            result._mergeRow = kvp.Second;
                            break;
                        case "Multiline":
                            result._multiline = kvp.Second;
                            break; 
                        case "StartNewTab":
                            result._startNewTab = kvp.Second;
                            break;
                        case "TabBackColor":
                            result._tabBackColor = kvp.Second;
                            break;
                        case "TabBold":
                            result._tabBold = kvp.Second;
                            break;
                        case "TabForeColor":
                            result._tabForeColor = kvp.Second;
                            break;
                        case "TabText":
                            result._tabText = kvp.Second;
                            break;
                        case "Text":
                            result._text = kvp.Second;
                            break;
                        case "Thickness":
                            result._thickness = kvp.Second;
                            break;
                        case "Visible":
                            result._visible = kvp.Second;
                            break;
                        case "Width":
                            result._ctlWidth = kvp.Second;
                            break;
                        case "WordWrap":
                            result._wordWrap = kvp.Second;
                            break;

                        // pid is the key that LoadForProperty's XPath selects on, not a style, so
                        // it is consumed here with no effect.
                        case "pid":
                            break;
                    }
                }
            }

            return result;
        }

        /// <summary>Blends two styles using an overriding hierarchy, with generic being the default and specific overriding it with supplied settings on pid match</summary>
        private static FlowLayoutPropertyStyle mergeStyles(FlowLayoutPropertyStyle generic, FlowLayoutPropertyStyle specific)
        {
            // Each member is combined independently by Merge, generic first and specific second,
            // and the result is always a new object. A field read in fromNode but not listed here
            // is dropped when LoadForProperty blends its layers, so new attributes must be added
            // in both places and in GetSetting.
            var ewResult = new FlowLayoutPropertyStyle()
            {
                ComboBoxDropDown = Merge(generic.ComboBoxDropDown, specific.ComboBoxDropDown),
                ShowComboBoxValue = Merge(generic.ShowComboBoxValue, specific.ShowComboBoxValue),
                DisplayFormat = Merge(generic.DisplayFormat, specific.DisplayFormat),
                TimeInterval = Merge(generic.TimeInterval, specific.TimeInterval),
                Tooltip = Merge(generic.Tooltip, specific.Tooltip),
                InputHelper = Merge(generic.InputHelper, specific.InputHelper),

                _backColor = Merge(generic._backColor, specific._backColor),
                _borderColor = Merge(generic._borderColor, specific._borderColor),
                _boldLabel = Merge(generic._boldLabel, specific._boldLabel),
                _brkColor = Merge(generic._brkColor, specific._brkColor),
                _brkThickness = Merge(generic._brkThickness, specific._brkThickness),
                _brkType = Merge(generic._brkType, specific._brkType),
                _brkLabel = Merge(generic._brkLabel, specific._brkLabel),
                _brkWidth = Merge(generic._brkWidth, specific._brkWidth),
                _brkPaddingLeft = Merge(generic._brkPaddingLeft, specific._brkPaddingLeft),
                _brkPaddingRight = Merge(generic._brkPaddingRight, specific._brkPaddingRight),
                _cellAlign = Merge(generic._cellAlign, specific._cellAlign),
                _colAlign = Merge(generic._colAlign, specific._colAlign),
                _colIndent = Merge(generic._colIndent, specific._colIndent),
                _ctlAlign = Merge(generic._ctlAlign, specific._ctlAlign),
                _ctlBold = Merge(generic._ctlBold, specific._ctlBold),
                _ctlCase = Merge(generic._ctlCase, specific._ctlCase),
                _ctlColor = Merge(generic._ctlColor, specific._ctlColor),
                _ctlFont = Merge(generic._ctlFont, specific._ctlFont),
                _ctlWidth = Merge(generic._ctlWidth, specific._ctlWidth),                
                _hdrAlign = Merge(generic._hdrAlign, specific._hdrAlign),
                _hdrBackColor = Merge(generic._hdrBackColor, specific._hdrBackColor),
                _hdrBold = Merge(generic._hdrBold, specific._hdrBold),
                _hdrColor = Merge(generic._hdrColor, specific._hdrColor),
                _hdrFont = Merge(generic._hdrFont, specific._hdrFont),
                _hdrText = Merge(generic._hdrText, specific._hdrText),
                _height = Merge(generic._height, specific._height),
                _includeLabel = Merge(generic._includeLabel, specific._includeLabel),
                _labelColWidth = Merge(generic._labelColWidth, specific._labelColWidth),
                _paddingLeft = Merge(generic._paddingLeft, specific._paddingLeft),
                _paddingRight = Merge(generic._paddingRight, specific._paddingRight),
                _labelOverride = Merge(generic._labelOverride, specific._labelOverride),
                _labelPosition = Merge(generic._labelPosition, specific._labelPosition),
                _maxLength = Merge(generic._maxLength, specific._maxLength),
                _watermarkText = Merge(generic._watermarkText, specific._watermarkText),
                _displayCharacterCount = Merge(generic._displayCharacterCount, specific._displayCharacterCount),
                _emitPropertyId = Merge(generic._emitPropertyId, specific._emitPropertyId),
                _autoFixRange = Merge(generic._autoFixRange, specific._autoFixRange),
                _allowReset = Merge(generic._allowReset, specific._allowReset),
                _mergeRow = Merge(generic._mergeRow, specific._mergeRow),
                _multiline = Merge(generic._multiline, specific._multiline),
                _startNewTab = Merge(generic._startNewTab, specific._startNewTab),
                _wordWrap = Merge(generic._wordWrap, specific._wordWrap),
                _tabBackColor = Merge(generic._tabBackColor, specific._tabBackColor),
                _tabBold = Merge(generic._tabBold, specific._tabBold),
                _tabForeColor = Merge(generic._tabForeColor, specific._tabForeColor),
                _tabText = Merge(generic._tabText, specific._tabText),
                _text = Merge(generic._text, specific._text),
                _thickness = Merge(generic._thickness, specific._thickness),
                _visible = Merge(generic._visible, specific._visible)
            };

            // Neither input is modified, which keeps the parsed layers and Empty unchanged.
            return ewResult;
        }

        // KLUDGE
        internal string GetSetting(string settingName)
        {
            // Lets callers read a raw setting by the same attribute name that fromNode accepts,
            // for example "ForeColor" returns _ctlColor. The values are returned exactly as
            // merged, so "True" or "False" come back as strings.
            switch (settingName)
            {
                case "Alignment": return this._ctlAlign;
                case "BackColor": return this._backColor;
                case "BorderColor": return this._borderColor;
                case "Bold": return this._ctlBold;
                case "BoldLabel": return this._boldLabel;
                case "BreakColor": return this._brkColor;
                case "BreakThickness": return this._brkThickness;
                case "BreakType": return this._brkType;
                case "BreakLabel": return this._brkLabel;
                case "BreakWidth": return this._brkWidth;
                case "BreakPaddingLeft": return this._brkPaddingLeft;
                case "BreakPaddingRight": return this._brkPaddingRight;
                case "Case": return this._ctlCase;
                case "CellAlignment": return this._cellAlign;
                case "ColumnAlignment": return this._colAlign;
                case "ColumnIndent": return this._colIndent;
                case "Font": return this._ctlFont;
                case "ForeColor": return this._ctlColor;
                case "HeaderAlignment": return this._hdrAlign;
                case "HeaderBackColor": return this._hdrBackColor;
                case "HeaderBold": return this._hdrBold;
                case "HeaderFont": return this._hdrFont;
                case "HeaderForeColor": return this._hdrColor;
                case "HeaderText": return this._hdrText;
                case "Height": return this._height;
                case "IncludeLabel": return this._includeLabel;
                case "LabelColumnWidth": return this._labelColWidth;
                case "PaddingLeft": return this._paddingLeft;
                case "PaddingRight": return this._paddingRight;
                case "LabelOverride": return this._labelOverride;
                case "LabelPosition": return this._labelPosition;
                case "MaxLength": return this._maxLength;
                case "WatermarkText": return this._watermarkText;
                case "DisplayCharacterCount": return this._displayCharacterCount;
                case "EmitPropertyId": return this._emitPropertyId;
                case "AutoFixRange": return this._autoFixRange;
                case "AllowReset": return this._allowReset;
                case "MergeRow": return this._mergeRow;
                case "Multiline": return this._multiline;
                case "StartNewTab": return this._startNewTab;
                case "TabBackColor": return this._tabBackColor;
                case "TabBold": return this._tabBold;
                case "TabForeColor": return this._tabForeColor;
                case "TabText": return this._tabText;
                case "Text": return this._text;
                case "Thickness": return this._thickness;
                case "Visible": return this._visible;
                case "Width": return this._ctlWidth;
                case "WordWrap": return this._wordWrap;
                case "ToolTip": return this.Tooltip;
                // Unknown names and several attributes that fromNode does read (ComboBoxDropDown,
                // ShowComboBoxValue, DateFormat, TimeInterval, InputHelper) all land here and
                // return null, the same as an unset setting.
                default: return null;
            }
        }

        #region Overrides
        /// <summary>
        /// Only the exact text "False" hides the label; null, "false" or any other value keeps it.
        /// </summary>
        public override bool IncludeLabel => _includeLabel != "False";    // default is True!!
        /// <summary>
        /// The opposite default to IncludeLabel: only the exact, case-sensitive text "True" turns
        /// it on, so "true" reads as false.
        /// </summary>
        public override bool MergeRow => _mergeRow == "True";            // default is False
        public override bool BoldLabel => _boldLabel == "True";           // default is False

        public override bool HasControlStyle(ControlType controlType)
        {            
            // A Height alone reports a style for a TextBox only when it is Multiline; this mirrors
            // the height rule in GetControlStyle, which skips height for single-line text boxes.
            return
                base.HasControlStyle(controlType) ||
                ((_height != null) && (controlType == ControlType.TextBox) && Multiline);
        }

        public override string GetControlStyle(ControlType controlType, KnownControlProperty excludedPropertyStyles)
        {
            // Starts from the base style so the base class's handling of excludedPropertyStyles
            // applies; this override only appends bold and height.
            var sbStyle = new StringBuilder(base.GetControlStyle(controlType, excludedPropertyStyles));

            // for text values
            if (_ctlBold != null)
            {
                // Any value other than the exact "False" means bold, so "True", "false" or "yes"
                // all produce bold.
                AddStyle(sbStyle, "font-weight", ("False" == _ctlBold) ? "normal" : "bold");
            }

            // height doesn't apply; use rows attribute instead
            if (_height != null)
            {
                // Height is added for every control except a single-line TextBox or Slider. For
                // example, a TextBox with Height "80px" gets the height only when Multiline is
                // "True"; a Slider never gets it, because Multiline is irrelevant for it unless
                // that flag is set.
                if ((controlType != ControlType.TextBox &&
                    controlType != ControlType.Slider) ||
                    Multiline)
                {
                    AddStyle(sbStyle, "height", _height);
                }
            }

            // May be an empty string when the base adds nothing and neither bold nor height
            // applies.
            return sbStyle.ToString();
        }
        #endregion


        // Next few, we override essentially because we need them for control internals
        public string MaxLength => _maxLength;
        public string WatermarkText => _watermarkText;
        public bool AutoFixRange => _autoFixRange == "True";   // default is False
        /// <summary>
        /// Compared through AreEqual with bool.TrueString rather than ==, unlike Multiline and
        /// WordWrap just below.
        /// </summary>
        public bool AllowReset => _allowReset.AreEqual(bool.TrueString);
        /// <summary>
        /// Also feeds HasControlStyle and GetControlStyle, so changing this test changes whether
        /// text boxes get a CSS height.
        /// </summary>
        public bool Multiline => _multiline == "True";  // default is False
        public bool DisplayCharacterCount => _displayCharacterCount == "True";
        public bool EmitPropertyId => _emitPropertyId.AreEqual(bool.TrueString);
        public bool WordWrap => _wordWrap == "True";    // default is False
        /// <summary>
        /// Raw text, so null is returned when unset; "None" applies only in the sense that
        /// HasBrkStyle treats null like "None".
        /// </summary>
        public string BreakType => _brkType;                        // default is None
        public string BreakPaddingLeft => _brkPaddingLeft;
        public string BreakPaddingRight => _brkPaddingRight;
        public string BreakWidth => _brkWidth;
        public string BreakLabel => _brkLabel;
        public string LabelColumnWidth => _labelColWidth;
        public string PaddingLeft => _paddingLeft;
        public string PaddingRight => _paddingRight;

        /// <summary>
        /// The value SetControlWidth overwrites, so after that call this reflects the forced width,
        /// not the XML.
        /// </summary>
        public string ControlWidth => _ctlWidth;

        // Only for old code path.
        public string ForeColor => _ctlColor;
        public string BorderColor => _borderColor;

        // TAB
        public bool StartNewTab => _startNewTab.AreEqual(bool.TrueString);
        public string TabBackColor => _tabBackColor;
        public bool TabBold => _tabBold.AreEqual(bool.TrueString);
        public string TabForeColor => _tabForeColor;
        public string TabText => _tabText;

        /// <summary>
        /// Reports true for a back or border color of "Default", yet GetColStyle skips both in that
        /// case, so a true result can still produce an empty style string.
        /// </summary>
        public bool HasColStyle => !string.IsNullOrEmpty(_backColor) ||
                                    !string.IsNullOrEmpty(_borderColor) ||
                                    _ctlWidth != null;

        /// <summary>
        /// A "Default" value still counts here, although GetTabStyle emits nothing for it.
        /// </summary>
        public bool HasTabStyle => !string.IsNullOrEmpty(_tabBackColor) ||
                                    !string.IsNullOrEmpty(_tabBold) ||
                                    !string.IsNullOrEmpty(_tabForeColor);

        #region Row Style Stuff
        /// <summary>
        /// Pairs with GetRowTrStyle, which also skips "Default", so true does not guarantee output.
        /// </summary>
        public bool HasRowTrStyle => !string.IsNullOrEmpty(_backColor);

        public bool HasRowTdStyle => _colAlign != null;

        /// <summary>
        /// A non-null indent counts even if empty, because only the border color is tested with
        /// IsNullOrEmpty.
        /// </summary>
        public bool HasRowInnerTableStyle => _colIndent != null ||
                                                !string.IsNullOrEmpty(_borderColor);
        #endregion

        /// <summary>
        /// With &amp;&amp; binding tighter than ||, this reads as five alternatives: a non-Default
        /// back color, a bold setting other than "False", a non-Default fore color, a font other
        /// than "UseStyleFont", or any alignment.
        /// </summary>
        public bool HasHdrStyle => !string.IsNullOrEmpty(_hdrBackColor) && (_hdrBackColor != nameof(AppearanceMenuItem.Default)) ||
                                   ((_hdrBold != null) && (_hdrBold != "False")) ||
                                   !string.IsNullOrEmpty(_hdrColor) && (_hdrColor != nameof(AppearanceMenuItem.Default)) ||
                                   ((_hdrFont != null) && (_hdrFont != "UseStyleFont")) ||
                                   _hdrAlign != null;

        /// <summary>
        /// Thickness alone counts here, but GetSepStyle emits the height only when a non-Default
        /// color is also set.
        /// </summary>
        public bool HasSepStyle => _thickness != null ||
                                   _ctlWidth != null ||
                                   !string.IsNullOrEmpty(_ctlColor);

        /// <summary>
        /// Any non-null height counts; the value is not checked for units or emptiness.
        /// </summary>
        public bool HasSpcStyle => _height != null;

        /// <summary>
        /// Color uses IsNullOrEmpty while alignment, bold, case and font only test for null, so an
        /// empty Alignment attribute still reports a text style.
        /// </summary>
        public bool HasTxtStyle => !string.IsNullOrEmpty(_backColor) ||
                                   _ctlAlign != null ||
                                   _ctlBold != null ||
                                   _ctlCase != null ||
                                   !string.IsNullOrEmpty(_ctlColor) ||
                                   _ctlFont != null;

        /// <summary>
        /// Compares against the LineBreakType.None member name, so the XML must use that exact
        /// spelling to switch breaks off.
        /// </summary>
        public bool HasBrkStyle => (_brkType != null) && (_brkType != nameof(Renlerio.MPC.Common.Web.Controls.LineBreakType.None));

        /// <summary>
        /// Matches GetBrkColStyle's three null tests one for one, so true means at least one
        /// declaration will be emitted.
        /// </summary>
        public bool HasBrkColStyle => _brkWidth != null ||
                                      _brkPaddingLeft != null ||
                                      _brkPaddingRight != null;

        /// <summary>
        /// Unlike GetBrkSepStyle, a "Default" color or a "One" thickness still counts here although
        /// neither produces CSS there.
        /// </summary>
        public bool HasBrkSepStyle => !string.IsNullOrEmpty(_brkColor) ||
                                      _brkThickness != null ||
                                      _brkWidth != null;

        #region Stylers
        /// <summary>
        /// Builds the column style: the background color, a one-pixel solid border in the border
        /// color, and a width that is used as both width and max-width. Either color is skipped
        /// when empty or "Default".
        /// </summary>
        public string GetColStyle()
        {
            var sbStyle = new StringBuilder();

            if (!string.IsNullOrEmpty(_backColor) && _backColor != nameof(AppearanceMenuItem.Default))
            {
                AddStyle(sbStyle, "background-color", _backColor);
            }

            if (!string.IsNullOrEmpty(_borderColor) && _borderColor != nameof(AppearanceMenuItem.Default))
            {
                // The color is appended after "solid 1px ", so BorderColor "#ccc" yields a border
                // of "solid 1px #ccc".
                AddStyle(sbStyle, "border", "solid 1px " + _borderColor);
            }

            if (_ctlWidth != null)
            {
                // Setting max-width as well as width pins the column so its content cannot stretch
                // it past the configured width.
                AddStyle(sbStyle, "width", _ctlWidth);
                AddStyle(sbStyle, "max-width", _ctlWidth);
            }

            return sbStyle.ToString();
        }

        /// <summary>For Frames</summary>
        public string GetTabStyle()
        {
            // Each of the three settings is skipped when empty or equal to "Default".
            var sbStyle = new StringBuilder();

            if (!string.IsNullOrEmpty(_tabBackColor) && _tabBackColor != nameof(AppearanceMenuItem.Default))
            {
                AddStyle(sbStyle, "background-color", _tabBackColor);
            }

            if (!string.IsNullOrEmpty(_tabBold) && _tabBold != nameof(AppearanceMenuItem.Default))
            {
                // Any TabBold text other than "Default" emits a weight: bold when it matches
                // "True" through AreEqual, otherwise normal. The CSS keyword comes from the
                // lowercased FontDisplayStyle member name.
                AddStyle(sbStyle, "font-weight", (TabBold) ? nameof(FontDisplayStyle.Bold).ToLowerInvariant() : nameof(FontDisplayStyle.Normal).ToLowerInvariant());
            }

            if (!string.IsNullOrEmpty(_tabForeColor) && _tabForeColor != nameof(AppearanceMenuItem.Default))
            {
                AddStyle(sbStyle, "color", _tabForeColor);
            }

            return sbStyle.ToString();
        }

        /// <summary>
        /// Despite the builder's name, this emits only the row's background color, skipping empty
        /// and "Default".
        /// </summary>
        internal string GetRowTrStyle()
        {
            var sbRowInnerTableStyle = new StringBuilder();

            if (!string.IsNullOrEmpty(_backColor) && _backColor != nameof(AppearanceMenuItem.Default))
            {
                AddStyle(sbRowInnerTableStyle, "background-color", _backColor);
            }

            return sbRowInnerTableStyle.ToString();
        }

        /// <summary>
        /// Emits text-align from the ColumnAlignment attribute unless it is null or "Default"; an
        /// empty string is still emitted.
        /// </summary>
        internal string GetRowTdStyle()
        {
            var sbRowInnerTableStyle = new StringBuilder();

            // HasRowTdStyle does not check for "Default", so a true result can still yield an
            // empty string here.
            if (_colAlign != null && _colAlign != nameof(AppearanceMenuItem.Default))
            {
                AddStyle(sbRowInnerTableStyle, "text-align", _colAlign);
            }

            return sbRowInnerTableStyle.ToString();
        }

        /// <summary>
        /// Combines the indent as margin-left with the same one-pixel solid border that GetColStyle
        /// draws, which is why both depend on _borderColor.
        /// </summary>
        internal string GetRowInnerTableStyle()
        {
            var sbRowInnerTableStyle = new StringBuilder();

            // Only null is tested, so an empty ColumnIndent attribute still adds an empty
            // margin-left.
            if (_colIndent != null)
            {
                AddStyle(sbRowInnerTableStyle, "margin-left", _colIndent);
            }
                        
            if (!string.IsNullOrEmpty(_borderColor) && _borderColor != nameof(AppearanceMenuItem.Default))
            {
                AddStyle(sbRowInnerTableStyle, "border", "solid 1px " + _borderColor);
            }

            return sbRowInnerTableStyle.ToString();
        }

        /// <summary>
        /// Back color and fore color skip "Default", the font skips "UseStyleFont", and alignment
        /// is emitted whenever it is set.
        /// </summary>
        public string GetHdrStyle()
        {
            var sbStyle = new StringBuilder();

            if (!string.IsNullOrEmpty(_hdrBackColor) && _hdrBackColor != nameof(AppearanceMenuItem.Default))
            {
                AddStyle(sbStyle, "background-color", _hdrBackColor);
            }

            // Only an explicit "False" emits anything, setting the weight to normal. "True" or any
            // other value adds nothing here, leaving the header's weight to its surrounding CSS.
            if (_hdrBold != null && _hdrBold == "False")
            {
                AddStyle(sbStyle, "font-weight", nameof(FontDisplayStyle.Normal).ToLowerInvariant());
            }

            if (!string.IsNullOrEmpty(_hdrColor) && _hdrColor != nameof(AppearanceMenuItem.Default))
            {
                AddStyle(sbStyle, "color", _hdrColor);
            }

            if (_hdrFont != null && _hdrFont != "UseStyleFont")
            {
                // The attribute holds a font name that GetCssFont translates, rather than a CSS
                // font-family value.
                AddStyle(sbStyle, "font-family", GetCssFont(_hdrFont));
            }

            if (_hdrAlign != null)
            {
                AddStyle(sbStyle, "text-align", _hdrAlign);
            }

            return sbStyle.ToString();
        }

        /// <summary>
        /// Draws a separator as a filled block: the thickness becomes its height and the color
        /// becomes its background, with an optional width.
        /// </summary>
        public string GetSepStyle()
        {
            var sbStyle = new StringBuilder();

            // Computed once because both the height and the background depend on it: a separator
            // with no usable color gets neither.
            bool hasClr = !string.IsNullOrEmpty(_ctlColor) && _ctlColor != nameof(AppearanceMenuItem.Default);

            // The thickness is taken as a bare number and given a "px" suffix, so Thickness "3"
            // with ForeColor "#333" gives a height of 3px and a background of #333. Thickness
            // "3px" would become "3pxpx".
            if (_thickness != null && hasClr)
            {
                AddStyle(sbStyle, "height", _thickness + "px");
            }

            if (hasClr)
            {
                AddStyle(sbStyle, "background-color", _ctlColor);
            }

            if (_ctlWidth != null)
            {
                AddStyle(sbStyle, "width", _ctlWidth);
            }

            return sbStyle.ToString();
        }

        /// <summary>
        /// Height is copied verbatim, so the attribute must already carry its unit, for example
        /// "20px".
        /// </summary>
        public string GetSpcStyle()
        {
            var sbStyle = new StringBuilder();

            if (_height != null)
            {
                AddStyle(sbStyle, "height", _height);
            }

            return sbStyle.ToString();
        }

        /// <summary>
        /// Alignment, case and bold are emitted whenever they are non-null; back color and fore
        /// color skip empty and "Default", and the font skips "UseStyleFont".
        /// </summary>
        public string GetTxtStyle()
        {
            var sbStyle = new StringBuilder();

            if (_ctlAlign != null)
            {
                AddStyle(sbStyle, "text-align", _ctlAlign);
            }

            if (_ctlCase != null)
            {
                AddStyle(sbStyle, "text-transform", _ctlCase);
            }

            if (!string.IsNullOrEmpty(_backColor) && _backColor != nameof(AppearanceMenuItem.Default))
            {
                AddStyle(sbStyle, "background-color", _backColor);
            }

            if (_ctlBold != null)
            {
                AddStyle(sbStyle, "font-weight", ("False" == _ctlBold) ? "normal" : "bold");
            }

            // The literal "Default" here is the same text that nameof(AppearanceMenuItem.Default)
            // yields in the other stylers.
            if (!string.IsNullOrEmpty(_ctlColor) && _ctlColor != "Default")
            {
                AddStyle(sbStyle, "color", _ctlColor);
            }

            if (_ctlFont != null && _ctlFont != "UseStyleFont")
            {
                AddStyle(sbStyle, "font-family", GetCssFont(_ctlFont));
            }

            return sbStyle.ToString();
        }

        /// <summary>
        /// Resolves the header text through the localisation data and HTML-encodes it; see
        /// getDispText.
        /// </summary>
        public string GetHdrText(LocalizableTokenStringData locData)
        {
            return getDispText(_hdrText, locData);
        }

        public string GetTxtText(LocalizableTokenStringData locData)
        {
            return getDispText(_text, locData);
        }

        /// <summary>
        /// Resolves any localisable tokens in the text first and encodes afterwards, so characters
        /// produced by the resolution are escaped too. It needs a live request, because
        /// System.Web.HttpContext.Current is null outside one and the Server access would then
        /// throw a NullReferenceException.
        /// </summary>
        private static string getDispText(string text, LocalizableTokenStringData locData)
        {
            string dispText = locData.Resolve(text);

            // Encoding makes the result safe to write as HTML text; callers should not encode it a
            // second time.
            return System.Web.HttpContext.Current.Server.HtmlEncode(dispText);
        }

        /// <summary>
        /// Styles the column that holds a break. Width and both paddings are copied verbatim when
        /// non-null, so they must include CSS units.
        /// </summary>
        internal string GetBrkColStyle()
        {
            var sbStyle = new StringBuilder();
           
            if (_brkWidth != null)
            {
                AddStyle(sbStyle, "width", _brkWidth);
            }
            if (_brkPaddingLeft != null)
            {
                AddStyle(sbStyle, "padding-left", _brkPaddingLeft);
            }
            if (_brkPaddingRight != null)
            {
                AddStyle(sbStyle, "padding-right", _brkPaddingRight);
            }

            return sbStyle.ToString();
        }

        /// <summary>
        /// Styles the break line itself with a background color, a height taken from the thickness
        /// name, and a width. Width is emitted here as well as in GetBrkColStyle.
        /// </summary>
        internal string GetBrkSepStyle()
        {
            var sbStyle = new StringBuilder();

            // Empty and "Default" colors are both treated as no color, and in that case no
            // background is emitted.
            bool hasClr = !string.IsNullOrEmpty(_brkColor) && _brkColor != nameof(AppearanceMenuItem.Default);

            if (hasClr)
            {
                AddStyle(sbStyle, "background-color", _brkColor);
            }

            // interpretBreakThickness never returns null, because unknown and null names fall back
            // to "1px", so only the "1px" comparison below decides whether a height is emitted.
            string thickness = interpretBreakThickness(_brkThickness);
            // One pixel is treated as the baseline and not written out, so only "Two" and "Three"
            // add a height (2px or 3px).
            if (thickness != null && thickness != "1px")
            {
                AddStyle(sbStyle, "height", thickness);
            }

            if (_brkWidth != null)
            {
                AddStyle(sbStyle, "width", _brkWidth);
            }

            return sbStyle.ToString();
        }
        #endregion

        // Forces a control width
        internal void SetControlWidth(string val) => _ctlWidth = val;

        /// <summary>
        /// Maps a LineBreakThickness member name to a CSS length. For example, "Three" gives "3px",
        /// while null, "Four" or lowercase "two" all fall to the default of 1px.
        /// </summary>
        private static string interpretBreakThickness(string brkThickness)
        {
            switch (brkThickness)
            {
                case nameof(Renlerio.MPC.Common.Web.Controls.LineBreakThickness.One):
                    return "1px";
                case nameof(Renlerio.MPC.Common.Web.Controls.LineBreakThickness.Two):
                    return "2px";
                case nameof(Renlerio.MPC.Common.Web.Controls.LineBreakThickness.Three):
                    return "3px";
                // Sharing the "One" value here means an unset thickness and an explicit "One" look
                // the same to GetBrkSepStyle.
                default:
                    return "1px";
            }
        }
    }
}
