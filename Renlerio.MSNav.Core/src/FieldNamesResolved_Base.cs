/*
 * Maps NAV/BC entity types to the property names their records use, so callers can look up values
 * and build filters through named members instead of literal strings. Each sealed subclass takes
 * an entity type in its constructor, picks the matching names in a switch, and throws
 * ArgumentException for any type it does not handle. Every member is get-only and assigned only in
 * the constructor, so an instance cannot change after it is built. The Extensions debug line
 * formatters read their property names from the sales line and production order containers.
 */
using Renlerio.MPC.Common.Integration.MSNav;
using System;

namespace Renlerio.MSNav.Core
{
    #region public class: FieldNamesResolved base type

    /// <summary>
    /// Base container for resolved NAV/BC field names.
    /// </summary>
    public abstract class FieldNamesResolved
    {
        /// <summary>
        /// The constructor is protected and empty: the base holds no data and only groups the
        /// per-table containers under one type.
        /// </summary>
        protected FieldNamesResolved()
        {
        }
    }
    #endregion

    #region public class: FieldNamesResolved_SalesHeader

    /// <summary>
    /// Container for resolved NAV/BC field names in the tables used in typical queries.
    /// </summary>
    public sealed class FieldNamesResolved_SalesHeader : FieldNamesResolved
    {
        /// <summary>
        /// Property names for a sales header record; one instance serves either a quote or an
        /// order.
        /// </summary>
        public string No { get; }
        public string SellToCustomerNo { get; }
        public string SellToCustomerName { get; }
        public string Status { get; }

        /// <summary>
        /// Accepts only SalesQuote and SalesOrder. Passing a line type such as SalesQuoteLines
        /// throws, because lines have their own container.
        /// </summary>
        public FieldNamesResolved_SalesHeader(MSNavEntityType entityType)
        {
            switch (entityType)
            {
                // The quote and order cases assign identical names, so both entity types produce
                // an equal set of names.
                case MSNavEntityType.SalesQuote:
                    No = "No";
                    SellToCustomerNo = "Sell_to_Customer_No";
                    SellToCustomerName = "Sell_to_Customer_Name";
                    Status = "Status";
                    break;
                case MSNavEntityType.SalesOrder:
                    No = "No";
                    SellToCustomerNo = "Sell_to_Customer_No";
                    SellToCustomerName = "Sell_to_Customer_Name";
                    Status = "Status";
                    break;
                // Any other entity type lands here; the message names the rejected value and this
                // class.
                default:
                    throw new ArgumentException(string.Format("Invalid {0}:{1} in {2} constructor",
                                                                nameof(entityType), entityType, nameof(FieldNamesResolved_SalesHeader)), nameof(entityType));
            }
        }
    }
    #endregion

    #region public class: FieldNamesResolved_SalesLine

    /// <summary>
    /// Container for resolved NAV/BC field names in the tables used in typical queries.
    /// </summary>
    public sealed class FieldNamesResolved_SalesLine : FieldNamesResolved
    {
        /// <summary>
        /// Property names for a sales line record. ToDebugLine_SalesLine reads LineNo, Type, No,
        /// Quantity, RenlerioNestedLineNumber, RenlerioRecordId and Description from here.
        /// </summary>
        public string No { get; }
        public string Description { get; }
        public string RenlerioLineNumber { get; }
        public string RenlerioRecordId { get; }
        public string RenlerioNestedLineNumber { get; }
        public string LineNo { get; }
        public string Quantity { get; }
        public string Type { get; }
        public string UnitPrice { get; }
        public string ShipmentDate { get; }

        /// <summary>
        /// Accepts only SalesQuoteLines and SalesOrderLines, the same two types
        /// ToDebugLine_SalesLine accepts. Header types such as SalesQuote throw.
        /// </summary>
        public FieldNamesResolved_SalesLine(MSNavEntityType entityType)
        {
            switch (entityType)
            {
                // Both line cases assign the same ten names, so quote lines and order lines are
                // read with identical keys.
                case MSNavEntityType.SalesQuoteLines:
                    Description = "Description";
                    RenlerioLineNumber = "Renlerio_Line_Number";
                    RenlerioRecordId = "Renlerio_Record_ID";
                    RenlerioNestedLineNumber = "Renlerio_Nested_Line_Number";
                    LineNo = "Line_No";
                    No = "No";
                    Quantity = "Quantity";
                    Type = "Type";
                    UnitPrice = "Unit_Price";
                    ShipmentDate = "Shipment_Date";
                    break;
                case MSNavEntityType.SalesOrderLines:
                    Description = "Description";
                    RenlerioLineNumber = "Renlerio_Line_Number";
                    RenlerioRecordId = "Renlerio_Record_ID";
                    RenlerioNestedLineNumber = "Renlerio_Nested_Line_Number";
                    LineNo = "Line_No";
                    No = "No";
                    Quantity = "Quantity";
                    Type = "Type";
                    UnitPrice = "Unit_Price";
                    ShipmentDate = "Shipment_Date";
                    break;
                default:
                    throw new ArgumentException(string.Format("Invalid {0}:{1} in {2} constructor",
                                                                nameof(entityType), entityType, nameof(FieldNamesResolved_SalesLine)), nameof(entityType));
            }
        }
    }
    #endregion


