/*
 * Chooses the repository for an SDK record type and returns a new instance on every call. Because
 * instances are never reused, state that must last across calls, such as the estimate metadata
 * cache, lives in static fields.
 */
using Renlerio.NetSuite.Core.Sdk.Svc;

namespace Renlerio.NetSuite.Core.Sdk.Repository
{
    internal static class RepositoryFactory
    {
        public static RepositoryBase GetRepository(NsRecordType nsRecordType)
        {
            switch (nsRecordType)
            {
                case NsRecordType.Estimate:
                    return new EstimateRepository();

                case NsRecordType.SalesOrder:
                    return new SalesOrderRepository();

                case NsRecordType.OpportunityRecord:
                    return new OpportunityRepository();

                case NsRecordType.WorkOrder:
                    return new WorkOrderRepository();

                case NsRecordType.ManufacturingRouting:
                    // ManufacturingRouting records go to RoutingRepository.
                    return new RoutingRepository();

                case NsRecordType.Customer:
                    return new CustomerRepository();

                // These twelve item variants, from inventory and assembly items to kits, groups
                // and serialized items, all share one ItemRepository.
                case NsRecordType.InventoryItem:
                case NsRecordType.AssemblyItem:
                case NsRecordType.KitItem:
                case NsRecordType.LotNumberedInventoryItem:
                case NsRecordType.NonInventoryPurchaseItem:
                case NsRecordType.NonInventorySaleItem:
                case NsRecordType.NonInventoryResaleItem:
                case NsRecordType.ItemGroup:
                case NsRecordType.InvtPart:
                case NsRecordType.LotNumberedAssemblyItem:
                case NsRecordType.SerializedAssemblyItem:
                case NsRecordType.SerializedInventoryItem:
                    return new ItemRepository();

                case NsRecordType.CustomRecord:
                    return new CustomRepository();

                default:
                    // Unlisted types fall here, and this is the only repository built with the
                    // record type passed in.
                    return new DefaultRepository(nsRecordType);
            }
        }
    }
}
