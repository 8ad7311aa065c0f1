/*
 * Holds property names for sales headers, BOMs, routes, products and dimensions. Many match values
 * in Ax2009FieldNames, yet some differ: Dimensions_SiteId is "ShippingSiteId" where the Ax2009 Bom
 * and Route names use "SiteId", and Product_ConfigId, Product_ItemNumber, Bom_BomId and the Route
 * ids exist only here. As public consts, the values are copied into callers at compile time, so
 * changing one needs a rebuild of the code that uses it.
 */
namespace Renlerio.MSAx.Core.Sdk {

    /// <summary>
    /// Provides constants for the property names that are used by the Renlerio API.
    /// </summary>
    public static class DefaultPropertyNames {
        public const string Header_SalesOrderId = "SalesOrder";
        public const string Header_SalesOrderNum = "SalesOrderNumber";

        public const string Bom_UnitId = "UnitId";
        public const string Bom_SiteId = "SiteId";
        public const string Bom_ConfigId = "ConfigId";
        public const string Bom_BomId = "BOMId";

        public const string Route_SiteId = "SiteId";
        public const string Route_ConfigId = "ConfigId";
        public const string Route_RouteId = "RouteId";
        public const string Route_RouteOprId = "OperationId";

        public const string Product_ProductDimGroup = "ProductDimensionGroup";
        public const string Product_StorageDimGroup = "StorageDimensionGroup";
        public const string Product_TrackingDimGroup = "TrackingDimensionGroup";
        public const string Product_ConfigId = "ProductConfigurationId";
        public const string Product_ItemNumber = "ItemNumber";
        public const string Product_UnitId = "UnitId";
        public const string Product_ModelGroup = "InventModelGroupItem";
        public const string Product_ItemGroup = "InventItemGroupItem";
        public const string Product_Language = "Language";

        public const string Dimensions_SiteId = "ShippingSiteId";
    }
}
