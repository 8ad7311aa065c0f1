/*
 * Holds the layout settings of one grid column, header or layout element as raw attribute strings
 * read from XML style nodes, and turns them into CSS declarations, link HTML and flags for the
 * grid renderer. LoadForProperty looks up to three field nodes, builds a style from each with
 * fromNode, and folds them together with MergeStyles. LoadForLayoutElement reads a single node
 * without merging. Apart from SetExplicitControlWidth, which must be applied to the merged result,
 * an instance is not changed after loading. Most readers treat a null field as unset. Boolean
 * settings are either on only for "True" or on unless "False", and several Has* checks pair with a
 * Get* builder that emits the matching styles.
 */
using BrowserType = Renlerio.Common.Web.BrowserType;
using LocalizableTokenStringData = Renlerio.MPC.Common.Web.LocalizableTokenStringData;
using StringCache = Renlerio.MPC.Common.Web.StringCache;

namespace Renlerio.MPC.WebComponents.Configurator.UI.Controls
{
	/// <summary>
	/// Members that are used here but not declared here, such as _visible, Tooltip, DisplayFormat,
	/// InputHelper, Merge, AddStyle and GetCssFont, come from PropertyStyleBase.
	/// </summary>
	internal class GridLayoutPropertyStyle : PropertyStyleBase
	{
		/// <summary>
		/// A shared default in which every field declared in this class is null, so its readers get
		/// the unset defaults, for example Orientation "Horizontal" and OptionsAcross 5.
		/// SetExplicitControlWidth changes the instance it is called on, so calling it on this
		/// shared object would change what every user of Empty sees.
		/// </summary>
		internal static readonly GridLayoutPropertyStyle Empty = new GridLayoutPropertyStyle();

		/// <summary>
		/// Like every setting field below, this holds the raw attribute text from the style XML, or
		/// null when no merged level set it. Nothing is parsed or validated until a getter or
		/// builder reads it.
		/// </summary>
		private string _gridMinWidth;

		/// <summary>
		/// Read by GetGridStyle only when _gridWidth is null.
		/// </summary>
		private string _gridSizeMode;

		/// <summary>
		/// Takes precedence over _gridSizeMode in GetGridStyle and is emitted as the CSS width
		/// exactly as written.
		/// </summary>
		private string _gridWidth;

		private string _noneLabel;

		private string _orientation;

		/// <summary>
		/// On only for the exact, case-sensitive text "True".
		/// </summary>
		private string _allowUserSort;

		private string _resetNumberingOnSubCategory;

		private string _rowHeight;

		/// <summary>
		/// Off unless exactly "True".
		/// </summary>
		private string _showLineNumbers;

		/// <summary>
		/// On unless exactly "False", so an unset value shows the headers.
		/// </summary>
		private string _showPropertyHeaders;

		private string _showProperties;

		private string _showSelectors;

		/// <summary>
		/// Off unless exactly "True", unlike the other Show settings above, which are on unless
		/// "False".
		/// </summary>
		private string _showPreviews;

		/// <summary>
		/// Drives GetBandedVertCellStyle, which makes vertical cells transparent when this is
		/// "True".
		/// </summary>
		private string _isBanded;

		/// <summary>
		/// Appended after "xCatGrid" by GetClasses.
		/// </summary>
		private string _customCssClass;

		/// <summary>
		/// Three states are read from this one field: "True" forces the header, "False" forbids it,
		/// and anything else allows it without forcing it.
		/// </summary>
		private string _showGridHeader;

		/// <summary>
		/// Parsed lazily as an integer by the OptionsAcross property.
		/// </summary>
		private string _optionsAcross;

		/// <summary>
		/// Where this width lands depends on the browser. On IE it goes onto the column through
		/// GetOptionWidthForCol, and elsewhere onto the option header through GetOptionHeaderStyle.
		/// </summary>
		private string _optionWidth;

		/// <summary>
		/// Follows the same browser split as _optionWidth, and is written before width in both
		/// builders.
		/// </summary>
		private string _optionMinWidth;

		/// <summary>
		/// No member of this class reads this except GetSetting, so callers reach it by that string
		/// lookup.
		/// </summary>
		private string _propertyHeaderWidth;

		/// <summary>
		/// Converted to a Padding by PaddingConverter each time GetGridMargin is called.
		/// </summary>
		private string _gridMargin;

		/// <summary>
		/// Like the image sizes below, this is reachable in this class only through GetSetting.
		/// </summary>
		private string _includeWithSelector;

		private string _imageWidth;

		private string _imageHeight;

		/// <summary>
		/// On unless exactly "False".
		/// </summary>
		private string _allowPropertiesToHide;

		/// <summary>
		/// Used for the column width, the column header width off IE, HasSetWidth and
		/// GetControlWidth. The text box control width comes from _explicitControlWidth instead.
		/// </summary>
		private string _width;

		/// <summary>
		/// When this is null but _width is set, the column and column header builders repeat _width
		/// as the min-width.
		/// </summary>
		private string _minWidth;

		/// <summary>
		/// Never read from XML and not copied by MergeStyles. It is set only through
		/// SetExplicitControlWidth and is used as the text box width in GetControlStyle.
		/// </summary>
		private string _explicitControlWidth;

		/// <summary>
		/// Any non-null value turns the border on, including "False". ShowBorder1 is the left
		/// border in horizontal styles and the top border in vertical cell styles.
		/// </summary>
		private string _showBorder1;

		/// <summary>
		/// Any non-null value turns the border on. ShowBorder2 is the right border in horizontal
		/// styles and the bottom border in vertical cell styles.
		/// </summary>
		private string _showBorder2;

		/// <summary>
		/// Emitted as padding-left in horizontal styles and padding-top in vertical cell styles.
		/// </summary>
		private string _padding1;

		/// <summary>
		/// Emitted as padding-right in horizontal styles and padding-bottom in vertical cell
		/// styles.
		/// </summary>
		private string _padding2;

		/// <summary>
		/// The Header fields feed getHeaderStyle and hasHeaderStyle. A header colour that is empty
		/// or "Default" counts as unset.
		/// </summary>
		private string _headerAlignment;

		private string _headerBackColor;

		/// <summary>
		/// Presence alone produces bold in the header styles, whatever the value.
		/// </summary>
		private string _headerBold;

		/// <summary>
		/// The value "UseStyleFont" emits no font-family. Any other value goes through GetCssFont.
		/// </summary>
		private string _headerFont;

		private string _headerForeColor;

		/// <summary>
		/// Resolved and HTML-encoded by GetHeaderText. Its presence alone makes HasTableHeaderStyle
		/// true.
		/// </summary>
		private string _headerText;

		/// <summary>
		/// Only "False" has an effect. It adds white-space nowrap to the header styles and to the
		/// option header style.
		/// </summary>
		private string _headerAllowWrap;

		/// <summary>
		/// This field and the other Index fields below are returned raw by their matching
		/// properties, with no parsing and no default.
		/// </summary>
		private string _optionIdIndex;

		private string _optionDescriptionIndex;

		private string _optionLongDescriptionIndex;

		private string _optionImageIndex;

		private string _optionPriceIndex;

		private string _childConfigControlsIndex;

		private string _optionInfoLinkIndex;

		private string _cloneOptionLinkIndex;

		private string _newOptionLinkIndex;

		private string _objectLinkIndex;

		/// <summary>
		/// The SubCatHeader fields feed GetSubCategoryHeaderStyle and HasSubCategoryHeaderStyle.
		/// Sub-category headers have no wrap setting.
		/// </summary>
		private string _subCatHeaderAlignment;

		private string _subCatHeaderBackColor;

		private string _subCatHeaderBold;

		private string _subCatHeaderFont;

		private string _subCatHeaderForeColor;

		/// <summary>
		/// Emitted as text-align in the control and cell styles.
		/// </summary>
		private string _alignment;

		/// <summary>
		/// Emitted on the column, on vertical cells and in the text box and general control styles,
		/// but not on horizontal cells. An empty value or "Default" counts as unset.
		/// </summary>
		private string _backColor;

		/// <summary>
		/// In the control and cell styles "False" gives normal weight and any other value gives
		/// bold.
		/// </summary>
		private string _bold;

		/// <summary>
		/// Emitted as text-transform exactly as written. GetChildConfigControls does not use it.
		/// </summary>
		private string _case;

		/// <summary>
		/// Read by DoesSelect, by HasCellStyle and by the cursor rule in GetCellStyle and
		/// GetVertCellStyle, and these readers treat an unset value differently.
		/// </summary>
		private string _doesSelect;

		/// <summary>
		/// Only the exact text "Pointer" produces a pointer cursor in the cell styles, yet any
		/// non-null value makes HasCellStyle true.
		/// </summary>
		private string _cursor;

		/// <summary>
		/// When "True", a combo box column without Width or MinWidth gets a 130px default in
		/// GetColumnStyle.
		/// </summary>
		private string _fixed;

		/// <summary>
		/// The value "UseStyleFont" suppresses font-family everywhere this field is emitted.
		/// </summary>
		private string _font;

		/// <summary>
		/// Returned raw by ForeColor, so callers may see "Default" or an empty string.
		/// </summary>
		private string _foreColor;

		/// <summary>
		/// Emitted only by the cell styles, not by the control styles.
		/// </summary>
		private string _verticalAlignment;

		/// <summary>
		/// Applied to text boxes only when Multiline is "True".
		/// </summary>
		private string _height;

		private string _maxLength;

		private string _multiline;

		private string _autoFixRange;

		private string _wordWrap;

		private string _allowReset;

		private string _watermarkText;

		private string _displayCharacterCount;

		private string _emitPropertyId;

		/// <summary>
		/// Parsed with int.Parse by the clone and new option link builders, with an unset value
		/// meaning 1.
		/// </summary>
		private string _optionCount;

		/// <summary>
		/// Prompting is on unless this is exactly "False".
		/// </summary>
		private string _promptUser;

		/// <summary>
		/// Resolved through the string cache before it is passed to any link builder.
		/// </summary>
		private string _linkText;

		/// <summary>
		/// Parsed into ButtonAppearance, with a default that depends on the kind of link being
		/// built.
		/// </summary>
		private string _appearance;

		/// <summary>
		/// Passed to every link builder. When it is not empty, it also stops link columns from
		/// claiming a default width in HasColumnStyle.
		/// </summary>
		private string _markup;

		/// <summary>
		/// This flag and _addAfter are on only for "True". With reordering enabled they choose
		/// which before and after links are built and how wide link columns are.
		/// </summary>
		private string _addBefore;

