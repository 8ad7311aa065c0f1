using System;

namespace Renlerio.MPC.WebComponents.Configurator.UI.Controls
{
	/// <summary>
	/// Items of the layout designer's appearance menus, stored by name in the layout XML.
	/// </summary>
	public enum AppearanceMenuItem
	{
		/// <summary>
		/// Specifies that no explicit value is set, so no style is written for it.
		/// </summary>
		Default
	}

	/// <summary>
	/// Determines how label text should be cased.
	/// </summary>
	public enum CharacterCasing
	{
		/// <summary>
		/// Indicates that no change in the text casing should be made.
		/// </summary>
		Normal,
		/// <summary>
		/// Indicates that the label text should be all UPPERCASE.
		/// </summary>
		Upper,
		/// <summary>
		/// Indicates that the label text should be all lowercase.
		/// </summary>
		Lower
	}

	/// <summary>
	/// Lists the kinds of input control a configurator field can render as; None marks a field with
	/// no control of its own.
	/// </summary>
	internal enum ControlType
	{
		None,
		Label,
		TextBox,
		ComboBox,
		Boolean,
		DateTime,
		Slider
	}

	/// <summary>
	/// Names the per-control display settings that can be overridden; the members are not flags, so
	/// each value stands for one setting.
	/// </summary>
	internal enum ControlSetting
	{
		Alignment,
		Bold,
		Case,
		Color,
		Font,
		Width
	}

	/// <summary>
	/// Determines how the cursor icon should be displayed for objects with hyperlinks.
	/// </summary>
	/// <remarks>Objects with hyperlinks include labels and pictures.</remarks>
	public enum CursorStyle
	{
		/// <summary>
		/// Automatically displays the correct cursor for a hyperlink object by forcing the inheritance of a style property.
		/// </summary>
		Auto,
		/// <summary>
		/// Displays the hand icon to indicate a hyperlink.
		/// </summary>
		Pointer,
		/// <summary>
		/// Forces the use of the arrow cursor.
		/// </summary>
		Default
	}

	/// <summary>
	/// Selects which parts of a date and time value a DateTime control shows and accepts.
	/// </summary>
	internal enum DateTimeMode
	{
		DateTime,
		DateOnly,
		TimeOnly
	}

	/// <summary>
	/// Determines how Option Category controls should layout their halves.
	/// </summary>
	public enum DisplayLayoutType
	{
		/// <summary>
		/// Renders both the Options and Properties as contiguous blocks.
		/// </summary>
		Flow,
		/// <summary>
		/// Renders both the Options and Properties at inside a grid which may specify column widths.
		/// </summary>
		Grid,
		/// <summary>
		/// Renders the Options in columns, flowing in the section's display orientation.
		/// </summary>
		Column,
	}

	/// <summary>
	/// Distinguishes a copy made as-is from one opened for editing before it is kept.
	/// </summary>
	public enum DuplicationMode
	{
		DirectCopy,
		EditCopy
	}

	/// <summary>
	/// Font weights a layout may give a label or tab; the names, lower-cased, are written as CSS.
	/// </summary>
	public enum FontDisplayStyle
	{
		Normal,
		Bold
	}

	/// <summary>
	/// Determines where the border should be located inside a grid and how it should be configured.
	/// </summary>
	public enum GridBorderStyle
	{
		/// <summary>
		/// Specifies that the grid should use a default border, which is a 1px solid #EEEEEE.
		/// </summary>
		Default,
		/// <summary>
		/// Specifies that the header should be rendered as text placed into the left-most cell of the grid.
		/// </summary>
		GroupBox
	}

