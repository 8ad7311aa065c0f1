/*
 * Enums shared by the NAV integration. They cover versions from NAV 2009 SP1 to Business Central
 * v16 with XML and display texts, object types with fixed numbers, and the entity kinds the
 * integration configures. They also cover detail levels, production order origins and statuses,
 * item roles, authentication types and extension models. Most members are numbered by position;
 * MSNavObjectType and the -1 Unknown of NavProductionOrderStatus are explicit.
 */
using Renlerio.Core.Utility;

namespace Renlerio.MPC.Common.Integration.MSNav
{
    /// <summary>
    /// Values rise in declaration order: None 0, Nav2009Sp1 1, Nav2018 8, Nav2018_CU9 9, BCv12 10,
    /// BCv16 14. A comparison such as version &gt;= Nav2013 stays correct only while new versions
    /// are added after BCv16 and before the aliases.
    /// </summary>
    public enum MSNavVersion
    {
        [System.Xml.Serialization.XmlEnum("None")]
        None = 0,
        [System.Xml.Serialization.XmlEnum("NAV 2009 SP1"), EnumDisplay("NAV 2009 SP1")]
        Nav2009Sp1,
        [System.Xml.Serialization.XmlEnum("NAV 2009 R2"), EnumDisplay("NAV 2009 R2")]
        Nav2009R2,
        [System.Xml.Serialization.XmlEnum("NAV 2013"), EnumDisplay("NAV 2013")]
        Nav2013,
        [System.Xml.Serialization.XmlEnum("NAV 2013 R2"), EnumDisplay("NAV 2013 R2")]
        Nav2013R2,
        [System.Xml.Serialization.XmlEnum("NAV 2015"), EnumDisplay("NAV 2015")]
        Nav2015,
        [System.Xml.Serialization.XmlEnum("NAV 2016"), EnumDisplay("NAV 2016")]
        Nav2016,
        [System.Xml.Serialization.XmlEnum("NAV 2017"), EnumDisplay("NAV 2017")]
        Nav2017,
        [System.Xml.Serialization.XmlEnum("NAV 2018"), EnumDisplay("NAV 2018")]
        Nav2018,
        [System.Xml.Serialization.XmlEnum("NAV 2018 CU9"), EnumDisplay("NAV 2018 CU9")]
        Nav2018_CU9,
        [System.Xml.Serialization.XmlEnum("Business Central v12"), EnumDisplay("Business Central v12")]
        BCv12,
        [System.Xml.Serialization.XmlEnum("Business Central v13"), EnumDisplay("Business Central v13")]
        BCv13,
        [System.Xml.Serialization.XmlEnum("Business Central v14"), EnumDisplay("Business Central v14")]
        BCv14,
        [System.Xml.Serialization.XmlEnum("Business Central v15"), EnumDisplay("Business Central v15")]
        BCv15,
        [System.Xml.Serialization.XmlEnum("Business Central v16"), EnumDisplay("Business Central v16")]
        BCv16,
        // Older names of the versions above; XmlIgnore keeps them out of XML serialization.
        [System.Xml.Serialization.XmlIgnore, System.Xml.Serialization.XmlEnum("NAV 2009 SP1")] Nav2009 = Nav2009Sp1,
        /// <summary>
        /// A member added after BC1 without a value would get 11 (BCv12's 10 plus one) and
        /// duplicate BCv13.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore, System.Xml.Serialization.XmlEnum("Business Central v12")] BC1 = BCv12
    }

    /// <summary>
    /// Numbers are explicit from 0 to 9, so reordering lines keeps values. None is -1, so
    /// default(MSNavObjectType) is TableData, not None.
    /// </summary>
    public enum MSNavObjectType
    {
        None = -1,

        TableData = 0,

        Table = 1,

        Form = 2,

        Report = 3,

        Dataport = 4,

        Codeunit = 5,

        Xmlport = 6,

        Menusuite = 7,

        Page = 8,

        /// <summary> NAV's SystemService (company list), which has its own URL outside any company. </summary>
        SystemWebService = 9,

        Unknown = None,

        /// <summary>
        /// CODEUNIT and Codeunit differ only by case and both hold 5.
        /// </summary>
        CODEUNIT = Codeunit,
    }