    #region public class: FieldNamesResolved_ProdOrderAll

    /// <summary>
    /// Container for resolved NAV/BC field names in the tables used in typical queries.
    /// </summary>
    public sealed class FieldNamesResolved_ProdOrderAll : FieldNamesResolved
    {
        /// <summary>
        /// Names for the production order header. This container bundles six record kinds under one
        /// object: header, order line, component, routing, component comment and routing comment.
        /// Each member's prefix names the kind it belongs to.
        /// </summary>
        public string ProdOrder_RenlerioSourceId { get; }
        public string ProdOrder_No { get; }
        public string ProdOrder_SourceType { get; }
        public string ProdOrder_SourceNo { get; }
        public string ProdOrder_Description { get; }
        public string ProdOrder_Quantity { get; }
        public string ProdOrder_DueDate { get; }
        public string ProdOrder_InventoryPostingGroup { get; }
        public string ProdOrder_GenProdPostingGroup { get; }
        public string ProdOrder_GenBusPostingGroup { get; }

        /// <summary>
        /// Names for production order lines. ProdOrderLine_ProdOrderLineNo maps to "Line_No", the
        /// same string other groups use for their own line numbers, so only the member prefix tells
        /// them apart.
        /// </summary>
        public string ProdOrderLine_ItemNo { get; }
        public string ProdOrderLine_Description { get; }
        public string ProdOrderLine_Quantity { get; }
        public string ProdOrderLine_ProdOrderLineNo { get; }
        public string ProdOrderLine_LocationCode { get; }
        public string ProdOrderLine_DueDate { get; }
        public string ProdOrderLine_RoutingNo { get; }

        /// <summary>
        /// Names for the component records of a production order. Component_ProdOrderNo and
        /// Component_ProdOrderLineNo hold the names of the order number and order line number
        /// fields.
        /// </summary>
        public string Component_LineNo { get; }
        public string Component_Status { get; }
        public string Component_ProdOrderNo { get; }
        public string Component_ProdOrderLineNo { get; }
        public string Component_ItemNo { get; }
        public string Component_Description { get; }
        public string Component_Quantity { get; }
        public string Component_QuantityPer { get; }
        public string Component_LocationCode { get; }
        public string Component_DueDate { get; }

        /// <summary>
        /// Names for routing records. ToDebugLine_RoutingLine reads Routing_RoutingReferenceNo,
        /// Routing_OperationNo, Routing_No and Routing_Description from this group.
        /// </summary>
        public string Routing_RoutingReferenceNo { get; }
        public string Routing_OperationNo { get; }
        public string Routing_RoutingNo { get; }
        public string Routing_No { get; }
        public string Routing_Description { get; }
        public string Routing_Status { get; }
        public string Routing_ProdOrderNo { get; }
        public string Routing_Type { get; }

        /// <summary>
        /// Names for comment records attached to components. Unlike the other groups, it holds both
        /// a Prod_Order_Line_No and a Prod_Order_BOM_Line_No name alongside its own Line_No.
        /// </summary>
        public string ComponentComment_ProdOrderLineNo { get; }
        public string ComponentComment_ProdOrderBomLineNo { get; }
        public string ComponentComment_LineNo { get; }
        public string ComponentComment_Comment { get; }
        public string ComponentComment_Status { get; }
        public string ComponentComment_ProdOrderNo { get; }
        public string ComponentComment_Date { get; }
        public string ComponentComment_Code { get; }

        /// <summary>
        /// Names for comment records attached to routings. It repeats the routing group's
        /// Routing_Reference_No, Operation_No and Routing_No names next to its own Line_No, Date,
        /// Comment and Code.
        /// </summary>
        public string RoutingComment_Status { get; }
        public string RoutingComment_ProdOrderNo { get; }
        public string RoutingComment_RoutingReferenceNo { get; }
        public string RoutingComment_OperationNo { get; }
        public string RoutingComment_RoutingNo { get; }
        public string RoutingComment_LineNo { get; }
        public string RoutingComment_Date { get; }
        public string RoutingComment_Comment { get; }
        public string RoutingComment_Code { get; }

