/*
 * Reads option-query picker settings from configuration. Every lookup is addressed under the
 * document's root element name and checks the popup element whose optionId matches the target
 * option before the global element. The constructor records that root name, falling back to
 * "optionQuery", and then copies explicitly configured values into the supplied
 * PickerConfigSettings, so the root name must be known first. It also supplies sort keys, the
 * field precedence and order for displaying selected options, and target property ids that prefer
 * the picker parameters' mappings over configuration.
 */
using Renlerio.Core.Utility.Xml;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Renlerio.Core.Utility;

namespace Renlerio.MPC.Common.Picker
{
    internal sealed class OptionQueryPickerConfigReader : PickerConfigReaderBase
    {
        readonly OptionQueryPickerParameters _pickerParams;
        /// <summary>
        /// First step of every XPath below; stays null when Nav is null.
        /// </summary>
        readonly string _rootName;

        public OptionQueryPickerConfigReader(OptionQueryPickerParameters pickerParams, PickerConfigSettings settings)
            : base(new[] { PickerConfigUtil.KnownConfigFile_OptionQueryPicker, PickerConfigUtil.KnownConfigFile_OptionHelperPicker })
        {
            _pickerParams = pickerParams;
            if (Nav != null)
                _rootName = Nav.SelectSingleNode("/*")?.Name ?? "optionQuery";
            updateSettingsFromConfig(settings);
        }

        internal bool AutoSaveOnSelect(out bool explicitlyAssigned) => GetSettingsValueBool("autoSaveOnSelect", false, out explicitlyAssigned);
        /// <summary>
        /// Falls back to PickerMappingBehavior.Default; unlike the other settings,
        /// updateSettingsFromConfig does not copy this one into PickerConfigSettings.
        /// </summary>
        internal PickerMappingBehavior MappingBehavior(out bool explicitlyAssigned) => GetSettingsValueEnum("mappingBehavior", PickerMappingBehavior.Default, out explicitlyAssigned);
        internal bool AllowCountInput(out bool explicitlyAssigned) => GetSettingsValueBool("allowCountInput", false, out explicitlyAssigned);
        internal int MaxCountInput(out bool explicitlyAssigned) => GetSettingsValueInt("maxCountInput", PickerConfigSettings.MinMaxCountInput, PickerConfigSettings.MaxMaxCountInput, PickerConfigSettings.DefaultMaxCountInput, out explicitlyAssigned);
        internal string GetKeyColumnName() => GetSettingsValue("keyColumnName");
        /// <summary>
        /// Unlike the model-variant reader there is no default order: without a document, or with
        /// no configured sort columns, nothing is yielded.
        /// </summary>
        internal override IEnumerable<PickerSort> GetSortSpec(Func<string, int> fnResolveColumnIndex)
        {
            if (Nav == null)
                yield break;

            string xPath = "//" + _rootName + "/popup[@optionId='" + _pickerParams.TargetOptionId + "']/sortOrder/column";
            
            var sortFields = Nav.Select(xPath);
            // Popup-specific sort columns replace the global list rather than adding to it.
            if ( sortFields.Count == 0 )
                sortFields = Nav.Select("//" + _rootName + "/global/sortOrder/column");
            while (sortFields.MoveNext())
            {
                string dir   = XmlCommon.GetAttributeValue(sortFields.Current, "dir", "A");
                string field = sortFields.Current.Value;
                // Columns the resolver maps to a negative index are skipped; only a dir of "D"
                // sorts descending.
                int fieldIndex = fnResolveColumnIndex(field);
                if ( fieldIndex >= 0 )
                {
                    yield return new PickerSort(fieldIndex, dir.AreEqual("D") ? PickerSort.SortOrder.Descending : PickerSort.SortOrder.Ascending);
                }
            }
        }
        /// <summary>
        /// True when the popup-specific or the global column node for the property carries more
        /// than one attribute. Because the node is matched by its name attribute, a column with
        /// only name counts as having no settings, while name plus any other attribute counts.
        /// </summary>
        protected internal override bool HasPropertySettings(string property)
        {
            return nodeHasSettings("//" + _rootName + "/popup[@optionId='" + _pickerParams.TargetOptionId + "']/columns/column[@name='" + property + "']") ||
                   nodeHasSettings("//" + _rootName + "/global/columns/column[@name='" + property + "']");
        }
        protected override string GetDisplayName(string column)
        {
            return GetValue(
                () => "//" + _rootName + "/popup[@optionId='" + _pickerParams.TargetOptionId + "']/columns/column[@name='" + column + "']/displayNames/displayName[@langId='" + LangId + "']/@value",
                () => "//" + _rootName + "/global/columns/column[@name='" + column + "']/displayNames/displayName[@langId='" + LangId + "']/@value");
        }
        protected override string GetAttributeValue(string column, string attributeName)
        {
            return GetValue(() => "//" + _rootName + "/popup[@optionId='" + _pickerParams.TargetOptionId + "']/columns/column[@name='" + column + "']/@" + attributeName,
                                  () => "//" + _rootName + "/global/columns/column[@name='" + column + "']/@" + attributeName);
        }
        protected override string GetSettingsValue(string settingName)
        {
            return GetValue(() => "//" + _rootName + "/popup[@optionId='" + _pickerParams.TargetOptionId + "']/settings/" + settingName,
                                  () => "//" + _rootName + "/global/settings/" + settingName);
        }

