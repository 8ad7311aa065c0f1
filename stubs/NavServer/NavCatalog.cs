// Stands for the web services a Renlerio-enabled Microsoft Dynamics NAV / Business Central database publishes:
// the Renlerio pages (items, customers, sales documents, production orders and their lines, setup tables).
namespace Renlerio.Stubs.NavServer
{
    public static class NavCatalog
    {
        static readonly string[] ProdStatus = { "Simulated", "Planned", "Firm_Planned", "Released", "Finished" };

        public static NavPageDef[] Pages()
        {
            var list = new System.Collections.Generic.List<NavPageDef>
            {
                new NavPageDef("RenlerioUiSetup", "ObjectType", "ObjectID", "ButtonID")
                    .Option("ObjectType", "TableData", "Table", "Form", "Report", "Dataport", "Codeunit", "XMLport", "MenuSuite", "Page")
                    .Int("ObjectID", "ButtonID").Bool("IsUIEnabled").Int("DisplayWidth", "DisplayHeight"),
                new NavPageDef("RenlerioItem", "No") { NoSeries = "I" }
                    .Text("No", "Description", "Search_Description", "Base_Unit_of_Measure").Dec("Unit_Price")
                    .Text("Inventory_Posting_Group", "Gen_Prod_Posting_Group", "VAT_Prod_Posting_Group", "Item_Tracking_Code", "Routing_No", "Renlerio_Source_ID"),
                new NavPageDef("RenlerioCustomer", "No") { NoSeries = "C" }
                    .Text("No", "Name", "Address", "City", "Post_Code", "Country_Region_Code", "Phone_No", "E_Mail", "Currency_Code", "Customer_Price_Group"),
                new NavPageDef("RenlerioItemUnitOfMeasure", "Item_No", "Code").Text("Item_No", "Code").Dec("Qty_per_Unit_of_Measure"),
                new NavPageDef("RenlerioUnitOfMeasure", "Code").Text("Code", "Description"),
                new NavPageDef("RenlerioItemTrackingCode", "Code").Text("Code", "Description").Bool("SN_Specific_Tracking", "Lot_Specific_Tracking"),
                new NavPageDef("RenlerioInventoryPostingGroup", "Code").Text("Code", "Description"),
                new NavPageDef("RenlerioGenProdPostingGroup", "Code").Text("Code", "Description", "Def_VAT_Prod_Posting_Group"),
                new NavPageDef("RenlerioVatProdPostingGroup", "Code").Text("Code", "Description"),
                new NavPageDef("RenlerioWorkCenter", "No").Text("No", "Name", "Work_Center_Group_Code").Dec("Direct_Unit_Cost", "Capacity"),
                salesDocument("RenlerioSalesOrder", "SO", "Renlerio_Sales_Order_Line"),
                salesDocument("RenlerioSalesQuote", "SQ", "Renlerio_Sales_Quote_Line"),
                new NavPageDef("RenlerioSalesComment", "Document_Type", "No", "Document_Line_No", "Line_No")
                    .Option("Document_Type", "Quote", "Order", "Invoice", "Credit_Memo", "Blanket_Order", "Return_Order")
                    .Text("No").Int("Document_Line_No", "Line_No").Text("Comment", "Code").Date("Date"),
                new NavPageDef("RenlerioProdOrderComponent", "Status", "Prod_Order_No", "Prod_Order_Line_No", "Line_No")
                    .Option("Status", ProdStatus).Text("Prod_Order_No").Int("Prod_Order_Line_No", "Line_No")
                    .Text("Item_No", "Description").Dec("Quantity", "Quantity_per").Text("Location_Code").Date("Due_Date").Text("Renlerio_Source_ID"),
                new NavPageDef("RenlerioProdOrderRouting", "Status", "Prod_Order_No", "Routing_Reference_No", "Routing_No", "Operation_No")
                    .Option("Status", ProdStatus).Text("Prod_Order_No").Int("Routing_Reference_No").Text("Routing_No", "Operation_No")
                    .Option("Type", "Work_Center", "Machine_Center").Text("No", "Description", "Renlerio_Source_ID"),
                new NavPageDef("RenlerioProdOrderCmpCmt", "Status", "Prod_Order_No", "Prod_Order_Line_No", "Prod_Order_BOM_Line_No", "Line_No")
                    .Option("Status", ProdStatus).Text("Prod_Order_No").Int("Prod_Order_Line_No", "Prod_Order_BOM_Line_No", "Line_No")
                    .Text("Comment", "Code").Date("Date"),
                new NavPageDef("RenlerioProdOrderRtgCmt", "Status", "Prod_Order_No", "Routing_Reference_No", "Routing_No", "Operation_No", "Line_No")
                    .Option("Status", ProdStatus).Text("Prod_Order_No").Int("Routing_Reference_No").Text("Routing_No", "Operation_No").Int("Line_No")
                    .Text("Comment", "Code").Date("Date"),
            };
            // Each status page here gets a fixed series: the status's first letter plus PO, so
            // Released gives RPO. Business Central instead takes production order numbers from the
            // series set for each status in Manufacturing Setup.
            for (var i = 0; i < NavCodeunits.ProdOrderPages.Length; i++)
                list.Add(new NavPageDef(NavCodeunits.ProdOrderPages[i], "No") { NoSeries = ProdStatus[i].Substring(0, 1) + "PO" }
                    .Text("No", "Description").Option("Source_Type", "Item", "Family", "Sales_Header").Text("Source_No").Dec("Quantity").Date("Due_Date")
                    .Text("Location_Code", "Inventory_Posting_Group", "Gen_Prod_Posting_Group", "Gen_Bus_Posting_Group", "Renlerio_Source_ID")
                    .Part("ProdOrderLines", new NavPageDef("Renlerio_Prod_Order_Line", "Line_No")
                        .Int("Line_No").Text("Item_No", "Description").Dec("Quantity").Text("Location_Code").Date("Due_Date").Text("Routing_No", "Renlerio_Source_ID")));
            return list.ToArray();
        }

        static NavPageDef salesDocument(string name, string series, string lineType) =>
            new NavPageDef(name, "No") { NoSeries = series }
                .Text("No", "Sell_to_Customer_No", "Sell_to_Customer_Name").Option("Status", "Open", "Released", "Pending_Approval", "Pending_Prepayment")
                .Part("SalesLines", new NavPageDef(lineType, "Line_No")
                    .Int("Line_No").Option("Type", "_blank_", "G_L_Account", "Item", "Resource", "Fixed_Asset", "Charge_Item")
                    .Text("No", "Description").Dec("Quantity", "Unit_Price").Date("Shipment_Date")
                    .Int("Renlerio_Line_Number", "Renlerio_Nested_Line_Number").Text("Renlerio_Record_ID"));
    }
}
