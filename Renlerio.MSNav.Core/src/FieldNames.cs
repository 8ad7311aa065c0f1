/*
 * Gathers Dynamics NAV field-name strings as public constants, grouped by record type in regions,
 * each constant named after its group and field. Only the string values matter at run time, and
 * many groups share identical values such as "Description", "No" or "Line_No". The members are
 * const, so their values are compiled into every assembly that uses them, and changing one here
 * needs those callers rebuilt. Values use underscores between words and exact letter case, so
 * edits must keep that spelling.
 */
using System;

namespace Renlerio.MSNav.Core
{
    /// <summary>
    /// Constants for MS Dyn NAV Field names
    /// 
    /// </summary>
    public static class FieldNames
    {
        #region Item Tables

        #region ItemUnitOfMeasure
        /// <summary>
        /// The unit code field uses the plain value "Code", the same string as the Code constants
        /// in the three comment groups.
        /// </summary>
        public const string ItemUnitOfMeasure_Code = "Code";
        public const string ItemUnitOfMeasure_ItemNo = "Item_No";
        /// <summary>
        /// The lower-case "per" is part of the value, as in Quantity_per further down; any ordinal
        /// comparison treats a different case as a different field.
        /// </summary>
        public const string ItemUnitOfMeasure_QtyPerUnitOfMeasure = "Qty_per_Unit_of_Measure";
        #endregion

        #region Item
        /// <summary>
        /// The item's own number is "No", while records that point at an item, like the
        /// unit-of-measure and line groups, use "Item_No".
        /// </summary>
        public const string Item_BaseUnitOfMeasure = "Base_Unit_of_Measure";
        public const string Item_Description = "Description";
        public const string Item_No = "No";
        public const string Item_SearchDescription = "Search_Description";
        /// <summary>
        /// Same value as SalesOrderLine_UnitPrice and SalesQuoteLine_UnitPrice.
        /// </summary>
        public const string Item_UnitPrice = "Unit_Price";
        /// <summary>
        /// These two posting-group values also appear in each production order header group below.
        /// </summary>
        public const string Item_InventoryPostingGroup = "Inventory_Posting_Group";
        public const string Item_GenProdPostingGroup = "Gen_Prod_Posting_Group";
        #endregion

        #endregion

        #region Production Orders
        #region SimulateProdOrderLine
        /// <summary>
        /// The five line groups for simulated, planned, firm planned, released and finished orders
        /// hold the same seven values; only the constant name tells the status apart.
        /// </summary>
        public const string SimulatedProdOrderLine_Description = "Description";
        public const string SimulatedProdOrderLine_ItemNo = "Item_No";
        /// <summary>
        /// Despite the constant name, the value is "Line_No", not the "Prod_Order_Line_No" used by
        /// the component and comment groups.
        /// </summary>
        public const string SimulatedProdOrderLine_ProdOrderLineNo = "Line_No";
        public const string SimulatedProdOrderLine_Quantity = "Quantity";
        public const string SimulatedProdOrderLine_LocationCode = "Location_Code";
        public const string SimulatedProdOrderLine_DueDate = "Due_Date";
        public const string SimulatedProdOrderLine_RoutingNo = "Routing_No";
        #endregion

        #region SimulateProdOrder
        /// <summary>
        /// The five header groups share these nine values. None of the status-specific groups has a
        /// Status constant, unlike the component and routing groups.
        /// </summary>
        public const string SimulatedProdOrder_Description = "Description";
        /// <summary>
        /// The header's own number is "No"; component, routing and comment records refer to it
        /// through "Prod_Order_No".
        /// </summary>
        public const string SimulatedProdOrder_No = "No";
        public const string SimulatedProdOrder_Quantity = "Quantity";
        public const string SimulatedProdOrder_DueDate = "Due_Date";
        public const string SimulatedProdOrder_SourceNo = "Source_No";
        /// <summary>
        /// Source_No and Source_Type are kept as a pair in every header group.
        /// </summary>
        public const string SimulatedProdOrder_SourceType = "Source_Type";
        public const string SimulatedProdOrder_InventoryPostingGroup = "Inventory_Posting_Group";
        public const string SimulatedProdOrder_GenProdPostingGroup = "Gen_Prod_Posting_Group";
        public const string SimulatedProdOrder_GenBusPostingGroup = "Gen_Bus_Posting_Group";
        #endregion

        #region PlannedProdOrderLine
        /// <summary>
        /// Same values as the simulated line group above.
        /// </summary>
        public const string PlannedProdOrderLine_Description = "Description";
        public const string PlannedProdOrderLine_ItemNo = "Item_No";
        public const string PlannedProdOrderLine_ProdOrderLineNo = "Line_No";
        public const string PlannedProdOrderLine_Quantity = "Quantity";
        public const string PlannedProdOrderLine_LocationCode = "Location_Code";
        public const string PlannedProdOrderLine_DueDate = "Due_Date";
        public const string PlannedProdOrderLine_RoutingNo = "Routing_No";
        #endregion