        /// <summary>
        /// Returns the configured display-precedence fields, popup-specific if any exist and global
        /// otherwise, followed by "Description" and "SalesCode". For example, fields Code and Name
        /// give Code, Name, Description, SalesCode; duplicates are not removed. With nothing
        /// configured, or no document, the result is an empty array, never null.
        /// </summary>
        internal string[] GetSelectedOptionFieldPrecedence()
        {
            List<string> vals = null;
            if (Nav != null)
            {
                var iter = Nav.Select("//" + _rootName + "/popup[@optionId='" + _pickerParams.TargetOptionId + "']/selectedOptions/displayPrecedence/field");
                if ( iter.Count == 0 )
                    iter = Nav.Select("//" + _rootName + "/global/selectedOptions/displayPrecedence/field");
                if (iter.Count > 0)
                {
                    vals = new List<string>(iter.Count);
                    while (iter.MoveNext())
                        vals.Add(iter.Current.Value);
                }

                // The two fixed fields are appended only when some field was configured, so an
                // empty configuration stays empty.
                if (vals != null)
                {
                    vals.Add("Description");
                    vals.Add("SalesCode");
                }
            }
            return vals?.ToArray() ?? new string[] { };
        }

        /// <summary>
        /// Reads the order attribute of selectedOptions, popup-specific first and global second.
        /// </summary>
        internal SelectionDisplayOrder GetSelectionDisplayOrder()
        {
            string orderValue = null;
            if (Nav != null)
            {
                string xPath = "//" + _rootName + "/popup[@optionId='" + _pickerParams.TargetOptionId +
                               "']/selectedOptions/@order";
                orderValue = XmlCommon.GetNodeValue(Nav, xPath, "");
                if ("" == orderValue)
                    orderValue = XmlCommon.GetNodeValue(Nav, "//" + _rootName + "/global/selectedOptions/@order", "");
            }
            // A null value, which only occurs without a document, gives KeepOriginal; with a
            // document, a missing attribute arrives as "" and goes through ToEnumValue with
            // Default as the fallback, so the two cases can differ.
            return orderValue != null ? orderValue.ToEnumValue(SelectionDisplayOrder.Default) : SelectionDisplayOrder.KeepOriginal;
        }

        /// <summary>
        /// An explicit column mapping in the picker parameters wins when its target is set. Names
        /// are compared with ==, so case-sensitively, and only the first match is used; otherwise
        /// the configured target property is returned.
        /// </summary>
        internal string GetTargetPropertyId(string columnName)
        {
            if (_pickerParams.Mappings.HasColumnMappings)
            {
                var mapping = _pickerParams.Mappings.ColumnMappings.FirstOrDefault(x => x.Name == columnName);
                if( mapping?.Target != null )
                {
                    return mapping.Target.PropId;
                }
            }
            return GetTargetProperty(columnName); 
        }
        internal override Dictionary<string, string> GetFilterLists()
        {
            // Here the global path is passed before the popup-specific one, the reverse of the
            // GetValue calls, with "name" as the key attribute.
            return GetFilterListsImpl("//" + _rootName + "/global/columns/column",
                "//" + _rootName + "/popup[@optionId='" + _pickerParams.TargetOptionId + "']/columns/column", "name");
        }
        /// <summary>
        /// Only explicitly assigned values are copied, and nothing when AllowSettingsOverride is
        /// false.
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
            var countInput = AllowCountInput(out bVal);             if (bVal) settings.AllowCountInput = countInput;
            var maxCountIn = MaxCountInput(out bVal);               if (bVal) settings.MaxCountInput = maxCountIn;
            // Unlike the values above, the display order is written unconditionally, so it
            // replaces any earlier value whenever overrides are allowed.
            settings.SelectionDisplayOrder = GetSelectionDisplayOrder();
        }
        private bool nodeHasSettings(string xPath)
        {
            if (Nav == null) return false;

            // Only the first matching node is examined.
            var result = Nav.SelectSingleNode(xPath);
            return result != null ? result.GetAttributes().Count > 1 : false;
        }
    }
}
