/*
 * Adjusts mappings for CRM. Reference element types are first mapped from short header names to
 * CRM line-item entity names, and then both reference and header types are lowercased. Each
 * mapping's target data type is translated from SQL-style names to MappedDataType names and must
 * parse to a known type. MaxLength is kept only for strings, and a Lookup type must come with a
 * referenced entity name, just as a referenced entity name requires Lookup. Rejected mappings are
 * reported as verbose progress messages rather than thrown.
 */
namespace Renlerio.MPC.Common.Integration.PropertyMappings.Conversion.Visitors
{
    using System;
    using System.Linq;
    using Renlerio.Core.Utility;
    using Renlerio.Core.Utility.Collections;
    using Renlerio.MPC.Common.Integration.MSCrm;
    using Renlerio.MPC.Common.Integration.PropertyMappings.Objects;
    using Renlerio.MPC.Common.Utility;

    internal sealed class MSCrmMappingVisitor : BasicMappingVisitor
    {
        /// <summary>
        /// Keys are matched case-insensitively. For example, "NVARCHAR" becomes "String", and
        /// "numeric", "float" and "real" all become "Decimal", while "double precision" becomes
        /// "Double".
        /// </summary>
        private static readonly CaseInsensitiveDictionary<string> _dataTypeMap = new CaseInsensitiveDictionary<string>()
        {
            ["int"] = MappedDataType.Integer.ToString(),
            ["smallint"] = MappedDataType.Integer.ToString(),
            ["bigint"] = MappedDataType.Integer.ToString(),
            ["numeric"] = MappedDataType.Decimal.ToString(),
            ["float"] = MappedDataType.Decimal.ToString(),
            ["real"] = MappedDataType.Decimal.ToString(),
            ["double precision"] = MappedDataType.Double.ToString(),
            ["nvarchar"] = MappedDataType.String.ToString(),
            ["varchar"] = MappedDataType.String.ToString(),
            ["character"] = MappedDataType.String.ToString(),
            ["bit"] = MappedDataType.Boolean.ToString()
        };

        /// <summary>
        /// Translates short header entity names into the names of their CRM line-item entities.
        /// </summary>
        private static readonly CaseInsensitiveDictionary<string> _detailNameReplacement = new CaseInsensitiveDictionary<string>()
        {
            ["Quote"] = (string)CrmName.quotedetail,
            ["SalesOrder"] = (string)CrmName.salesorderdetail,
            ["Opportunity"] = (string)CrmName.opportunityproduct,
            ["Contract"] = (string)CrmName.contractdetail
        };

        public MSCrmMappingVisitor(IProgress<ProgressMessageEventArgs> progress) : base(progress)
        {

        }
        public override bool ValidateReferenceElement(ref ReferenceElement element)
        {
            if (element != null)
            {
                if (_detailNameReplacement.ContainsKey(element.Type))
                {
                    element.Type = _detailNameReplacement[element.Type];
                }
                // The type is lowercased after replacement, so both replaced and unmatched names
                // end up lowercase. For example, "Quote" becomes the quote detail name and is then
                // lowercased. A null element skips this and the base check returns false.
                element.Type = element.Type.ToLower();
            }
            return base.ValidateReferenceElement(ref element);
        }

        public override bool ValidateHeaderElement(ref HeaderElement element)
        {
            if (element != null)
            {
                element.Type = element.Type.ToLower();
            }
            return base.ValidateHeaderElement(ref element);
        }

        /// <summary>
        /// The element argument is not used. Both overloads share validateMapping, which repeats
        /// the base null check itself rather than calling the base method.
        /// </summary>
        public override bool ValidateMapping(HeaderElement element, ref OutboundPropElement mapping)
        {
            return validateMapping(ref mapping);
        }

        public override bool ValidateMapping(ReferenceElement element, ref OutboundPropElement mapping)
        {
            return validateMapping(ref mapping);
        }

        private bool validateMapping(ref OutboundPropElement mapping)
        {
            if (mapping == null) return false;

            // A name not found in the map is kept as it is, so it has to be a MappedDataType name
            // already, such as "Lookup".
            if (_dataTypeMap.ContainsKey(mapping.TargetDataType))
            {
                mapping.TargetDataType = _dataTypeMap[mapping.TargetDataType];
            }

            // Any value that comes out as None is treated as an unrecognized type, and the mapping
            // is skipped. Any translation already applied above stays on the mapping object.
            var type = StringExt.ToEnumValue(mapping.TargetDataType, MappedDataType.None, true);
            if (type == MappedDataType.None)
            {
                this.ReportProgress($"Unable to reconcile CRM datatype for: {mapping.TargetDataType}\r\n The following mapping will be skipped: \r\n{mapping}", true);
                return false;
            }

            // A length limit applies only to strings. For example, "int" with MaxLength 10 ends up
            // as Integer with MaxLength null.
            if (mapping.MaxLength != null && type != MappedDataType.String)
            {
                mapping.MaxLength = null;
            }

            // Lookup and RefEntityName must appear together. This check rejects a Lookup with no
            // target entity, and the next one rejects a target entity on any other type.
            if (type == MappedDataType.Lookup && string.IsNullOrWhiteSpace(mapping.RefEntityName))
            {
                this.ReportProgress($"Unable to create a Lookup mapping without an entity name to reference. Skipping mapping: {mapping}", true);
                return false;
            }

            if (! string.IsNullOrWhiteSpace(mapping.RefEntityName) && type != MappedDataType.Lookup)
            {
                this.ReportProgress($"Unable to create a mapping for an entity reference that isn't of type Lookup. Skipping mapping: {mapping}", true);
                return false;
            }

            return true;
        }
    }
}
