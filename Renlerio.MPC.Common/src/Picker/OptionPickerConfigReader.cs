/*
 * Reads option-picker and lookup settings from the first of two candidate XML files that the base
 * class finds. During construction it copies the explicitly configured values into a
 * PickerConfigSettings. Lookups for display names, attributes, settings, sort order and filter
 * lists select a local node under the current engine series. For the Option_SingleCategory picker
 * type that node is the first category; for other types it is the named lookup from the
 * parameters. An empty local result falls back to the global element under lookup. The inherited
 * typed setting getters resolve through the overridden GetSettingsValue, so they share this
 * selection.
 */
using System.Linq;
using System.Xml.XPath;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.Core.Utility.Xml;
using System.Collections.Generic;
using Renlerio.MPC.Common.Integration;
using Renlerio.Core.Utility;
using System;

namespace Renlerio.MPC.Common.Picker
{
	/// <summary>
	/// Handles XML configuration for ProductLookup or OptionPicker
	/// </summary>
	internal sealed class OptionPickerConfigReader : PickerConfigReaderBase
	{
		private readonly OptionPickerParameters _pickerParams;
		/// <summary>
		/// Read once from the engine at construction, so later engine changes are not followed.
		/// Every local query is scoped to the series element with this name.
		/// </summary>
		private readonly string _seriesId;

		public OptionPickerConfigReader(OptionPickerParameters pickerParams, PickerConfigSettings settings)
			: base(new[] { PickerConfigUtil.KnownConfigFile_OptionPicker, PickerConfigUtil.KnownConfigFile_Lookup })
		{
			// Both fields must be set before updateSettingsFromConfig, because the overridden
			// lookups it reaches read the series id and the picker parameters.
			_seriesId = UserState.Util.GetEngineDirect().SeriesId;
			_pickerParams = pickerParams;
			updateSettingsFromConfig(settings);
		}

		#region Public

		/// <summary>
		/// The base helper clamps a parsed value into the prefetch min/max range. It returns the
		/// default when the text is missing or is not an integer.
		/// </summary>
		internal int GetPrefetchPageCount(out bool explicitlyAssigned)
		{
			return GetSettingsValueInt("prefetchPageCount", PickerConfigSettings.MinPrefetchPageCount, PickerConfigSettings.MaxPrefetchPageCount, PickerConfigSettings.DefaultPrefetchPageCount, out explicitlyAssigned);
		}

		internal bool StartWithData(out bool explicitlyAssigned)
		{
			return GetSettingsValueBool("startWithData", true, out explicitlyAssigned);
		}

		internal bool AllowCategoryFilter(out bool explicitlyAssigned)
		{
			return GetSettingsValueBool("allowCategoryFilter", true, out explicitlyAssigned);
		}

		internal bool AllowSuperCategoryFilter(out bool explicitlyAssigned)
		{
			return GetSettingsValueBool("allowSuperCategoryFilter", true, out explicitlyAssigned);
		}

		internal bool AllowSubCategoryFilter(out bool explicitlyAssigned)
		{
			return GetSettingsValueBool("allowSubCategoryFilter", true, out explicitlyAssigned);
		}

		internal bool PerformDefaultActionOnRowClick(out bool explicitlyAssigned)
		{
			return GetSettingsValueBool("performDefaultActionOnRowClick", true, out explicitlyAssigned);
		}

		internal bool AllowCountInput(out bool explicitlyAssigned)
		{
			return GetSettingsValueBool("allowCountInput", false, out explicitlyAssigned);
		}

		/// <summary>
		/// Clamped into the MinMaxCountInput..MaxMaxCountInput range. Any non-empty text reports as
		/// assigned, so an unparsable value still sets explicitlyAssigned while returning
		/// DefaultMaxCountInput.
		/// </summary>
		internal int MaxCountInput(out bool explicitlyAssigned)
		{
			return GetSettingsValueInt("maxCountInput", PickerConfigSettings.MinMaxCountInput, PickerConfigSettings.MaxMaxCountInput, PickerConfigSettings.DefaultMaxCountInput, out explicitlyAssigned);
		}

		internal bool AutoFocusInput(out bool explicitlyAssigned)
		{
			return GetSettingsValueBool("autoFocusInput", false, out explicitlyAssigned);
		}