	/// <summary>
	/// Determines how options should be displayed and when headings should be shown.
	/// </summary>
	[Flags()]
	public enum GroupHeadingDisplayStyle
	{
		/// <summary>
		/// Specifies that headings are never displayed.
		/// </summary>
		Never = 0,
		/// <summary>
		/// Specifies that the GroupHeadingDisplayStyle.MultShowHeadings,
		/// GroupHeadingDisplayStyle.MultShowUncategorized and
		/// the GroupHeadingDisplayStyle.SingShowHeading flags be set.
		/// </summary>
		Default = MultShowHeadings | MultShowUncategorized | SingShowHeading,
		/// <summary>
		/// Specifies that headings are only displayed when there is more than one.
		/// </summary>
		MultShowHeadings = 1,
		/// <summary>
		/// Specifies that an 'Uncategorized' placeholder heading is only displayed when
		/// there is more than one heading to display (one or more real headings).
		/// </summary>
		MultShowUncategorized = 2,
		/// <summary>
		/// Specifies that a heading is displayed when there is one heading to display.
		/// </summary>
		SingShowHeading = 4,
		/// <summary>
		/// Specifies that an 'Uncategorized' placeholder is displayed when there is one heading to display.
		/// </summary>
		SingShowUncategorized = 8,
		/// <summary>
		/// Specifies that group headings are hidden; the same value as Never.
		/// </summary>
		Hide = Never,
		/// <summary>
		/// The same value as Never.
		/// </summary>
		None = Never
	}

	/// <summary>
	/// Bit flags so several known properties can be combined; None is zero, and each new member
	/// needs a fresh power of two.
	/// </summary>
	[Flags()]
	internal enum KnownControlProperty
	{
		None = 0,
		Width = 1
	}

	/// <summary>
	/// Determines how display styles should be applied at the control-level.
	/// </summary>
	public enum LabelEmphasis
	{
		/// <summary>
		/// Applies styles based on emphasis rules inherited from the parent section, model, series, or category.
		/// </summary>
		Default,
		/// <summary>
		/// Forces the bold font style on for any emphasized label (items which have subtle).
		/// </summary>
		ForceOn,
		/// <summary>
		/// Forces the bold font style off for any emphasized label.
		/// </summary>
		ForceOff
	}

	/// <summary>
	/// Top is never declared, so Above is set explicitly to 3 and Below follows as 4; the value 2
	/// is left unused. Any code that stores or compares these as numbers depends on that gap, so
	/// reordering or filling it changes their meaning.
	/// </summary>
	internal enum LabelPositionLocation
	{
		Left,
		Right,
		Above = 3,
		Below,
		/// <summary>
		/// Label and value share one cell spanning both columns.
		/// </summary>
		Merged
	}

	/// <summary>
	/// Determines what action occurs when a link is clicked.
	/// </summary>
	public enum LinkType
	{
		/// <summary>
		/// Specifies that the link should open a URL in a new browser window or tab.
		/// </summary>
		NewWindow,
		/// <summary>
		/// Specifies that the link should open a URL in a modal display window.
		/// </summary>
		ModalPopup,
		/// <summary>
		/// Specifies that the link should open a URL in a floating, transparent display window.
		/// </summary>
		OverlayPopup,
		/// <summary>
		/// Specifies that the link should execute a user-defined JavaScript function.
		/// </summary>
		JavaScript,
		/// <summary>
		/// Specifies that the link should add a specific option to the configuration.
		/// </summary>
		AddOption,
		/// <summary>
		/// Specifies that the link should navigate to the matching category.
		/// </summary>
		OpenCategory,
		/// <summary>
		/// Specifies that the link should open the helper windowing displaying all options assigned to the matching helper group.
		/// </summary>
		OptionHelper,
		/// <summary>
		/// Specifies that the link should open the search windowing, apply the specified query, and optionally execute the search.
		/// </summary>
		OptionQuery
	}

	/// <summary>
	/// Determines how the display a model variant.
	/// </summary>
	public enum ModelVariantDisplayOrientation
	{
		/// <summary>
		/// Specifies that the model variant should be shown as a property.
		/// </summary>
		None,
		/// <summary>
		/// Specifies that the model variant should be shown as an option.
		/// </summary>
		Inline,
		/// <summary>
		/// Specifies that the model variants are listed vertically by the variants link instead of
		/// as options.
		/// </summary>
		Vertical
	}

	/// <summary>
	/// Determines how number values should be displayed to the user.
	/// </summary>
	public enum NumberFormat
	{
		/// <summary>
		/// Specifies that the number should be displayed as-is. No number formatting is applied.
		/// </summary>
		Default,
		/// <summary>
		/// Specifies that the number should be displayed as a formatted currency value.
		/// </summary>
		Currency,
		/// <summary>
		/// Specifies that the number should be displayed as a decimal-rounded value.
		/// </summary>
		Decimal,
		/// <summary>
		/// Specifies that the number should be displayed as a scientific number.
		/// </summary>
		Scientific,
		/// <summary>
		/// Specifies that the number should be displayed as a general number type.
		/// </summary>
		General,
		/// <summary>
		/// Specifies that the number should be displayed as a fixed value to three decimal-points.
		/// </summary>
		Fixed,
		/// <summary>
		/// Specifies that the number should be displayed as a hexadecimal value.
		/// </summary>
		Hexadecimal
	}

