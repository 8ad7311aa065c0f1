/*
 * Adjusts mappings for AX before the base checks run. Header and reference element types that
 * match short aliases are replaced with AX entity names by case-insensitive lookup; names not
 * found stay unchanged. The target data type of each mapping is simplified the same way for header
 * and reference mappings, Picklist to String and Money to Decimal, before the base null check.
 */
namespace Renlerio.MPC.Common.Integration.PropertyMappings.Conversion.Visitors
{
    using System;
    using Renlerio.Core.Utility.Collections;
    using Renlerio.MPC.Common.Integration.PropertyMappings.Objects;
    using Renlerio.MPC.Common.Utility;

    public sealed class MSAxMappingVisitor : BasicMappingVisitor
    {
        /// <summary>
        /// Only quote, project quote and order aliases have header entity names. Both quote aliases
        /// map to the same sales quotation table.
        /// </summary>
        private static readonly CaseInsensitiveDictionary<string> _headerNameReplacement = new CaseInsensitiveDictionary<string>()
        {
            ["AXQuote"] = "AxdEntity_SalesQuotationTable",
            ["AXProjQuote"] = "AxdEntity_SalesQuotationTable",
            ["AXOrder"] = "AxdEntity_SalesTable",
        };

        /// <summary>
        /// Also covers component, routing and item aliases, which have no header entry, so those
        /// names are rewritten only when they appear as reference elements.
        /// </summary>
        private static readonly CaseInsensitiveDictionary<string> _detailNameReplacement = new CaseInsensitiveDictionary<string>()
        {
            ["AXQuote"] = ReferenceEntityNames.AxdEntity_SalesQuotationLine,
            ["AXProjQuote"] = ReferenceEntityNames.AxdEntity_SalesQuotationLine,
            ["AXOrder"] = ReferenceEntityNames.AxdEntity_SalesLine,
            ["AXComponent"] = ReferenceEntityNames.AxdEntity_BOM,
            ["AXRouting"] = ReferenceEntityNames.AxdEntity_Route,
            ["AXItem"] = ReferenceEntityNames.AxdEntity_InventTable,
        };

        public MSAxMappingVisitor(IProgress<ProgressMessageEventArgs> progress): base(progress)
        {

        }

        public override bool ValidateReferenceElement(ref ReferenceElement element)
        {
            // Unlike the base method, this expects a non-null element, because element.Type is
            // read before the base null check.
            if (_detailNameReplacement.ContainsKey(element.Type))
            {
                element.Type = _detailNameReplacement[element.Type];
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
        /// The comparisons match the enum names exactly and are case-sensitive, so "Money" becomes
        /// "Decimal" but "money" is left as it is. The mapping must be non-null, because it is read
        /// before the base check.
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
        /// The type is converted before the base validation, so the change stays on the mapping
        /// object whatever the result.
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
