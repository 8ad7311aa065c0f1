/*
 * Gathers AX2012 field and member names as compile-time string constants, grouped in regions by
 * the AX document or entity they belong to, so other code can refer to a field through one named
 * constant instead of a repeated literal. Several constants hold the same text, because different
 * entities use the same field name. Being const, each value is copied into every calling assembly
 * when that assembly compiles, so a changed value takes effect there only after those assemblies
 * are rebuilt.
 */
using System;

namespace Renlerio.MSAx.Core.Sdk.Ax2012
{
    /// <summary>
    /// A listing of all the AX2012 entity field names that we change and or reference in Renlerio software
    /// </summary>
    public static class Ax2012FieldNames
    {
        #region Context Message
        /// <summary>
        /// These two are all lowercase, unlike every other name in this class; keep the case as it
        /// is, since a name that differs only in case is a different string.
        /// </summary>
        public const string Action = "action";
        public const string ActionSpecified = "actionSpecified";
        #endregion

        #region AxdSalesLine
        public const string SalesLine_RecId = "RecId";
        /// <summary>
        /// Names ending in Specified follow the .NET XmlSerializer convention of a boolean
        /// companion that says whether the matching value, here RecId, is present, which is why
        /// each is listed next to the name it goes with.
        /// </summary>
        public const string SalesLine_RecIdSpecified = "RecIdSpecified";
        public const string SalesLine_SalesCategory = "SalesCategory";
        public const string SalesLine_ItemId = "ItemId";
        public const string SalesLine_Price = "SalesPrice";
        public const string SalesLine_PriceSpecified = "SalesPriceSpecified";
        public const string SalesLine_Quantity = "SalesQty";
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
        /// <summary>
        /// These project quote names sit in the sales line region although their prefix differs;
        /// each has a Specified companion except ProjCategoryId.
        /// </summary>
        public const string ProjectQuote_AccountType = "AccountType";
        public const string ProjectQuote_AccountTypeSpecified = "AccountTypeSpecified";
        public const string ProjectQuote_ProjTransType = "ProjTransType";
        public const string ProjectQuote_ProjTransTypeSpecified = "ProjTransTypeSpecified";
        public const string ProjectQuote_ProjCategoryId = "ProjCategoryId";
        #endregion

        #region AxdEntity_SalesLineCategory
        public const string SalesLineCategory_HierarchyName = "CategoryHierarchy_Name";
        public const string SalesLineCategory_Name = "Name";
        #endregion

        #region AxdSalesOrder
        public const string SalesOrder_PurchOrderFormNum = "PurchOrderFormNum";
        public const string SalesOrder_InventSiteId = "InventSiteId";
        public const string SalesOrder_DocuRefHeader = "DocuRefHeader";
        #endregion

        #region AxdSalesQuote
        /// <summary>
        /// Same text as SalesOrder_InventSiteId, but a separate constant, so changing one leaves
        /// the other as it is.
        /// </summary>
        public const string SalesQuotation_InventSiteId = "InventSiteId";
        #endregion

        #region AxdEntity_InventTable
        public const string Product_ProductDimGroup = "ProductDimensionGroup";
        public const string Product_StorageDimGroup = "StorageDimensionGroup";
        public const string Product_TrackingDimGroup = "TrackingDimensionGroup";
        public const string Product_UnitId = "UnitId";
        public const string Product_ModelGroup = "InventModelGroupItem";
        public const string Product_ItemGroup = "InventItemGroupItem";
        public const string Product_Language = "Language";
        #endregion

        #region AxdEntity_InventTableBOM
        /// <summary>
        /// UnitId, SiteId and ConfigId repeat the text of Product_UnitId and the route constants
        /// below; each entity keeps its own constant.
        /// </summary>
        public const string Bom_UnitId = "UnitId";
        public const string Bom_SiteId = "SiteId";
        public const string Bom_ConfigId = "ConfigId";
        #endregion

        #region AxdEntity_RouteVersion
        public const string Route_SiteId = "SiteId";
        public const string Route_ConfigId = "ConfigId";
        #endregion

        #region RenlerioCustomFields
        /// <summary>
        /// Custom Exp_ fields on the sales line; only the line number has a Specified companion.
        /// The same three values, line number, nested line number and record id, are the keys that
        /// IAx7ExtensionProxy.GetDocuRefsForExpOption takes.
        /// </summary>
        public const string SalesLine_RenlerioLineNumberSpecified = "Exp_linenumberSpecified";
        public const string SalesLine_RenlerioLineNumber = "Exp_linenumber";
        public const string SalesLine_RenlerioRecordId = "Exp_recordid";
        public const string SalesLine_RenlerioNestedLineNumber = "Exp_nestedlinenumber";
        #endregion

        #region DocuRefLine
        public const string DocuRefLine_Name = "Name";
        public const string DocuRefLine_Notes = "Notes";
        public const string DocuRefLine_TypeId = "TypeId";
        public const string DocuRefLine_Restriction = "Restriction";
        public const string DocuRefLine_RestrictionSpecified = "RestrictionSpecified";
        /// <summary>
        /// A custom field on the document reference line, with its own Specified companion.
        /// </summary>
        public const string DocuRefLine_ExpConfigLineId = "ExpConfigLineId";
        public const string DocuRefLine_ExpConfigLineIdSpecified = "ExpConfigLineIdSpecified";
        #endregion
    }
}
