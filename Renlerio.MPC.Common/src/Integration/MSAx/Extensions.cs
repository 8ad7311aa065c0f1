/*
 * Maps AX enum values to display names by casting each value to int and indexing a fixed table, so
 * each table's row order must follow the enum's numeric values. Configurable types have a singular
 * and a plural column; mappable object types have one name each. A value outside a table's range
 * throws IndexOutOfRangeException.
 */
using Renlerio.MPC.Common.Integration.MSAx;

namespace Renlerio.MPC.Common.Integration.MSAx
{
    public static class Extensions
    {
        public static string ToDisplayName(this MSAxConfigurableType axConfigurableType)
        {
            // ReSharper disable once PossibleNullReferenceException
            return _entityNames[(int) axConfigurableType, 0];
        }

        public static string ToDisplayNamePlural(this MSAxConfigurableType axConfigurableType)
        {
            // ReSharper disable once PossibleNullReferenceException
            return _entityNames[(int) axConfigurableType, 1];
        }

        public static string ToDisplayName(this MSAxMappableObjectType axMappableObjectType)
        {
            // Index 0 is the placeholder (select a type), not a real type.
            return _mappableObjectTypeNames[(int) axMappableObjectType];
        }

        /// <summary>
        /// Row 0 is (unknown), and each later row is labelled by the comment above it with the
        /// member it serves; there are 19 rows, so valid values run from 0 to 18.
        /// </summary>
        private static readonly string[,] _entityNames =
        {
            {"(unknown)", "(unknown)"},
            //MSAxConfigurableType.SalesQuotation
            {"Sales Quotation", "Sales Quotations"},
            //MSAxConfigurableType.SalesQuotationLine
            {"Sales Quotation Lines", "Sales Quotations Lines"},
            //MSAxConfigurableType.SalesOrder
            {"Sales Order", "Sales Orders"},
            //MSAxConfigurableType.SalesOrderLine
            {"Sales Order Lines", "Sales Order Lines"},
            //MSAxConfigurableType.ConfigurableCustomer_sp
            {"Customer", "Customer"},
            //MSAxConfigurableType.ConfigurableProduct
            {"Product", "Product"},
            //MSAxConfigurableType.BOM_sp
            {"Bill of Materials", "Bill of Materials"},
            //MSAxConfigurableType.BOMMaterial_sp
            {"Bill of Materials Table", "Bill of Materials Table"},
            //MSAxConfigurableType.BOMCalcGroup_sp
            {"Bill of Materials Version", "Bill of Materials Version"},
            //MSAxConfigurableType.Route_sp
            {"Route", "Route"},
            //MSAxConfigurableType.RouteOpr_sp
            {"Route Table", "Route Table"},
            //MSAxConfigurableType.RouteName_sp
            {"Route Version", "Route Version"},
            //MSAxConfigurableType.SalesQuoteLineCategory
            {"Sales Quotation Line Category", "Sales Quotation Line Category"},
            //MSAxConfigurableType.SalesOrderLineCategory
            {"Sales Order Line Category", "Sales Order Line Category"},
            //MSAxConfigurableType.HcmWorker
            {"User", "User"},
            //MSAxConfigurableType.UserInfo
            {"Sys User", "Sys User"},
            //MSAxConfigurableType.DirPartyTable
            {"Dir Party", "Dir Party"},
            //MSAxConfigurableType.HcmWorkerPersonHcmPerson
            {"Person Party", "Person Party"}
        };

        /// <summary>
        /// Five entries, with valid indexes 0 to 4. Orders come before quotations here, the reverse
        /// of the table above.
        /// </summary>
        private static readonly string[] _mappableObjectTypeNames =
        {
            "(select a type)", "Sales Order", "Sales Order Lines", "Sales Quotation", "Sales Quotation Lines"
        };
    }
}
