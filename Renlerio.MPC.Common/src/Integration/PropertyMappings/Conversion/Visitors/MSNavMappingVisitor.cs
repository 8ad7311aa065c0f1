/*
 * Adjusts mappings for NAV. Reference element types NAVQuote and NAVOrder are replaced
 * case-insensitively with their line names, and header elements use the base rules unchanged. The
 * target data type of each mapping is simplified from Picklist to String and from Money to Decimal
 * before the base null check runs.
 */
namespace Renlerio.MPC.Common.Integration.PropertyMappings.Conversion.Visitors
{
    using System;
    using Renlerio.Core.Utility.Collections;
    using Renlerio.MPC.Common.Integration.PropertyMappings.Objects;
    using Renlerio.MPC.Common.Utility;

    internal sealed class MSNavMappingVisitor : BasicMappingVisitor
    {
        private static readonly CaseInsensitiveDictionary<string> _referenceNameReplacement = new CaseInsensitiveDictionary<string>()
        {
            ["NAVQuote"] = "NAVQuoteLine",
            ["NAVOrder"] = "NAVOrderLine"
        };

        public MSNavMappingVisitor(IProgress<ProgressMessageEventArgs> progress) : base(progress)
        {

        }

        /// <summary>
        /// A null element skips the replacement and reaches the base check, which returns false.
        /// Names not in the table are left unchanged.
        /// </summary>
        public override bool ValidateReferenceElement(ref ReferenceElement element)
        {
            if (element != null)
            {
                if (_referenceNameReplacement.ContainsKey(element.Type))
                {
                    element.Type = _referenceNameReplacement[element.Type];
                }
            }
            return base.ValidateReferenceElement(ref element);
        }

        /// <summary>
        /// The matching is exact and case-sensitive against the enum names. The mapping must not be
        /// null, because its type is read before the base null check.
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
        /// The conversion runs first and stays on the mapping whatever the base check returns.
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
