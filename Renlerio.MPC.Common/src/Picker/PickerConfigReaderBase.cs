using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.Core.Utility.Xml;
using System.IO;
using Renlerio.MPC.Common.Integration;
using Renlerio.Core.Utility;
using Renlerio.Common;

namespace Renlerio.MPC.Common.Picker
{
	/// <summary>
	/// Base class to read config, which could be AppSettings or XML files.
	/// </summary>
	internal abstract class PickerConfigReaderBase
	{
		/// <summary>
		/// Sentinel for "not configured": the readers ask XmlCommon.GetNodeValue for "" on a miss,
		/// so comparing against this value is how a local lookup falls through to the global one.
		/// </summary>
		protected const string DefaultValue = "";	// "" is used by XmlCommon.GetNodeValue(xpath)

		protected PickerConfigReaderBase(IEnumerable<string> configFiles)
		{
			// Null when none of the files exists; every lookup below checks Nav first and then
			// yields "" or its default instead of throwing.
			Nav = GetNavigator(configFiles);
			// >___ $[noMultiLang]
			LangId = UserState.Get(true).CompatEngineGraph.CurrentSeriesLanguageCulture.Name;
			// <___ $[noMultiLang]
		}

		protected XPathNavigator Nav { get; private set; }
		protected string LangId { get; }

		#region Common to all pickers

		/// <summary>
		/// The localized displayName element wins over the displayName attribute, and the caller's
		/// default is used only when both are empty.
		/// </summary>
		internal string GetDisplayName(string property, string defaultValue)
		{
			string display = GetDisplayName(property);
			if ("" == display) {
				display = GetAttributeValue(property, "displayName");
			}
			return display == "" ? defaultValue : display;
		}

		internal abstract IEnumerable<PickerSort> GetSortSpec(Func<string, int> fnResolveColumnIndex);

		/// <summary>
		/// Return the grid column width (in ems) for given property.
		/// </summary>
		/// <param name="property">The property.</param>
		/// <returns>return the grid column width (in ems) for given property. Empty string when no width is configured.</returns>
		internal string GetWidth(string property)
		{
			string width = GetAttributeValue(property, "width");
			return width;
		}

		internal bool GetWordWrap(string property)
		{
			string wordWrap = GetAttributeValue(property, "wordWrap");
			// Any value other than "True" (including a missing attribute) gives false.
			return wordWrap.AreEqual("True");
		}

		internal bool GetIsTimeZoneIndependent(string property)
		{
			string isTimeZoneIndependent = GetAttributeValue(property, "isTimeZoneIndependent");
			return isTimeZoneIndependent.AreEqual("True");
		}

		internal bool? GetIsVisible(string property)
		{
			string visible = GetAttributeValue(property, "visible");
			bool setting;
			// A missing or unparsable attribute gives null, so the caller can tell "not
			// configured" apart from an explicit false.
			if (bool.TryParse(visible, out setting)) 
			{
				return setting;
			}
			return null;
		}

		/// <summary>
		/// Return the (complementary) filter list column name for given column. <seealso cref="GetFilterLists"/>
		/// </summary>
		/// <param name="property">The grid column.</param>
		/// <returns>return the (complementary) filter list column name for given column</returns>
		internal string GetFilterListPromotedColumnName(string property)
		{
			string filter = GetAttributeValue(property, "filterListPromotedColumnName");
			// Whitespace-only values count as unset, so callers only ever see a usable name or
			// null.
			return string.IsNullOrWhiteSpace(filter) ? null : filter;
		}

		internal string GetFilterListShowHeaders(string property)
		{
			string filter = GetAttributeValue(property, "filterListShowHeaders");
			// Unknown or missing values fall back to "Auto".
			return filter.IsEqualToAny(new[] { "Never", "Auto", "Always" }) ? filter : "Auto";
		}

		/// <summary>
		/// Always false: filter lists show only the grid columns listed in the ColumnSet, regardless of the configuration.
		/// </summary>
		internal bool GetFilterListShowAllColumns(string property)
		{
			return false;
		}

		/// <summary>
		/// Get the field's pre-filter expression, if defined in XML configuration.
		/// </summary>
		/// <returns>Returns the pre-filter expression, or null</returns>
		internal string GetPreFilter(string property)
		{
			string exp = GetAttributeValue(property, "preFilter");
			// Whitespace is kept so the expression reaches the filter exactly as written; only a
			// truly empty value becomes null.
			return string.IsNullOrEmpty(exp) ? null : exp; // do not trim
		}

		/// <summary>
		/// Get the field's properties Format, if defined in XML configuration.
		/// </summary>
		/// <returns>Returns the Format, or empty string</returns>
		internal string GetFormat(string property)
		{
			string format = GetAttributeValue(property, "format");
			return format;
		}

		/// <summary>
		/// Get the field's targetProperty attribute, if defined in XML configuration.
		/// </summary>
		/// <returns>Returns the targetProperty, or empty string</returns>
		internal string GetTargetProperty(string property)
		{
			string targetProp = GetAttributeValue(property, "targetProperty");
			return targetProp;
		}

