/*
 * Adjusts mappings for NetSuite. Header and reference element types that match short aliases are
 * replaced, by case-insensitive lookup, with NetSuite record names, using separate tables so that
 * the same alias can name a different record in each role. Names not in a table are left
 * unchanged. Before the base null check, a mapping's target data type is simplified from Picklist
 * to String and from Money to Decimal.
 */
namespace Renlerio.MPC.Common.Integration.PropertyMappings.Conversion.Visitors
{
    using System;
    using Renlerio.Core.Utility.Collections;
    using Renlerio.MPC.Common.Integration.PropertyMappings.Objects;
    using Renlerio.MPC.Common.Utility;

    internal sealed class NetSuiteMappingVisitor : BasicMappingVisitor
    {
        /// <summary>
        /// Only the opportunity, quote and order aliases have header names. For example, "NSQuote"
        /// becomes "Estimate" as a header.
        /// </summary>
        private static readonly CaseInsensitiveDictionary<string> _headerNameReplacement = new CaseInsensitiveDictionary<string>()
        {
            ["NSOpportunity"] = "Opportunity",
            ["NSQuote"] = "Estimate",
            ["NSOrder"] = "SalesOrder"
        };

        /// <summary>
        /// The same alias gives the item record when it is used as a reference. For example,
        /// "NSQuote" becomes "EstimateItem". Item, production order, component and routing aliases
        /// exist only here.
        /// </summary>
        private static readonly CaseInsensitiveDictionary<string> _referenceNameReplacement = new CaseInsensitiveDictionary<string>()
        {
            ["NSOpportunity"] = "OpportunityItem",
            ["NSQuote"] = "EstimateItem",
            ["NSOrder"] = "SalesOrderItem",
            ["NSItem"] = "InventoryItem",
            ["NSProdOrder"] = "WorkOrder",
            ["NSComponent"] = "WorkOrderItem",
            ["NSRouting"] = "ManufacturingRoutingRoutingStep"
        };

        public NetSuiteMappingVisitor(IProgress<ProgressMessageEventArgs> progress) : base(progress)
        {

        }

        /// <summary>
        /// Unlike the NAV and CRM visitors, this one has no null guard, because element.Type is
        /// read before the base check.
        /// </summary>
        public override bool ValidateReferenceElement(ref ReferenceElement element)
        {
            if (_referenceNameReplacement.ContainsKey(element.Type))
            {
                element.Type = _referenceNameReplacement[element.Type];
            }
            return base.ValidateReferenceElement(ref element);
        }

        public override bool ValidateHeaderElement(ref HeaderElement element)
        {
            if (_headerNameReplacement.ContainsKey(element.Type))
            {
                element.Type = _headerNameReplacement[element.Type];
            }
            return base.ValidateHeaderElement(ref element);
        }

        /// <summary>
        /// The comparisons match the enum names exactly and are case-sensitive. The mapping must
        /// not be null, because it is read before the base null check.
        /// </summary>
        private void checkValidDataType(OutboundPropElement mapping)
        {
            if (mapping.TargetDataType == MappedDataType.Picklist.ToString())
            {
                mapping.TargetDataType = MappedDataType.String.ToString();
            }

            if (mapping.TargetDataType == MappedDataType.Money.ToString())
            {
                mapping.TargetDataType = MappedDataType.Decimal.ToString();
            }
        }

        /// <summary>
        /// The converted type stays on the mapping object even if the base check fails.
        /// </summary>
        public override bool ValidateMapping(HeaderElement element, ref OutboundPropElement mapping)
        {
            checkValidDataType(mapping);
            return base.ValidateMapping(element, ref mapping);
        }

        public override bool ValidateMapping(ReferenceElement element, ref OutboundPropElement mapping)
        {
            checkValidDataType(mapping);
            return base.ValidateMapping(element, ref mapping);
        }
    }
}