		internal bool PreserveLineBreaks(out bool explicitlyAssigned)
		{
			return GetSettingsValueBool("preserveLineBreaks", false, out explicitlyAssigned);
		}

		internal override IEnumerable<PickerSort> GetSortSpec(Func<string, int> fnResolveColumnIndex)
		{
			if (Nav == null) yield break;
			// Single-category pickers read the sort order of category 0; every other picker type
			// reads the sort order of the named lookup.
			string xPath = PickerType.Option_SingleCategory == _pickerParams.PickerType ? $"//lookup/series[@name='{_seriesId}']/category[@name='{_pickerParams.GetCategory(0).Id}']/sortOrder/field" : $"//lookup/series[@name='{_seriesId}']/namedLookups/namedLookup[@name='{_pickerParams.LookupName}']/sortOrder/field";
			XPathNodeIterator sortFields = Nav.Select(xPath);
			// fall back to the global sort order
			if (sortFields.Count == 0)
				sortFields = Nav.Select("//lookup/global/sortOrder/field");
			// Each field is mapped through the resolver, and fields with a negative index are
			// dropped. For example, <field dir="D">Price</field> with Price resolving to 2 yields
			// PickerSort(2, Descending); any dir other than "D" gives Ascending.
			while (sortFields.MoveNext())
			{
				string dir = XmlCommon.GetAttributeValue(sortFields.Current, "dir", "A");
				string field = sortFields.Current.Value;
				int fieldIndex = fnResolveColumnIndex(field);
				if (fieldIndex >= 0)
				{
					yield return new PickerSort(fieldIndex, dir.AreEqual("D") ? PickerSort.SortOrder.Descending : PickerSort.SortOrder.Ascending);
				}
			}
		}

		internal SelectionDisplayOrder GetSelectionDisplayOrder()
		{
			string displayOrder = null;
			if (Nav != null) {
				// Use picker-level config
				string xpath = PickerType.Option_SingleCategory == _pickerParams.PickerType ? $"//lookup/series[@name='{_seriesId}']/category[@name='{_pickerParams.GetCategory(0).Id}']/selectedOptions/@order" : $"//lookup/series[@name='{_seriesId}']/namedLookups/namedLookup[@name='{_pickerParams.LookupName}']/selectedOptions/@order";
				displayOrder = XmlCommon.GetNodeValue(Nav, xpath, "");
				// fall back to global setting if picker-specific is not defined
				if ("" == displayOrder)
					displayOrder = XmlCommon.GetNodeValue(Nav, "//lookup/global/selectedOptions/@order", "");
			}
			// displayOrder is null only when Nav is null; in that case Default is returned without
			// any conversion.
			return displayOrder != null ? displayOrder.ToEnumValue<SelectionDisplayOrder>(SelectionDisplayOrder.Default) : SelectionDisplayOrder.Default;
		}