    /// <summary>
    /// Unknown is 0 and later members count up by position: SalesOrder 1, Item 3, SalesQuoteLines
    /// 26, ProdOrderLines 32. Inserting a member shifts every value after it.
    /// </summary>
    public enum MSNavEntityType
    {
        Unknown,
        [System.Xml.Serialization.XmlEnum("Sales Order")]
        SalesOrder,
        [System.Xml.Serialization.XmlEnum("Sales Quote")]
        SalesQuote,
        [System.Xml.Serialization.XmlEnum("Item")]
        Item,
        [System.Xml.Serialization.XmlEnum("Customer")]
        Customer,
        /// <summary>
        /// PlannedProductionOrder is 5, apart from the other status-named orders at 18 to 21, so
        /// these values give no ordering by status.
        /// </summary>
        [System.Xml.Serialization.XmlEnum("Planned Production Order")]
        PlannedProductionOrder,
        [System.Xml.Serialization.XmlEnum("Production Order Component")]
        ProductionOrderComponent,
        [System.Xml.Serialization.XmlEnum("Production Order Component Comment")]
        ProductionOrderComponentComment,
        /// <summary>
        /// The member name ends in Line but its XML text does not; the ProdOrderRouting alias below
        /// has the same text and the value 8.
        /// </summary>
        [System.Xml.Serialization.XmlEnum("Production Order Routing")]
        ProductionOrderRoutingLine,
        [System.Xml.Serialization.XmlEnum("Item Unit Of Measure")]
        ItemUnitOfMeasure,
        [System.Xml.Serialization.XmlEnum("Unit Of Measure")]
        UnitOfMeasure,
        [System.Xml.Serialization.XmlEnum("Item Tracking Code")]
        ItemTrackingCode,
        [System.Xml.Serialization.XmlEnum("Inventory Posting Group")]
        InventoryPostingGroup,
        [System.Xml.Serialization.XmlEnum("Gen Prod Posting Group")]
        GenProdPostingGroup,
        [System.Xml.Serialization.XmlEnum("VAT Prod Posting Group")]
        VatProdPostingGroup,
        [System.Xml.Serialization.XmlEnum("Work Center")]
        WorkCenter,
        [System.Xml.Serialization.XmlEnum("Production Order Routing Comment")]
        ProductionOrderRoutingComment,
        [System.Xml.Serialization.XmlEnum("Sales Comment")]
        SalesComment,
        [System.Xml.Serialization.XmlEnum("Simulated Production Order")]
        SimulatedProductionOrder,
        [System.Xml.Serialization.XmlEnum("Firm Planned Production Order")]
        FirmPlannedProductionOrder,
        [System.Xml.Serialization.XmlEnum("Released Production Order")]
        ReleasedProductionOrder,
        [System.Xml.Serialization.XmlEnum("Finished Production Order")]
        FinishedProductionOrder,
        [System.Xml.Serialization.XmlEnum("Reservation Entry")]
        ReservationEntry,
        [System.Xml.Serialization.XmlEnum("Production BOM")]
        ProductionBom,
        [System.Xml.Serialization.XmlEnum("Item Variant")]
        ItemVariant,
        [System.Xml.Serialization.XmlEnum("Sales Order Lines")]
        SalesOrderLines,
        [System.Xml.Serialization.XmlEnum("Sales Quote Lines")]
        SalesQuoteLines,
        /// <summary> A production order of any status. </summary>
        [System.Xml.Serialization.XmlEnum("Production Order")]
        ProdOrder,
        // The production order API entity sets.
        [System.Xml.Serialization.XmlEnum("Production Orders")]
        ProdOrders,
        /// <summary>
        /// Production Order (27) and Production Orders (28) differ only by the plural, so an XML
        /// text match must be exact.
        /// </summary>
        [System.Xml.Serialization.XmlEnum("Production Order Routings")]
        ProdOrderRoutings,
        [System.Xml.Serialization.XmlEnum("Production Order Allocations")]
        ProdOrderAllocations,
        [System.Xml.Serialization.XmlEnum("Production Order Components")]
        ProdOrderComponents,
        [System.Xml.Serialization.XmlEnum("Production Order Lines")]
        ProdOrderLines,
        // Older names of the members above; XmlIgnore keeps them out of XML serialization and the
        // XmlEnum text keeps their string form the same.
        [System.Xml.Serialization.XmlIgnore] None = Unknown,
        [System.Xml.Serialization.XmlIgnore, System.Xml.Serialization.XmlEnum("Item")] ITEM = Item,
        [System.Xml.Serialization.XmlIgnore, System.Xml.Serialization.XmlEnum("Item Tracking Code")] ITEM_TRACKING_CODE = ItemTrackingCode,
        [System.Xml.Serialization.XmlIgnore, System.Xml.Serialization.XmlEnum("Item Unit Of Measure")] ITEM_UNIT_OF_MEASURE = ItemUnitOfMeasure,
        [System.Xml.Serialization.XmlIgnore, System.Xml.Serialization.XmlEnum("Planned Production Order")] PLANNED_PRODUCTION_ORDER = PlannedProductionOrder,
        [System.Xml.Serialization.XmlIgnore, System.Xml.Serialization.XmlEnum("Simulated Production Order")] ProdOrderSimulated = SimulatedProductionOrder,
        /// <summary>
        /// PlannedProductionOrder and ReleasedProductionOrder each have three names. Enum.ToString
        /// on such a value may return any of them, so compare values, not names.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore, System.Xml.Serialization.XmlEnum("Planned Production Order")] ProdOrderPlanned = PlannedProductionOrder,
        [System.Xml.Serialization.XmlIgnore, System.Xml.Serialization.XmlEnum("Firm Planned Production Order")] ProdOrderFirmPlanned = FirmPlannedProductionOrder,
        [System.Xml.Serialization.XmlIgnore, System.Xml.Serialization.XmlEnum("Released Production Order")] ProdOrderReleased = ReleasedProductionOrder,
        [System.Xml.Serialization.XmlIgnore, System.Xml.Serialization.XmlEnum("Released Production Order")] ReleasedProdOrder = ReleasedProductionOrder,
        /// <summary>
        /// A member added after this one without a value would get 9 (ProductionOrderRoutingLine's
        /// 8 plus one) and duplicate ItemUnitOfMeasure.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore, System.Xml.Serialization.XmlEnum("Production Order Routing")] ProdOrderRouting = ProductionOrderRoutingLine
    }
    