	/// <summary>
	/// Determines how related links should be rendered, horizontally or vertically.
	/// </summary>
	public enum ObjectLinkOrientation
	{
		/// <summary>
		/// Specifies that objects should be rendered horizontally.
		/// </summary>
		Horizontal,
		/// <summary>
		/// Specifies that objects should be rendered vertically.
		/// </summary>
		Vertical
	}

	/// <summary>
	/// Determines how configuration options should flow within the content layout rendering.
	/// </summary>
	public enum OptionDisplayOrientation
	{
		/// <summary>
		/// Renders all options across columns, flowing them downwards.
		/// </summary>
		AcrossThenDown,
		/// <summary>
		/// Renders all options flowing downwards, down each column.
		/// </summary>
		DownThenAcross,
		/// <summary>
		/// The preview grid's name for AcrossThenDown: consecutive properties fill a row across
		/// the columns, so column 0 of three holds the 1st, 4th and 7th.
		/// </summary>
		VerticalThenHorz = AcrossThenDown,
	}

	/// <summary>
	/// Determines where to target with display options.
	/// </summary>
	public enum OptionImageSourceType
	{
		/// <summary>
		/// Specifies that target option images.
		/// </summary>
		Option,
		/// <summary>
		/// Specifies that the target model images.
		/// </summary>
		Model,
		/// <summary>
		/// Specifies that the target series images.
		/// </summary>
		Series
	}

	/// <summary>
	/// Determines how the header should be positioned when the page is scrolled.
	/// </summary>
	[Flags()]
	public enum PageSectionFixedHeaders
	{
		/// <summary>
		/// No header part stays fixed. Default sums Header, Toolbar and ColumnHeader as 1 + 2 + 4 =
		/// 7; this equals a bitwise OR only because the three flags share no bits.
		/// </summary>
		Never = 0,
		/// <summary>
		/// Specifies that the section header/title-bar, section toolbar, and table column headings (if present) all become fixed.
		/// </summary>
		Default = Header + Toolbar + ColumnHeader,
		/// <summary>
		/// Specifies that the section header/title-bar should become fixed.
		/// </summary>
		Header = 1,
		/// <summary>
		/// Specifies that the section toolbar should become fixed.
		/// </summary>
		Toolbar = 2,
		/// <summary>
		/// Specifies that table column headings should become fixed.
		/// </summary>
		ColumnHeader = 4
	}

	/// <summary>
	/// Determines the visibility state of the section header (and title-bar).
	/// </summary>
	public enum PageSectionHeaderVisible
	{
		/// <summary>
		/// Specifies that headers are shown if necessary. The header may not be necessary if it was not requested and not emphasized.
		/// When DynamicCoreDocSettings.IgnoreEmphasis is false (the default value), sections flagged as Emphasized are always shown.
		/// </summary>
		True,
		/// <summary>
		/// Specified that headers should never be rendered.
		/// </summary>
		False,
		/// <summary>
		/// Specifies that headers should be rendered regardless of need or emphasis settings.
		/// </summary>
		Always
	}

	/// <summary>
	/// Chooses whether the property grid lays items out in flow, across a row or down a column.
	/// </summary>
	internal enum PropGridType
	{
		/// <summary>
		/// Flow matches the contiguous-block rendering described for DisplayLayoutType.Flow.
		/// </summary>
		Flow,
		Horizontal,
		Vertical
	}

	/// <summary>
	/// Limits which child list element a repeater may hold; Any places no restriction.
	/// </summary>
	internal enum RepeaterChildType
	{
		Any,
		OrderedList,
		UnorderedList
	}

	/// <summary>
	/// Determines how search results should match the criteria.
	/// </summary>
	/// <remarks>
	/// StartsWith produces faster results than Contains in most cases. Contains can 
	/// greatly help the user find the intended outcome, but produces more results which
	/// may not be required.
	/// </remarks>
	public enum SearchBoxMatchType
	{
		/// <summary>
		/// Specifies that results should contain the specified criteria.
		/// </summary>
		Contains,
		/// <summary>
		/// Specifies that results should match the start of the target field.
		/// </summary>
		StartsWith
	}