		private string _addAfter;

		/// <summary>
		/// Filled from the "Settings" attribute and passed unchanged to
		/// ChildConfigControls.BuildLinks.
		/// </summary>
		private string _ccoSettingsEncoded;

		/// <summary>
		/// Filled from the "Separator" attribute and read only by GetChildConfigControls.
		/// </summary>
		private string _ccoSeparator;

		/// <summary>
		/// Resolves the effective style of one grid property from the global style and the property
		/// style. Either navigator may be null, and a null navigator gives empty styles for its
		/// lookups. A null propertyId throws, because StartsWith is called on it.
		/// </summary>
		internal static GridLayoutPropertyStyle LoadForProperty(
			System.Xml.XPath.XPathNavigator globalStyleNav,
			System.Xml.XPath.XPathNavigator propStyleNav,
			  string categoryId,
			  string propertyId)
		{
			// The navigators are cloned so that the selections below do not move the caller's
			// navigators.
			System.Xml.XPath.XPathNavigator globalStyleClone = globalStyleNav != null ? globalStyleNav.Clone() : null;
			System.Xml.XPath.XPathNavigator propStyleClone = propStyleNav != null ? propStyleNav.Clone() : null;
			// Merge order is global entry, then the property's entry in the global style, then the
			// category-qualified entry in the property style. MergeStyles takes the later, more
			// specific style over the earlier one.
			System.Xml.XPath.XPathNavigator nav = globalStyleClone != null ? globalStyleClone.SelectSingleNode("field[@pid='global']") : null;
			// If no field with pid 'global' exists, fromNode(null) returns a fresh empty style, so
			// the merges below always receive three non-null inputs.
			Configurator.UI.Controls.GridLayoutPropertyStyle globalEntry = fromNode(nav);

			string globalPropXpath;
			string catPropXpath;

			// Ids starting with "$" are built-in grid columns. They are looked up by their bare id
			// in both sources. Ordinary properties use ".pid" in the global style and "cat.pid" in
			// the property style. For example, category "C1" with property "P2" gives pid='.P2'
			// and pid='C1.P2'.
			if (propertyId.StartsWith("$"))
			{
				// The ids are concatenated into the XPath without escaping, so an id containing a
				// single quote yields an invalid expression.
				globalPropXpath = "field[@pid='" + propertyId + "']";
				// For "$" ids the category is not part of the key, so the same column style
				// applies in every category.
				catPropXpath = "field[@pid='" + propertyId + "']";
			}
			else
			{
				globalPropXpath = "field[@pid='." + propertyId + "']";
				// When categoryId is null, string concatenation treats it as empty. Category null
				// with property "P2" therefore gives field[@pid='.P2'], the same key as the global
				// property lookup, but it is searched in the property style.
				catPropXpath = "field[@pid='" + categoryId + "." + propertyId + "']";
			}

			// SelectSingleNode returns null when nothing matches, and fromNode turns that into an
			// empty style. When several fields match, only the first in document order is used.
			Configurator.UI.Controls.GridLayoutPropertyStyle globalPropEntry = fromNode(globalStyleClone != null ? globalStyleClone.SelectSingleNode(globalPropXpath) : null);
			Configurator.UI.Controls.GridLayoutPropertyStyle catPropEntry = fromNode(propStyleClone != null ? propStyleClone.SelectSingleNode(catPropXpath) : null);
			// The inner merge lays the property's global entry over the global entry, and the
			// outer merge lays the category entry over that. For example, Width "80px" in the
			// global entry and "120px" in C1.P2 ends as 120px, while a Bold set only in the global
			// entry remains.
			Configurator.UI.Controls.GridLayoutPropertyStyle gridLayoutPropertyStyle = MergeStyles(MergeStyles(globalEntry, globalPropEntry), catPropEntry);

			// Only the fully merged InputHelper is cached, keyed by category and property. A
			// helper set at any level therefore reaches the cache.
			if (gridLayoutPropertyStyle.InputHelper != null)
			{
				// This cache write happens on every load whose merged style has an InputHelper.
				// Calling LoadForProperty again for the same category and property writes again.
				Renlerio.MPC.Common.StateManagement.UserState.Util.GetEngineDirect(null)
					.SetUITemplateCacheItem(categoryId, propertyId, gridLayoutPropertyStyle.InputHelper);
			}

			return gridLayoutPropertyStyle;
		}

		/// <summary>
		/// Reads the attributes of a single node. No pid lookup, merging or InputHelper caching
		/// takes place, and _explicitControlWidth stays null until it is set.
		/// </summary>
		internal static GridLayoutPropertyStyle LoadForLayoutElement(System.Xml.XPath.XPathNavigator styleNav)
		{
			// Unlike LoadForProperty, this overload does not merge any styles, and it dereferences
			// styleNav, so a null navigator throws here.
			return fromNode(styleNav.Clone());
		}