		/// <summary>
		/// Get the field's enableMapping value, if defined in XML configuration.
		/// </summary>
		/// <param name="property"></param>
		/// <returns>Returns true if enableMapping is not defined in xml or it's True; false only when enableMapping is False.</returns>
		internal bool GetEnableMapping(string property)
		{
			string enableMapping = GetAttributeValue(property, "enableMapping");
			// Only an explicit "False" disables mapping; a missing attribute or any other text
			// leaves it on.
			return enableMapping == "" || !enableMapping.AreEqual("False");
		}

		/// <summary>
		/// Return the grid column display index (0-based).
		/// </summary>
		/// <param name="property">The property.</param>
		/// <returns>return the configured display index, or fallback to zero if property is not defined or unable to parse the configured index.</returns>
		internal int GetColumnDisplayIndex(string property)
		{
			int pos = 0;
			string strDisplayIndex = GetAttributeValue(property, "displayIndex");
			if (!string.IsNullOrEmpty(strDisplayIndex)) {
				// An unparsable value makes TryParse set pos to 0, which is the same as the
				// documented fallback.
				int.TryParse(strDisplayIndex, out pos);
			}
			return pos;
		}

		internal string GetCulture(string property)
		{
			string culture = GetAttributeValue(property, "culture");
			return culture;
		}

		internal string GetDataType(string property)
		{
			string dataType = GetDataTypeDirect(property);
			// >___ $[ecn20902]
			dataType = PickerColumnDataType.Resolve(dataType);
			// <___ $[ecn20902]
			return dataType;
		}

		// >___ $[ecn20902, w:7, stash]
		internal string GetDataTypeDirect(string property)
		{
			string dataType = GetAttributeValue(property, "dataType");
			return dataType;
		}
		// <___ $[ecn20902, w:7]

		internal string GetAlignment(string property)
		{
			string alignment = GetAttributeValue(property, "alignment");
			return alignment;
		}

		internal int GetRowsPerPage(out bool explicitlyAssigned)
		{
			// Values are clamped to 1..1000; for example 5000 becomes 1000 and 0 becomes 1, and a
			// non-number gives 50.
			return GetSettingsValueInt("rowsPerPage", PickerConfigSettings.MinRowsPerPage, PickerConfigSettings.MaxRowsPerPage, PickerConfigSettings.DefaultRowsPerPage, out explicitlyAssigned);
		}

		internal LogicalOp LogicalOperatorStyle(out bool explicitlyAssigned)
		{
			return GetSettingsValueEnum("logicalOperatorStyle", LogicalOp.Or, out explicitlyAssigned);
		}

		internal bool ShowActiveFilter(out bool explicitlyAssigned)
		{
			return GetSettingsValueBool("showActiveFilter", true, out explicitlyAssigned);
		}

		#endregion

		#region CodeBehind WebPicker

		internal bool UseLongDescriptionTooltip(out bool explicitlyAssigned)
		{
			return GetSettingsValueBool("useLongDescriptionTooltip", true, out explicitlyAssigned);
		}

		internal bool IncludeCurrentSelection(out bool explicitlyAssigned)
		{
			return GetSettingsValueBool("includeCurrentSelection", true, out explicitlyAssigned);
		}

		internal IncompatibleOptionPickerBehavior IncompatibleOptionBehaviorStyle(out bool explicitlyAssigned)
		{
			return GetSettingsValueEnum("incompatibleOptionBehavior", IncompatibleOptionPickerBehavior.Default, out explicitlyAssigned);
		}

		internal IncompatibleOptionPickerPosition IncompatibleOptionPositionStyle(out bool explicitlyAssigned)
		{
			return GetSettingsValueEnum("incompatibleOptionPosition", IncompatibleOptionPickerPosition.Interspersed, out explicitlyAssigned);
		}

		#endregion

		#region Settings retrieval

		protected int GetSettingsValueInt(string elementName, int minValue, int maxValue, int defaultValue, out bool explicitlyAssigned)
		{
			string value = GetSettingsValue(elementName);
			int result;
			bool specified;
			if (!String.IsNullOrEmpty(value))
			{
				specified = true;
				// A value that is present but unparsable still sets explicitlyAssigned, so callers
				// apply the default as if it had been configured.
				result = Int32.TryParse(value, out result) ? MiscUtil.ToRange(result, minValue, maxValue) : defaultValue;
			}
			else { specified = false; result = defaultValue; }
			explicitlyAssigned = specified;
			return result;
		}

		protected TEnum GetSettingsValueEnum<TEnum>(string elementName, TEnum defaultValue, out bool explicitlyAssigned) where TEnum : struct
		{
			string value = GetSettingsValue(elementName);
			TEnum result;
			bool specified;
			if (!String.IsNullOrEmpty(value))
			{
				specified = true;
				// Parsing ignores case, so "and" matches LogicalOp.And; an unknown name still
				// counts as assigned and yields the default.
				result = Enum.TryParse(value, true, out result) ? result : defaultValue;
			}
			else { specified = false; result = defaultValue; }
			explicitlyAssigned = specified;
			return result;
		}

