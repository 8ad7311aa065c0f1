/*
 * Reads the configuration picker's XML and turns the section for the current integration system
 * and entity into columns, default sort, filter lists and picker settings. The XML comes from the
 * known config file, or from the integrator's default XML when the file yields no navigator. The
 * constructor loads the XML, applies the configured settings and then forces the settings this
 * picker does not allow. The static GetPickerSourceEntities reads the same XML on its own to list
 * the entities usable as sources. Queries pick an entity by name, or the integration's first
 * entity when Source is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;
using Renlerio.Common;
using Renlerio.Common.Utility;
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Xml;
using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.Common.StateManagement;

namespace Renlerio.MPC.Common.Picker
{
    internal sealed class ConfigPickerConfigReader : PickerConfigReaderBase
    {
        /// <summary>
        /// Both arguments are required. settings is changed in place: configured values are applied
        /// first and the two fixed values after them, so the config cannot turn those two back on.
        /// </summary>
        public ConfigPickerConfigReader(ConfigPickerParameters pickerParams, PickerConfigSettings settings)
            : base(new[] { PickerConfigUtil.KnownConfigFile_ConfigPicker })
        {
            if (settings == null)
                throw new ArgumentException(@"The settings argument cannot be null.", @"settings");

            _pickerParams = pickerParams ?? throw new ArgumentException(@"The pickerParams argument cannot be null.", @"pickerParams");

            if (Nav == null)
            {
                var defaultConfigPickerXml = pickerParams.ConfigPickerProxy.GetDefaultConfigPickerXml();
                SetNavigator(defaultConfigPickerXml);
                if (Nav == null)
                    throw new Exception("The config file " + PickerConfigUtil.KnownConfigFile_ConfigPicker + " is required when using the Configuration Picker.");
            }

            _engine = UserState.Util.GetEngineDirect(null);
            _configPickerProxy = _pickerParams.ConfigPickerProxy;
            _integratorQueryProxy = _pickerParams.IntegratorQueryProxy;

            updateSettingsFromConfig(settings);
            // config picker rows are already sorted by the backing query; 
            // do not allow additioanl user sorting or auto-selection.
            settings.SelectionDisplayOrder = SelectionDisplayOrder.None;
            settings.AutoSelectSingleResult = false;
        }

        private readonly ConfigPickerParameters _pickerParams;
        private readonly CompatEngine _engine;
        private readonly IWebIntegratorConfigPicker _configPickerProxy;
        private readonly IWebIntegratorQuery _integratorQueryProxy;

        // An empty Source means the first entity, as in GetColumnData.
        private string entityPredicate => string.IsNullOrEmpty(_pickerParams.Source) ? "[1]" : "[@name='" + _pickerParams.Source + "']";

        internal string GetKeyColumnName()
        {
            return _configPickerProxy.KeyColumnName;
        }

        /// <summary>
        /// Builds column info from the entity's column nodes in document order. A column without a
        /// name is logged and left out. displayName falls back to the name, dataType falls back to
        /// Text, and an empty preFilter becomes null. A format of visual, in any letter case, marks
        /// the column as visual.
        /// </summary>
        internal IReadOnlyList<PickerColumnInfo> GetColumnData()
        {
            List<PickerColumnInfo> jumble = new List<PickerColumnInfo>();
            string sourcePredicate = string.IsNullOrEmpty(_pickerParams.Source) ? "[1]" : "[@name='" + _pickerParams.Source + "']";
            string entitySearchStr = "//configPicker/integration[@id='" + _pickerParams.IntegrationSystem + "']/entity" + sourcePredicate + "/columns/column";
            XPathNodeIterator entityColIter = Nav.Select(entitySearchStr);
            while (entityColIter.MoveNext())
            {
                XPathNavigator colNav = entityColIter.Current;
                string nodeName = XmlCommon.GetAttributeValue(colNav, "name", null);
                if (string.IsNullOrEmpty(nodeName))
                {
                    string msg = string.Format("Encountered invalid column while reading {0}: {1}", PickerConfigUtil.KnownConfigFile_ConfigPicker, entityColIter.Current);
                    Log.Write(msg, "Invalid Picker Config File");
                }
                else
                {
                    string display_name = XmlCommon.GetAttributeValue(colNav, "displayName", nodeName);
                    string data_type = PickerColumnDataType.Resolve(XmlCommon.GetAttributeValue(colNav, "dataType", "Text"));
                    bool timeZoneIndependent = XmlCommon.GetAttributeValue(colNav, "isTimeZoneIndependent", false);
                    string columnFormat = XmlCommon.GetAttributeValue(colNav, "format", null);
                    string preFilter = XmlCommon.GetAttributeValue(colNav, "preFilter", null);
                    preFilter = string.IsNullOrEmpty(preFilter) ? (string)null : preFilter;
                    bool visual = columnFormat?.ToLowerInvariant() == "visual";
                    jumble.Add(new PickerColumnInfo(nodeName, display_name, data_type, columnFormat, null, null,
                        preFilter, visual, false, default(float?), null, true, 0, timeZoneIndependent, false, CustomFunctions.SourceAttribute.None));
                }
            }
            return jumble.AsReadOnly();
        }

        /// <summary>
        /// Lazy, so nothing is read until the result is enumerated. The text of each sortOrder
        /// column is a column name resolved through the caller's function, and names that resolve
        /// to a negative index are skipped. A dir of D sorts descending; any other value, or a
        /// missing dir, sorts ascending.
        /// </summary>
        internal override IEnumerable<PickerSort> GetSortSpec(Func<string, int> fnResolveColumnIndex)
        {
            if (Nav == null)
                yield break;

            // Get the sortOrder nodes.
            var xPath = "//configPicker/integration[@id='" + _pickerParams.IntegrationSystem + "']/entity" + entityPredicate + "/sortOrder/column";
            var sortFields = Nav.Select(xPath);

            // Yield sorting from the sortOrder nodes.
            while (sortFields.MoveNext())
            {
                var dir = XmlCommon.GetAttributeValue(sortFields.Current, "dir", "A");
                var field = sortFields.Current.Value;
                var fieldIndex = fnResolveColumnIndex(field);

                if (0 > fieldIndex)
                    continue;
                yield return new PickerSort(fieldIndex, dir.AreEqual("D") ? PickerSort.SortOrder.Descending : PickerSort.SortOrder.Ascending);
            }
        }

        /// <summary>
        /// Returns, in document order, the integration's entities that have a non-empty name and
        /// appear in the proxy's configurable entities. Other entities are logged as warnings and
        /// dropped. Throws when neither the config file nor the proxy's default XML yields a
        /// navigator.
        /// </summary>
        internal static IReadOnlyList<ConfigPickerSource> GetPickerSourceEntities(IWebIntegratorConfigPicker configPickerProxy, string integrationSystem)
        {
            var nav = GetNavigator(new[] { PickerConfigUtil.KnownConfigFile_ConfigPicker });
            if (nav == null)
            {
                var defaultConfigPickerXml = configPickerProxy.GetDefaultConfigPickerXml();
                nav = XmlCommon.GetNavigator(defaultConfigPickerXml);
                if (nav == null) throw new Exception("The config file " + PickerConfigUtil.KnownConfigFile_ConfigPicker + " is required when using the Configuration Picker.");
            }
            var entityNodesXPath = "//configPicker/integration[@id='" + integrationSystem + "']/entity";
            var entityNodesNavigator = nav.Select(entityNodesXPath);

            var results = new List<ConfigPickerSource>();
            var configurableEntities = configPickerProxy.GetConfigurableEntities().ToList();
            while (entityNodesNavigator.MoveNext())
            {
                var entityName = XmlCommon.GetAttributeValue(entityNodesNavigator.Current, "name", null);
                var entityDisplayName = XmlCommon.GetAttributeValue(entityNodesNavigator.Current, "displayName", entityName);
                if (string.IsNullOrEmpty(entityName))
                    Log.WriteWarning("The config file " + PickerConfigUtil.KnownConfigFile_ConfigPicker + " contains an entity attribute with the required name attribute missing or empty");
                else if (!configurableEntities.Contains(entityName))
                    Log.WriteWarning("The config file " + PickerConfigUtil.KnownConfigFile_ConfigPicker + " contains an invalid entity designation for a configuration source:  [" + entityName + "] is not a configurable entity.\r\nPlease verify the entity name as they are case-sensitive.");
                else
                    results.Add(new ConfigPickerSource(entityName, entityDisplayName));
            }

            return results;
        }

        /// <summary>
        /// The PrefetchPageCount dictates how many pages should be returned with each call to the webconnector.
        /// </summary>
        private int getPrefetchPageCount(out bool explicitlyAssigned)
        {
            const int minValue = 4, maxValue = 10, defaultValue = 8;
            return GetSettingsValueInt("prefetchPageCount", minValue, maxValue, defaultValue, out explicitlyAssigned);
        }

        protected override string GetAttributeValue(string column, string attributeName)
        {
            return GetValue(() => "//configPicker/integration[@id='" + _pickerParams.IntegrationSystem + "']/entity" + entityPredicate + "/columns/column[@name='" + column + "']/@" + attributeName, null);
        }

        /// <summary>
        /// Looks up the display name for the current LangId, with null as the fallback.
        /// </summary>
        protected override string GetDisplayName(string column)
        {
            return GetValue(() => "//configPicker/integration[@id='" + _pickerParams.IntegrationSystem + "']/entity" + entityPredicate + "/columns/column[@name='" + column + "']/displayNames/displayName[@langId='" + LangId + "']/@value", null);
        }

        /// <summary>
        /// Settings sit per integration system, not per entity as the column attributes and display
        /// names do.
        /// </summary>
        protected override string GetSettingsValue(string settingName)
        {
            return GetValue(() => "//configPicker/integration[@id='" + _pickerParams.IntegrationSystem + "']/settings/" + settingName, null);
        }

        internal override Dictionary<string, string> GetFilterLists()
        {
            // The config picker has no global column section, only the entity's own columns.
            return GetFilterListsImpl("//configPicker/integration[@id='" + _pickerParams.IntegrationSystem + "']/entity" + entityPredicate + "/columns/column", null, "name");
        }

        /// <summary>
        /// Does nothing, not even the AutoSaveOnSelect change, when overrides are not allowed. Page
        /// size and prefetch count apply only when set in the config and positive. The query limit
        /// check runs after them, so it sees the configured values.
        /// </summary>
        private void updateSettingsFromConfig(PickerConfigSettings settings)
        {
            if (!settings.AllowSettingsOverride)
                return;

            bool explicitlyAssigned;
            int pageSize = GetRowsPerPage(out explicitlyAssigned);
            if (explicitlyAssigned)
            {
                if (0 < pageSize)
                    settings.PageSize = pageSize;
            }
            int prefetchPageCount = getPrefetchPageCount(out explicitlyAssigned);
            if (explicitlyAssigned)
            {
                if (0 < prefetchPageCount)
                    settings.PrefetchPageCount = prefetchPageCount;
            }

            updateSettingsForQueryLimit(settings);

            var logicalOperatorStyle = LogicalOperatorStyle(out explicitlyAssigned);
            if (explicitlyAssigned)
                settings.LogicalOperatorStyle = logicalOperatorStyle;

            var showActiveFilter = ShowActiveFilter(out explicitlyAssigned);
            if (explicitlyAssigned)
                settings.ShowActiveFilter = showActiveFilter;

            settings.AutoSaveOnSelect = false;
        }

        /// <summary>
        /// Ensure that our Page Size * our Prefetch Page Count will result in a total record count
        /// that is less than our Integrator's Query Result Limit.
        /// </summary>
        private void updateSettingsForQueryLimit(PickerConfigSettings settings)
        {
            //This is the total number of records that the client will request (all prefetched pages + 
            //this is the same as the bucketSize, or the number returned by the query (less the overlapping data from the page adjustments below)
            int recordCount = settings.PageSize * settings.PrefetchPageCount;

            // Example: PageSize 50 with PrefetchPageCount 8 asks for 400 rows. Against a limit of
            // 300 the excess is 100 rows, or 2 pages, so the prefetch count drops to 6 unless 6 is
            // below MinPrefetchPageCount.
            if (recordCount > _integratorQueryProxy.QueryResultLimit)
            {
                int excess = recordCount - _integratorQueryProxy.QueryResultLimit;
                int excessPages = (int)Math.Ceiling((double)excess / (double)settings.PageSize);

                // Example for a minimum of 4: PageSize 500, prefetch 8 and limit 1000 give an
                // excess of 3000, which is 6 pages and leaves 2. Prefetch then becomes 4, 4 * 500
                // = 2000 overshoots by 1000, and PageSize drops by ceil(1000 / 4) = 250 to 250.
                if (settings.PrefetchPageCount - excessPages < PickerConfigSettings.MinPrefetchPageCount)
                {
                    //Setting PrefetchPageCount to 4 and adjust the PageSize so that PageSize * PrefetchPageCount is within limits.

                    //So if _integratorQueryProxy.QueryResultLimit is 4000 (current as of this writing),
                    //then 4000 / 4 = 1000
                    settings.PrefetchPageCount = PickerConfigSettings.MinPrefetchPageCount;

                    int totalRecords = settings.PrefetchPageCount * settings.PageSize;
                    int pageReduction = totalRecords - _integratorQueryProxy.QueryResultLimit;
                    //Anything greater than 0 then we need to reduce our page size to fit within the _integratorQueryProxy.QueryResultLimit

                    if (pageReduction > 0)
                    {
                        // Rounding up keeps PrefetchPageCount * PageSize at or below the limit.
                        int excessPageRec = (int)Math.Ceiling((double)pageReduction / (double)settings.PrefetchPageCount);
                        settings.PageSize = settings.PageSize - excessPageRec;
                    }
                }
                else
                {
                    //Reduce our PrefetchPageCount by "excessPages" setting.
                    settings.PrefetchPageCount -= excessPages;
                }

                // The text is wrapped in a delegate, so it is built only if WriteWarningIf invokes
                // it.
                Func<string> message = () => $"ConfigPicker page settings would exceed integrator query result limit ({_integratorQueryProxy.QueryResultLimit}). " +
                              $"Settings were reduced to comply with the limit. Prefetch Page Count: {settings.PrefetchPageCount}. " +
                              $"Page Size: {settings.PageSize}.";
                Log.WriteWarningIf(3, message);
            }
        }
    }
}
