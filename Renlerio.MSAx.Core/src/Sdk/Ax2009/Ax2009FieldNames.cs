/*
 * Holds the string names used to read or set nodes on Ax2009 service objects, grouped by entity
 * through the prefix before the underscore. Every member is a public const, so its value is copied
 * into each calling assembly at compile time, and code that uses it must be rebuilt after a value
 * changes. Several entities share a string, such as "SiteId" for both Bom and Route, so the
 * prefix, not the value, tells which entity a name belongs to.
 */
namespace Renlerio.MSAx.Core.Sdk.Ax2009 {
    /// <summary>
    /// Provides human-readable names for all of the nodes of the Renlerio AIF Service.
    /// These names may change as the schema for the Service changes.
    /// </summary>
    public static class Ax2009FieldNames {
        public const string Action = "action";
        public const string ActionSpecified = "actionSpecified";

        /// <summary>
        /// Each Specified name pairs with the value name above it; in .NET XML-serialized types
        /// such a bool companion must be true for its value to be written, so setting a value
        /// without its flag may send nothing.
        /// </summary>
        public const string SalesLine_RecId = "RecId";
        public const string SalesLine_RecIdSpecified = "RecIdSpecified";
        public const string SalesLine_SalesCategory = "SalesCategory";
        public const string SalesLine_ItemId = "ItemId";
        /// <summary>
        /// The constant names differ from the strings they hold, for example Price is "SalesPrice"
        /// and Quantity is "SalesQty", so match properties by the value.
        /// </summary>
        public const string SalesLine_Price = "SalesPrice";
        public const string SalesLine_PriceSpecified = "SalesPriceSpecified";
        public const string SalesLine_Quantity = "SalesQty";
        public const string SalesLine_QuantitySpecified = "SalesQtySpecified";
        public const string SalesLine_Unit = "SalesUnit";
        public const string SalesLine_LineNum = "LineNum";
        public const string SalesLine_LineNumSpecified = "LineNumSpecified";
        public const string SalesLine_LineDlvAddr = "LineDlvAddr";
        public const string SalesLine_LineAmount = "LineAmount";
        public const string SalesLine_LineAmountSpecified = "LineAmountSpecified";
        public const string SalesLine_SalesLine = "SalesLine";
        public const string SalesLine_SalesQuotationLine = "SalesQuotationLine";
        public const string SalesLine_ItemBOMId = "ItemBOMId";
        public const string SalesLine_ItemRouteId = "ItemRouteId";
        public const string SalesLine_InventDim = "InventDim";
        public const string SalesLine_DocuRefLine = "DocuRefLine";
        public const string SalesLine_MarkupTransLine = "MarkupTransLine";
        public const string SalesLine_LineCarrierAddr = "LineCarrierAddr";
        public const string SalesLine_SystemEntryChangePolicy = "SystemEntryChangePolicy";
        public const string SalesLine_SystemEntryChangePolicySpecified = "SystemEntryChangePolicySpecified";
        public const string SalesLine_SystemEntrySource = "SystemEntrySource";
        public const string SalesLine_SystemEntrySourceSpecified = "SystemEntrySourceSpecified";


        public const string ProjectQuote_AccountType = "AccountType";
        public const string ProjectQuote_AccountTypeSpecified = "AccountTypeSpecified";
        public const string ProjectQuote_ProjTransType = "ProjTransType";
        public const string ProjectQuote_ProjTransTypeSpecified = "ProjTransTypeSpecified";
        public const string ProjectQuote_ProjCategoryId = "ProjCategoryId";

        /// <summary>
        /// Here the underscore is part of the name itself, "CategoryHierarchy_Name", not an entity
        /// prefix.
        /// </summary>
        public const string SalesLineCategory_HierarchyName = "CategoryHierarchy_Name";
        public const string SalesLineCategory_Name = "Name";

        public const string SalesOrder_PurchOrderFormNum = "PurchOrderFormNum";
        public const string SalesOrder_InventSiteId = "InventSiteId";
        public const string SalesOrder_DocuRefHeader = "DocuRefHeader";

        /// <summary>
        /// Holds the same string as SalesOrder_InventSiteId; as a separate constant it can change
        /// without affecting the order name.
        /// </summary>
        public const string SalesQuotation_InventSiteId = "InventSiteId";

        /// <summary>
        /// These Product names, like the Bom and Route ones below, repeat values in
        /// DefaultPropertyNames, but the two classes are independent, so editing one leaves the
        /// other unchanged.
        /// </summary>
        public const string Product_ProductDimGroup = "ProductDimensionGroup";
        public const string Product_StorageDimGroup = "StorageDimensionGroup";
        public const string Product_TrackingDimGroup = "TrackingDimensionGroup";
        public const string Product_UnitId = "UnitId";
        public const string Product_ModelGroup = "InventModelGroupItem";
        public const string Product_ItemGroup = "InventItemGroupItem";
        public const string Product_Language = "Language";

        public const string Bom_UnitId = "UnitId";
        public const string Bom_SiteId = "SiteId";
        public const string Bom_ConfigId = "ConfigId";

        public const string Route_SiteId = "SiteId";
        public const string Route_ConfigId = "ConfigId";

        /// <summary>
        /// These use a lower-case Exp_ prefix unlike the other SalesLine names, and only the line
        /// number has a Specified partner.
        /// </summary>
        public const string SalesLine_RenlerioLineNumberSpecified = "Exp_linenumberSpecified";
        public const string SalesLine_RenlerioLineNumber = "Exp_linenumber";
        public const string SalesLine_RenlerioRecordId = "Exp_recordid";
        public const string SalesLine_RenlerioNestedLineNumber = "Exp_nestedlinenumber";

        public const string DocuRefLine_Name = "Name";
        public const string DocuRefLine_Notes = "Notes";
        public const string DocuRefLine_TypeId = "TypeId";
        public const string DocuRefLine_Restriction = "Restriction";
        public const string DocuRefLine_RestrictionSpecified = "RestrictionSpecified";
        public const string DocuRefLine_ExpConfigLineId = "ExpConfigLineId";
        public const string DocuRefLine_ExpConfigLineIdSpecified = "ExpConfigLineIdSpecified";
    }
}
