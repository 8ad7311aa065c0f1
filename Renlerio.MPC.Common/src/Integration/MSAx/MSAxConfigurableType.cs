/*
 * Enumerates the AX entity kinds the platform can configure, as an int enum with implicit values.
 * Members up to RouteResourceRequirement carry XmlEnum texts, which XML serialization uses in
 * place of their names. Members from ApprovedSalesQuotation on carry no XmlEnum text. The last
 * four members are aliases of Unknown. Apart from those aliases, no member has an explicit value,
 * so each value is its position: Unknown 0, SalesQuotation 1, RouteResourceRequirement 39, Worker
 * 178.
 */
namespace Renlerio.MPC.Common.Integration.MSAx
{
    /// <summary>
    /// These are all the possible configurable types defined in the platform, each one should have a corresponding 
    /// entry in the Configuration.Desktop.Packages file for any packages that are using them.  For ax specific configurable
    /// types the corresponding value in the value free-form field should match the element name listed in 
    /// the XmlEnum attribute.
    /// </summary>
    public enum MSAxConfigurableType
    {
        /// <summary>
        /// Value 0, so default(MSAxConfigurableType) and any unset field read as Unknown.
        /// </summary>
        Unknown,
        /// <summary>
        /// The XML texts contain spaces, so Enum.Parse on a text such as "Sales Quotation" fails.
        /// Only the XmlSerializer, or a lookup through the XmlEnum attribute, maps these texts back
        /// to members.
        /// </summary>
        [System.Xml.Serialization.XmlEnum("Sales Quotation")]
        SalesQuotation,
        [System.Xml.Serialization.XmlEnum("Sales Quotation Lines")]
        SalesQuotationLines,
        [System.Xml.Serialization.XmlEnum("Sales Order")]
        SalesOrder,
        [System.Xml.Serialization.XmlEnum("Sales Order Lines")]
        SalesOrderLines,
        [System.Xml.Serialization.XmlEnum("Customer")]
        Customer,
        [System.Xml.Serialization.XmlEnum("Product")]
        Product,
        /// <summary>
        /// Bom (7) and BOM (44, further down) differ only by case. A case-sensitive parse keeps
        /// them apart; a case-insensitive one cannot tell them apart.
        /// </summary>
        [System.Xml.Serialization.XmlEnum("Bill of Materials")]
        Bom,
        [System.Xml.Serialization.XmlEnum("Bill of Materials Table")]
        BomTable,
        [System.Xml.Serialization.XmlEnum("Bill of Materials Version")]
        BomVersion,
        [System.Xml.Serialization.XmlEnum("Route")]
        Route,
        [System.Xml.Serialization.XmlEnum("Route Table")]
        RouteTable,
        [System.Xml.Serialization.XmlEnum("Route Version")]
        RouteVersion,
        [System.Xml.Serialization.XmlEnum("Sales Quotation Line Category")]
        SalesQuotationLineCategory,
        [System.Xml.Serialization.XmlEnum("Sales Order Line Category")]
        SalesOrderLineCategory,
        [System.Xml.Serialization.XmlEnum("User")]
        User,
        [System.Xml.Serialization.XmlEnum("SysUser")]
        SysUser,
        [System.Xml.Serialization.XmlEnum("DirParty")]
        DirParty,
        [System.Xml.Serialization.XmlEnum("DirPersonUser")]
        DirPersonUser,
        [System.Xml.Serialization.XmlEnum("RenlerioConfig")]
        RenlerioConfig,
        [System.Xml.Serialization.XmlEnum("Project Quotation")]
        ProjectQuotation,
        [System.Xml.Serialization.XmlEnum("Project Quotation Lines")]
        ProjectQuotationLines,
        [System.Xml.Serialization.XmlEnum("Hcm Worker")]
        HcmWorker,
        [System.Xml.Serialization.XmlEnum("Released Product")]
        ReleasedProduct,
        [System.Xml.Serialization.XmlEnum("Product Master")]
        ProductMaster,
        [System.Xml.Serialization.XmlEnum("Released Product Master")]
        ReleasedProductMaster,
        [System.Xml.Serialization.XmlEnum("InventDim Combination")]
        InventDimCombination,
        [System.Xml.Serialization.XmlEnum("Product Variant")]
        ProductVariant,
        [System.Xml.Serialization.XmlEnum("Master Dimension Config")]
        MasterDimensionConfig,
        [System.Xml.Serialization.XmlEnum("Lean Schedule Item Entry Single")]
        LeanScheduleItemEntrySingle,
        [System.Xml.Serialization.XmlEnum("Lean Schedule Item Entry Group")]
        LeanScheduleItemEntryGroup,
        [System.Xml.Serialization.XmlEnum("Master Dimension Color")]
        MasterDimensionColor,
        [System.Xml.Serialization.XmlEnum("Master Dimension Size")]
        MasterDimensionSize,
        [System.Xml.Serialization.XmlEnum("Master Dimension Style")]
        MasterDimensionStyle,
        [System.Xml.Serialization.XmlEnum("Company")]
        Company,
        [System.Xml.Serialization.XmlEnum("RenlerioBomConfig")]
        RenlerioBomConfig,
        [System.Xml.Serialization.XmlEnum("RenlerioConfigDimension")]
        RenlerioConfigDimension,
        [System.Xml.Serialization.XmlEnum("DocuRef")]
        DocuRef,
        [System.Xml.Serialization.XmlEnum("RouteProperties")]
        RouteProperties,
        /// <summary>
        /// The member name is singular and its XML text is plural, so the name and the serialized
        /// text are not interchangeable.
        /// </summary>
        [System.Xml.Serialization.XmlEnum("RouteResourceRequirements")]
        RouteResourceRequirement,
        // Entity kinds of the AX integration libraries; without XmlEnum they serialize by member name.
        ApprovedSalesQuotation,
        /// <summary>
        /// Inserting a member anywhere above Worker shifts every later value by one. Assembly is 41
        /// now, so any number stored elsewhere would then name a different kind. Appending after
        /// Worker keeps all existing values.
        /// </summary>
        Assembly,
        AssemblyMaterial,
        Ax7_QueryService,
        BOM,
        BOMCalcGroup_sp,
        BOMMaterial_sp,
        BOM_TABLE,
        BOM_VERSION,
        BOM_sp,
        BasicItem,
        BillOfMaterials,
        BillOfMaterialsHeader,
        BillOfMaterialsTable,
        BillOfMaterialsVersion,
        BomContainer,
        BomLine,
        CommerceQuotation,
        Config,
        ConfigurableCustomer_sp,
        ConfigurableProduct,
        DCP_InventDimCombination,
        DevelopmentItem,
        DirPartyTable,
        Employee,
        ExpBomConfiguration,
        ExpBomHeader,
        ExpBomTable,
        ExpBomVersion,
        ExpConfigDimension,
        ExpConfiguration,
        ExpEcoResProductMaster,
        ExpEcoResReleasedProduct,
        ExpSystemUser,
        Exp_BomConfigTable,
        Exp_Dim_Config,
        Exp_MEL,
        Exp_MSP,
        Exp_OpenBatch,
        Exp_OpenProd,
        Exp_OpenRouteOperation,
        Extension,
        HcmWorkerPersonHcmPerson,
        InventDim,
        InventableTemplates,
        Inventory,
        InventoryColorGroup,
        InventoryLine,
        InventorySizeGroup,
        Item,
        LeanAllocationKeyAssignment,
        LeanProductAssignment,
        LeanScheduleGroup,
        LeanScheduleItemGroup,
        LeanScheduleItemSingle,
        LeanScheduleSingle,
        MySalesPurchaseLine,
        OperationsActivityChild,
        OperationsActivityParent,
        Order,
        OrderLine,
        Path,
        Person,
        PmfProductDetailHeader,
        PriceQuotation,
        Procurement,
        ProcurementLine,
        ProdTable,
        ProductContainer,
        ProductDefinition,
        ProductMasterColor,
        ProductMasterConfig,
        ProductMasterContainer,
        ProductMasterSize,
        ProductMasterStyle,
        ProductVariants,
        ProjQuotation,
        ProjQuoteTransaction,
        ProjQuoteWrapper,
        ProjectApprovedSalesQuotation,
        ProjectOrder,
        /// <summary>
        /// ProjectQuotationLine (121) is a separate value from ProjectQuotationLines (21).
        /// </summary>
        ProjectQuotationLine,
        Purchase,
        PurchaseOrder,
        PurchaseRequisition,
        Quotation,
        QuotationLine,
        Quote,
        QuoteLine,
        QuoteLines,
        QuoteTemplateHeader,
        QuoteTemplateLine,
        ReleasedProductContainer,
        ReleasedProductMasterContainer,
        ReleasedProductMasters,
        ReleasedProductVariant,
        ReleasedProducts,
        RetailMasterDimensionConfig,
        RetailReleasedProductMaster,
        RetailReleasedProductVariant,
        RouteAdditionalProperties1,
        RouteContainer,
        RouteHeader,
        RouteLine,
        RouteName_sp,
        RouteOperationProperties,
        RouteOperationProperty,
        RouteOperationResourceRequirements,
        RouteOpr_sp,
        RoutePropertiesLine,
        RouteTableToVersion,
        Route_sp,
        SalesCustomer,
        SalesLine,
        SalesOrderDetail,
        SalesOrderHeader,
        /// <summary>
        /// SalesOrderLine is 156 and SalesOrderLines is 4; the names are one letter apart, but the
        /// values are unrelated.
        /// </summary>
        SalesOrderLine,
        SalesOrderTable,
        SalesQuotationHeader,
        SalesQuotationLine,
        SalesQuotationLineUpdate,
        SalesQuotationTable,
        SalesQuotationTableUpdate,
        SalesQuote,
        SalesQuoteLineCategory,
        Site,
        SsrsAsyncReport,
        SysUserInfo,
        SystemUser,
        SystemUserRole,
        TransferOrder,
        UOMItem,
        UnitConversion,
        UnitOfMeasureConversion,
        /// <summary>
        /// Unsupported is an ordinary member with value 174, not an alias of Unknown, so a test for
        /// Unknown does not match it.
        /// </summary>
        Unsupported,
        UserInfo,
        Vendor,
        Warehouse,
        Worker,
        /// <summary>
        /// Four aliases of 0. XmlIgnore keeps them out of the serializer's name table, so 0 is
        /// written as Unknown. Enum.ToString on 0 may return any of the five names, because the
        /// framework does not fix which one it picks.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore] None = Unknown,
        [System.Xml.Serialization.XmlIgnore] Undefined = Unknown,
        /// <summary>
        /// Undefined and UNDEFINED differ only by case and both hold 0, so either spelling parses
        /// to the same value.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore] UNDEFINED = Unknown,
        /// <summary>
        /// A member added after this one without a value would get 1 (Empty's 0 plus one) and
        /// duplicate SalesQuotation.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore] Empty = Unknown
    }
}