		/// <summary>
		/// Builds one unmerged style from the attributes of nav. A null nav gives an empty style,
		/// never null. Attributes with no case below are ignored. Values are stored as given, so an
		/// empty value counts as set wherever a field is tested only for null.
		/// </summary>
		private static GridLayoutPropertyStyle fromNode(System.Xml.XPath.XPathNavigator nav)
		{
			Configurator.UI.Controls.GridLayoutPropertyStyle gridLayoutPropertyStyle = new Configurator.UI.Controls.GridLayoutPropertyStyle();

			if (nav != null)
			{
				System.Collections.Generic.List<Renlerio.Core.Utility.StringPair> attributes = Renlerio.Core.Utility.Xml.XmlCommon.GetAttributes(nav);

				foreach (Renlerio.Core.Utility.StringPair item in attributes)
				{
					// The attribute names are case-sensitive. Note that "DateFormat" fills
					// DisplayFormat, and "Settings" and "Separator" feed the child-config
					// controls.
					switch (item.First)
					{
						// BEGIN ********* PropertyStyleBase ************
						case "ComboBoxDropDown":
							{
								// Unlike most settings, this one is converted at load time by the
								// base helper LoadTwoColumnProp, with "width" passed along.
								gridLayoutPropertyStyle.ComboBoxDropDown = PropertyStyleBase.LoadTwoColumnProp(item.Second, "width");
								break;
							}

						case "ShowComboBoxValue":
							{
								gridLayoutPropertyStyle.ShowComboBoxValue = item.Second;
								break;
							}

						case "DateFormat":
							{
								gridLayoutPropertyStyle.DisplayFormat = item.Second;
								break;
							}

						case "TimeInterval":
							{
								gridLayoutPropertyStyle.TimeInterval = item.Second;
								break;
							}

						case "ToolTip":
							{
								// Stored in the base Tooltip property. GetSetting("ToolTip") reads
								// it back from there.
								gridLayoutPropertyStyle.Tooltip = item.Second;
								break;
							}

						case "InputHelper":
							{
								// InputHelper is turned into an object here through LoadFromJson,
								// while most other settings stay as strings until they are read.
								gridLayoutPropertyStyle.InputHelper = PropertyStyleBase.LoadFromJson<Renlerio.MPC.Common.Controls.InputHelperValueDialog>(item.Second);
								break;
							}

						// END   ********* PropertyStyleBase ************
						case "HeaderAlignment":
							{
								gridLayoutPropertyStyle._headerAlignment = item.Second;
								break;
							}

						case "HeaderBackColor":
							{
								gridLayoutPropertyStyle._headerBackColor = item.Second;
								break;
							}

						case "HeaderBold":
							{
								gridLayoutPropertyStyle._headerBold = item.Second;
								break;
							}

						case "HeaderFont":
							{
								gridLayoutPropertyStyle._headerFont = item.Second;
								break;
							}

						case "HeaderForeColor":
							{
								gridLayoutPropertyStyle._headerForeColor = item.Second;
								break;
							}

						case "HeaderText":
							{
								gridLayoutPropertyStyle._headerText = item.Second;
								break;
							}

						case "HeaderAllowWrap":
							{
								gridLayoutPropertyStyle._headerAllowWrap = item.Second;
								break;
							}

						case "OptionIdIndex":
							{
								gridLayoutPropertyStyle._optionIdIndex = item.Second;
								break;
							}

						case "OptionDescriptionIndex":
							{
								gridLayoutPropertyStyle._optionDescriptionIndex = item.Second;
								break;
							}

						case "OptionLongDescriptionIndex":
							{
								gridLayoutPropertyStyle._optionLongDescriptionIndex = item.Second;
								break;
							}

						case "OptionImageIndex":
							{
								gridLayoutPropertyStyle._optionImageIndex = item.Second;
								break;
							}

						case "OptionPriceIndex":
							{
								gridLayoutPropertyStyle._optionPriceIndex = item.Second;
								break;
							}

						case "ChildConfigControlsIndex":
							{
								gridLayoutPropertyStyle._childConfigControlsIndex = item.Second;
								break;
							}

						case "OptionInfoLinkIndex":
							{
								gridLayoutPropertyStyle._optionInfoLinkIndex = item.Second;
								break;
							}

						case "CloneOptionLinkIndex":
							{
								gridLayoutPropertyStyle._cloneOptionLinkIndex = item.Second;
								break;
							}

						case "NewOptionLinkIndex":
							{
								gridLayoutPropertyStyle._newOptionLinkIndex = item.Second;
								break;
							}

						case "ObjectLinkIndex":
							{
								gridLayoutPropertyStyle._objectLinkIndex = item.Second;
								break;
							}

						case "SubCatHeaderAlignment":
							{
								gridLayoutPropertyStyle._subCatHeaderAlignment = item.Second;
								break;
							}

						case "SubCatHeaderBackColor":
							{
								gridLayoutPropertyStyle._subCatHeaderBackColor = item.Second;
								break;
							}

						case "SubCatHeaderBold":
							{
								gridLayoutPropertyStyle._subCatHeaderBold = item.Second;
								break;
							}

						case "SubCatHeaderFont":
							{
								gridLayoutPropertyStyle._subCatHeaderFont = item.Second;
								break;
							}

						case "SubCatHeaderForeColor":
							{
								gridLayoutPropertyStyle._subCatHeaderForeColor = item.Second;
								break;
							}

						case "Alignment":
							{
								gridLayoutPropertyStyle._alignment = item.Second;
								break;
							}

						case "BackColor":
							{
								gridLayoutPropertyStyle._backColor = item.Second;
								break;
							}

						case "Bold":
							{
								gridLayoutPropertyStyle._bold = item.Second;
								break;
							}

						case "Case":
							{
								gridLayoutPropertyStyle._case = item.Second;
								break;
							}

						case "DoesSelect":
							{
								gridLayoutPropertyStyle._doesSelect = item.Second;
								break;
							}

						case "Cursor":
							{
								gridLayoutPropertyStyle._cursor = item.Second;
								break;
							}

						case "Fixed":
							{
								gridLayoutPropertyStyle._fixed = item.Second;
								break;
							}

						case "Font":
							{
								gridLayoutPropertyStyle._font = item.Second;
								break;
							}

						case "ForeColor":
							{
								gridLayoutPropertyStyle._foreColor = item.Second;
								break;
							}

						case "Padding1":
							{
								gridLayoutPropertyStyle._padding1 = item.Second;
								break;
							}

						case "Padding2":
							{
								gridLayoutPropertyStyle._padding2 = item.Second;
								break;
							}

						case "ShowBorder1":
							{
								gridLayoutPropertyStyle._showBorder1 = item.Second;
								break;
							}

						case "ShowBorder2":
							{
								gridLayoutPropertyStyle._showBorder2 = item.Second;
								break;
							}

						case "Height":
							{
								gridLayoutPropertyStyle._height = item.Second;
								break;
							}

						case "Width":
							{
								gridLayoutPropertyStyle._width = item.Second;
								break;
							}

						case "MinWidth":
							{
								gridLayoutPropertyStyle._minWidth = item.Second;
								break;
							}

						// _visible is not declared in this class. It comes from the base.
						case "Visible":
							{
								gridLayoutPropertyStyle._visible = item.Second;
								break;
							}

						case "VerticalAlignment":
							{
								gridLayoutPropertyStyle._verticalAlignment = item.Second;
								break;
							}

						case "MaxLength":
							{
								gridLayoutPropertyStyle._maxLength = item.Second;
								break;
							}

						case "WatermarkText":
							{
								gridLayoutPropertyStyle._watermarkText = item.Second;
								break;
							}

						case "DisplayCharacterCount":
							{
								gridLayoutPropertyStyle._displayCharacterCount = item.Second;
								break;
							}

						case "EmitPropertyId":
							{
								gridLayoutPropertyStyle._emitPropertyId = item.Second;
								break;
							}

						case "AutoFixRange":
							{
								gridLayoutPropertyStyle._autoFixRange = item.Second;
								break;
							}

						case "Multiline":
							{
								gridLayoutPropertyStyle._multiline = item.Second;
								break;
							}

						case "WordWrap":
							{
								gridLayoutPropertyStyle._wordWrap = item.Second;
								break;
							}

						case "AllowReset":
							{
								gridLayoutPropertyStyle._allowReset = item.Second;
								break;
							}

						case "Orientation":
							{
								gridLayoutPropertyStyle._orientation = item.Second;
								break;
							}

						case "GridMinWidth":
							{
								gridLayoutPropertyStyle._gridMinWidth = item.Second;
								break;
							}

						case "GridSizeMode":
							{
								gridLayoutPropertyStyle._gridSizeMode = item.Second;
								break;
							}

						case "GridWidth":
							{
								gridLayoutPropertyStyle._gridWidth = item.Second;
								break;
							}

						case "NoneLabel":
							{
								gridLayoutPropertyStyle._noneLabel = item.Second;
								break;
							}

						case "AllowUserSort":
							{
								gridLayoutPropertyStyle._allowUserSort = item.Second;
								break;
							}

						case "ResetNumberingOnSubCategory":
							{
								gridLayoutPropertyStyle._resetNumberingOnSubCategory = item.Second;
								break;
							}

						case "RowHeight":
							{
								gridLayoutPropertyStyle._rowHeight = item.Second;
								break;
							}

						case "ShowGridHeader":
							{
								gridLayoutPropertyStyle._showGridHeader = item.Second;
								break;
							}

						case "ShowLineNumbers":
							{
								gridLayoutPropertyStyle._showLineNumbers = item.Second;
								break;
							}

						case "ShowPropertyHeaders":
							{
								gridLayoutPropertyStyle._showPropertyHeaders = item.Second;
								break;
							}

						case "ShowProperties":
							{
								gridLayoutPropertyStyle._showProperties = item.Second;
								break;
							}

						case "ShowSelectors":
							{
								gridLayoutPropertyStyle._showSelectors = item.Second;
								break;
							}

						case "ShowPreviews":
							{
								gridLayoutPropertyStyle._showPreviews = item.Second;
								break;
							}

						case "IsBanded":
							{
								gridLayoutPropertyStyle._isBanded = item.Second;
								break;
							}

						case "CustomCssClass":
							{
								gridLayoutPropertyStyle._customCssClass = item.Second;
								break;
							}

						case "OptionsAcross":
							{
								gridLayoutPropertyStyle._optionsAcross = item.Second;
								break;
							}

						case "OptionWidth":
							{
								gridLayoutPropertyStyle._optionWidth = item.Second;
								break;
							}

						case "OptionMinWidth":
							{
								gridLayoutPropertyStyle._optionMinWidth = item.Second;
								break;
							}

						case "PropertyHeaderWidth":
							{
								gridLayoutPropertyStyle._propertyHeaderWidth = item.Second;
								break;
							}

						case "GridMargin":
							{
								gridLayoutPropertyStyle._gridMargin = item.Second;
								break;
							}

						case "IncludeWithSelector":
							{
								gridLayoutPropertyStyle._includeWithSelector = item.Second;
								break;
							}

						case "AllowPropertiesToHide":
							{
								gridLayoutPropertyStyle._allowPropertiesToHide = item.Second;
								break;
							}

						case "ImageWidth":
							{
								gridLayoutPropertyStyle._imageWidth = item.Second;
								break;
							}

						case "ImageHeight":
							{
								gridLayoutPropertyStyle._imageHeight = item.Second;
								break;
							}

						case "OptionCount":
							{
								gridLayoutPropertyStyle._optionCount = item.Second;
								break;
							}

						case "PromptUser":
							{
								gridLayoutPropertyStyle._promptUser = item.Second;
								break;
							}

						case "LinkText":
							{
								gridLayoutPropertyStyle._linkText = item.Second;
								break;
							}

						case "Appearance":
							{
								gridLayoutPropertyStyle._appearance = item.Second;
								break;
							}

						case "Markup":
							{
								gridLayoutPropertyStyle._markup = item.Second;
								break;
							}

						case "AddBefore":
							{
								gridLayoutPropertyStyle._addBefore = item.Second;
								break;
							}

						case "AddAfter":
							{
								gridLayoutPropertyStyle._addAfter = item.Second;
								break;
							}

						case "Settings":
							{
								// GetSetting has no case for "Settings" or "Separator", so these
								// two values are reachable only through GetChildConfigControls.
								gridLayoutPropertyStyle._ccoSettingsEncoded = item.Second;
								break;
							}

						case "Separator":
							{
								gridLayoutPropertyStyle._ccoSeparator = item.Second;
								break;
							}

						case "pid":
							{
								// pid is the key matched by the XPath in LoadForProperty, so it is
								// skipped here and never stored as a setting.
								break;
							}
					}
				}
			}

			return gridLayoutPropertyStyle;
		}