        #region PlannedProdOrder
        /// <summary>
        /// Same values as the simulated header group.
        /// </summary>
        public const string PlannedProdOrder_Description = "Description";
        public const string PlannedProdOrder_No = "No";
        public const string PlannedProdOrder_Quantity = "Quantity";
        public const string PlannedProdOrder_DueDate = "Due_Date";
        public const string PlannedProdOrder_SourceNo = "Source_No";
        public const string PlannedProdOrder_SourceType = "Source_Type";
        public const string PlannedProdOrder_InventoryPostingGroup = "Inventory_Posting_Group";
        public const string PlannedProdOrder_GenProdPostingGroup = "Gen_Prod_Posting_Group";
        public const string PlannedProdOrder_GenBusPostingGroup = "Gen_Bus_Posting_Group";
        #endregion

        #region FirmPlannedProdOrderLine
        /// <summary>
        /// Same values as the other line groups.
        /// </summary>
        public const string FirmPlannedProdOrderLine_Description = "Description";
        public const string FirmPlannedProdOrderLine_ItemNo = "Item_No";
        public const string FirmPlannedProdOrderLine_ProdOrderLineNo = "Line_No";
        public const string FirmPlannedProdOrderLine_Quantity = "Quantity";
        public const string FirmPlannedProdOrderLine_LocationCode = "Location_Code";
        public const string FirmPlannedProdOrderLine_DueDate = "Due_Date";
        public const string FirmPlannedProdOrderLine_RoutingNo = "Routing_No";
        #endregion

        #region FirmPlannedProdOrder
        /// <summary>
        /// Same values as the other header groups.
        /// </summary>
        public const string FirmPlannedProdOrder_Description = "Description";
        public const string FirmPlannedProdOrder_No = "No";
        public const string FirmPlannedProdOrder_Quantity = "Quantity";
        public const string FirmPlannedProdOrder_DueDate = "Due_Date";
        public const string FirmPlannedProdOrder_SourceNo = "Source_No";
        public const string FirmPlannedProdOrder_SourceType = "Source_Type";
        public const string FirmPlannedProdOrder_InventoryPostingGroup = "Inventory_Posting_Group";
        public const string FirmPlannedProdOrder_GenProdPostingGroup = "Gen_Prod_Posting_Group";
        public const string FirmPlannedProdOrder_GenBusPostingGroup = "Gen_Bus_Posting_Group";
        #endregion

        #region ReleasedProdOrderLine
        /// <summary>
        /// Same values as the other line groups.
        /// </summary>
        public const string ReleasedProdOrderLine_Description = "Description";
        public const string ReleasedProdOrderLine_ItemNo = "Item_No";
        public const string ReleasedProdOrderLine_ProdOrderLineNo = "Line_No";
        public const string ReleasedProdOrderLine_Quantity = "Quantity";
        public const string ReleasedProdOrderLine_LocationCode = "Location_Code";
        public const string ReleasedProdOrderLine_DueDate = "Due_Date";
        public const string ReleasedProdOrderLine_RoutingNo = "Routing_No";
        #endregion

        #region ReleasedProdOrder
        /// <summary>
        /// Same values as the other header groups.
        /// </summary>
        public const string ReleasedProdOrder_Description = "Description";
        public const string ReleasedProdOrder_No = "No";
        public const string ReleasedProdOrder_Quantity = "Quantity";
        public const string ReleasedProdOrder_DueDate = "Due_Date";
        public const string ReleasedProdOrder_SourceNo = "Source_No";
        public const string ReleasedProdOrder_SourceType = "Source_Type";
        public const string ReleasedProdOrder_InventoryPostingGroup = "Inventory_Posting_Group";
        public const string ReleasedProdOrder_GenProdPostingGroup = "Gen_Prod_Posting_Group";
        public const string ReleasedProdOrder_GenBusPostingGroup = "Gen_Bus_Posting_Group";
        #endregion

        #region FinishedProdOrderLine
        /// <summary>
        /// Same values as the other line groups.
        /// </summary>
        public const string FinishedProdOrderLine_Description = "Description";
        public const string FinishedProdOrderLine_ItemNo = "Item_No";
        public const string FinishedProdOrderLine_ProdOrderLineNo = "Line_No";
        public const string FinishedProdOrderLine_Quantity = "Quantity";
        public const string FinishedProdOrderLine_LocationCode = "Location_Code";
        public const string FinishedProdOrderLine_DueDate = "Due_Date";
        public const string FinishedProdOrderLine_RoutingNo = "Routing_No";
        #endregion

