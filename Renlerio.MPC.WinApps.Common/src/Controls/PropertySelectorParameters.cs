/*
 * Bundles the options for a property selector: a database connection string plus display, filter
 * and sort settings. The constructor fills in defaults and every property stays settable, so
 * callers adjust values after construction. NodeSorter reads the two sort attributes each time it
 * compares.
 */
using Renlerio.MPC.Common;
using Renlerio.MPC.Common.Utility;

namespace Renlerio.MPC.WinApps.Common.Controls
{
    public class PropertySelectorParameters
    {
        public PropertySelectorParameters(string dbConnectionString, bool showToolbar = false, PropertyFormulaToken initialPropertyToken = null)
        {
            DbConnectionString = dbConnectionString;
            // Defaults: border on, no automatic expanding of tree nodes, ids shown for properties
            // and categories, and both lists ordered by SeqNo.
            ShowBorder = true;
            ShowToolbar = showToolbar;
            AutoExpandTreeNodes = false;
            InitialPropertyToken = initialPropertyToken;
            PropertyDisplayText = PropertyDisplayText.Id;
            CategoryDisplayText = CategoryDisplayText.Id;
            // Five property kinds are enabled by default, combined as flags.
            PropertyTypes = PropertyTypes.Relative | PropertyTypes.Specific | PropertyTypes.System | PropertyTypes.Inbound | PropertyTypes.NoProperty;
            // -1 has every bit set, so as a mask these select every source type and every data
            // type.
            PropertySourceTypes = (ConfigPropertySourceType)(-1);
            PropertyDataTypes = (ConfigPropertyDataType)(-1);
            CategorySortAttribute = CategorySortAttribute.SeqNo;
            PropertySortAttribute = PropertySortAttribute.SeqNo;
            IncludeCategoryIds = null;
            FilterOnSourceTypes = false;
            IsForInboundPropertyQuery = false;
            ModelInboundPropsOnly = false;
        }

        public string DbConnectionString { get; set; }
        public bool ShowToolbar { get; set; }
        public bool ShowBorder { get; set; }
        public bool AutoExpandTreeNodes { get; set; }
        public PropertyFormulaToken InitialPropertyToken { get; set; }
        public PropertyDisplayText PropertyDisplayText { get; set; }
        public CategoryDisplayText CategoryDisplayText { get; set; }
        public PropertyTypes PropertyTypes { get; set; }
        public ConfigPropertySourceType PropertySourceTypes { get; set; }
        public ConfigPropertyDataType PropertyDataTypes { get; set; }
        public PropertySortAttribute PropertySortAttribute { get; set; }
        public CategorySortAttribute CategorySortAttribute { get; set; }
        public string[] IncludeCategoryIds{ get; set; }
        public bool FilterOnSourceTypes { get; set; }
        public bool IsForInboundPropertyQuery { get; set; }
        public bool ModelInboundPropsOnly { get; set; }
    }
}
