using System.Linq;

namespace Renlerio.MSNav.Core
{
    /// <summary>
    /// Contains constants of the Dynamics NAV web service endpoint names.
    /// </summary>
    public static class MSNavWebServices
    {
        /// <summary>
        /// Names under which the pages and codeunits are published as web services in NAV; they
        /// form part of the service URL.
        /// </summary>
        public const string RenlerioInstall = "RenlerioInstall";

        public const string SalesOrder = "RenlerioSalesOrder";

        public const string SalesQuote = "RenlerioSalesQuote";

        /// <summary>
        /// SystemService is the standard NAV service, not a custom page, and lists the companies.
        /// </summary>
        public const string SystemService = "SystemService";

        #region Item Endpoints

        /// <summary>
        /// Customer and Item are endpoints for master data rather than lookups.
        /// </summary>
        public const string Customer = "RenlerioCustomer";

        public const string Item = "RenlerioItem";

        #endregion

        #region Production Order Web Services

        /// <summary>
        /// The simulated production order Web Service end point
        /// </summary>
        public const string SimulatedProductionOrder = "RenlerioSimulatedProdOrder";

        /// <summary>
        /// The planned production order Web Service end point
        /// </summary>
        public const string PlannedProductionOrder = "RenlerioPlannedProdOrder";

        /// <summary>
        /// The firm planned production order Web Service end point
        /// </summary>
        public const string FirmPlannedProductionOrder = "RenlerioFirmPlannedProdOrder";

        /// <summary>
        /// The released production order Web Service end point
        /// </summary>
        public const string ReleasedProductionOrder = "RenlerioReleasedProdOrder";

        /// <summary>
        /// The finished production order Web Service end point
        /// </summary>
        public const string FinishedProductionOrder = "RenlerioFinishedProdOrder";


        /// <summary>
        /// The production order component Web Service end point
        /// </summary>
        public const string ProductionOrderComponent = "RenlerioProdOrderComponent";

        /// <summary>
        /// The production order routing Web Service end point
        /// </summary>
        public const string ProductionOrderRouting = "RenlerioProdOrderRouting";

        /// <summary>
        /// The production order component comment Web Service end point
        /// </summary>
        public const string ProductionOrderComponentComment = "RenlerioProdOrderCmpCmt";

        /// <summary>
        /// The production order routing comment Web Service end point
        /// </summary>
        public const string ProductionOrderRoutingComment = "RenlerioProdOrderRtgCmt";

        #endregion

        #region Item Lookup Data Web Services

        /// <summary>
        /// The Dynamics NAV web service Item Unit of Measure end point name
        /// </summary>
        public const string ItemUnitOfMeasure = "RenlerioItemUnitOfMeasure";

        /// <summary>
        /// The Dynamics NAV web service Unit of Measure end point name
        /// </summary>
        public const string UnitOfMeasure = "RenlerioUnitOfMeasure";

        /// <summary>
        /// The Dynamics NAV web service Item Tracking Code end point name
        /// </summary>
        public const string ItemTrackingCode = "RenlerioItemTrackingCode";

        /// <summary>
        /// Posting group endpoints supply the allowed codes for the posting group fields on items
        /// and production orders.
        /// </summary>
        public const string InventoryPostingGroup = "RenlerioInventoryPostingGroup";

        public const string GenProdPostingGroup = "RenlerioGenProdPostingGroup";

        public const string VatProdPostingGroup = "RenlerioVatProdPostingGroup";

        public const string WorkCenter = "RenlerioWorkCenter";

        #endregion

        #region Sales Comment Lines
        /// <summary>
        /// One sales comment endpoint serves both orders and quotes, told apart by Document_Type.
        /// </summary>
        public const string SalesComment = "RenlerioSalesComment";
        #endregion

        #region Reservation Entries
        /// <summary>
        /// Reservation entries tie supply, such as a production order, to demand, such as a sales
        /// line.
        /// </summary>
        public const string ReservationEntries = "RenlerioReservationEntries";
        #endregion
    }
}
