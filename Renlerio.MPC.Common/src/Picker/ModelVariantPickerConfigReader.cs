/*
 * Reads model-variant picker settings from the ModelVariantPicker configuration file. Each column
 * attribute, display name, setting and sort order is looked up under the model element matching
 * the picker's model id and under the global element. The constructor stores the model id before
 * copying explicitly configured values into the supplied PickerConfigSettings, so every lookup it
 * triggers targets the right model. Sort columns are resolved through a caller-supplied function,
 * with a fixed order as fallback.
 */
using Renlerio.Core.Utility.Xml;
using System;
using System.Collections;
using System.Collections.Generic;
using Renlerio.Core.Utility;

namespace Renlerio.MPC.Common.Picker
{
    internal sealed class ModelVariantPickerConfigReader : PickerConfigReaderBase
    {
        readonly ModelVariantPickerParameters _pickerParams;
        /// <summary>
        /// Model id from the picker parameters, embedded in every model-specific XPath built below.
        /// </summary>
        readonly string _modelId;

        public ModelVariantPickerConfigReader(ModelVariantPickerParameters pickerParams, PickerConfigSettings settings)
            : base(PickerConfigUtil.KnownConfigFile_ModelVariantPicker.ToEnumerable())
        {
            _pickerParams = pickerParams;
            // Must be set before updateSettingsFromConfig runs, because the settings lookups it
            // triggers build their paths from _modelId.
            _modelId = pickerParams.ModelId;
            updateSettingsFromConfig(settings);
        }

        /// <summary>
        /// Yields false when unconfigured; explicitlyAssigned tells the caller whether the
        /// configuration set the value.
        /// </summary>
        internal bool AutoSaveOnSelect(out bool explicitlyAssigned) => GetSettingsValueBool("autoSaveOnSelect", false, out explicitlyAssigned);
        /// <summary>
        /// Yields sort keys as column indexes. Without a document, or when neither the model nor
        /// the global section lists sort columns, the order is column 3 then column 0, both
        /// ascending.
        /// </summary>
        internal override IEnumerable<PickerSort> GetSortSpec(Func<string, int> fnResolveColumnIndex)
        {
            if (Nav == null)
            {
                yield return new PickerSort(3, PickerSort.SortOrder.Ascending);
                yield return new PickerSort(0, PickerSort.SortOrder.Ascending);
                yield break;
            }

            string xPath = "//variantPicker/model[@modelId='" + _modelId + "']/sortOrder/column";
            var sortFields = Nav.Select(xPath);
            // A model-specific sort list replaces the global one entirely; the two are never
            // merged.
            if (sortFields.Count == 0) sortFields = Nav.Select("//variantPicker/global/sortOrder/column");
            if (sortFields.Count > 0)
            {
                while (sortFields.MoveNext())
                {
                    string dir = XmlCommon.GetAttributeValue(sortFields.Current, "dir", "A");
                    string field = sortFields.Current.Value;
                    // Names the resolver maps to a negative index are skipped, so a list whose
                    // columns all fail to resolve yields no sort keys rather than the default
                    // order.
                    int fieldIndex = fnResolveColumnIndex(field);
                    if (fieldIndex >= 0)
                    {
                        // Only a dir of "D" sorts descending; a missing dir defaults to "A", and
                        // any other value sorts ascending.
                        yield return new PickerSort(fieldIndex, dir.AreEqual("D") ? PickerSort.SortOrder.Descending : PickerSort.SortOrder.Ascending);
                    }
                }
            }
            else
            {
                yield return new PickerSort(3, PickerSort.SortOrder.Ascending);
                yield return new PickerSort(0, PickerSort.SortOrder.Ascending);
            }
        }

        protected override string GetAttributeValue(string column, string attributeName)
        {
            // The model-specific path is passed first and the global path second.
            return GetValue(() => "//variantPicker/model[@modelId='" + _modelId + "']/columns/column[@name='" + column + "']/@" + attributeName,
                                  () => "//variantPicker/global/columns/column[@name='" + column + "']/@" + attributeName);
        }
        protected override string GetDisplayName(string column)
        {
            return GetValue(() => "//variantPicker/model[@modelId='" + _modelId + "']/columns/column[@name='" + column + "']/displayNames/displayName[@langId='" + LangId + "']/@value",
                                  () => "//variantPicker/global/columns/column[@name='" + column + "']/displayNames/displayName[@langId='" + LangId + "']/@value");
        }
        protected override string GetSettingsValue(string settingName)
        {
            return GetValue(() => "//variantPicker/model[@modelId='" + _modelId + "']/settings/" + settingName,
                                  () => "//variantPicker/global/settings/" + settingName);
        }
        internal override Dictionary<string, string> GetFilterLists()
        {
            return GetFilterListsImpl("//variantPicker/global/columns/column",
                "//variantPicker/model[@modelId='" + _modelId + "']/columns/column", "name");
        }
        /// <summary>
        /// Copies only values the configuration explicitly assigns and leaves other settings
        /// untouched; nothing is copied when AllowSettingsOverride is false.
        /// </summary>
        private void updateSettingsFromConfig(PickerConfigSettings settings)
        {
            if (!settings.AllowSettingsOverride)
                return;

            int iVal;
            bool bVal;

            // A row count of zero or less is ignored even when explicitly assigned.
            iVal = GetRowsPerPage(out bVal);                        if (bVal && iVal > 0) settings.PageSize = iVal;
            var crtOp = LogicalOperatorStyle(out bVal);             if (bVal) settings.LogicalOperatorStyle = crtOp;
            var filter = ShowActiveFilter(out bVal);                if (bVal) settings.ShowActiveFilter = filter;
            var saveOnSelect = AutoSaveOnSelect(out bVal);          if (bVal) settings.AutoSaveOnSelect = saveOnSelect;
        }
    }
}