		/// <summary>
		/// Each field takes the specific value when one is present, otherwise the generic one. Both
		/// arguments must be non-null; fromNode never returns null. _explicitControlWidth is not
		/// carried over, so SetExplicitControlWidth must be called after merging.
		/// </summary>
		public static GridLayoutPropertyStyle MergeStyles(
			GridLayoutPropertyStyle generic,
			GridLayoutPropertyStyle specific)
		{
			// Builds a fresh instance, so neither argument is changed. Each setting field appears
			// once in this list, and a field that fromNode reads but this list leaves out is lost
			// whenever LoadForProperty merges.
			return new Configurator.UI.Controls.GridLayoutPropertyStyle()
			{
				ComboBoxDropDown = Merge(generic.ComboBoxDropDown, specific.ComboBoxDropDown),
				ShowComboBoxValue = Merge(generic.ShowComboBoxValue, specific.ShowComboBoxValue),
				DisplayFormat = Merge(generic.DisplayFormat, specific.DisplayFormat),
				TimeInterval = Merge(generic.TimeInterval, specific.TimeInterval),
				Tooltip = Merge(generic.Tooltip, specific.Tooltip),
				InputHelper = Merge(generic.InputHelper, specific.InputHelper),
				_headerAlignment = Merge(generic._headerAlignment, specific._headerAlignment),
				_headerBackColor = Merge(generic._headerBackColor, specific._headerBackColor),
				_headerBold = Merge(generic._headerBold, specific._headerBold),
				_headerFont = Merge(generic._headerFont, specific._headerFont),
				_headerForeColor = Merge(generic._headerForeColor, specific._headerForeColor),
				_headerText = Merge(generic._headerText, specific._headerText),
				_headerAllowWrap = Merge(generic._headerAllowWrap, specific._headerAllowWrap),
				_subCatHeaderAlignment = Merge(generic._subCatHeaderAlignment, specific._subCatHeaderAlignment),
				_subCatHeaderBackColor = Merge(generic._subCatHeaderBackColor, specific._subCatHeaderBackColor),
				_subCatHeaderBold = Merge(generic._subCatHeaderBold, specific._subCatHeaderBold),
				_subCatHeaderFont = Merge(generic._subCatHeaderFont, specific._subCatHeaderFont),
				_subCatHeaderForeColor = Merge(generic._subCatHeaderForeColor, specific._subCatHeaderForeColor),
				_optionIdIndex = Merge(generic._optionIdIndex, specific._optionIdIndex),
				_optionDescriptionIndex = Merge(generic._optionDescriptionIndex, specific._optionDescriptionIndex),
				_optionLongDescriptionIndex = Merge(generic._optionLongDescriptionIndex, specific._optionLongDescriptionIndex),
				_optionImageIndex = Merge(generic._optionImageIndex, specific._optionImageIndex),
				_optionPriceIndex = Merge(generic._optionPriceIndex, specific._optionPriceIndex),
				_childConfigControlsIndex = Merge(generic._childConfigControlsIndex, specific._childConfigControlsIndex),
				_optionInfoLinkIndex = Merge(generic._optionInfoLinkIndex, specific._optionInfoLinkIndex),
				_cloneOptionLinkIndex = Merge(generic._cloneOptionLinkIndex, specific._cloneOptionLinkIndex),
				_newOptionLinkIndex = Merge(generic._newOptionLinkIndex, specific._newOptionLinkIndex),
				_objectLinkIndex = Merge(generic._objectLinkIndex, specific._objectLinkIndex),
				_alignment = Merge(generic._alignment, specific._alignment),
				_backColor = Merge(generic._backColor, specific._backColor),
				_bold = Merge(generic._bold, specific._bold),
				_case = Merge(generic._case, specific._case),
				_doesSelect = Merge(generic._doesSelect, specific._doesSelect),
				_cursor = Merge(generic._cursor, specific._cursor),
				_fixed = Merge(generic._fixed, specific._fixed),
				_font = Merge(generic._font, specific._font),
				_foreColor = Merge(generic._foreColor, specific._foreColor),
				_padding1 = Merge(generic._padding1, specific._padding1),
				_padding2 = Merge(generic._padding2, specific._padding2),
				_showBorder1 = Merge(generic._showBorder1, specific._showBorder1),
				_showBorder2 = Merge(generic._showBorder2, specific._showBorder2),
				_height = Merge(generic._height, specific._height),
				_width = Merge(generic._width, specific._width),
				_minWidth = Merge(generic._minWidth, specific._minWidth),
				_visible = Merge(generic._visible, specific._visible),
				_verticalAlignment = Merge(generic._verticalAlignment, specific._verticalAlignment),
				_maxLength = Merge(generic._maxLength, specific._maxLength),
				_watermarkText = Merge(generic._watermarkText, specific._watermarkText),
				_displayCharacterCount = Merge(generic._displayCharacterCount, specific._displayCharacterCount),
				_emitPropertyId = Merge(generic._emitPropertyId, specific._emitPropertyId),
				_autoFixRange = Merge(generic._autoFixRange, specific._autoFixRange),
				_multiline = Merge(generic._multiline, specific._multiline),
				_wordWrap = Merge(generic._wordWrap, specific._wordWrap),
				_allowReset = Merge(generic._allowReset, specific._allowReset),
				_orientation = Merge(generic._orientation, specific._orientation),
				_gridMinWidth = Merge(generic._gridMinWidth, specific._gridMinWidth),
				_gridSizeMode = Merge(generic._gridSizeMode, specific._gridSizeMode),
				_gridWidth = Merge(generic._gridWidth, specific._gridWidth),
				_noneLabel = Merge(generic._noneLabel, specific._noneLabel),
				_allowUserSort = Merge(generic._allowUserSort, specific._allowUserSort),
				_resetNumberingOnSubCategory = Merge(generic._resetNumberingOnSubCategory, specific._resetNumberingOnSubCategory),
				_rowHeight = Merge(generic._rowHeight, specific._rowHeight),
				_showGridHeader = Merge(generic._showGridHeader, specific._showGridHeader),
				_showLineNumbers = Merge(generic._showLineNumbers, specific._showLineNumbers),
				_showPropertyHeaders = Merge(generic._showPropertyHeaders, specific._showPropertyHeaders),
				_showProperties = Merge(generic._showProperties, specific._showProperties),
				_showSelectors = Merge(generic._showSelectors, specific._showSelectors),
				_showPreviews = Merge(generic._showPreviews, specific._showPreviews),
				_isBanded = Merge(generic._isBanded, specific._isBanded),
				_customCssClass = Merge(generic._customCssClass, specific._customCssClass),
				_optionsAcross = Merge(generic._optionsAcross, specific._optionsAcross),
				_optionWidth = Merge(generic._optionWidth, specific._optionWidth),
				_optionMinWidth = Merge(generic._optionMinWidth, specific._optionMinWidth),
				_propertyHeaderWidth = Merge(generic._propertyHeaderWidth, specific._propertyHeaderWidth),
				_gridMargin = Merge(generic._gridMargin, specific._gridMargin),
				_includeWithSelector = Merge(generic._includeWithSelector, specific._includeWithSelector),
				_allowPropertiesToHide = Merge(generic._allowPropertiesToHide, specific._allowPropertiesToHide),
				_imageWidth = Merge(generic._imageWidth, specific._imageWidth),
				_imageHeight = Merge(generic._imageHeight, specific._imageHeight),
				_optionCount = Merge(generic._optionCount, specific._optionCount),
				_promptUser = Merge(generic._promptUser, specific._promptUser),
				_linkText = Merge(generic._linkText, specific._linkText),
				_addBefore = Merge(generic._addBefore, specific._addBefore),
				_addAfter = Merge(generic._addAfter, specific._addAfter),
				_ccoSettingsEncoded = Merge(generic._ccoSettingsEncoded, specific._ccoSettingsEncoded),
				_ccoSeparator = Merge(generic._ccoSeparator, specific._ccoSeparator),
				_appearance = Merge(generic._appearance, specific._appearance),
				_markup = Merge(generic._markup, specific._markup)
			};
		}
		/// <summary>
		/// Looks up the raw merged string by the same attribute name that fromNode matches.
		/// Defaults applied by the typed properties are not seen, so "Orientation" returns null
		/// when unset, while the Orientation property returns "Horizontal". The Index settings,
		/// Settings, Separator, DateFormat, ComboBoxDropDown, ShowComboBoxValue, TimeInterval and
		/// InputHelper have no case here.
		/// </summary>
		internal string GetSetting(string settingName)
		{
			switch (settingName)
			{
				case "HeaderAlignment":
					return _headerAlignment;

				case "HeaderBackColor":
					return _headerBackColor;

				case "HeaderBold":
					return _headerBold;

				case "HeaderFont":
					return _headerFont;

				case "HeaderForeColor":
					return _headerForeColor;

				case "HeaderText":
					return _headerText;

				case "HeaderAllowWrap":
					return _headerAllowWrap;

				case "SubCatHeaderAlignment":
					return _subCatHeaderAlignment;

				case "SubCatHeaderBackColor":
					return _subCatHeaderBackColor;

				case "SubCatHeaderBold":
					return _subCatHeaderBold;

				case "SubCatHeaderFont":
					return _subCatHeaderFont;

				case "SubCatHeaderForeColor":
					return _subCatHeaderForeColor;

				case "Alignment":
					return _alignment;

				case "BackColor":
					return _backColor;

				case "Bold":
					return _bold;

				case "Case":
					return _case;

				case "DoesSelect":
					return _doesSelect;

				case "Cursor":
					return _cursor;

				case "Fixed":
					return _fixed;

				case "Font":
					return _font;

				case "ForeColor":
					return _foreColor;

				case "Padding1":
					return _padding1;

				case "Padding2":
					return _padding2;

				case "ShowBorder1":
					return _showBorder1;

				case "ShowBorder2":
					return _showBorder2;

				case "Height":
					return _height;

				case "Width":
					return _width;

				case "MinWidth":
					return _minWidth;

				case "Visible":
					return _visible;

				case "VerticalAlignment":
					return _verticalAlignment;

				case "MaxLength":
					return _maxLength;

				case "WatermarkText":
					return _watermarkText;

				case "DisplayCharacterCount":
					return _displayCharacterCount;

				case "EmitPropertyId":
					return _emitPropertyId;

				case "AutoFixRange":
					return _autoFixRange;

				case "Multiline":
					return _multiline;

				case "WordWrap":
					return _wordWrap;

				case "AllowReset":
					return _allowReset;

				case "Orientation":
					return _orientation;

				case "GridMinWidth":
					return _gridMinWidth;

				case "GridSizeMode":
					return _gridSizeMode;

				case "GridWidth":
					return _gridWidth;

				case "NoneLabel":
					return _noneLabel;

				case "AllowUserSort":
					return _allowUserSort;

				case "ResetNumberingOnSubCategory":
					return _resetNumberingOnSubCategory;

				case "RowHeight":
					return _rowHeight;

				case "ShowGridHeader":
					return _showGridHeader;

				case "ShowLineNumbers":
					return _showLineNumbers;

				case "ShowPropertyHeaders":
					return _showPropertyHeaders;

				case "ShowProperties":
					return _showProperties;

				case "ShowSelectors":
					return _showSelectors;

				case "ShowPreviews":
					return _showPreviews;

				case "IsBanded":
					return _isBanded;

				case "CustomCssClass":
					return _customCssClass;

				case "OptionsAcross":
					return _optionsAcross;

				case "OptionWidth":
					return _optionWidth;

				case "OptionMinWidth":
					return _optionMinWidth;

				case "PropertyHeaderWidth":
					return _propertyHeaderWidth;

				case "GridMargin":
					return _gridMargin;

				case "IncludeWithSelector":
					return _includeWithSelector;

				case "AllowPropertiesToHide":
					return _allowPropertiesToHide;

				case "ImageWidth":
					return _imageWidth;

				case "ImageHeight":
					return _imageHeight;

				case "OptionCount":
					return _optionCount;

				case "PromptUser":
					return _promptUser;

				case "LinkText":
					return _linkText;

				case "Appearance":
					return _appearance;

				case "Markup":
					return _markup;

				case "AddBefore":
					return _addBefore;

				case "AddAfter":
					return _addAfter;

				// ToolTip reads the base Tooltip property rather than a field of this class.
				case "ToolTip":
					return Tooltip;

				// Unknown names, and names in a different case such as "width", return null
				// instead of throwing.
				default:
					return null;
			}
		}
		public string GetCloneOptionLink(bool isOptionReorderingEnabled = false)
		{
			// The link text is resolved through the string cache before it is passed to the
			// builder, so LinkText may hold a token rather than literal text.
			string linkText = StringCache.ResolveString(_linkText, null);
			// PromptUser is on unless the merged value is exactly "False". The comparison is
			// case-sensitive, so "false" still prompts.
			bool promptUser = _promptUser != "False";
			// OptionCount defaults to 1 when unset. Any set value that is not an integer makes
			// int.Parse throw here, because nothing in this class validates it at load time.
			int optionCount = int.Parse(_optionCount ?? "1");
			// Clone and new links default to a graphical appearance. The info link and
			// child-config controls default to an image appearance instead.
			ButtonAppearance appearance = Renlerio.Core.Utility.StringExt.ToEnumValue<ButtonAppearance>(_appearance, ButtonAppearance.Graphical, false);
			
			// The plain single link is produced when reordering is off or when neither AddBefore
			// nor AddAfter is "True". So a style that sets neither behaves the same with
			// reordering on as with it off.
			if (!isOptionReorderingEnabled || (!AddBefore && !AddAfter))
			{
				// The call without a position argument builds the ordinary single link.
				return CloneOptionLink.BuildLink(appearance, linkText, promptUser, optionCount, _markup);
			}
			else
			{
				// generate only the before/after links enabled
				string htmlString = string.Empty;

				// Before and after links are appended in that order, so the "before" markup always
				// precedes the "after" markup in the returned string.
				if (AddBefore)
				{
					htmlString += CloneOptionLink.BuildLink(appearance, linkText, promptUser, optionCount, _markup, "before");
				}
				if (AddAfter)
				{
					htmlString += CloneOptionLink.BuildLink(appearance, linkText, promptUser, optionCount, _markup, "after");
				}
				// This branch runs only when at least one of AddBefore or AddAfter is "True", so
				// the returned string always contains at least one link.
				return htmlString;
			}
		}
		/// <summary>
		/// Unlike the clone and new links, the info link takes no prompt, count or position, and it
		/// ignores AddBefore, AddAfter and option reordering.
		/// </summary>
		public string GetOptionInfoLink()
		{
			string linkText = StringCache.ResolveString(_linkText, null);
			ButtonAppearance appearance = Renlerio.Core.Utility.StringExt.ToEnumValue<ButtonAppearance>(_appearance, ButtonAppearance.Image, false);
			return OptionInfoLink.BuildLink(appearance, linkText, _markup);
		}
		/// <summary>
		/// Mirrors GetCloneOptionLink step for step but builds through AddNewOptionLink, so changes
		/// to prompting, count parsing or before and after handling must be kept in step between
		/// the two.
		/// </summary>
		public string GetNewOptionLink(bool isOptionReorderingEnabled = false)
		{
			string linkText = StringCache.ResolveString(_linkText, null);
			bool promptUser = _promptUser != "False";
			// This link parses OptionCount the same way as the clone link. A non-integer value
			// throws, and an unset value means 1.
			int optionCount = int.Parse(_optionCount ?? "1");
			ButtonAppearance appearance = Renlerio.Core.Utility.StringExt.ToEnumValue<ButtonAppearance>(_appearance, ButtonAppearance.Graphical, false);

			if (!isOptionReorderingEnabled || (!AddBefore && !AddAfter))
			{
				return AddNewOptionLink.BuildLink(appearance, linkText, promptUser, optionCount, _markup);
			}
			else
			{
				// generate only the before/after links enabled
				string htmlString = string.Empty;

				if (AddBefore)
				{
					htmlString += AddNewOptionLink.BuildLink(appearance, linkText, promptUser, optionCount, _markup, "before");
				}
				if (AddAfter)
				{
					htmlString += AddNewOptionLink.BuildLink(appearance, linkText, promptUser, optionCount, _markup, "after");
				}
				// As in the clone link, this branch runs only when at least one flag is set, so
				// the string is never empty.
				return htmlString;
			}
		}
		/// <summary>
		/// Builds the child-config links for one option. Casing is always passed as the name of
		/// CharacterCasing.Normal, so the Case setting has no effect here. Visible and Separator
		/// are passed through raw.
		/// </summary>
		public string GetChildConfigControls(Renlerio.MPC.Common.UI.UIOptionBase option)
		{
			ButtonAppearance appearance = Renlerio.Core.Utility.StringExt.ToEnumValue<ButtonAppearance>(_appearance, ButtonAppearance.Image, false);
			return ChildConfigControls.BuildLinks(option, appearance, _ccoSettingsEncoded, CharacterCasing.Normal.ToString(), _visible, _ccoSeparator);
		}

