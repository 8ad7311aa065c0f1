/*
 * Collects lean scheduling data for an assembly's operation: throughput ratio, schedule group,
 * work cell, allocation key and inventory dimensions, read from the operation's and the assembly's
 * properties. IsEntryGroup and IsEntrySingle classify the result as a group entry, a single-item
 * entry or both.
 */
using Renlerio.MSAx.Core.Config;
using Renlerio.MSAx.Core.Sdk;

namespace Renlerio.MSAx.Core.Entities
{
    public class AxLeanScheduleItem
    {
        public decimal ThroughputRatio { get; set; }
        public string ScheduleGroupName { get; set; }
        public string WorkCell { get; set; }
        public string ItemId { get; set; }
        public string InventDimId { get; set; }
        public string ConfigId { get; set; }
        public string Color { get; set; }
        public string Size { get; set; }
        public string Style { get; set; }
        public string AllocationId { get; set; }
        public string ConfigXml { get; set; }

        public AxLeanScheduleItem(IDynamicServiceContext dynamicServiceContext, ConfigOperation operation, ConfigAssembly configAssembly)
        {
            ItemId = configAssembly.AssemblyId;

            // When ERP_LeanThroughput is null or not a number, TryParse leaves the ratio at 0.
            // Parsing follows the current culture.
            var t = operation["ERP_LeanThroughput"];
            decimal throughput;
            throughput = default(decimal);
            decimal.TryParse(t, out throughput);
            this.ThroughputRatio = throughput;

            this.ScheduleGroupName = operation["ERP_LeanSchedGroupName"];
            this.WorkCell = operation["ERP_LeanWorkCell"];
            this.InventDimId = operation["ERP_InventDimId"];
            this.AllocationId = operation["ERP_LeanAllocKey"];
            this.ConfigXml = operation.OperationXml;
            ConfigId = configAssembly["ERP_ConfigId"];
            Color = configAssembly["ERP_ConfigColor"];
            Size = configAssembly["ERP_Size"];
            Style = configAssembly["ERP_Style"];

            // An empty work cell is normalised to null, so later code sees only null or a real
            // value.
            if (string.IsNullOrEmpty(this.WorkCell)) {this.WorkCell = null;}
        }

        /// <summary>
        /// A group entry needs both an allocation key and a schedule group name.
        /// </summary>
        public bool IsEntryGroup =>
            !string.IsNullOrEmpty(AllocationId)
            && !string.IsNullOrEmpty(ScheduleGroupName);

        /// <summary>
        /// A single entry needs the item id, the schedule group name, and either an inventory
        /// dimension id or a config id. An item can satisfy both this and IsEntryGroup.
        /// </summary>
        public bool IsEntrySingle => !string.IsNullOrEmpty(ItemId)
                                     && (!string.IsNullOrEmpty(InventDimId) || !string.IsNullOrEmpty(ConfigId))
                                     && !string.IsNullOrEmpty(ScheduleGroupName);
    }
}
