/*
 * Reads list-picker settings, column attributes, sort order and filter lists from the XML
 * navigator that the base class loads. During construction it copies the explicitly configured
 * settings into a PickerConfigSettings. Each lookup first targets one list element. That element
 * is chosen by the first runtime category's id when a category exists, and otherwise by the list
 * id from the picker parameters. When the local result is empty, the lookup falls back to the
 * matching node under the global element. The base class's typed setting helpers call the
 * overridden GetSettingsValue, so every typed getter shares this selection and fallback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.Core.Utility.Xml;
using Renlerio.MPC.Common.Integration;
using Renlerio.Core.Utility;

namespace Renlerio.MPC.Common.Picker
{
	/// <summary>
	/// Handles XML configuration for Product or Option picker
	/// </summary>
	internal sealed class ListPickerConfigReader : PickerConfigReaderBase
	{
		/// <summary>
		/// Supplies the runtime categories and list id that decide which list element every query
		/// reads.
		/// </summary>
		private readonly ListPickerParameters _pickerParams;

		public ListPickerConfigReader(ListPickerParameters pickerParams, PickerConfigSettings settings) : base(PickerConfigUtil.KnownConfigFile_ListPicker.ToEnumerable())
		{
			// This must be assigned before updateSettingsFromConfig runs, because that call
			// reaches GetSettingsValue, which dereferences these parameters. Nav and LangId are
			// already set by the base constructor.
			_pickerParams = pickerParams;
			updateSettingsFromConfig(settings);
		}

		#region Public

		/// <summary>
		/// A setting counts as explicitly assigned whenever its text is non-empty, even if it does
		/// not parse. For example, "yes" yields false with explicitlyAssigned set to true.
		/// </summary>
		internal bool AllowDeselect(out bool explicitlyAssigned)
		{
			return GetSettingsValueBool("allowDeselect", false, out explicitlyAssigned);
		}

		internal bool AutoSaveOnSelect(out bool explicitlyAssigned)
		{
			return GetSettingsValueBool("autoSaveOnSelect", false, out explicitlyAssigned);
		}

		internal bool PreserveLineBreaks(out bool explicitlyAssigned)
		{
			return GetSettingsValueBool("preserveLineBreaks", false, out explicitlyAssigned);
		}

		internal string GetKeyColumnName()
		{
			return GetSettingsValue("keyColumnName");
		}

		internal override IEnumerable<PickerSort> GetSortSpec(Func<string, int> fnResolveColumnIndex)
		{
			// Because this is an iterator, the null check and all queries run only when the result
			// is enumerated, not when the method is called.
			if (Nav == null) yield break;
			var cat = _pickerParams.RuntimeCategories.FirstOrDefault();
			string xPath = cat != null ? $"//listPicker/list[@categoryId='{cat.Id}']/sortOrder/column" : $"//listPicker/list[@name='{_pickerParams.ListId}']/sortOrder/column";
			XPathNodeIterator sortFields = Nav.Select(xPath);
			// fall back to the global sort order
			if (sortFields.Count == 0)
				sortFields = Nav.Select("//listPicker/global/sortOrder/column");
			// The global sort order is used only when the list selects no column at all; it is
			// never merged with local columns.
			while (sortFields.MoveNext())
			{
				// dir defaults to "A". Only a value matching "D" sorts descending; any other value
				// sorts ascending.
				string dir = XmlCommon.GetAttributeValue(sortFields.Current, "dir", "A");
				string field = sortFields.Current.Value;
				int fieldIndex = fnResolveColumnIndex(field);
				// Columns the resolver cannot map to a non-negative index are skipped rather than
				// failing. For example, <column dir="D">Price</column> with Price resolving to 3
				// yields PickerSort(3, Descending).
				if (fieldIndex >= 0)
				{
					yield return new PickerSort(fieldIndex, dir.AreEqual("D") ? PickerSort.SortOrder.Descending : PickerSort.SortOrder.Ascending);
				}
			}
		}

		#endregion

		#region Indicate explicitness

		/// <summary>
		/// Returns "" when no name exists for the current LangId, either locally or globally. The
		/// base GetDisplayName overload then tries the displayName attribute before using the
		/// caller's default.
		/// </summary>
		protected override string GetDisplayName(string column)
		{
			string value = "";
			if (Nav == null)
				return value;
			var cat = _pickerParams.RuntimeCategories.FirstOrDefault();
			// >___ $[noMultiLang]
			string xpath = cat != null ? $"//listPicker/list[@categoryId='{cat.Id}']/columns/column[@name='{column}']/displayNames/displayName[@langId='{LangId}']/@value" : $"//listPicker/list[@name='{_pickerParams.ListId}']/columns/column[@name='{column}']/displayNames/displayName[@langId='{LangId}']/@value";
			// <___ $[noMultiLang]
			value = XmlCommon.GetNodeValue(Nav, xpath, "");
			// >_____ if no list is defined for product category - fall back to global picker config for display name
			if ("" == value)
				// >___ $[noMultiLang]
				value = XmlCommon.GetNodeValue(Nav, $"//listPicker/global/columns/column[@name='{column}']/displayNames/displayName[@langId='{LangId}']/@value", "");
				// <___ $[noMultiLang]
			return value;
		}

		protected override string GetAttributeValue(string column, string attributeName)
		{
			if (Nav == null)
				return "";
			var cat = _pickerParams.RuntimeCategories.FirstOrDefault();
			string xpath = cat != null ? $"//listPicker/list[@categoryId='{cat.Id}']/columns/column[@name='{column}']/@{attributeName}" : $"//listPicker/list[@name='{_pickerParams.ListId}']/columns/column[@name='{column}']/@{attributeName}";
			string value = XmlCommon.GetNodeValue(Nav, xpath, "");
			// >_____ if no list is defined for product category - fall back to global picker config
			if ("" == value)
				value = XmlCommon.GetNodeValue(Nav, $"//listPicker/global/columns/column[@name='{column}']/@{attributeName}", "");
			return value;
		}

		/// <summary>
		/// Only the element text is compared, so a local element that exists but has empty text
		/// also falls through to the global value.
		/// </summary>
		protected override string GetSettingsValue(string settingName)
		{
			if (Nav == null)
				return "";
			var cat = _pickerParams.RuntimeCategories.FirstOrDefault();
			string xpath = cat != null ? $"//listPicker/list[@categoryId='{cat.Id}']/settings/{settingName}" : $"//listPicker/list[@name='{_pickerParams.ListId}']/settings/{settingName}";
			string value = XmlCommon.GetNodeValue(Nav, xpath, "");
			// >_____ if no list is defined for product category - fall back to global picker config
			if ("" == value)
				value = XmlCommon.GetNodeValue(Nav, $"//listPicker/global/settings/{settingName}", "");
			return value;
		}

		/// <summary>
		/// Queries by the given category's id only, without the list-name alternative that the
		/// other lookups use. With no fields found locally or globally, it returns an empty array.
		/// Otherwise Description and SalesCode are appended after the configured fields, without
		/// removing duplicates. For example, Color, Size gives Color, Size, Description, SalesCode.
		/// </summary>
		internal string[] GetSelectedOptionFieldPrecedence(UserCategory cat)
		{
			List<string> result = null;
			if (Nav != null)
			{
				XPathNodeIterator fieldEnum = Nav.Select($"//listPicker/list[@categoryId='{cat.Id}']/selectedOptions/displayPrecedence/field");
				if (fieldEnum.Count == 0)
					fieldEnum = Nav.Select("//listPicker/global/selectedOptions/displayPrecedence/field");
				if (fieldEnum.Count > 0) {
					result = new List<string>(fieldEnum.Count);
					while (fieldEnum.MoveNext())
						result.Add(fieldEnum.Current.Value);
				}
				if (result != null) {
					result.Add("Description");
					result.Add("SalesCode");
				}
			}
			return result?.ToArray() ?? new string[0];
		}

		internal SelectionDisplayOrder GetSelectionDisplayOrder()
		{
			string displayOrder = null;
			if (Nav != null)
			{
				// Use picker-level catalog config; in some cases, fall back to global setting of no list is defined for product category
				var cat = _pickerParams.RuntimeCategories.FirstOrDefault();
				string xpath = cat != null ? $"//listPicker/list[@categoryId='{cat.Id}']/selectedOptions/@order" : $"//listPicker/list[@name='{_pickerParams.ListId}']/selectedOptions/@order";
				displayOrder = XmlCommon.GetNodeValue(Nav, xpath, "");
				if ("" == displayOrder)
					displayOrder = XmlCommon.GetNodeValue(Nav, "//listPicker/global/selectedOptions/@order", "");
			}
			// displayOrder stays null only when Nav is null. Otherwise the found text, possibly
			// "", is converted with Default passed as the fallback.
			return displayOrder != null ? displayOrder.ToEnumValue<SelectionDisplayOrder>(SelectionDisplayOrder.Default) : SelectionDisplayOrder.Default;
		}

		#endregion

		#region Filter Lists

		internal override Dictionary<string, string> GetFilterLists()
		{
			var cat = _pickerParams.RuntimeCategories.FirstOrDefault();
			// Global columns are loaded first and the selected list's columns second, so a local
			// filterList attribute replaces the global one for the same column name.
			return GetFilterListsImpl("//listPicker/global/columns/column", cat != null ? $"//listPicker/list[@categoryId='{cat.Id}']/columns/column" : $"//listPicker/list[@name='{_pickerParams.ListId}']/columns/column", "name");
		}

		#endregion

		#region Private Setters

		/// <summary>
		/// Does nothing unless the caller's settings allow override. Each value is written only
		/// when explicitly configured, so unconfigured settings keep what the caller already set.
		/// </summary>
		private void updateSettingsFromConfig(PickerConfigSettings settings)
		{
			if (!settings.AllowSettingsOverride)
				return;

			int setInt;
			bool setBool;
			setInt = GetRowsPerPage(out setBool);
			// The page size changes only for an explicit, positive value, which GetRowsPerPage has
			// already clamped into the rows-per-page range.
			if (setBool && setInt > 0)
				settings.PageSize = setInt;

			var setEnum = LogicalOperatorStyle(out setBool);
			if (setBool)
				settings.LogicalOperatorStyle = setEnum;

			var isOn = ShowActiveFilter(out setBool);
			if (setBool)
				settings.ShowActiveFilter = isOn;

			isOn = AllowDeselect(out setBool);
			if (setBool)
				settings.AllowDeselect = isOn;

			isOn = AutoSaveOnSelect(out setBool);
			if (setBool)
				settings.AutoSaveOnSelect = isOn;

			isOn = PreserveLineBreaks(out setBool);
			if (setBool)
				settings.PreserveLineBreaks = isOn;

			// Overwritten unconditionally with whatever GetSelectionDisplayOrder returns,
			// including its Default fallback when no order is configured.
			settings.SelectionDisplayOrder = GetSelectionDisplayOrder();
		}

		#endregion
	}
}
