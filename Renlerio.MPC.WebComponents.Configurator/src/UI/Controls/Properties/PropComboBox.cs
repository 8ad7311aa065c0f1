using Renlerio.Common.Utility;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common.Controls;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.UI;
using Renlerio.MPC.Common.Web;
using System.Collections.Generic;
using System.Web;

namespace Renlerio.MPC.WebComponents.Configurator.UI.Controls.Properties
{
	/// <summary>
	/// Describes a combo box input for a parameter.
	/// </summary>
	sealed class PropComboBox : PropertyBase
	{
		private readonly ClientListDefn _listDefn;

		// ---------------------------------------------------------------------
		// IMPLEMENTATION
		// ---------------------------------------------------------------------
		
		#region Element Info

		internal PropComboBox(UIListPropDefn propDefn)
			: base(propDefn)
		{
			_listDefn = propDefn.ListDefn;
		}

		internal override ControlType ControlType { get { return ControlType.ComboBox; } }

		#endregion

		#region Rendering

		// Render a control to display the current value of the property.
		internal override void RenderControl(JavascriptStringWriter writer, string forOptionClientId,
			PropertyStyleBase style, List<StringPair> customAttributes, bool insideMergedCell,
			PropertyGridValue value, bool forPreview = false, PropGridType gridLayout = PropGridType.Flow,
			PropertyRenderContext renderContext = null)
		{
			bool inGridLayout = gridLayout != PropGridType.Flow;
			// A hidden value renders as if there were no value, so no cboValue or overridden flag
			// is written; a null Value inside a visible value becomes an empty string, which also
			// skips them.
			string val = value == null ? null : (value.IsHidden ? null : (value.Value ?? string.Empty).ToString());
			FlowLayoutPropertyStyle propStyle = style as FlowLayoutPropertyStyle;

			var comboBoxDropDown = style.ComboBoxDropDown;
			// The combo id joins the property client id with the option client id, or with ":$:"
			// when none is given, so the same property under different options gets distinct ids.
			string sComboId = "PC" + PropDefn.ClientId + (forOptionClientId ?? ":$:");
			string sWidth = style.GetControlWidth();

			// Render any input helpers
			InputHelperValueBase[] inputHelpers;
			// Helpers open their wrapper before the combo div and are closed after it by
			// EndRenderInputHelpers, so both calls must stay in this order around the control.
			if (TryGetInputHelpers(style, out inputHelpers))
				renderListHelpers(writer, style, inputHelpers);

			// Compose open tag for main control
			writer.Write("<div");
			writer.WriteSingleQuotedValuePair(" id", "cbo" + sComboId);
			writer.WriteSingleQuotedValuePair(" comboId", sComboId);
			if (PropDefn.Overridable)
			{
				writer.Write(" overridable=1");
				if (!PropDefn.Property.IsUserRevertAllowed)
					writer.Write(" norevert=1");
			}
			if (!string.IsNullOrEmpty(val))
			{
				writer.WriteSingleQuotedValuePair(" cboValue", HttpUtility.HtmlEncode(val));
				// Only reached when val is non-empty, which implies value is non-null.
				if (value.IsOverridden)
					writer.Write(" overridden=1");
			}

			// Copy possible list, headers, and metadata to control as attributes
			renderListAttributes(writer, value, comboBoxDropDown, val, inGridLayout, sWidth);

			// HTML helper control may specify alignment and color
			if (propStyle != null && !string.IsNullOrEmpty(propStyle.ForeColor))
				writer.WriteSingleQuotedValuePair(" cboForeColor", propStyle.ForeColor);
			if (propStyle != null && propStyle.GetSetting("CellAlignment").AreEqual("Right"))
				writer.WriteSingleQuotedValuePair(" cboRightJustify", "true");
			string strAlign = propStyle != null ? propStyle.GetSetting("Alignment") : (style as GridLayoutPropertyStyle)?.GetSetting("Alignment");
			if (!string.IsNullOrEmpty(strAlign))
				writer.WriteSingleQuotedValuePair(" cboAlignment", strAlign);

			// Mark required option as flagged
			if (IsRequired)
				writer.WriteSingleQuotedValuePair(" cboValueReq", "true");
			else
				writer.WriteSingleQuotedValuePair(" cboValueReq", "false");

			// The blank-entry label always comes from the language cache, whatever the allow-blank
			// settings are.
			writer.WriteSingleQuotedValuePair(" cboBlankValue", StringCache.GetStrings()["CTL_CBO_NOSEL"]);

			if (PromptOnChange)
				writer.WriteSingleQuotedValuePair(" cboChangeConfirmPrompt", ":CTL_CHANGEPROMPT");

			// Stays null unless the form-level "allowBlank" setting parses as a boolean; null and
			// false both keep user blanks off below.
			bool? allowBlank = null;

			// Copy off formula settings if any (and do so first...)
			if (PropDefn.Property.DisplaySettings?.ListSettings != null)
			{
				// Property display settings take precedence; when present, the form-level
				// "displayMode" is ignored here and in prepareList.
				writer.WriteSingleQuotedValuePair(" cboDisplayMode", PropDefn.Property.DisplaySettings.ListSettings.DisplayMode.ToString());
			}
			else
			{
				// Copy off form-level props, if any
				var pair = comboBoxDropDown?["displayMode"];
				if (pair != null)
					writer.WriteSingleQuotedValuePair(" cboDisplayMode", pair.First);
			}

			if (comboBoxDropDown != null)
			{
				var pair = comboBoxDropDown["width"];
				if (pair != null)
				{
					if (!string.IsNullOrEmpty(pair.First))
						writer.WriteSingleQuotedValuePair(" cboKeyColWidth", pair.First);
					if (!string.IsNullOrEmpty(pair.Second))
						writer.WriteSingleQuotedValuePair(" cboDropDownWidth", pair.Second);
				}

				pair = comboBoxDropDown["backColor"];
				if (pair != null)
				{
					if (!string.IsNullOrEmpty(pair.First))
						writer.WriteSingleQuotedValuePair(" cboKeyColColor", pair.First);
					if (!string.IsNullOrEmpty(pair.Second))
						writer.WriteSingleQuotedValuePair(" cboDetailColColor", pair.Second);
				}

				pair = comboBoxDropDown["displayDetails"];
				// Written only for a parsed true; a missing, false or unparsable value leaves the
				// attribute off.
				if (pair != null && bool.TryParse(pair.First, out var showDetails) && showDetails)
					writer.WriteSingleQuotedValuePair(" cboDisplayColumn", "2");

				pair = comboBoxDropDown["allowBlank"];
				if (pair != null && bool.TryParse(pair.First, out var boolAB))
					allowBlank = boolAB;

				pair = comboBoxDropDown["showHeaders"];
				if (pair != null)
					writer.WriteSingleQuotedValuePair(" cboShowHeaders", pair.First);

				pair = comboBoxDropDown["autoMatchBehavior"];
				if (pair != null)
					writer.WriteSingleQuotedValuePair(" cboAutoMatchBehavior", pair.First);

				pair = comboBoxDropDown["promotedColumn"];
				if (pair != null)
					writer.WriteSingleQuotedValuePair(" cboPromotedColumn", pair.First);

				pair = comboBoxDropDown["promotedInDisplay"];
				// The attribute carries the original text, which is known to parse as true.
				if (pair != null && bool.TryParse(pair.First, out var result) && result)
					writer.WriteSingleQuotedValuePair(" cboPromotedInDisplay", pair.First);

				pair = comboBoxDropDown["maxRowHeight"];
				if (pair != null)
					writer.WriteSingleQuotedValuePair(" cboMaxRowHeight", pair.First);

				pair = comboBoxDropDown["uniformRowHeight"];
				if (pair != null && bool.TryParse(pair.First, out result) && result)
					writer.WriteSingleQuotedValuePair(" cboUniformRowHeight", pair.First);
			}

			// User blanks need allowBlank true plus either a list that allows blanks or a nullable
			// property; && binds tighter than ||, so allowBlank must be true in both branches.
			if (((UIListPropDefn)PropDefn).AllowBlanks && allowBlank == true || allowBlank == true && PropDefn.Nullability == PropertyNullability.BlankIsNull)
				writer.WriteSingleQuotedValuePair(" cboAllowUserBlank", "true");

			// Compared as the exact string "False"; any other casing leaves the value shown.
			if (style.ShowComboBoxValue == "False")
				writer.WriteSingleQuotedValuePair(" cboShowValue", "false");

			// Aand cap off with 'custom attributes', if any.
			if (customAttributes != null)
				foreach (StringPair attr in customAttributes)
					writer.WriteSingleQuotedValuePair(" " + attr.First, attr.Second);

			if (value != null && value.IsReadOnly)
				writer.WriteSingleQuotedValuePair(" cboLocked", "true");

			// Close tag...
			writer.Write(">");

			// A custom "pv" attribute supplies text rendered inside the div through the property's
			// format, after the tag has been closed.
			StringPair postValue = customAttributes?.Find(ca => ca.First.Equals("pv"));
			if (postValue != null)
				writer.Write(PropDefn.Property.ApplyFormat(postValue.Second));

			// Close main combo control
			writer.Write("</div>");

			// Render any input helpers
			if (inputHelpers != null)
				EndRenderInputHelpers(writer, inputHelpers);
		}