    /// <summary>
    /// Unspecified is 0, the value when no level is set.
    /// </summary>
    public enum EntityDetailLevel
    {
        Unspecified,
        Discrete,
        Header,
        Detail
    }

    public enum ProdOrderOriginType
    {
        None,
        ConfigurationLine,
        SalesLine,
        SalesLineItem
    }

    /// <summary>
    /// The extra PerSalesLinePerQuantity breaks the match with ProdOrderOriginType after
    /// PerSalesLine: PerSalesLineItem is 4 while SalesLineItem is 3. A numeric cast between the two
    /// enums therefore lands on the wrong member.
    /// </summary>
    public enum ProdOrderOriginTypeSetting
    {
        None,
        PerConfigurationLine,
        PerSalesLine,
        PerSalesLinePerQuantity,
        PerSalesLineItem
    }

    /// <summary>
    /// Unknown is -1, so Simulated is 0 and Finished is 4, and default(NavProductionOrderStatus) is
    /// Simulated, not Unknown. These numbers match none of MSNavEntityType's production order
    /// members (Planned 5, Released 20), so any mapping must go member by member.
    /// </summary>
    public enum NavProductionOrderStatus
    {
        Unknown = -1,
        Simulated,
        Planned,
        Firm_Planned,
        Released,
        Finished,
    }

    /// <summary>
    /// SalesItem is 0, so an unset item type reads as a sales item.
    /// </summary>
    public enum ProductItemType
    {
        SalesItem,
        ProductionOrderAssembly,
        ProductionOrderMaterial
    }

    /// <summary>
    /// Only AzureAD's XML text differs from its member name: it is "Azure AD", with a space.
    /// </summary>
    public enum NavAuthType
    {
        [System.Xml.Serialization.XmlEnum("Windows")]
        Windows,
        [System.Xml.Serialization.XmlEnum("Basic")]
        Basic,
        [System.Xml.Serialization.XmlEnum("Azure AD")]
        AzureAD,
        [System.Xml.Serialization.XmlEnum("AccessControlService")]
        AccessControlService
    }

    /// <summary>
    /// Both XML texts differ from the member names, so member names and serialized texts must be
    /// parsed separately.
    /// </summary>
    public enum NavExtensionModel
    {
        [System.Xml.Serialization.XmlEnum("FOB")]
        Fob,
        [System.Xml.Serialization.XmlEnum("AL Extension")]
        AlExtension
    }
}
