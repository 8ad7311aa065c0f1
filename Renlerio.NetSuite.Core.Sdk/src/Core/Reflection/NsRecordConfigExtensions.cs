using System;
using System.Linq;
using Renlerio.MPC.Common.Integration.NetSuite;

namespace Renlerio.NetSuite.Core.Reflection
{
    /// <summary>
    /// Reads and sets the body field that links a transaction to its configuration custom record
    /// (a select field whose value is a record of the configuration custom record type).
    /// </summary>
    public static class NsRecordConfigExtensions
    {
        public const string ConfigFieldId = "custbodyexp_config";
        private const string CustomFieldListName = "customFieldList";

        /// <summary>
        /// NetSuite 2010.2 and 2011.1 and the 2014 and 2016 UI versions name custom fields by
        /// internalId, later versions by scriptId. Compared by member name because 001's NsVersion
        /// does not list those versions yet.
        /// </summary>
        private static readonly string[] _internalIdVersions = { "Ns2010_2", "Ns2011_1", "Prehemies_UI_2014", "Prehemies_UI_2016" };

        public static bool NamesCustomFieldsByInternalId(this NsVersion version)
        {
            return _internalIdVersions.Contains(version.ToString());
        }

        /// <summary>
        /// The internal id of the configuration record the field points at, or null when the field
        /// is missing, empty or points at a record of another custom record type.
        /// </summary>
        public static string GetConfigId(this NsRecord record, string configTypeId, NsVersion version)
        {
            var fields = record[CustomFieldListName]?.Value as NsObjectBase;
            var field = fields?[ConfigFieldId]?.Value as NsFieldListRef;
            var entry = field?.List.FirstOrDefault();
            if (entry == null || (!string.IsNullOrEmpty(entry.ListTypeId) && entry.ListTypeId != configTypeId))
            {
                return null;
            }
            return entry.InternalId;
        }

        public static void UpdateConfigReference(this NsRecord record, string configId, string configTypeId, NsVersion version)
        {
            setConfigField(record, version, new[] { new NsListOrRecordRef(configId, listTypeId: configTypeId) });
        }

        /// <summary>
        /// Leaves the field with no value, so saving the record clears it.
        /// </summary>
        public static void RemoveConfigReference(this NsRecord record, string configTypeId, NsVersion version)
        {
            setConfigField(record, version, new NsListOrRecordRef[0]);
        }

        private static void setConfigField(NsRecord record, NsVersion version, NsListOrRecordRef[] value)
        {
            var listProperty = record[CustomFieldListName];
            if (listProperty == null)
            {
                throw new InvalidOperationException($"Record {record.RecordRef.RecordType} has no custom fields.");
            }
            var fields = listProperty.Value as NsObject ?? new NsObject();
            var byInternalId = version.NamesCustomFieldsByInternalId();
            fields.Add(new NsProperty(NsPropType.Select, ConfigFieldId,
                new NsFieldListRef(byInternalId ? ConfigFieldId : null, byInternalId ? null : ConfigFieldId, value)));
            listProperty.Value = fields;
        }
    }
}