		/// <summary>
		/// Only the category path under the series is queried, whatever the picker type. Unlike the
		/// list reader, this returns Description and SalesCode when nothing is configured.
		/// Otherwise those two names follow the configured fields; for example, Color gives Color,
		/// Description, SalesCode.
		/// </summary>
		internal string[] GetSelectedOptionFieldPrecedence(UserCategory cat)
		{
			List<string> result = null;
			if (Nav != null)
			{
				XPathNodeIterator fieldEnum = Nav.Select($"//lookup/series[@name='{_seriesId}']/category[@name='{cat.Id}']/selectedOptions/displayPrecedence/field");

				if (fieldEnum.Count == 0)
					fieldEnum = Nav.Select("//lookup/global/selectedOptions/displayPrecedence/field");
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
			return result?.ToArray() ?? new [] { "Description", "SalesCode" };
		}

		internal PickerColumnSetConstraints GetDisplayProperties()
		{
			// Return only for Option_Lookup. Not prepared for opt1 and is not supported in option picker's xml.
			if (PickerType.Option_SingleCategory == _pickerParams.PickerType || Nav == null)
				return null;
			PickerColumnSetConstraints result = null;
			// Reads only the named lookup; there is no global fallback. mode defaults to
			// "intersect", while "ignore" or an element without property names yields null. For
			// example, properties A and B with no mode give
			// PickerColumnSetConstraints("intersect", [A, B]).
			XPathNavigator optPickerCfg = Nav.SelectSingleNode($"//lookup/series[@name='{_seriesId}']/namedLookups/namedLookup[@name='{_pickerParams.LookupName}']/displayProperties");
			if (optPickerCfg != null) {
				string mode = XmlCommon.GetAttributeValue(optPickerCfg, "mode", "intersect");
				if ("ignore" != mode) {
					var strCol = new List<string>();
					XPathNodeIterator optPickerColEnum = optPickerCfg.Select("./property/@name");
					while (optPickerColEnum.MoveNext())
						strCol.Add(optPickerColEnum.Current.Value);
					result = strCol.Count > 0 ? new PickerColumnSetConstraints(mode, strCol.ToArray()) : null;
				}
			}
			return result;
		}

		#endregion

		#region GetValue

		/// <summary>
		/// When the picker is not single-category and LookupName is null, no local query runs.
		/// value stays "", so only the global node is read.
		/// </summary>
		protected override string GetDisplayName(string property)
		{
			if (Nav == null)
				return "";
			string value = "";
			if (PickerType.Option_SingleCategory == _pickerParams.PickerType)
			{
				var cat = _pickerParams.GetCategory(0);
				// >___ $[noMultiLang]
				value = XmlCommon.GetNodeValue(Nav, $"//lookup/series[@name='{_seriesId}']/category[@name='{cat.Id}']/properties/property[@name='{property}']/displayNames/displayName[@langId='{LangId}']/@value", "");
				// <___ $[noMultiLang]
			}
			else if (_pickerParams.LookupName != null)
			{
				// >___ $[noMultiLang]
				value = XmlCommon.GetNodeValue(Nav, $"//lookup/series[@name='{_seriesId}']/namedLookups/namedLookup[@name='{_pickerParams.LookupName}']/properties/property[@name='{property}']/displayNames/displayName[@langId='{LangId}']/@value", "");
				// <___ $[noMultiLang]
			}
			// >___ $[noMultiLang]
			if (DefaultValue == value)
				value = XmlCommon.GetNodeValue(Nav, $"//lookup/global/properties/property[@name='{property}']/displayNames/displayName[@langId='{LangId}']/@value", "");
			// <___ $[noMultiLang]
			return value;
		}

		protected override string GetAttributeValue(string property, string attributeName)
		{
			if (Nav == null)
				return "";
			string value = "";
			if (PickerType.Option_SingleCategory == _pickerParams.PickerType)
			{
				var cat = _pickerParams.GetCategory(0);
				value = XmlCommon.GetNodeValue(Nav, $"//lookup/series[@name='{_seriesId}']/category[@name='{cat.Id}']/properties/property[@name='{property}']/@{attributeName}", "");
			}
			else if (_pickerParams.LookupName != null)
			{
				value = XmlCommon.GetNodeValue(Nav, $"//lookup/series[@name='{_seriesId}']/namedLookups/namedLookup[@name='{_pickerParams.LookupName}']/properties/property[@name='{property}']/@{attributeName}", "");
			}
			// This comparison works because GetNodeValue is given "" as its default, which equals
			// the DefaultValue constant.
			if (DefaultValue == value)
				value = XmlCommon.GetNodeValue(Nav, $"//lookup/global/properties/property[@name='{property}']/@{attributeName}", "");
			return value;
		}

		/// <summary>
		/// Follows the same chain: the category's settings, then the named lookup's settings, then
		/// the global settings when the local text is empty.
		/// </summary>
		protected override string GetSettingsValue(string settingName)
		{
			if (Nav == null)
				return "";
			string value = "";
			if (PickerType.Option_SingleCategory == _pickerParams.PickerType)
			{
				var cat = _pickerParams.GetCategory(0);
				value = XmlCommon.GetNodeValue(Nav, $"//lookup/series[@name='{_seriesId}']/category[@name='{cat.Id}']/settings/{settingName}", "");
			}
			else if (_pickerParams.LookupName != null)
			{
				value = XmlCommon.GetNodeValue(Nav, $"//lookup/series[@name='{_seriesId}']/namedLookups/namedLookup[@name='{_pickerParams.LookupName}']/settings/{settingName}", "");
			}
			if (DefaultValue == value)
				value = XmlCommon.GetNodeValue(Nav, $"//lookup/global/settings/{settingName}", "");
			return value;
		}

		#endregion

		#region Filter Lists

		/// <summary>
		/// The local path is null when the picker is neither single-category nor has a LookupName;
		/// GetFilterListsImpl then loads the global properties only. Otherwise local filterList
		/// values override global ones with the same name.
		/// </summary>
		internal override Dictionary<string, string> GetFilterLists() => GetFilterListsImpl("//lookup/global/properties/property", PickerType.Option_SingleCategory == _pickerParams.PickerType ? $"//lookup/series[@name='{_seriesId}']/category[@name='{_pickerParams.GetCategory(0).Id}']/properties/property" : _pickerParams.LookupName != null ? $"//lookup/series[@name='{_seriesId}']/namedLookups/namedLookup[@name='{_pickerParams.LookupName}']/properties/property" : null, "name");

		#endregion

		#region Private Setters

		/// <summary>
		/// Returns without changes unless override is allowed. Each setting is written only when
		/// explicitly assigned, so unconfigured values keep what the caller set.
		/// </summary>
		private void updateSettingsFromConfig(PickerConfigSettings settings)
		{

			if (!settings.AllowSettingsOverride)
				return;

			int setInt;
			bool setBool;
			setInt = GetPrefetchPageCount(out setBool);
			// Prefetch count and page size change only for explicit positive values, which have
			// already been clamped into their ranges.
			if (setBool && setInt > 0)
				settings.PrefetchPageCount = setInt;

			setInt = GetRowsPerPage(out setBool);
			if (setBool && setInt > 0)
				settings.PageSize = setInt;

			var setEnum = LogicalOperatorStyle(out setBool);
			if (setBool)
				settings.LogicalOperatorStyle = setEnum;

			var isOn = ShowActiveFilter(out setBool);
			if (setBool)
				settings.ShowActiveFilter = isOn;

			isOn = StartWithData(out setBool);
			if (setBool)
				settings.StartWithData = isOn;

			isOn = AllowCategoryFilter(out setBool);
			if (setBool)
				settings.AllowCategoryFilter = isOn;

			isOn = AllowSuperCategoryFilter(out setBool);
			if (setBool)
				settings.AllowSuperCategoryFilter = isOn;

			isOn = AllowSubCategoryFilter(out setBool);
			if (setBool)
				settings.AllowSubCategoryFilter = isOn;

			isOn = PerformDefaultActionOnRowClick(out setBool);
			if (setBool)
				settings.PerformDefaultActionOnRowClick = isOn;

			isOn = AllowCountInput(out setBool);
			if (setBool)
				settings.AllowCountInput = isOn;

			setInt = MaxCountInput(out setBool);
			// There is no positive check here; any explicit value, already clamped into its range,
			// replaces the caller's maximum.
			if (setBool)
				settings.MaxCountInput = setInt;

			isOn = AutoFocusInput(out setBool);
			if (setBool)
				settings.AutoFocusInput = isOn;

			isOn = PreserveLineBreaks(out setBool);
			if (setBool)
				settings.PreserveLineBreaks = isOn;

			// This flag and the three settings after it come from base-class helpers, which still
			// resolve through this class's GetSettingsValue and its series-scoped paths.
			isOn = UseLongDescriptionTooltip(out setBool);
			if (setBool)
				settings.UseLongDescriptionTooltip = isOn;

			isOn = IncludeCurrentSelection(out setBool);
			if (setBool)
				settings.IncludeCurrentSelection = isOn;

			var behaviorEnum = IncompatibleOptionBehaviorStyle(out setBool);
			if (setBool)
				settings.IncompatibleOptionBehavior = behaviorEnum;

			var positionEnum = IncompatibleOptionPositionStyle(out setBool);
			if (setBool)
				settings.IncompatibleOptionPosition = positionEnum;

			// Overwritten unconditionally, so a missing order anywhere in the configuration still
			// replaces the caller's value with GetSelectionDisplayOrder's result.
			settings.SelectionDisplayOrder = GetSelectionDisplayOrder();
		}

		#endregion
	}
}