        /// <summary>
        /// Accepts five kinds: ProdOrder, ProdOrderSimulated, ProdOrderPlanned,
        /// ProdOrderFirmPlanned and ProdOrderReleased. The switch fills only the header and
        /// order-line names; everything after it is the same for all five.
        /// </summary>
        public FieldNamesResolved_ProdOrderAll(MSNavEntityType entityType)
        {
            switch (entityType)
            {
                // All five cases assign identical header and line names, so the entity type
                // decides only whether construction succeeds, not which names it produces.
                case MSNavEntityType.ProdOrder:
                    ProdOrder_RenlerioSourceId = "Renlerio_Source_ID";
                    ProdOrder_No = "No";
                    ProdOrder_SourceType = "Source_Type";
                    ProdOrder_SourceNo = "Source_No";
                    ProdOrder_Description = "Description";
                    ProdOrder_Quantity = "Quantity";
                    ProdOrder_DueDate = "Due_Date";
                    ProdOrder_InventoryPostingGroup = "Inventory_Posting_Group";
                    ProdOrder_GenProdPostingGroup = "Gen_Prod_Posting_Group";
                    ProdOrder_GenBusPostingGroup = "Gen_Bus_Posting_Group";

                    ProdOrderLine_ItemNo = "Item_No";
                    ProdOrderLine_Description = "Description";
                    ProdOrderLine_Quantity = "Quantity";
                    ProdOrderLine_ProdOrderLineNo = "Line_No";
                    ProdOrderLine_LocationCode = "Location_Code";
                    ProdOrderLine_DueDate = "Due_Date";
                    ProdOrderLine_RoutingNo = "Routing_No";
                    break;
                case MSNavEntityType.ProdOrderSimulated:
                    ProdOrder_RenlerioSourceId = "Renlerio_Source_ID";
                    ProdOrder_No = "No";
                    ProdOrder_SourceType = "Source_Type";
                    ProdOrder_SourceNo = "Source_No";
                    ProdOrder_Description = "Description";
                    ProdOrder_Quantity = "Quantity";
                    ProdOrder_DueDate = "Due_Date";
                    ProdOrder_InventoryPostingGroup = "Inventory_Posting_Group";
                    ProdOrder_GenProdPostingGroup = "Gen_Prod_Posting_Group";
                    ProdOrder_GenBusPostingGroup = "Gen_Bus_Posting_Group";

                    ProdOrderLine_ItemNo = "Item_No";
                    ProdOrderLine_Description = "Description";
                    ProdOrderLine_Quantity = "Quantity";
                    ProdOrderLine_ProdOrderLineNo = "Line_No";
                    ProdOrderLine_LocationCode = "Location_Code";
                    ProdOrderLine_DueDate = "Due_Date";
                    ProdOrderLine_RoutingNo = "Routing_No";
                    break;
                case MSNavEntityType.ProdOrderPlanned:
                    ProdOrder_RenlerioSourceId = "Renlerio_Source_ID";
                    ProdOrder_No = "No";
                    ProdOrder_SourceType = "Source_Type";
                    ProdOrder_SourceNo = "Source_No";
                    ProdOrder_Description = "Description";
                    ProdOrder_Quantity = "Quantity";
                    ProdOrder_DueDate = "Due_Date";
                    ProdOrder_InventoryPostingGroup = "Inventory_Posting_Group";
                    ProdOrder_GenProdPostingGroup = "Gen_Prod_Posting_Group";
                    ProdOrder_GenBusPostingGroup = "Gen_Bus_Posting_Group";

                    ProdOrderLine_ItemNo = "Item_No";
                    ProdOrderLine_Description = "Description";
                    ProdOrderLine_Quantity = "Quantity";
                    ProdOrderLine_ProdOrderLineNo = "Line_No";
                    ProdOrderLine_LocationCode = "Location_Code";
                    ProdOrderLine_DueDate = "Due_Date";
                    ProdOrderLine_RoutingNo = "Routing_No";
                    break;
                case MSNavEntityType.ProdOrderFirmPlanned:
                    ProdOrder_RenlerioSourceId = "Renlerio_Source_ID";
                    ProdOrder_No = "No";
                    ProdOrder_SourceType = "Source_Type";
                    ProdOrder_SourceNo = "Source_No";
                    ProdOrder_Description = "Description";
                    ProdOrder_Quantity = "Quantity";
                    ProdOrder_DueDate = "Due_Date";
                    ProdOrder_InventoryPostingGroup = "Inventory_Posting_Group";
                    ProdOrder_GenProdPostingGroup = "Gen_Prod_Posting_Group";
                    ProdOrder_GenBusPostingGroup = "Gen_Bus_Posting_Group";

                    ProdOrderLine_ItemNo = "Item_No";
                    ProdOrderLine_Description = "Description";
                    ProdOrderLine_Quantity = "Quantity";
                    ProdOrderLine_ProdOrderLineNo = "Line_No";
                    ProdOrderLine_LocationCode = "Location_Code";
                    ProdOrderLine_DueDate = "Due_Date";
                    ProdOrderLine_RoutingNo = "Routing_No";
                    break;
                case MSNavEntityType.ProdOrderReleased:
                    ProdOrder_RenlerioSourceId = "Renlerio_Source_ID";
                    ProdOrder_No = "No";
                    ProdOrder_SourceType = "Source_Type";
                    ProdOrder_SourceNo = "Source_No";
                    ProdOrder_Description = "Description";
                    ProdOrder_Quantity = "Quantity";
                    ProdOrder_DueDate = "Due_Date";
                    ProdOrder_InventoryPostingGroup = "Inventory_Posting_Group";
                    ProdOrder_GenProdPostingGroup = "Gen_Prod_Posting_Group";
                    ProdOrder_GenBusPostingGroup = "Gen_Bus_Posting_Group";

                    ProdOrderLine_ItemNo = "Item_No";
                    ProdOrderLine_Description = "Description";
                    ProdOrderLine_Quantity = "Quantity";
                    ProdOrderLine_ProdOrderLineNo = "Line_No";
                    ProdOrderLine_LocationCode = "Location_Code";
                    ProdOrderLine_DueDate = "Due_Date";
                    ProdOrderLine_RoutingNo = "Routing_No";
                    break;
                // Because this throws, the assignments below the switch run only for the five
                // accepted types, and no built instance has its switch-set members left null.
                default:
                    throw new ArgumentException(string.Format("Invalid {0}:{1} in {2} constructor",
                                                                nameof(entityType), entityType, nameof(FieldNamesResolved_ProdOrderAll)), nameof(entityType));
            }
            // Component, routing and comment names do not depend on the order kind, so they are
            // set once, after the switch, for every accepted type.
            Component_LineNo = "Line_No";
            Component_Status = "Status";
            Component_ProdOrderNo = "Prod_Order_No";
            Component_ProdOrderLineNo = "Prod_Order_Line_No";
            Component_ItemNo = "Item_No";
            Component_Description = "Description";
            Component_Quantity = "Quantity";
            Component_QuantityPer = "Quantity_per";
            Component_LocationCode = "Location_Code";
            Component_DueDate = "Due_Date";

            // Routing_RoutingNo is "Routing_No", the same string as ProdOrderLine_RoutingNo, while
            // Routing_No is plain "No"; the two are different fields.
            Routing_RoutingReferenceNo = "Routing_Reference_No";
            Routing_OperationNo = "Operation_No";
            Routing_RoutingNo = "Routing_No";
            Routing_No = "No";
            Routing_Description = "Description";
            Routing_Status = "Status";
            Routing_ProdOrderNo = "Prod_Order_No";
            Routing_Type = "Type";

            // Both comment groups use "Date", "Comment" and "Code" for their content, plus
            // "Status" and "Prod_Order_No" like the component and routing groups.
            ComponentComment_ProdOrderLineNo = "Prod_Order_Line_No";
            ComponentComment_ProdOrderBomLineNo = "Prod_Order_BOM_Line_No";
            ComponentComment_LineNo = "Line_No";
            ComponentComment_Comment = "Comment";
            ComponentComment_Status = "Status";
            ComponentComment_ProdOrderNo = "Prod_Order_No";
            ComponentComment_Date = "Date";
            ComponentComment_Code = "Code";

            RoutingComment_Status = "Status";
            RoutingComment_ProdOrderNo = "Prod_Order_No";
            RoutingComment_RoutingReferenceNo = "Routing_Reference_No";
            RoutingComment_OperationNo = "Operation_No";
            RoutingComment_RoutingNo = "Routing_No";
            RoutingComment_LineNo = "Line_No";
            RoutingComment_Date = "Date";
            RoutingComment_Comment = "Comment";
            RoutingComment_Code = "Code";
        }
    }

    #endregion
}
