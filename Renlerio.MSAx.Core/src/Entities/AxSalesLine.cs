/*
 * Extends an option-based item into a sales line. It adds the unit price, note, both line numbers,
 * an order index and links to an existing or newly created ERP line.
 */
using Renlerio.MSAx.Core.Config;
using Renlerio.MSAx.Core.Sdk;


namespace Renlerio.MSAx.Core.Entities
{
    public class AxSalesLine : AxItem
    {
        #region Properties
        public string Notes { get; set; }
        public ConfigOption SourceConfigOption { get; set; }
        public decimal Price { get; set; }
        public MSAxEntity ExistingLine { get; set; }
        public MSAxEntity NewLine { get; set; }
        /// <summary>
        /// A newly created line takes precedence over an existing one.
        /// </summary>
        public MSAxEntity UsedLine => NewLine ?? ExistingLine;

        public string ConfigLineNo { get; set; }

        //This is the hierarchically correct line number.  
        //For example if Line 1 has a nested line that is the first line in the nested line set, then this line number will be 001.001
        //In comparison the configLineNo will still be 2
        public string NestedLineNo { get; set; }

        public decimal OrderIndex { get; set; }

        /// <summary>
        /// The constructor always sets SourceConfigOption. A null ErpItemNo becomes an empty
        /// string.
        /// </summary>
        public string UsedProjectQuoteItemId => SourceConfigOption.ErpItemNo ?? string.Empty;

        #endregion

        #region Constructors
        public AxSalesLine(IDynamicServiceContext context, ConfigOption option, string itemIdOverride,string configIdOverride, string nestedLineNumber) : this( context,  option,  itemIdOverride, configIdOverride, nestedLineNumber, decimal.Zero)
        {

        }

        /// <summary>
        /// ConfigLineNo is one-based and unpadded; for example ConfigLineNo 0 becomes "1".
        /// NestedLineNo, by contrast, uses three-digit segments.
        /// </summary>
        public AxSalesLine(IDynamicServiceContext context, ConfigOption option, string itemIdOverride, string configIdOverride, string nestedLineNumber, decimal orderIndex) : base(option)
        {
            var convertedLineNum = option.ConfigLineNo + 1;
            ConfigLineNo = convertedLineNum.ToString();
            Price = option.UsedUnitPrice;
            Notes = option["ERP_Note"];
            SourceConfigOption = option;
            NestedLineNo = nestedLineNumber;
            OrderIndex = orderIndex;

            // Overrides are applied only when both the item id and the config id are non-empty.
            // Otherwise the values from the option constructor are kept.
            if (!string.IsNullOrEmpty(itemIdOverride) && !string.IsNullOrEmpty(configIdOverride))
            {
                ItemId = itemIdOverride;
                ConfigId = configIdOverride;
            }
        }
        #endregion

        #region Methods

        #endregion
    }
}