		/// <summary>
		/// Shared by HasTableHeaderStyle and HasColumnHeaderStyle. Colours count unless they are
		/// empty or "Default". Alignment, bold and font count whenever present. Wrapping counts
		/// only when it is "False", the one value getHeaderStyle acts on.
		/// </summary>
		private bool hasHeaderStyle()
		{
			if (!string.IsNullOrEmpty(_headerBackColor)
				&& _headerBackColor != "Default")
			{
				return true;
			}
			if (!string.IsNullOrEmpty(_headerForeColor)
				&& _headerForeColor != "Default")
			{
				return true;
			}
			if (_headerAlignment != null)
			{
				return true;
			}
			if (_headerBold != null)
			{
				return true;
			}
			if (_headerFont != null)
			{
				return true;
			}
			if (_headerAllowWrap == "False")
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// HeaderText alone is enough to report a table header style, even when no header
		/// formatting is set.
		/// </summary>
		public bool HasTableHeaderStyle(BrowserType browser)
		{
			return _headerText != null
				|| hasHeaderStyle();
		}

		public bool HasColumnHeaderStyle(BrowserType browser)
		{
			// On WebKit, Opera and other browsers the column width is also put on the header cell,
			// so a width alone then requires a header style.
			return hasHeaderStyle()
				|| ((browser & BrowserType.IE) == 0 && (_width != null || _minWidth != null));
		}

		/// <summary>
		/// Mirrors GetSubCategoryHeaderStyle. Only colours, alignment, bold and font count, because
		/// sub-category headers have no wrap setting.
		/// </summary>
		public bool HasSubCategoryHeaderStyle()
		{
			if (!string.IsNullOrEmpty(_subCatHeaderBackColor)
				&& _subCatHeaderBackColor != "Default")
			{
				return true;
			}
			if (!string.IsNullOrEmpty(_subCatHeaderForeColor)
				&& _subCatHeaderForeColor != "Default")
			{
				return true;
			}
			if (_subCatHeaderAlignment != null)
			{
				return true;
			}
			if (_subCatHeaderBold != null)
			{
				return true;
			}
			if (_subCatHeaderFont != null)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Example: "$CloneOptionLink" with Markup set and no width, colour or border returns
		/// false. The same column without Markup returns true, because GetColumnStyle then gives it
		/// a default width.
		/// </summary>
		public bool HasColumnStyle(string propId, ControlType controlType)
		{
			// A BackColor that is empty or "Default" does not count. ShowBorder1 and ShowBorder2
			// count with any value.
			bool returnValue = _width != null
				|| _minWidth != null
				||
				(
					!string.IsNullOrEmpty(_backColor)
					&& _backColor != "Default"
				)
				|| _showBorder1 != null
				|| _showBorder2 != null;
			// Link columns always need a column style for their default width, unless custom
			// markup is set. In that case only the explicit settings count.
			if ("$OptionInfoLink" == propId
				|| "$CloneOptionLink" == propId
				|| "$NewOptionLink" == propId)
			{
				if (!string.IsNullOrEmpty(_markup))
				{
					return returnValue;
				}
				return true;
			}
			// Child-config, DateTime and ComboBox columns always receive a default width in
			// GetColumnStyle, so they always report a column style.
			return returnValue
				|| "$ChildConfigControls" == propId
				|| ControlType.DateTime == controlType
				|| ControlType.ComboBox == controlType;
		}

		/// <summary>
		/// Only Width counts. A MinWidth alone, or a Width that is an empty string, returns false.
		/// </summary>
		public bool HasSetWidth()
		{
			if (!string.IsNullOrEmpty(_width))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Reports whether GetControlStyle's TextBox branch would emit anything.
		/// excludedPropertyStyles is not known here, so an explicit width counts even when
		/// GetControlStyle later skips it.
		/// </summary>
		public override bool HasControlStyle(ControlType controlType)
		{
			// Only text boxes report a control style here, yet GetControlStyle also emits styles
			// for sliders and other controls.
			if (controlType == ControlType.TextBox)
			{
				if (_alignment != null)
				{
					return true;
				}
				if (!string.IsNullOrEmpty(_backColor)
					&& _backColor != "Default")
				{
					return true;
				}
				if (!string.IsNullOrEmpty(_foreColor)
					&& _foreColor != "Default")
				{
					return true;
				}
				if (_font != null)
				{
					return true;
				}
				if (_bold != null)
				{
					return true;
				}
				if (_case != null)
				{
					return true;
				}
				if (_padding1 != null)
				{
					return true;
				}
				if (_padding2 != null)
				{
					return true;
				}
				// The explicit width is set only through SetExplicitControlWidth, so on a freshly
				// merged style this check is always false.
				if (_explicitControlWidth != null)
				{
					return true;
				}
				// Height applies to a text box only when Multiline is "True".
				if (_height != null
					&& Multiline)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Pairs with GetRowStyle, which emits height only when RowHeight is set.
		/// </summary>
		public bool HasRowStyle
		{
			get
			{
				return _rowHeight != null;
			}
		}

		/// <summary>
		/// Lets callers test for header text before GetHeaderText resolves and encodes it.
		/// </summary>
		public bool HasHeaderText
		{
			get
			{
				return _headerText != null;
			}
		}

		public bool HasCellStyle(ControlType controlType)
		{
			// Text boxes are styled on the control itself, so their cells never get a cell style.
			// GetCellStyle returns an empty style for them as well.
			if (controlType == ControlType.TextBox)
			{
				return false;
			}

			if (_alignment != null)
			{
				return true;
			}

			// Only "True" counts, matching the white-space rule in GetCellStyle.
			if ("True" == _wordWrap)
			{
				return true;
			}

			if (!string.IsNullOrEmpty(_foreColor)
				&& _foreColor != "Default")
			{
				return true;
			}

			if (_padding1 != null)
			{
				return true;
			}
			if (_padding2 != null)
			{
				return true;
			}
			if (_bold != null)
			{
				return true;
			}
			if (_case != null)
			{
				return true;
			}
			if (_font != null)
			{
				return true;
			}
			if (_verticalAlignment != null)
			{
				return true;
			}
			// Any non-null Cursor counts here, although the cell styles emit a cursor only for
			// "Pointer" or for a selecting DoesSelect.
			if (_cursor != null)
			{
				return true;
			}
			// DoesSelect counts when it is set to anything other than "False". When unset it does
			// not count, even though DoesSelect(propId) treats unset as selecting.
			if (!string.IsNullOrEmpty(_doesSelect)
				&& _doesSelect != "False")
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Vertical cells also carry background colour and borders in GetVertCellStyle, so those
		/// are checked on top of the horizontal cell checks. Because &amp;&amp; binds tighter than
		/// ||, the two BackColor tests form a single term.
		/// </summary>
		public bool HasVertCellStyle(ControlType controlType)
		{
			if (controlType == ControlType.TextBox)
				return false;

			return HasCellStyle(controlType) || !string.IsNullOrEmpty(_backColor) && _backColor != "Default"
				|| _showBorder1 != null
				|| _showBorder2 != null;
		}

		public bool HasOptionWidthForCol(BrowserType browser)
		{
			// On these browsers the option width goes onto the option header instead of the
			// column. GetOptionWidthForCol and GetOptionHeaderStyle mirror this split.
			if ((browser & BrowserType.IE) == 0)
			{
				return false;
			}
			return _optionWidth != null || _optionMinWidth != null;
		}

		/// <summary>
		/// Complements HasOptionWidthForCol. Off IE the option widths count here, and on any
		/// browser HeaderAllowWrap "False" counts, because GetOptionHeaderStyle then adds nowrap.
		/// </summary>
		public bool HasOptionHeaderStyle(BrowserType browser)
		{
			return ((browser & BrowserType.IE) == 0 && (_optionWidth != null || _optionMinWidth != null))
				|| _headerAllowWrap == "False";
		}

		// Methods

		public Renlerio.MPC.Common.UI.Components.FluentHtmlStyleAttribute GetColumnStyle(string propId, ControlType controlType, bool isOptionReorderingEnabled = false)
		{
			// The branches below choose a width rule by column kind, checked in this order: link
			// columns, the child-config column, DateTime, then every other column.
			Renlerio.MPC.Common.UI.Components.FluentHtmlStyleAttribute result = new Renlerio.MPC.Common.UI.Components.FluentHtmlStyleAttribute();
			if ("$OptionInfoLink" == propId
				|| "$CloneOptionLink" == propId
				|| "$NewOptionLink" == propId)
			{
				if (isOptionReorderingEnabled)
				{
					// Column width for the link columns when reordering is on: 16px for each
					// enabled before/after link, 2px more when both are on, 16px when neither is,
					// plus 8px. Both on gives 16+16+2+8 = 42px, one on gives 24px and neither
					// gives 24px, which matches the non-reordering default below. An explicit
					// Width or MinWidth overrides the computed value.
					int width = (AddBefore ? 16 : 0) + (AddAfter ? 16 : 0) + ((AddBefore && AddAfter) ? 2 : 0) + ((!AddBefore && !AddAfter) ? 16 : 0) + 8;
					result += ("width", !string.IsNullOrWhiteSpace(_width) ? _width : width.ToString() + "px");
					result += ("min-width", !string.IsNullOrWhiteSpace(_minWidth) ? _minWidth : width.ToString() + "px");
				}
				else
				{
					// A blank or whitespace-only Width or MinWidth falls back to 24px here,
					// because IsNullOrWhiteSpace is used. The ordinary branch below tests only for
					// null.
					result += ("width", !string.IsNullOrWhiteSpace(_width) ? _width : "24px");
					result += ("min-width", !string.IsNullOrWhiteSpace(_minWidth) ? _minWidth : "24px");
				}
			}
			else if ("$ChildConfigControls" == propId)
			{
				// The child-config column defaults to 58px for both width and min-width, again
				// treating a whitespace-only value as unset.
				result += ("width", !string.IsNullOrWhiteSpace(_width) ? _width : "58px");
				result += ("min-width", !string.IsNullOrWhiteSpace(_minWidth) ? _minWidth : "58px");
			}
			else if (ControlType.DateTime == controlType)
			{
				// DateTime columns get a fixed width of 181px and ignore Width and MinWidth.
				result += ("width", "181px");
				result += ("min-width", "181px");
			}
			else
			{
				// Here only null counts as unset, so an empty Width is passed through as an empty
				// width value.
				if (_width != null
					|| _minWidth != null)
				{
					if (_width != null)
					{
						result += ("width", _width);
					}
					// When only Width is set, min-width repeats it. For example, Width="80px"
					// gives width and min-width of 80px.
					result += ("min-width", _minWidth ?? _width);
				}
				else if (IsFixed && ControlType.ComboBox == controlType)
				{
					// The 130px default applies only to combo boxes with Fixed "True" and neither
					// Width nor MinWidth set. Other combo boxes get no width from this method.
					result += ("width", "130px");
					result += ("min-width", "130px");
				}
			}
			// Background and borders are added after the width rules for every column kind,
			// DateTime and link columns included.
			if (!string.IsNullOrEmpty(_backColor)
				&& _backColor != "Default")
			{
				result += ("background-color", _backColor);
			}
			// Only the border style is set here, not the border width or colour.
			if (_showBorder1 != null)
			{
				result += ("border-left-style", "solid");
			}
			if (_showBorder2 != null)
			{
				result += ("border-right-style", "solid");
			}

			return result;
		}

		/// <summary>
		/// Builds an inline style string by control type. excludedPropertyStyles is consulted only
		/// for the explicit text box width. Other excluded flags have no effect in this method.
		/// </summary>
		public override string GetControlStyle(ControlType controlType, KnownControlProperty excludedPropertyStyles)
		{
			System.Text.StringBuilder sbResult = new System.Text.StringBuilder();
			switch (controlType)
			{
				case ControlType.TextBox:
					// Begin TextBox
					if (_alignment != null)
					{
						AddStyle(sbResult, "text-align", _alignment);
						// justify-content is added beside text-align so that alignment also takes
						// effect when the text box is rendered as a flex container.
						AddStyle(sbResult, "justify-content", _alignment);
					}
					if (!string.IsNullOrEmpty(_backColor)
						&& _backColor != "Default")
					{
						AddStyle(sbResult, "background-color", _backColor);
					}
					if (!string.IsNullOrEmpty(_foreColor)
						&& _foreColor != "Default")
					{
						AddStyle(sbResult, "color", _foreColor);
					}
					if (_font != null
						&& _font != "UseStyleFont")
					{
						AddStyle(sbResult, "font-family", GetCssFont(_font));
					}
					if (_bold != null)
					{
						// Any Bold value other than "False" renders as bold. The header styles
						// below emit bold whenever the setting is present, even for "False".
						AddStyle(sbResult, "font-weight", (_bold == "False" ? "normal" : "bold"));
					}
					if (_case != null)
					{
						AddStyle(sbResult, "text-transform", _case);
					}
					if (_padding1 != null)
					{
						AddStyle(sbResult, "padding-left", _padding1);
					}
					if (_padding2 != null)
					{
						AddStyle(sbResult, "padding-right", _padding2);
					}
					// The explicit width is skipped when the caller's excluded set contains the
					// Width flag.
					if (null != _explicitControlWidth && (KnownControlProperty.Width & excludedPropertyStyles) != KnownControlProperty.Width)
					{
						AddStyle(sbResult, "width", _explicitControlWidth);
					}
					if (_height != null
						&& Multiline)
					{
						AddStyle(sbResult, "height", _height);
					}
					// End TextBox
					break;
				// Sliders get only the text settings: colour, font, weight and case. Alignment,
				// background, padding and borders are not applied to them.
				case ControlType.Slider:
					// Begin Slider
					if (!string.IsNullOrEmpty(_foreColor)
						&& _foreColor != "Default")
					{
						AddStyle(sbResult, "color", _foreColor);
					}
					if (_font != null
						&& _font != "UseStyleFont")
					{
						AddStyle(sbResult, "font-family", GetCssFont(_font));
					}
					if (_bold != null)
					{
						AddStyle(sbResult, "font-weight", (_bold == "False" ? "normal" : "bold"));
					}
					if (_case != null)
					{
						AddStyle(sbResult, "text-transform", _case);
					}
					// End Slider
					break;
				// Every other control type, None included, gets alignment, colours, font, weight,
				// case, borders and padding, but no width or height.
				case ControlType.None:
				default:
					// Begin everything else
					if (_alignment != null)
					{
						AddStyle(sbResult, "text-align", _alignment);
					}
					if (!string.IsNullOrEmpty(_backColor)
						&& _backColor != "Default")
					{
						AddStyle(sbResult, "background-color", _backColor);
					}
					if (!string.IsNullOrEmpty(_foreColor)
						&& _foreColor != "Default")
					{
						AddStyle(sbResult, "color", _foreColor);
					}
					if (_font != null
						&& _font != "UseStyleFont")
					{
						AddStyle(sbResult, "font-family", GetCssFont(_font));
					}
					if (_bold != null)
					{
						AddStyle(sbResult, "font-weight", (_bold == "False" ? "normal" : "bold"));
					}
					if (_case != null)
					{
						AddStyle(sbResult, "text-transform", _case);
					}
					if (_showBorder1 != null)
					{
						AddStyle(sbResult, "border-left-style", "solid");
					}
					if (_showBorder2 != null)
					{
						AddStyle(sbResult, "border-right-style", "solid");
					}
					if (_padding1 != null)
					{
						AddStyle(sbResult, "padding-left", _padding1);
					}
					if (_padding2 != null)
					{
						AddStyle(sbResult, "padding-right", _padding2);
					}
					// End everythign else
					break;
			}
			return sbResult.ToString();
		}

		/// <summary>
		/// Returns the raw Width from the style, not the explicit control width set through
		/// SetExplicitControlWidth.
		/// </summary>
		public override string GetControlWidth()
		{
			return _width;
		}

		/// <summary>
		/// The only setter used after loading. HasControlStyle and GetControlStyle read this value
		/// for text boxes. Passing null removes the explicit width again.
		/// </summary>
		public void SetExplicitControlWidth(string width)
		{
			_explicitControlWidth = width;
		}

		/// <summary>
		/// Returns null off IE, and a possibly empty string on IE when neither option width is set,
		/// so callers meet two forms of no style. min-width is written before width.
		/// </summary>
		public string GetOptionWidthForCol(BrowserType browser)
		{
			if ((browser & BrowserType.IE) == 0)
			{
				return null;
			}
			System.Text.StringBuilder result = new System.Text.StringBuilder();
			if (_optionMinWidth != null)
			{
				AddStyle(result, "min-width", _optionMinWidth);
			}
			if (_optionWidth != null)
			{
				AddStyle(result, "width", _optionWidth);
			}
			return result.ToString();
		}

		/// <summary>
		/// Off IE the option widths land here instead of on the column. On any browser nowrap is
		/// added when HeaderAllowWrap is "False". The result is an empty string when nothing
		/// applies.
		/// </summary>
		public string GetOptionHeaderStyle(BrowserType browser)
		{
			System.Text.StringBuilder result = new System.Text.StringBuilder();
			if ((browser & BrowserType.IE) == 0)
			{
				if (_optionMinWidth != null)
				{
					AddStyle(result, "min-width", _optionMinWidth);
				}
				if (_optionWidth != null)
				{
					AddStyle(result, "width", _optionWidth);
				}
			}
			if (_headerAllowWrap == "False")
			{
				AddStyle(result, "white-space", "nowrap");
			}
			return result.ToString();
		}

		// Non-Style Attributes:

		#region Orientation

		public string Orientation
		{
			get
			{
				// Orientation is "Horizontal" when unset.
				return _orientation ?? "Horizontal";
			}
		}

		#endregion properties

		#region OptionsAcross

		public int OptionsAcross
		{
			get
			{
				int optionsAcross;
				// OptionsAcross is 5 when unset or not an integer. Zero or negative values are
				// passed through unchanged.
				if (!int.TryParse(_optionsAcross, out optionsAcross))
				{
					return 5;
				}
				return optionsAcross;
			}
		}

		#endregion properties

		#region GridMargin

		/// <summary>
		/// Example: with no GridMargin the result is Padding.Empty and no converter is created. Any
		/// set string is parsed again on each call.
		/// </summary>
		public Renlerio.Common.Web.Controls.Padding GetGridMargin()
		{
			if (_gridMargin == null)
			{
				return Renlerio.Common.Web.Controls.Padding.Empty;
			}

			var converter = new Renlerio.Common.Web.Controls.PaddingConverter();
			// A malformed margin string surfaces as a converter exception here, not when the style
			// is loaded.
			return (Renlerio.Common.Web.Controls.Padding)converter.ConvertFrom(_gridMargin);
		}

		#endregion properties

		#region MaxLength

		public string MaxLength
		{
			get
			{
				return _maxLength;
			}
		}

		#endregion properties

		#region WatermarkText

		public string WatermarkText
		{
			get
			{
				return _watermarkText;
			}
		}

		#endregion properties

		#region DisplayCharacterCount

		/// <summary>
		/// An exact, case-sensitive match on "True", so "true" leaves the character count off.
		/// </summary>
		public bool DisplayCharacterCount
		{
			get
			{
				return _displayCharacterCount == "True";
			}
		}

		#endregion properties

		#region EmitPropertyId

		/// <summary>
		/// Compared with bool.TrueString, which is "True", through StringExt.AreEqual instead of
		/// ==. It is the only boolean getter here that does not compare directly.
		/// </summary>
		public bool EmitPropertyId
		{
			get
			{
				return Renlerio.Core.Utility.StringExt.AreEqual(_emitPropertyId, bool.TrueString);
			}
		}

		#endregion properties

		#region AutoFixRange

		public bool AutoFixRange
		{
			get
			{
				return _autoFixRange == "True";
			}
		}

		#endregion properties

		#region Multiline

		/// <summary>
		/// Also gates Height in HasControlStyle and GetControlStyle, so a Height without Multiline
		/// "True" is ignored for text boxes.
		/// </summary>
		public bool Multiline
		{
			get
			{
				return _multiline == "True";
			}
		}

		#endregion properties

		#region WordWrap

		public bool WordWrap
		{
			get
			{
				return _wordWrap == "True";
			}
		}

		#endregion properties

		#region AllowReset

		public bool AllowReset
		{
			get
			{
				return _allowReset == "True";
			}
		}

		#endregion properties

		#region NoneLabel

		public string NoneLabel
		{
			get
			{
				return _noneLabel;
			}
		}

		#endregion properties

		#region ForeColor

		/// <summary>
		/// Returns the raw value, so callers may see "Default" or an empty string, which the style
		/// builders treat as no colour.
		/// </summary>
		public string ForeColor
		{
			get
			{
				return _foreColor;
			}
		}

		#endregion properties

		#region AllowGridHeader

		/// <summary>
		/// The grid header is allowed unless the setting is "False", but it is forced only when it
		/// is "True". Unset means allowed but not forced.
		/// </summary>
		public bool AllowGridHeader
		{
			get
			{
				return _showGridHeader != "False";
			}
		}

		public bool ForceShowGridHeader
		{
			get
			{
				return _showGridHeader == "True";
			}
		}

		#endregion properties

		#region AllowUserSort

		public bool AllowUserSort
		{
			get
			{
				return _allowUserSort == "True";
			}
		}

		#endregion properties

		#region ResetNumberingOnSubCategory

		public bool ResetNumberingOnSubCategory
		{
			get
			{
				return _resetNumberingOnSubCategory == "True";
			}
		}

		#endregion properties

		#region ShowLineNumbers

		public bool ShowLineNumbers
		{
			get
			{
				return _showLineNumbers == "True";
			}
		}

		#endregion properties

		#region ShowPropertyHeaders

		/// <summary>
		/// On by default: anything other than exactly "False", null included, shows the headers.
		/// ShowProperties, ShowSelectors and AllowPropertiesToHide follow the same rule, while
		/// ShowLineNumbers and ShowPreviews are off unless "True".
		/// </summary>
		public bool ShowPropertyHeaders
		{
			get
			{
				return _showPropertyHeaders != "False";
			}
		}

		#endregion properties

		#region ShowProperties

		public bool ShowProperties
		{
			get
			{
				return _showProperties != "False";
			}
		}

		#endregion properties

		#region ShowSelectors

		public bool ShowSelectors
		{
			get
			{
				return _showSelectors != "False";
			}
		}

		#endregion properties

		#region ShowPreviews

		public bool ShowPreviews
		{
			get
			{
				return _showPreviews == "True";
			}
		}

		#endregion properties

		#region AllowPropertiesToHide

		public bool AllowPropertiesToHide
		{
			get
			{
				return _allowPropertiesToHide != "False";
			}
		}

		#endregion properties

		#region IsBanded

		/// <summary>
		/// Drives GetBandedVertCellStyle, which emits a transparent background only when this is
		/// true.
		/// </summary>
		public bool IsBanded
		{
			get
			{
				return _isBanded == "True";
			}
		}

		#endregion properties

		#region HasCustomCssClass

		/// <summary>
		/// A whitespace-only value counts as a class, because IsNullOrEmpty is used.
		/// </summary>
		public bool HasCustomCssClass
		{
			get
			{
				return !string.IsNullOrEmpty(_customCssClass);
			}
		}

		#endregion properties

		/// <summary>
		/// AddBefore and AddAfter are read by both link builders and by the reorder width in
		/// GetColumnStyle. Only the exact text "True" enables them.
		/// </summary>
		public bool AddBefore
		{
			get
			{
				return _addBefore == "True";
			}
		}

		public bool AddAfter
		{
			get
			{
				return _addAfter == "True";
			}
		}

		#region IsFixed

		/// <summary>
		/// Used in this class only for the combo box default width in GetColumnStyle.
		/// </summary>
		public bool IsFixed
		{
			get
			{
				return _fixed == "True";
			}
		}

		#endregion properties

		#region OptionIdIndex

		/// <summary>
		/// The Index getters from here on return raw strings with no parsing or default, so callers
		/// get null when no merged level set the attribute.
		/// </summary>
		public string OptionIdIndex
		{
			get
			{
				return _optionIdIndex;
			}
		}

		#endregion properties

		#region OptionDescriptionIndex

		public string OptionDescriptionIndex
		{
			get
			{
				return _optionDescriptionIndex;
			}
		}

		#endregion properties

		#region OptionLongDescriptionIndex

		public string OptionLongDescriptionIndex
		{
			get
			{
				return _optionLongDescriptionIndex;
			}
		}

		#endregion properties

		#region OptionImageIndex

		public string OptionImageIndex
		{
			get
			{
				return _optionImageIndex;
			}
		}

		#endregion properties

		#region OptionPriceIndex

		public string OptionPriceIndex
		{
			get
			{
				return _optionPriceIndex;
			}
		}

		#endregion properties

		#region ChildConfigControlsIndex

		public string ChildConfigControlsIndex
		{
			get
			{
				return _childConfigControlsIndex;
			}
		}

		#endregion properties

		#region OptionInfoLinkIndex

		public string OptionInfoLinkIndex
		{
			get
			{
				return _optionInfoLinkIndex;
			}
		}

		#endregion properties

		#region CloneOptionLinkIndex

		public string CloneOptionLinkIndex
		{
			get
			{
				return _cloneOptionLinkIndex;
			}
		}

		#endregion properties

		#region NewOptionLinkIndex

		public string NewOptionLinkIndex
		{
			get
			{
				return _newOptionLinkIndex;
			}
		}

		#endregion properties

		#region ObjectLinkIndex

		public string ObjectLinkIndex
		{
			get
			{
				return _objectLinkIndex;
			}
		}

		#endregion properties

		#region GridSizeMode

		/// <summary>
		/// Returns the raw mode string. GetGridStyle is where it is interpreted.
		/// </summary>
		public string GridSizeMode
		{
			get
			{
				return _gridSizeMode;
			}
		}

		#endregion Properties


		/// <summary>
		/// HeaderText is resolved through locData and HTML-encoded by GetDispText. Callers can
		/// check HasHeaderText first.
		/// </summary>
		public string GetHeaderText(LocalizableTokenStringData locData)
		{
			return GetDispText(_headerText, locData);
		}

		/// <summary>
		/// Example: CustomCssClass "wide" gives "xCatGrid wide", and an unset or empty value gives
		/// "xCatGrid". The class text is appended unchanged.
		/// </summary>
		public string GetClasses()
		{
			if (!HasCustomCssClass)
			{
				return @"xCatGrid";
			}
			return @"xCatGrid " + _customCssClass;
		}

		public Renlerio.MPC.Common.UI.Components.FluentHtmlStyleAttribute GetGridStyle()
		{
			// convert FluentHtmlStyleAttribute instead of complete html string
			Renlerio.MPC.Common.UI.Components.FluentHtmlStyleAttribute attribute = new Renlerio.MPC.Common.UI.Components.FluentHtmlStyleAttribute();
			// Example: GridWidth "600px" with GridMinWidth "400px" gives width 600px and min-width
			// 400px with no table-layout, whatever GridSizeMode says.
			if (_gridWidth != null)
			{
				attribute += ("width", _gridWidth);
			}
			else
			{
				// An explicit GridWidth takes precedence over the size mode. Unset and unknown
				// modes fill 100%. "Minimize" uses width 0 with auto layout so the table shrinks
				// to its content.
				switch (_gridSizeMode)
				{
					case "Auto":
						attribute += ("table-layout", "auto");
						break;
					case "Minimize":
						attribute += ("table-layout", "auto");
						attribute += ("width", "0");
						break;
					case "Inherit":
					case "Fill":
					default:
						attribute += ("width", "100%");
						break;
				}
			}
			// min-width is added whatever the size mode or GridWidth.
			if (_gridMinWidth != null)
			{
				attribute += ("min-width", _gridMinWidth);
			}
			return attribute;
		}

		/// <summary>
		/// Returns an empty style when RowHeight is unset. HasRowStyle tests the same field.
		/// </summary>
		public Renlerio.MPC.Common.UI.Components.FluentHtmlStyleAttribute GetRowStyle()
		{
			Renlerio.MPC.Common.UI.Components.FluentHtmlStyleAttribute result = new Renlerio.MPC.Common.UI.Components.FluentHtmlStyleAttribute();
			if (_rowHeight != null)
			{
				result += ("height", _rowHeight);
			}
			return result;
		}

		/// <summary>
		/// Shared by GetTableHeaderStyle and GetColumnHeaderStyle. Each call builds a new
		/// attribute, so the column header can add widths without touching the table header result.
		/// </summary>
		private Renlerio.MPC.Common.UI.Components.FluentHtmlStyleAttribute getHeaderStyle()
		{
			Renlerio.MPC.Common.UI.Components.FluentHtmlStyleAttribute attribute = new Renlerio.MPC.Common.UI.Components.FluentHtmlStyleAttribute();

			if (!string.IsNullOrEmpty(_headerBackColor)
				&& _headerBackColor != "Default")
			{
				// background-image is cleared too, so that the colour is not hidden beneath a
				// themed header image.
				attribute += ("background-color", _headerBackColor);

				// overrides any image
				attribute += ("background-image", "none");
			}
			if (_headerAllowWrap == "False")
			{
				attribute += ("white-space", "nowrap");
			}
			if (!string.IsNullOrEmpty(_headerForeColor)
				&& _headerForeColor != "Default")
			{
				attribute += ("color", _headerForeColor);
			}
			if (_headerAlignment != null)
			{
				attribute += ("text-align", _headerAlignment);
			}
			if (_headerBold != null)
			{
				attribute += ("font-weight", "bold");
			}
			// "UseStyleFont" emits no font-family. Any other font name goes through GetCssFont.
			if (_headerFont != null
				&& _headerFont != "UseStyleFont")
			{
				attribute += ("font-family", GetCssFont(_headerFont));
			}
			return attribute;
		}

		/// <summary>
		/// Returns the shared header style unchanged. HasTableHeaderStyle also counts HeaderText,
		/// which this style does not use.
		/// </summary>
		public Renlerio.MPC.Common.UI.Components.FluentHtmlStyleAttribute GetTableHeaderStyle()
		{
			return this.getHeaderStyle();
		}

		/// <summary>
		/// Adds the column widths to the header cell only off IE, using the same Width and MinWidth
		/// rule as the ordinary branch of GetColumnStyle. The link and child-config default widths
		/// are not repeated here.
		/// </summary>
		public Renlerio.MPC.Common.UI.Components.FluentHtmlStyleAttribute GetColumnHeaderStyle(BrowserType browser)
		{
			Renlerio.MPC.Common.UI.Components.FluentHtmlStyleAttribute result = this.getHeaderStyle();
			if ((browser & BrowserType.IE) == 0)
			{
				if (_width != null
					|| _minWidth != null)
				{
					if (_width != null)
					{
						result += ("width", _width);
					}
					result += ("min-width", _minWidth ?? _width);
				}
			}
			return result;
		}

		/// <summary>
		/// Uses the same colour, alignment, bold and font rules as the column header, but reads the
		/// SubCatHeader fields and has no wrap handling.
		/// </summary>
		public Renlerio.MPC.Common.UI.Components.FluentHtmlStyleAttribute GetSubCategoryHeaderStyle()
		{
			Renlerio.MPC.Common.UI.Components.FluentHtmlStyleAttribute attribute = new Renlerio.MPC.Common.UI.Components.FluentHtmlStyleAttribute();

			if (!string.IsNullOrEmpty(_subCatHeaderBackColor)
				&& _subCatHeaderBackColor != "Default")
			{
				attribute += ("background-color", _subCatHeaderBackColor);

				// overrides any image
				attribute += ("background-image", "none");
			}
			if (!string.IsNullOrEmpty(_subCatHeaderForeColor)
				&& _subCatHeaderForeColor != "Default")
			{
				attribute += ("color", _subCatHeaderForeColor);
			}
			if (_subCatHeaderAlignment != null)
			{
				attribute += ("text-align", _subCatHeaderAlignment);
			}
			// Presence alone means bold, whatever the value.
			if (_subCatHeaderBold != null)
			{
				attribute += ("font-weight", "bold");
			}
			if (_subCatHeaderFont != null
				&& _subCatHeaderFont != "UseStyleFont")
			{
				attribute += ("font-family", GetCssFont(_subCatHeaderFont));
			}

			return attribute;
		}

		/// <summary>
		/// Horizontal cell style. Background colour and borders are not emitted here;
		/// GetColumnStyle adds them to the column instead.
		/// </summary>
		public Renlerio.MPC.Common.UI.Components.FluentHtmlStyleAttribute GetCellStyle(ControlType controlType, bool supportsSelection = true)
		{
			Renlerio.MPC.Common.UI.Components.FluentHtmlStyleAttribute result = new Renlerio.MPC.Common.UI.Components.FluentHtmlStyleAttribute();
			if (controlType == ControlType.TextBox)
			{
				return result;
			}

			if (_alignment != null)
			{
				result += ("text-align", _alignment);
			}
			if (_verticalAlignment != null)
			{
				result += ("vertical-align", _verticalAlignment);
			}
			// Only "True" switches wrapping back on with white-space normal. Other values add
			// nothing.
			if ("True" == _wordWrap)
			{
				result += ("white-space", "normal");
			}
			if (_font != null
				&& _font != "UseStyleFont")
			{
				result += ("font-family", GetCssFont(_font));
			}
			if (!string.IsNullOrEmpty(_foreColor)
				&& _foreColor != "Default")
			{
				result += ("color", _foreColor);
			}
			if (_bold != null)
			{
				result += ("font-weight", (_bold == "False" ? "normal" : "bold"));
			}
			if (_case != null)
			{
				result += ("text-transform", _case);
			}
			if (_padding1 != null)
			{
				result += ("padding-left", _padding1);
			}
			if (_padding2 != null)
			{
				result += ("padding-right", _padding2);
			}
			// Because && binds tighter than ||, Cursor="Pointer" gives a pointer even when
			// supportsSelection is false.
			var cursor = supportsSelection && !string.IsNullOrEmpty(_doesSelect) && _doesSelect != "False" || "Pointer" == _cursor ? "pointer" : null;
			// Example: DoesSelect and Cursor both unset give no cursor. DoesSelect "True" with
			// supportsSelection true gives a pointer.
			if (cursor != null)
			{
				result += ("cursor", cursor);
			}

			return result;
		}

		/// <summary>
		/// The vertical counterpart of GetCellStyle. It returns a string and also carries
		/// background colour and borders, with padding and borders mapped to top and bottom.
		/// </summary>
		public string GetVertCellStyle(ControlType controlType, bool supportsSelection = true)
		{
			System.Text.StringBuilder sbResult = new System.Text.StringBuilder();
			if (controlType == ControlType.TextBox)
			{
				// Text boxes get an empty string, matching the false from HasVertCellStyle.
				return string.Empty;
			}

			if (_alignment != null)
			{
				AddStyle(sbResult, "text-align", _alignment);
			}
			if (_verticalAlignment != null)
			{
				AddStyle(sbResult, "vertical-align", _verticalAlignment);
			}

			if ("True" == _wordWrap)
			{
				AddStyle(sbResult, "white-space", "normal");
			}

			if (_font != null
				&& _font != "UseStyleFont")
			{
				AddStyle(sbResult, "font-family", GetCssFont(_font));
			}
			if (!string.IsNullOrEmpty(_foreColor)
				&& _foreColor != "Default")
			{
				AddStyle(sbResult, "color", _foreColor);
			}
			if (!string.IsNullOrEmpty(_backColor)
				&& _backColor != "Default")
			{
				AddStyle(sbResult, "background-color", _backColor);
			}
			if (_bold != null)
			{
				AddStyle(sbResult, "font-weight", _bold == "False" ? "normal" : "bold");
			}
			if (_case != null)
			{
				AddStyle(sbResult, "text-transform", _case);
			}
			// In vertical layout, Padding1 and Padding2 and the borders map to top and bottom
			// instead of left and right.
			if (_padding1 != null)
			{
				AddStyle(sbResult, "padding-top", _padding1);
			}
			if (_padding2 != null)
			{
				AddStyle(sbResult, "padding-bottom", _padding2);
			}
			if (_showBorder1 != null)
			{
				AddStyle(sbResult, "border-top-style", "solid");
			}
			if (_showBorder2 != null)
			{
				AddStyle(sbResult, "border-bottom-style", "solid");
			}
			
			// Uses the same cursor rule as GetCellStyle, including the precedence of && over ||.
			var cursor = supportsSelection && !string.IsNullOrEmpty(_doesSelect) && _doesSelect != "False" || "Pointer" == _cursor ? "pointer" : null;
			if (cursor != null)
			{
				AddStyle(sbResult, "cursor", cursor);
			}

			return sbResult.ToString();
		}

		/// <summary>
		/// Returns an empty string unless IsBanded is true, regardless of every other setting.
		/// </summary>
		public string GetBandedVertCellStyle()
		{
			if (!IsBanded)
			{
				return string.Empty;
			}
			System.Text.StringBuilder sbResult = new System.Text.StringBuilder();
			// Banded rows make the cell transparent so the row banding shows through the cell
			// background.
			AddStyle(sbResult, "background-color", "transparent");

			return sbResult.ToString();
		}

		/// <summary>
		/// Example: propId "$ObjectLink" returns false even with DoesSelect "True". An ordinary
		/// column with DoesSelect unset returns true.
		/// </summary>
		public bool DoesSelect(string propId)
		{
			// Built-in link and control columns never select the option. Other columns select
			// unless DoesSelect is "False".
			if ("$OptionInfoLink" == propId
				|| "$CloneOptionLink" == propId
				|| "$NewOptionLink" == propId
				|| "$ChildConfigControls" == propId
				|| "$ObjectLink" == propId)
			{
				return false;
			}
			return _doesSelect != "False";
		}

		/// <summary>
		/// locData must be non-null, because Resolve is called on it directly.
		/// </summary>
		private static string GetDispText(string text, LocalizableTokenStringData locData)
		{	
			// The resolved text is HTML-encoded for output. This requires a current HttpContext,
			// so it fails outside a request.
			string dispText = locData.Resolve(text);
			return System.Web.HttpContext.Current.Server.HtmlEncode(dispText);
		}
	}
}