		/// <summary>
		/// Writes the list, headers and metadata attributes; per-value custom attributes override
		/// the property definition's defaults.
		/// </summary>
		private void renderListAttributes(JavascriptStringWriter writer, PropertyGridValue value, TwoColumnProp props, string val, bool inGridLayout, string width)
		{
			// Start with defaults from property definition, might be ovewritten from value
			string list = _listDefn.List;
			string headers = _listDefn.Headers;
			string metadata = _listDefn.Metadata;

			// See if we've got more specific values
			if (value != null)
			{
				// Could still return null - but not empty unless that was explicit 
				list = ((string)value.CustomAttribute("list")) ?? list;
				// A null custom attribute falls back to the default, but an explicit empty string
				// wins and suppresses the attribute below.
				headers = ((string)value.CustomAttribute("headers")) ?? headers;
				metadata = ((string)value.CustomAttribute("metadata")) ?? metadata;
			}

			// Peform any possible post-processing on list (false returns null)
			if (!string.IsNullOrEmpty(list))
				list = prepareList(props, list, val);

			// Render our attributes. 
			if (inGridLayout)
			{
				// Grid layout uses the raw writer on HTML-encoded text and never writes a width;
				// flow layout also adds cboWidth.
				if (!string.IsNullOrEmpty(list))
					writer.WriteSingleQuotedValuePairRaw(" cboList", HttpUtility.HtmlEncode(list));

				if (!string.IsNullOrEmpty(headers))
					writer.WriteSingleQuotedValuePairRaw(" cboHeaders", HttpUtility.HtmlEncode(headers));

				if (!string.IsNullOrEmpty(metadata))
					writer.WriteSingleQuotedValuePairRaw(" cboMetadata", HttpUtility.HtmlEncode(metadata));
			}
			else
			{
				if (!string.IsNullOrEmpty(list))
					writer.WriteSingleQuotedValuePair(" cboList", HttpUtility.HtmlEncode(list));

				if (!string.IsNullOrEmpty(headers))
					writer.WriteSingleQuotedValuePair(" cboHeaders", HttpUtility.HtmlEncode(headers));

				if (!string.IsNullOrEmpty(metadata))
					writer.WriteSingleQuotedValuePair(" cboMetadata", HttpUtility.HtmlEncode(metadata));

				if (!string.IsNullOrEmpty(width))
					writer.WriteSingleQuotedValuePair(" cboWidth", width);
			}
		}

