using System;

namespace Renlerio.NetSuite.Core
{
    /// <summary>
    /// Kind of a generic property value. Boolean is another name of Bool.
    /// </summary>
    public enum NsPropType
    {
        Object,
        String,
        Bool,
        Boolean = Bool,
        Long,
        Double,
        Decimal,
        Date,
        Enum,
        RecordRef,
        Select,
        SelectRef,
        MultiSelect,
        MultiSelectRef,
    }

    /// <summary>
    /// Record kinds of the generic model. Names match the SuiteTalk RecordType members ignoring
    /// case; the lower-case members are other names of the same kinds.
    /// </summary>
    public enum NsRecordType
    {
        Custom,
        CustomRecord,
        Estimate,
        SalesOrder,
        Opportunity,
        OpportunityRecord,
        WorkOrder,
        AssemblyBuild,
        ManufacturingRouting,
        Customer,
        Employee,
        Item,
        InventoryItem,
        InvtPart,
        AssemblyItem,
        KitItem,
        ItemGroup,
        DescriptionItem,
        LotNumberedInventoryItem,
        LotNumberedAssemblyItem,
        SerializedInventoryItem,
        SerializedAssemblyItem,
        NonInventoryPurchaseItem,
        NonInventorySaleItem,
        NonInventoryResaleItem,
        ServicePurchaseItem,
        ServiceSaleItem,
        ServiceResaleItem,

        item = Item,
        inventoryItem = InventoryItem,
        assemblyItem = AssemblyItem,
        descriptionItem = DescriptionItem,
        lotNumberedInventoryItem = LotNumberedInventoryItem,
        lotNumberedAssemblyItem = LotNumberedAssemblyItem,
        serializedInventoryItem = SerializedInventoryItem,
        serializedAssemblyItem = SerializedAssemblyItem,
        nonInventorySaleItem = NonInventorySaleItem,
        servicePurchaseItem = ServicePurchaseItem,
        serviceSaleItem = ServiceSaleItem,
        serviceResaleItem = ServiceResaleItem,
    }

    /// <summary>
    /// Where a described field comes from: the record's own (standard) fields, account custom
    /// fields, or item options. Normal and nonCustom name Standard, custom names Custom.
    /// </summary>
    public enum NsMetaPropType
    {
        Standard,
        Custom,
        ItemOption,

        Normal = Standard,
        nonCustom = Standard,
        custom = Custom,
    }

    public static class NsTypeExtensions
    {
        /// <summary>
        /// Kind of a value of the given type. Reference types (names ending in "Ref") are a choice
        /// among listed values and so report Enum, as real enums do; other classes and arrays are
        /// Object.
        /// </summary>
        public static NsPropType GetNsPropType(this Type type)
        {
            if (type == typeof(string)) return NsPropType.String;
            if (type == typeof(bool)) return NsPropType.Bool;
            if (type == typeof(int) || type == typeof(long) || type == typeof(short)) return NsPropType.Long;
            if (type == typeof(double) || type == typeof(float)) return NsPropType.Double;
            if (type == typeof(decimal)) return NsPropType.Decimal;
            if (type == typeof(DateTime)) return NsPropType.Date;
            if (type.IsEnum || (!type.IsArray && type.Name.EndsWith("Ref", StringComparison.Ordinal))) return NsPropType.Enum;
            return NsPropType.Object;
        }
    }
}
