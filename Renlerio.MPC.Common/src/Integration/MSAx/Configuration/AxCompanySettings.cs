/*
 * Builds per-company settings from a companySettings XML fragment and answers two lookups on them:
 * a configured default value for an entity field, and a replacement name for a mapped field.
 * FromCompanySettingsXml wraps the inner XML in a companySettings root, parses it, and turns each
 * company child into an object through FromXElement. FromXElement reads the name attribute, five
 * boolean flags and the fieldMappings and defaults lists into private arrays. GetDefaultValue and
 * GetMappedFieldName search those arrays, and the log text builder walks the same arrays to
 * describe each company.
 */
using Renlerio.Common.Utility;
using Renlerio.Core.Utility.Xml;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace Renlerio.MPC.Common.Integration.MSAx.Configuration
{
    /// <summary>
    /// Within this class, only FromXElement fills an instance. The parameterless constructor leaves
    /// the name null, every flag false and both arrays null, and AxSettings.GetCompanySettings
    /// returns such an object for an unknown company.
    /// </summary>
    public sealed class AxCompanySettings : IAxCompanySettings
    {
        /// <summary>
        /// Stays null until FromXElement sets it, then holds an array, possibly empty, of per-field
        /// defaults that GetDefaultValue searches.
        /// </summary>
        private FieldDefaultInfo[] _defaults;
        /// <summary>
        /// Stays null until FromXElement sets it, then holds an array, possibly empty, that
        /// GetMappedFieldName searches.
        /// </summary>
        private FieldNameMapping[] _fieldMappings;
        private static readonly XName NodeName_companySettings = XName.Get("companySettings");

        private static readonly XName NodeName_company = XName.Get("company");
        /// <summary>
        /// The element names differ from the property names: createItemsForSalesLines sets
        /// CreateProducts, createItemsForBillOfMaterials sets CreateBoms and createItemsForRoutes
        /// sets CreateRoutes.
        /// </summary>
        private static readonly XName NodeName_createItemsForSalesLines = XName.Get("createItemsForSalesLines");
        private static readonly XName NodeName_createItemsForBillOfMaterials = XName.Get("createItemsForBillOfMaterials");
        private static readonly XName NodeName_createItemsForRoutes = XName.Get("createItemsForRoutes");
        private static readonly XName NodeName_ApproveBoms = XName.Get("approveBillOfMaterials");
        private static readonly XName NodeName_ApproveRoutes = XName.Get("approveRoutes");
        private static readonly XName NodeName_fieldMappings = XName.Get("fieldMappings");
        private static readonly XName NodeName_fieldMapping = XName.Get("fieldMapping");

        private static readonly XName NodeName_defaults = XName.Get("defaults");
        private static readonly XName NodeName_default = XName.Get("default");

        /// <summary>
        /// The value of this attribute becomes CompanyName, which AxSettings.Impl.DictCompany uses
        /// as the case-insensitive lookup key.
        /// </summary>
        private static readonly XName AttrName_name = XName.Get("name");

        #region Public Properties

        /// <summary>
        /// Gets a string that identifies the name of the company in AX that is associated with
        /// the settings.
        /// </summary>
        public string CompanyName { get; private set; }

        /// <summary>
        /// Gets a <see cref="bool"/> that identifies whether products should be created during
        /// processing of sales lines from the cart.
        /// </summary>
        public bool CreateProducts { get; private set; }

        /// <summary>
        /// Gets a <see cref="bool"/> that identifies whether AX BOMs should be created for
        /// products specified during processing of the cart.
        /// </summary>
        public bool CreateBoms { get; private set; }

        /// <summary>
        /// Gets a <see cref="bool"/> that identifies whether AX route groups should be created for
        /// products specified during processing of the cart.
        /// </summary>
        public bool CreateRoutes { get; private set; }

        /// <summary>
        /// Both flags are set from the approveRoutes and approveBillOfMaterials elements and stay
        /// false when those elements are absent.
        /// </summary>
        public bool ApproveRoutes { get; private set; }
        public bool ApproveBoms { get; private set; }

        #endregion


        #region Public Methods

        /// <summary>
        /// Finds the entry whose entityType attribute equals the enum name of objectType and whose
        /// fieldId equals fieldName, with an ordinal, case-sensitive comparison. It returns the
        /// Value of that entry's first defaultValue, or null when no entry matches or the entry has
        /// no values. For example, with one entry for entity "A" and field "F" holding values v1
        /// then v2, a call whose objectType.ToString() is "A" and fieldName "F" returns v1's value.
        /// </summary>
        public string GetDefaultValue(MSAxConfigurableType objectType, string fieldName)
        {
            // Only an object from the parameterless constructor has null here, such as the one
            // returned for an unknown company. An empty defaults list gives an empty array, which
            // falls through and returns null instead of throwing.
            if (this._defaults == null)
            {
                throw new ArgumentException("There are no default values defined.");
            }

            string valueString = null;
            // SingleOrDefault throws InvalidOperationException when two entries share the same
            // entity type and field name, so each pair must appear at most once per company.
            FieldDefaultInfo def =
                this
                    ._defaults
                    .Where(d =>
                        d.EntityTypeWithHeir == getEntityTypeName(objectType)
                        && d.FieldName == fieldName)
                    .SingleOrDefault();
            if (def != null)
            {
                FieldDefaultValue valueInfo = def.SelectValue();
                if (valueInfo != null)
                    valueString = valueInfo.Value;
            }

            return valueString;
        }

        /// <summary>
        /// The enum member name is the key format, so the entityType attribute must spell the
        /// member exactly, including case.
        /// </summary>
        private static string getEntityTypeName(MSAxConfigurableType entityType)
        {
            return entityType.ToString();
        }

        /// <summary>
        /// Returns the fieldOverride of the mapping whose objectType and fieldId match, or
        /// originalField unchanged when none matches, so the result can always be used as a field
        /// name. Unlike GetDefaultValue, it accepts a null array. Two matching mappings make
        /// SingleOrDefault throw.
        /// </summary>
        public string GetMappedFieldName(
            MSAxMappableObjectType objectType, 
            string originalField
            )
        {
            FieldNameMapping mapping = null;
            if (this._fieldMappings != null)
                mapping =
                this
                ._fieldMappings
                .Where(m => m.ObjectType == objectType && m.OriginalFieldName == originalField)
                .SingleOrDefault();

            return (mapping != null) ? mapping.FieldNameReplacement : originalField;
        }

        #endregion


        #region Internal Methods

        /// <summary>
        /// Expects the content of a companySettings element without the element itself. Null or
        /// empty input, or a root with no children, yields an empty array. For other input the
        /// result is a deferred query: every enumeration runs FromXElement again and creates new
        /// objects, which is why the caller materializes it with ToArray.
        /// </summary>
        internal static IEnumerable<AxCompanySettings> FromCompanySettingsXml(string companySettingsInnerXml)
        {
            IEnumerable<AxCompanySettings> companies;

            XElement root = null;
            if (!string.IsNullOrEmpty(companySettingsInnerXml))
            {
                // The added root lets several sibling company elements parse as one document.
                string companySettingsXml = "<companySettings>" + companySettingsInnerXml + "</companySettings>";
                try
                {
                    Renlerio.Common.Utility.Log.WriteDiagIf(LogVerbosity.Verbose,
                        () => "Parsing Company Settings XML:\r\n" + XmlCommon.FormatXml(companySettingsXml, false),
                        "Company Settings XML");

                    root = XElement.Parse(companySettingsXml);
                }
                catch (Exception e)
                {
                    Renlerio.Common.Utility.Log.WriteException(e, "Unable to parse company settings XML:\r\n\r\n"
                        + XmlCommon.FormatXml(companySettingsXml, false));
                    // The bare throw rethrows the original exception with its stack trace after
                    // the formatted XML is logged.
                    throw;
                }
            }

            // Only company children are selected, and any other child elements of the root are
            // ignored.
            if ((root != null) && root.HasElements)
            {
                Renlerio.Common.Utility.Log.WriteDiagIf(LogVerbosity.Verbose,
                    () => string.Format("Getting <{0}> elements", NodeName_company),
                    "Company Elements"
                    );
                var companyElems = root.Elements(NodeName_company);
                // Count() enumerates the element sequence separately from the later Select.
                Renlerio.Common.Utility.Log.WriteDiagIf(LogVerbosity.Verbose,
                    () => string.Format("Got <{0}> elements: {1}", NodeName_company, companyElems.Count()),
                    "Company Elements"
                    );

                Renlerio.Common.Utility.Log.WriteDiagIf(LogVerbosity.Verbose,
                    "Creating MSAxCompanySettings objects",
                    "Creating MSAxCompanySettings");
                companies = companyElems.Select(companyElem => FromXElement(companyElem));
            }
            else
            {
                companies = new AxCompanySettings[0];
            }

            // If the log text is built, it enumerates companies and runs FromXElement once more
            // for each company.
            Renlerio.Common.Utility.Log.WriteDiagIf(LogVerbosity.Verbose,
                () => "Company Settings:\r\n" + getCompanySettingsLogText(companies),
                "Company Settings");

            return companies;
        }

        /// <summary>
        /// Expects objects built by FromXElement, because it reads Length on both arrays, which are
        /// null on an instance from the parameterless constructor. Alignment specifiers pad the
        /// columns; for example, {0,-32} left-aligns the object type in 32 characters.
        /// </summary>
        private static StringBuilder getCompanySettingsLogText(IEnumerable<AxCompanySettings> companies)
        {
            var clist = companies.ToList();

            var text = new StringBuilder();
            text.AppendLine(string.Format("Companies ({0}):", clist.Count));
            foreach (var company in clist)
            {
                text.AppendLine(string.Format("- {0}:", company.CompanyName));
                text.AppendLine(string.Format("  CreateItemsForSalesLines: {0}", company.CreateProducts));
                text.AppendLine(string.Format("  CreateItemsForBillOfMaterials: {0}", company.CreateBoms));
                text.AppendLine(string.Format("  CreateItemsForRoutes: {0}", company.CreateRoutes));
                text.AppendLine(string.Format("  ApproveBoms: {0}", company.ApproveBoms));
                text.AppendLine(string.Format("  ApproveRoutes: {0}", company.ApproveRoutes));

                text.AppendLine(string.Format("  Field Mappings ({0}):", company._fieldMappings.Length));
                foreach (var mapping in company._fieldMappings)
                    text.AppendLine(string.Format("  - {0,-32}:  {1,-15} -> {2}",
                        mapping.ObjectType, mapping.OriginalFieldName, mapping.FieldNameReplacement));

                text.AppendLine(string.Format("  Default Values ({0}):", company._defaults.Length));
                foreach (var def in company._defaults)
                {
                    text.AppendLine(string.Format("  - {0,-32}:  {1,-15} ({2})",
                        def.EntityTypeWithHeir, def.FieldName, def.FieldTypeName));

                    text.AppendLine(string.Format("    Values ({0}):", def.Values.Length));
                    foreach (var valueInfo in def.Values)
                        text.AppendLine(string.Format("    - {0,-10}:  {1}",
                            valueInfo.For, valueInfo.Value));
                }
            }
            return text;
        }

        /// <summary>
        /// Each flag element is optional, and its text is lower-cased and compared to "true". So
        /// "True" and "TRUE" set the flag, while "1", "yes" or text with surrounding spaces leave
        /// it false. A missing name attribute leaves CompanyName null. Missing fieldMappings or
        /// defaults elements produce empty arrays rather than null, which lets the log text and
        /// GetDefaultValue run without null checks.
        /// </summary>
        internal static AxCompanySettings FromXElement(XElement companyElem)
        {
            var settings = new AxCompanySettings();

            settings.CompanyName = companyElem.GetAttrValue(AttrName_name, (string)null);
            var createProductsElem = companyElem.Element(NodeName_createItemsForSalesLines);
            if (createProductsElem != null) settings.CreateProducts = (createProductsElem.Value.ToLowerInvariant() == "true");
            var createBomsElem = companyElem.Element(NodeName_createItemsForBillOfMaterials);
            if (createBomsElem != null) settings.CreateBoms = (createBomsElem.Value.ToLowerInvariant() == "true");
            var createRoutesElem = companyElem.Element(NodeName_createItemsForRoutes);
            if (createRoutesElem != null) settings.CreateRoutes = (createRoutesElem.Value.ToLowerInvariant() == "true");
            var approveBoms = companyElem.Element(NodeName_ApproveBoms);
            if (approveBoms != null) settings.ApproveBoms = (approveBoms.Value.ToLowerInvariant() == "true");
            var approveRoutes = companyElem.Element(NodeName_ApproveRoutes);
            if (approveRoutes != null) settings.ApproveRoutes = (approveRoutes.Value.ToLowerInvariant() == "true");
            var fieldMappings = companyElem.Element(NodeName_fieldMappings);
            if (fieldMappings != null)
            {
                var mappingsElems = fieldMappings.Elements(NodeName_fieldMapping);
                // FieldNameMapping.FromXElement throws when objectType is missing or not an enum
                // member, and the exception propagates out of ToArray, so no settings object is
                // returned.
                var mappings = mappingsElems.Select(m => FieldNameMapping.FromXElement(m));
                settings._fieldMappings = mappings.ToArray();
            }
            else
                settings._fieldMappings = new FieldNameMapping[0];


            var defaultsElem = companyElem.Element(NodeName_defaults);
            if (defaultsElem != null)
            {
                var defaultElems = defaultsElem.Elements(NodeName_default);
                var defaults = defaultElems.Select(d => FieldDefaultInfo.FromXElement(d));
                settings._defaults = defaults.ToArray();
            }
            else
                settings._defaults = new FieldDefaultInfo[0];
            
            return settings;
        }

        #endregion
    }
}