        #region FinishedProdOrder
        /// <summary>
        /// Same values as the other header groups.
        /// </summary>
        public const string FinishedProdOrder_Description = "Description";
        public const string FinishedProdOrder_No = "No";
        public const string FinishedProdOrder_Quantity = "Quantity";
        public const string FinishedProdOrder_DueDate = "Due_Date";
        public const string FinishedProdOrder_SourceNo = "Source_No";
        public const string FinishedProdOrder_SourceType = "Source_Type";
        public const string FinishedProdOrder_InventoryPostingGroup = "Inventory_Posting_Group";
        public const string FinishedProdOrder_GenProdPostingGroup = "Gen_Prod_Posting_Group";
        public const string FinishedProdOrder_GenBusPostingGroup = "Gen_Bus_Posting_Group";
        #endregion

        #region ProdOrderComponent
        /// <summary>
        /// This group holds both its own "Line_No" and "Prod_Order_Line_No" for the order line it
        /// belongs to, plus "Prod_Order_No" and "Status". So unlike the status-specific groups, its
        /// records carry the status as a field.
        /// </summary>
        public const string ProdOrderComponent_Description = "Description";
        public const string ProdOrderComponent_ItemNo = "Item_No";
        public const string ProdOrderComponent_LineNo = "Line_No";
        public const string ProdOrderComponent_ProdOrderLineNo = "Prod_Order_Line_No";
        public const string ProdOrderComponent_ProdOrderNo = "Prod_Order_No";
        public const string ProdOrderComponent_Quantity = "Quantity";
        /// <summary>
        /// "Quantity_per" and "Quantity" are separate fields with separate constants; the values
        /// differ only by the suffix.
        /// </summary>
        public const string ProdOrderComponent_QuantityPer = "Quantity_per";
        public const string ProdOrderComponent_Status = "Status";
        public const string ProdOrderComponent_LocationCode = "Location_Code";
        public const string ProdOrderComponent_DueDate = "Due_Date";
        #endregion

        #region ProdOrderRouting
        /// <summary>
        /// Routing has both "No" and "Routing_No", and "Routing_Reference_No" besides. The routing
        /// comment group repeats the last two together with "Operation_No".
        /// </summary>
        public const string ProdOrderRouting_No = "No";
        public const string ProdOrderRouting_Description = "Description";
        public const string ProdOrderRouting_OperationNo = "Operation_No";
        public const string ProdOrderRouting_RoutingNo = "Routing_No";
        public const string ProdOrderRouting_ProdOrderNo = "Prod_Order_No";
        public const string ProdOrderRouting_RoutingReferenceNo = "Routing_Reference_No";
        /// <summary>
        /// As with components, the status appears here as a field value, not through the group
        /// name.
        /// </summary>
        public const string ProdOrderRouting_Status = "Status";
        public const string ProdOrderRouting_Type = "Type";
        #endregion
        #endregion

        #region Sales Order

        #region SalesOrderLine
        /// <summary>
        /// The order-line and quote-line groups have pairwise identical values; "No" here is the
        /// same string as the header's "No".
        /// </summary>
        public const string SalesOrderLine_Description = "Description";
        public const string SalesOrderLine_No = "No";
        public const string SalesOrderLine_Quantity = "Quantity";
        public const string SalesOrderLine_Type = "Type";
        public const string SalesOrderLine_UnitPrice = "Unit_Price";
        public const string SalesOrderLine_LineNo = "Line_No";
        public const string SalesOrderLine_ShipmentDate = "Shipment_Date";
        #endregion

        #region SalesOrder
        /// <summary>
        /// The order and quote header groups also match value for value.
        /// </summary>
        public const string SalesOrder_No = "No";
        public const string SalesOrder_SellToCustomerName = "Sell_to_Customer_Name";
        public const string SalesOrder_SellToCustomerNo = "Sell_to_Customer_No";
        public const string SalesOrder_Status = "Status";
        #endregion

        #region SalesQuoteLine
        /// <summary>
        /// Same values as the order-line group.
        /// </summary>
        public const string SalesQuoteLine_Description = "Description";
        public const string SalesQuoteLine_No = "No";
        public const string SalesQuoteLine_Quantity = "Quantity";
        public const string SalesQuoteLine_Type = "Type";
        public const string SalesQuoteLine_UnitPrice = "Unit_Price";
        public const string SalesQuoteLine_LineNo = "Line_No";
        public const string SalesQuoteLine_ShipmentDate = "Shipment_Date";
        #endregion

