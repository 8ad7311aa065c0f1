using Renlerio.Common;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.MPC.Common.StateManagement;

namespace Renlerio.MPC.Common.ConfigurationParsing
{
    /// <summary>
    /// Line item init data used to process headers for config parsing
    /// it is important that the ModelId, SeriesId and PriceListModelId values are retrieved from the primary
    /// key only and are not the alternate key for the respective items.
    /// This is to prevent issues where the LineItem contains discontiguous numbers in the header >3000.000.400
    /// </summary>
    public class LineItemInitData
    {
        /// <summary>
        /// Gets or sets the series identifier
        /// </summary>
        public SeriesIdentifier Series { get; set; }
        /// <summary>
        /// Gets or sets the model identifier
        /// </summary>
        public ModelIdentifier Model { get; set; }

        /// <summary>
        /// Gets or sets the associated price list information.
        /// </summary>
        public PriceListModelIdentifier PriceListModelIdentifier { get; set; }
        /// <summary>
        /// Gets or sets the LineItemId
        /// </summary>
        public int LineItemId { get; set; }
        /// <summary>
        /// Gets or sets the IsLocked
        /// A locked configuration is one that has been configured downstream and becomes locked upon import.  It will not allow the sales person doing the import from making any changes on premise..
        /// </summary>
        public bool IsLocked { get; set; }
        /// <summary>
        /// Gets or sets the IsReadOnlyOrLocked
        /// A locked configuration is one that has been configured downstream and becomes locked upon import.  It will not allow the sales person doing the import from making any changes on premise..
        /// </summary>
        public bool IsReadOnlyOrLocked { get; set; }
    }
}
