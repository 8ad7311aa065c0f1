/*
 * Reads input helper picker settings from the input helper config file through XPath. Each lookup
 * builds one path for the popup element matching the source's category and property Ids and one
 * for the global element. The constructor stores the parameters before _initEngineFromConfig runs,
 * because every path is built from those Ids. That step writes explicitly configured page size,
 * operator style, active filter and auto-save values into the passed settings. The parameters
 * class then asks this reader for key and value column names, column attributes and the default
 * sort.
 */
using System;
using System.Collections.Generic;
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Xml;
using Renlerio.Common;
using System.Xml.XPath;
using System.Linq;
using StringExt = Renlerio.Core.Utility.StringExt;

namespace Renlerio.MPC.Common.Picker
{
    /// <summary>
    /// Provides access to picker configuration, typically from the inputHelpers.config file
    /// </summary>
    internal sealed class InputHelperPickerConfigReader : PickerConfigReaderBase
    {
        readonly InputHelperPickerParameters _pickerParams;

        internal InputHelperPickerConfigReader(InputHelperPickerParameters pickerParams, PickerConfigSettings settings) : base(PickerConfigUtil.KnownConfigFile_InputHelperPicker.ToEnumerable())
        {
            _pickerParams = pickerParams;
            _initEngineFromConfig(settings);
        }

        /// <summary>
        /// Defaults to false; explicitlyAssigned reports whether the config set the value.
        /// </summary>
        internal bool AutoSaveOnSelect(out bool explicitlyAssigned) { return GetSettingsValueBool("autoSaveOnSelect", false, out explicitlyAssigned); }

        internal string GetKeyColumnName() => GetSettingsValue("keyColumnName");
        internal string GetValueColumnName() => GetSettingsValue("valueColumnName");

        /// <summary>
        /// Lazy: nothing is read until the result is enumerated, and nothing is yielded when no
        /// document is loaded. Popup sort columns are used if any exist, otherwise the global ones,
        /// never both. A dir of D sorts descending and any other value, or none, ascending; columns
        /// the resolver maps below 0 are dropped.
        /// </summary>
        internal override IEnumerable<PickerSort> GetSortSpec(Func<string, int> fnResolveColumnIndex)
        {
            if (Nav == null)
                yield break;

            string xPath = $"//inputHelper/popup[@categoryId='{_pickerParams.SourceCategory.Id}'][@propertyId='{_pickerParams.SourceProperty.Id}']/sortOrder/column";
            var sortFields = Nav.Select(xPath);

            if (sortFields.Count == 0)
            { // nothing found; check globals
                sortFields = Nav.Select($"//inputHelper/global/sortOrder/column");
            }

            while (sortFields.MoveNext())
            {
                var dir = XmlCommon.GetAttributeValue(sortFields.Current, "dir", "A");

                var field = sortFields.Current.Value;
                int fieldIndex = fnResolveColumnIndex(field);
                if (fieldIndex >= 0)
                {
                    yield return new PickerSort(fieldIndex, dir.AreEqual("D") ? PickerSort.SortOrder.Descending : PickerSort.SortOrder.Ascending);
                }
            }
        }

        /// <summary>
        /// Both paths select the display name for the current LangId, the popup one first and the
        /// global one second.
        /// </summary>
        protected override string GetDisplayName(string column)
        {
            return GetValue(
                () => $"//inputHelper/popup[@categoryId='{_pickerParams.SourceCategory.Id}'][@propertyId='{_pickerParams.SourceProperty.Id}']/columns/column[@name='{column}']/displayNames/displayName[@langId='{LangId}']/@value",
                () => $"//inputHelper/global/columns/column[@name='{column}']/displayNames/displayName[@langId='{LangId}']/@value"
                );
        }

        protected override string GetAttributeValue(string column, string attributeName)
        {
            return GetValue(
                () => $"//inputHelper/popup[@categoryId='{_pickerParams.SourceCategory.Id}'][@propertyId='{_pickerParams.SourceProperty.Id}']/columns/column[@name='{column}']/@{attributeName}",
                () => $"//inputHelper/global/columns/column[@name='{column}']/@{attributeName}"
                );
        }

        /// <summary>
        /// The setting name is appended as a child element of settings, not as an attribute.
        /// </summary>
        protected override string GetSettingsValue(string settingName)
        {
            return GetValue(
                () => $"//inputHelper/popup[@categoryId='{_pickerParams.SourceCategory.Id}'][@propertyId='{_pickerParams.SourceProperty.Id}']/settings/{settingName}",
                () => $"//inputHelper/global/settings/{settingName}"
                );
        }


        /// <summary>
        /// Here the global column path comes before the popup path, with name as the identifying
        /// attribute.
        /// </summary>
        internal override Dictionary<string, string> GetFilterLists() => GetFilterListsImpl(
            "//inputHelper/global/columns/column",
            "//inputHelper/popup[@categoryId='" + _pickerParams.SourceCategory.Id + "'][@propertyId='" + _pickerParams.SourceProperty.Id + "']/columns/column",
            "name");

        /// <summary>
        /// Changes the passed settings in place, and only when AllowSettingsOverride is set. Each
        /// value is copied only if the config assigns it explicitly, and a page size must also be
        /// above 0.
        /// </summary>
        private void _initEngineFromConfig(PickerConfigSettings settings)
        {
            if (!settings.AllowSettingsOverride)
                return;

            bool isExplicit;
            var value = GetRowsPerPage(out isExplicit);
            if (isExplicit && value > 0)
                settings.PageSize = value;

            var operatorValue = LogicalOperatorStyle(out isExplicit);
            if (isExplicit)
                settings.LogicalOperatorStyle = operatorValue;

            var boolValue = this.ShowActiveFilter(out isExplicit);
            if (isExplicit)
                settings.ShowActiveFilter = boolValue;

            boolValue = this.AutoSaveOnSelect(out isExplicit);
            if (isExplicit)
                settings.AutoSaveOnSelect = boolValue;
        }
    }
}