	/// <summary>
	/// Determines where the SearchBox markup should be placed, relative to the section header bar.
	/// </summary>
	public enum SearchBoxPlacement
	{
		/// <summary>
		/// Specifies that markup should not be rendered, this hides the SearchBox.
		/// </summary>
		None,
		/// <summary>
		/// Specifies that the SearchBox markup should be rendered above the header bar.
		/// </summary>
		Header,
		/// <summary>
		/// Specifies that the SearchBox markup should be rendered below the header bar using
		/// the HTML generated by PageSection.RenderToolbar.
		/// </summary>
		Toolbar
	}

	/// <summary>
	/// Determines which field should be highlighted with the option results.
	/// </summary>
	public enum SearchBoxPrimaryField
	{
		/// <summary>
		/// Specifies that the Option ID field is a primary field.
		/// </summary>
		OptionID,
		/// <summary>
		/// Specifies that the Descriptive Name field is a primary field.
		/// </summary>
		Description,
		/// <summary>
		/// Specifies that the Host Option ID field is a primary field.
		/// </summary>
		HostOptionID
	}

	/// <summary>
	/// Determines the order in which results are returned from search queries.
	/// </summary>
	public enum SearchBoxSortColumn
	{
		/// <summary>
		/// Shortcut for the target PrimarySearchField.
		/// </summary>
		PrimaryField,
		/// <summary>
		/// Sorts the results by the Option ID field.
		/// </summary>
		OptionID,
		/// <summary>
		/// Sorts the results by the Descriptive Name field.
		/// </summary>
		Description,
		/// <summary>
		/// Sorts the results by the Host OptionID field.
		/// </summary>
		HostOptionID,
		/// <summary>
		/// Sorts the results by sequence number.
		/// </summary>
		SeqNo
	}

	/// <summary>
	/// Records which halves of a section are locked. The members are not flags, so both halves at
	/// once must be stated as Full rather than as Options combined with Properties.
	/// </summary>
	public enum SectionLockedState
	{
		/// <summary>
		/// Nothing in the section is locked.
		/// </summary>
		None,
		Options,
		Properties,
		Full
	}

	/// <summary>
	/// Determines the protocol to prefix a URL with, if any.
	/// </summary>
	public enum UrlProtocol
	{
		/// <summary>
		/// Specifies that the HTTP protocol should be used.
		/// </summary>
		Http,
		/// <summary>
		/// Specifies that the MAILTO protocol should be used.
		/// </summary>
		MailTo,
		/// <summary>
		/// Specifies that the FTP protocol should be used.
		/// </summary>
		Ftp,
		/// <summary>
		/// Specifies that the FILE protocol should be used.
		/// </summary>
		File,
		/// <summary>
		/// Specifies that the GOPHER protocol should be used.
		/// </summary>
		Gopher,
		/// <summary>
		/// Specifies that the HTTPS protocol should be used.
		/// </summary>
		Https,
		/// <summary>
		/// Specifies that the NEWS protocol should be used.
		/// </summary>
		News,
		/// <summary>
		/// Specifies that the TELNET protocol should be used.
		/// </summary>
		Telnet,
		/// <summary>
		/// Specifies that the WAIS protocol should be used.
		/// </summary>
		Wais
	}

	/// <summary>
	/// Determines when an option is popped-out into the child configuration workspace.
	/// </summary>
	public enum WebPopupDisplayMode
	{
		/// <summary>
		/// Option is never popped-out.
		/// </summary>
		None,
		/// <summary>
		/// Popped-out display when the section appears as a toolbar.
		/// </summary>
		Toolbar,
		/// <summary>
		/// Popped-out display when the section appears as an option.
		/// </summary>
		Option,
		/// <summary>
		/// Popped-out display when the section appears as a header.
		/// </summary>
		Header
	}

	/// <summary>
	/// Determines where within the parent option the popped-out option should be placed.
	/// </summary>
	public enum WebPopupOptionPosition
	{
		/// <summary>
		/// Beginning and End place the popped-out option at one side of the parent option; Both
		/// places it at each side.
		/// </summary>
		Beginning,
		End,
		Both
	}
}