		protected bool GetSettingsValueBool(string elementName, bool defaultValue, out bool explicitlyAssigned)
		{
			string value = GetSettingsValue(elementName);
			bool result;
			bool specified;
			if (!String.IsNullOrEmpty(value))
			{
				specified = true;
				result = Boolean.TryParse(value, out result) ? result : defaultValue;
			}
			else { specified = false; result = defaultValue; }
			explicitlyAssigned = specified;
			return result;
		}

		/// <summary>
		/// Whether the configuration describes the column at all; readers that know where their
		/// column nodes are override this.
		/// </summary>
		protected internal virtual bool HasPropertySettings(string property)
		{
			return !string.IsNullOrEmpty(GetDisplayName(property)) || !string.IsNullOrEmpty(GetAttributeValue(property, "dataType"));
		}

		protected abstract string GetAttributeValue(string column, string attributeName);
		protected abstract string GetDisplayName(string column);
		protected abstract string GetSettingsValue(string settingName);

		protected string GetValue(Func<string> fnGetXPath, Func<string> fnGetFallbackXPath)
		{
			if (Nav == null)
				return "";
			// The local XPath is tried first; the fallback runs only when the local value is
			// empty, so an empty attribute written locally cannot override a global value.
			string value = XmlCommon.GetNodeValue(Nav, fnGetXPath(), "");
			// fallback to global definition if not defined locally
			if (DefaultValue == value && fnGetFallbackXPath != null)
			{
				value = XmlCommon.GetNodeValue(Nav, fnGetFallbackXPath(), "");
			}
			return value;
		}

		#endregion

		#region Get configuration file

		protected static XPathNavigator GetNavigator(IEnumerable<string> configFiles)
		{
			string configFile = null;
			// Load the first file found
			foreach (var file in configFiles)
			{
				// Files are tried in the given order and the first one that exists wins; later
				// files are never merged in.
				string path = WebPath.GetPath(WebPathEntry.SiteResourcesFolder, file, WebPathType.Physical);
				if (File.Exists(path))
				{
					configFile = path;
					break;
				}
			}

			XPathNavigator navigator = null;
			if (configFile != null)
				navigator = XmlCommon.GetNavigatorFromFile(configFile);

			return navigator;
		}

		/// <summary>
		/// Overrides the configuration file with given XML text.
		/// </summary>
		/// <param name="configXmlText">A well-formed and schema-conforming XML text.</param>
		protected void SetNavigator(string configXmlText)
		{
			Nav = XmlCommon.GetNavigator(configXmlText);
		}

		#endregion

		#region Filter Lists

		internal abstract Dictionary<string, string> GetFilterLists();

		//>_____|$[configDelayLoad],w:7,stash
		/// <summary>
		/// Helper to load the configuration.
		/// </summary>
		/// <param name="globalColumnXpath">XPath expression for the global column elements.</param>
		/// <param name="localColumnXpath">XPath expression for the picker-specific column elements; may be null.</param>
		/// <param name="columnIdAttribName">Name of the attribute that unique identifies a column across two xml documents.</param>
		protected Dictionary<string, string> GetFilterListsImpl(string globalColumnXpath, string localColumnXpath, string columnIdAttribName)
		{
			// Keyed by column id; a later load overwrites an earlier entry for the same column.
			var filterLists = new Dictionary<string /*Category*/, string /*SubCategory*/>();
			if (Nav != null)
			{
				// Add the global capabilities first
				LoadFilterLists(globalColumnXpath);
				// Override global capability with the specifics
				// Allow empty localColumnXpath to keep the code pattern consistent.
				if (localColumnXpath != null) {
					// Runs after the global pass so that picker-specific filterList values replace
					// the global ones for the same column.
					LoadFilterLists(localColumnXpath);
				}
			}
			return filterLists;

			void LoadFilterLists(string xpath)
			{
				XPathNodeIterator nodeIt = Nav.Select(xpath);
				while (nodeIt.MoveNext())
				{
					string column = XmlCommon.GetAttributeValue(nodeIt.Current, columnIdAttribName, null);
					string subCategory = XmlCommon.GetAttributeValue(nodeIt.Current, "filterList", null);
					// Columns that lack either attribute are skipped, so a local column without
					// filterList keeps its global entry.
					if (column != null && subCategory != null) filterLists[column] = subCategory;
				}
			}
		}

		#endregion

		#region Source Attribute

		//>_____ $[configDelayLoad]
		internal CustomFunctions.SourceAttribute GetSourceAttribute(string column)
		{
			string value = GetAttributeValue(column, "sourceAttribute");
			// >_____|$[CF wildcardSourceAttribNameable SEH],w:7
			// remove "@" and convert the value into CustomFunctions.SourceAttribute enum.
			return value != null && value.StartsWith("@", StringComparison.InvariantCultureIgnoreCase) && Enum.TryParse(value.TrimStart('@'), out CustomFunctions.SourceAttribute srcAttrib) ? srcAttrib : CustomFunctions.SourceAttribute.None;
			// <_____|$[CF]
		}

		#endregion
	}
}