		// Currently the "Picker" display mode still passes whole list - and it will for the time being.
		// When that changes, this needs to go away. ("false" returned indicates a particular selected value, n/a)
		private string prepareList(TwoColumnProp props, string list, string val)
		{
			// Picker mode trims an old-style list down to the currently selected entry only; any
			// other mode returns the list unchanged.
			bool pickerMode = false;

			// Do we have a formula in the base state to evaluate?
			if (PropDefn.Property.DisplaySettings?.ListSettings != null)
			{
				pickerMode = PropDefn.Property.DisplaySettings.ListSettings.DisplayMode == PropertyListDisplayMode.Picker;
			}
			else if (props != null)
			{
				var pair = props["displayMode"];
				if (pair != null)
				{
					pickerMode = string.Equals(pair.First, "Picker");
				}
			}

			// Only want to do this for old school lists
			if (pickerMode && !list.StartsWith("expList"))
			{
				string singleEntry = null;

				// Yeah, this is a bit janky, but works so far. Only want the piece of the list that is selected,
				// so we're going to find it.
				if (!string.IsNullOrEmpty(val))
				{
					// Finds the selected value as the first element of an entry, e.g. val "B"
					// matches ["B", ...] case-insensitively.
					int pos = list.IndexOf("[\"" + val + "\"", System.StringComparison.InvariantCultureIgnoreCase);
					int entryStart = -1;
					int entryEnd = -1;
					if (pos > -1)
					{
						// Walks back from the match to the entry's opening bracket and forward to
						// its closing one, so a bracket inside the text would cut the entry short.
						entryStart = list.LastIndexOf('[', pos, pos);
						entryEnd = list.IndexOf(']', pos);
					}
					if (pos > -1 && entryStart > -1 && entryEnd > -1)
						singleEntry = "[" + list.Substring(entryStart, (entryEnd - entryStart) + 1) + "]";
				}
				// With no value or no match, a picker-mode list becomes null and no cboList
				// attribute is written.
				list = !string.IsNullOrEmpty(singleEntry) ? singleEntry : null;
			}
			return list;
		}

		private void renderListHelpers(JavascriptStringWriter writer, PropertyStyleBase style,
			InputHelperValueBase[] inputHelpers)
		{
			// Open placeholder div for helpers
			writer.Write("<div class='xHelper'");

			// If there's only one helper, write out attributes to div, browser handles them natively
			if (inputHelpers.Length > 1)
			{
				// Assume multiple helpers are split buttons, and write attribute to signal JS to 'menufy'
				writer.Write(" helper='menu'");
			}
			else
			{
				// Callers pass a non-empty array, so index 0 always exists here.
				InputHelperValueBase hlp = inputHelpers[0];
				var pairs = hlp.GetHtmlAttributes();
				foreach (var attr in pairs)
				{
					writer.Write(" ");
					writer.Write(attr.First);
					writer.Write("='");
					// Attribute values are written as given, without encoding.
					writer.Write(attr.Second);
					writer.Write("'");
				}
			}

			// Set max-width on control if not default
			string strWidth = style.GetControlWidth();
			if (!string.IsNullOrWhiteSpace(strWidth))
				writer.Write(" helperfixedwidth style='width:" + strWidth + ";'");

			// Close tag
			writer.Write(">");
		}

		#endregion
	}
}