        #region SalesQuote
        /// <summary>
        /// Same values as the order header group.
        /// </summary>
        public const string SalesQuote_No = "No";
        public const string SalesQuote_SellToCustomerName = "Sell_to_Customer_Name";
        public const string SalesQuote_SellToCustomerNo = "Sell_to_Customer_No";
        public const string SalesQuote_Status = "Status";
        #endregion

        #endregion

        #region Comment

        #region ProdOrderComponentComment
        /// <summary>
        /// The first four values match component fields "Status", "Prod_Order_No" and
        /// "Prod_Order_Line_No", with "Prod_Order_BOM_Line_No" taking the value of a component's
        /// "Line_No" role. "BOM" is upper case in the value.
        /// </summary>
        public const string ProdOrderComponentComment_Status = "Status";
        public const string ProdOrderComponentComment_ProdOrderNo = "Prod_Order_No";
        public const string ProdOrderComponentComment_ProdOrderLineNo = "Prod_Order_Line_No";
        public const string ProdOrderComponentComment_ProdOrderBomLineNo = "Prod_Order_BOM_Line_No";
        /// <summary>
        /// "Line_No" here is the comment's own line, separate from the BOM line number above.
        /// </summary>
        public const string ProdOrderComponentComment_LineNo = "Line_No";
        public const string ProdOrderComponentComment_Comment = "Comment";
        public const string ProdOrderComponentComment_Code = "Code";
        public const string ProdOrderComponentComment_Date = "Date";
        #endregion

        #region ProdOrderRoutingComment
        /// <summary>
        /// The first five values repeat the routing group's "Status", "Prod_Order_No",
        /// "Operation_No", "Routing_No" and "Routing_Reference_No".
        /// </summary>
        public const string ProdOrderRoutingComment_Status = "Status";
        public const string ProdOrderRoutingComment_ProdOrderNo = "Prod_Order_No";
        public const string ProdOrderRoutingComment_OperationNo = "Operation_No";
        public const string ProdOrderRoutingComment_RoutingNo = "Routing_No";
        public const string ProdOrderRoutingComment_RoutingReferenceNo = "Routing_Reference_No";
        public const string ProdOrderRoutingComment_LineNo = "Line_No";
        /// <summary>
        /// "Comment", "Code" and "Date" appear with the same values in all three comment groups.
        /// </summary>
        public const string ProdOrderRoutingComment_Comment = "Comment";
        public const string ProdOrderRoutingComment_Code = "Code";
        public const string ProdOrderRoutingComment_Date = "Date";
        #endregion

        #region SalesCommentLine
        /// <summary>
        /// Sales comments pair "Document_Type" and "No" with "Document_Line_No" and their own
        /// "Line_No".
        /// </summary>
        public const string SalesCommentLine_DocumentType = "Document_Type";
        public const string SalesCommentLine_No = "No";
        public const string SalesCommentLine_DocumentLineNo = "Document_Line_No";
        public const string SalesCommentLine_LineNo = "Line_No";
        public const string SalesCommentLine_Comment = "Comment";
        public const string SalesCommentLine_Code = "Code";
        public const string SalesCommentLine_Date = "Date";
        #endregion

        #endregion

        #region Renlerio Custom Fields

        #region Production Order
        /// <summary>
        /// All five constants equal "Renlerio_Source_ID". Used as case labels in one switch, two of
        /// them would be a compile-time duplicate label.
        /// </summary>
        public const string SimulatedProdOrder_RenlerioSourceId = "Renlerio_Source_ID";
        public const string PlannedProdOrder_RenlerioSourceId = "Renlerio_Source_ID";
        public const string FirmPlannedProdOrder_RenlerioSourceId = "Renlerio_Source_ID";
        public const string ReleasedProdOrder_RenlerioSourceId = "Renlerio_Source_ID";
        public const string FinishedProdOrder_RenlerioSourceId = "Renlerio_Source_ID";
        #endregion

        #region Sales
        /// <summary>
        /// The three custom line fields have identical values for orders and quotes, so the same
        /// strings serve both line types.
        /// </summary>
        public const string SalesOrderLine_RenlerioLineNumber = "Renlerio_Line_Number";
        public const string SalesOrderLine_RenlerioRecordId = "Renlerio_Record_ID";
        /// <summary>
        /// "Renlerio_Nested_Line_Number" is a separate field from "Renlerio_Line_Number"; the two
        /// differ only by "Nested_".
        /// </summary>
        public const string SalesOrderLine_RenlerioNestedLineNumber = "Renlerio_Nested_Line_Number";
        public const string SalesQuoteLine_RenlerioLineNumber = "Renlerio_Line_Number";
        public const string SalesQuoteLine_RenlerioRecordId = "Renlerio_Record_ID";
        public const string SalesQuoteLine_RenlerioNestedLineNumber = "Renlerio_Nested_Line_Number";
        #endregion

        #endregion
    }
}
