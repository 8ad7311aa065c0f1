/*
 * Read-only per-company settings for the NAV integration. They cover flags for creating items,
 * variants and BOMs and for production orders, the initial and protected production order
 * statuses, and base unit-of-measure defaults by posting type or item type. They also give
 * filtered default field values and a debug string.
 */
using System;

namespace Renlerio.MPC.Common.Integration.MSNav.Configuration
{
    public interface IMSNavCompanySettings
    {
        String CompanyName { get; }

        Boolean CreateItemsForSalesLines { get; }
        Boolean CreateItemVariantsForDetailLines { get; }
        Boolean CreateItemsForBillOfMaterials { get; }

        Boolean IncludeItemBomProdOrder { get; }

        Boolean IncludeBomAsZeroItem { get; }
        Boolean CreateProdBomForAutoGenItems { get; }

        Boolean SuppressDefaultRoutingLine { get; }

        Boolean UseRenlerioLineSequencing { get; }

        ProductionOrderStatus InitialProdOrderStatus { get; }
        ProductionOrderStatus[] ProtectedProdOrderStatuses { get; }
        

        String GetItemDefault_BaseUnitOfMeasure( MSNavItemPostingType postingType );
        String GetItemDefault_BaseUnitOfMeasure( ProductItemType productItemType );

        /// <summary>
        /// criteria is a predicate over FieldDefaultInfo; the second overload also takes a
        /// ProductItemType.
        /// </summary>
        System.Collections.Generic.IEnumerable<FieldDefaultValue> EnumDefaultValues( MSNavEntityType entityType, EntityDetailLevel entityDetailLevel, Func<FieldDefaultInfo, bool> criteria );
        System.Collections.Generic.IEnumerable<FieldDefaultValue> EnumDefaultValues( MSNavEntityType entityType, EntityDetailLevel entityDetailLevel, ProductItemType itemType, Func<FieldDefaultInfo, bool> criteria );


        /// <summary>
        /// linePrefix defaults to an empty string, so callers may omit it.
        /// </summary>
        String ToDebugString( String linePrefix = "" );
    }

    public enum MSNavItemPostingType
    {
        Finished,
        Material
    }
}
