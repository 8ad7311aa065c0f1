/*
 * Adapts the Opportunity record and its OpportunityItem lines to the generic NsRecord model. Load
 * and Save move data between NsRecord and a RecordWrapper through the ServiceContext, and the
 * Create overloads return blank records. GetCustomMetaData builds a description of every standard
 * and custom body and line field, using reflection plus the custom field lists in
 * context.ServiceData, and caches it in a static field until ResetCustomMetaData clears it.
 */
using Renlerio.MPC.Common.Integration.NetSuite;
using Renlerio.NetSuite.Core.Sdk.Svc;
using Renlerio.NetSuite.Core.Sdk.Svc.Proxy;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Renlerio.NetSuite.Core.Sdk.Repository
{
    internal sealed class OpportunityRepository : RepositoryBase
    {
        /// <summary>
        /// Shared by every instance of this class; null means the metadata has not been built yet
        /// or was cleared by ResetCustomMetaData.
        /// </summary>
        private static NsMetaDataRecord _nsRecordCustomMetaData;

        public static void ResetCustomMetaData()
        {
            _nsRecordCustomMetaData = null;
        }

        public override NsRecord Load(ServiceContext context, NsBaseRef baseRef)
        {
            var record = context.Load<Opportunity>(baseRef.InternalId, null);
            // A record loaded without lines gets an empty item array, so anything reading the
            // lines of the resulting NsRecord sees zero items instead of a null list.
            if (record.Record.itemList == null)
            {
                record.Record.itemList = new OpportunityItemList { item = new OpportunityItem[0] };
            }
            return record.ToNsRecord(baseRef);
        }

        public override NsRecordRef Save(ServiceContext context, NsRecord record)
        {
            // Reuses the wrapper the NsRecord was loaded from when it holds an Opportunity; any
            // other OriginalRecord, null included, goes to the branches below.
            var wrapper = record.OriginalRecord as RecordWrapper<Opportunity>;
            if (wrapper == null)
            {
                // A null InternalId means the record was never saved, so a blank Opportunity is
                // wrapped; otherwise the server copy is loaded and the changes are applied on top
                // of it.
                if (record.RecordRef.InternalId == null) // new record
                {
                    wrapper = new RecordWrapper<Opportunity>(new Opportunity(), true);
                }
                else
                {
                    wrapper = context.Load<Opportunity>(record.RecordRef.InternalId, null);
                }
            }
            // Changes must reach wrapper.Updated before SaveChanges submits the wrapper and
            // returns the resulting reference.
            record.CopyChangesTo(wrapper.Updated);
            return context.SaveChanges(wrapper);
        }

        public override NsMetaDataRecord GetCustomMetaData(ServiceContext context)
        {
            // Double-checked locking: the outer test skips the lock once the cache is filled, and
            // the inner test stops a thread that waited on _syncRoot from building the metadata a
            // second time.
            if (_nsRecordCustomMetaData == null)
            {
                lock (_syncRoot)
                {
                    if (_nsRecordCustomMetaData == null)
                    {
                        _nsRecordCustomMetaData = createCustomMetaData(context);
                    }
                }
            }
            return _nsRecordCustomMetaData;
        }

        public override NsProperty CreateLineItem(ServiceContext context, NsRecordRef nsRecordRef, long expLineNumber, string expNestedLineNumber, string expRecordId, string propertyName, NsVersion version)
        {
            // Builds one line pointing at the item in nsRecordRef, with custom fields derived from
            // the line numbers, record id and version, and returns it as an NsProperty named
            // propertyName.
            var record = new OpportunityItem
            {
                item = nsRecordRef.ToRecordRef(),
                customFieldList = createConfigRelatedCustomFieldRefs(expLineNumber, expNestedLineNumber, expRecordId, version)
            };
            return record.ToNsProperty(propertyName);
        }

        private NsMetaDataRecord createCustomMetaData(ServiceContext context)
        {
            var bckProperties = new List<NsMetaDataProperty>();

            var nsRecord = new Opportunity();
            // Each public instance property becomes a Standard entry named after itself, read-only
            // when it has no public setter, with no field reference or record type, and never
            // mandatory.
            foreach (var p in nsRecord.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty))
            {
                var name = p.Name;
                var readOnly = p.GetSetMethod() == null;
                var metaProp = new NsMetaDataProperty(name, name, p.PropertyType.GetConvertedNsPropType(), NsMetaPropType.Standard, null, null, false, readOnly);
                bckProperties.Add(metaProp);
            }

            var customBodyFields = context.ServiceData.CustomTransBodyFieldsBag.Where(n => n.bodyOpportunity).ToArray();
            foreach (var field in customBodyFields)
            {
                // The script id is preferred, falling back to the internal id, and the prefix test
                // ignores case. For example, "custbodyexp_total" is skipped just as
                // "CUSTBODYEXP_TOTAL" would be.
                var id = field.scriptId ?? field.internalId;
                if (id.StartsWith("CUSTBODYEXP_", StringComparison.InvariantCultureIgnoreCase)) continue; // ignore expediator fields

                // Fields whose type tryParseCustomType cannot map are left out rather than failing
                // the whole build.
                if (!tryParseCustomType(context, field.fieldType, id, field.selectRecordType, out var wsPropertyName, out var wsPropertyType)) continue;

                var label = field.label ?? field.internalId;
                var mandatory = field.isMandatory;
                var fieldRef = field.internalId;
                var recordType = string.Empty;
                if (field.selectRecordType != null)
                {
                    recordType = field.selectRecordType.internalId;
                }
                bckProperties.Add(new NsMetaDataProperty(id, label, wsPropertyType, NsMetaPropType.Custom, fieldRef, recordType, mandatory, false));
            }

            //LINE
            var lineProperties = new List<NsMetaDataProperty>();
            var nsRecordLine = new OpportunityItem();
            foreach (var p in nsRecordLine.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty))
            {
                var name = p.Name;
                var readOnly = p.GetSetMethod() == null;
                var metaProp = new NsMetaDataProperty(name, name, p.PropertyType.GetConvertedNsPropType(), NsMetaPropType.Standard, null, null, false, readOnly);
                lineProperties.Add(metaProp);
            }

            var customColumnFields = context.ServiceData.CustomTransColumnFieldsBag.Where(n => n.colOpportunity).ToArray();
            foreach (var field in customColumnFields)
            {
                var id = field.scriptId ?? field.internalId;
                if (id.StartsWith("CUSTCOLEXP_", StringComparison.InvariantCultureIgnoreCase)) continue; // ignore expediator fields

                if (!tryParseCustomType(context, field.fieldType, id, field.selectRecordType, out var wsPropertyName, out var wsPropertyType)) continue;

                var label = field.label ?? field.internalId;
                var mandatory = field.isMandatory;
                var fieldRef = field.internalId;
                var recordType = string.Empty;
                if (field.selectRecordType != null)
                {
                    recordType = field.selectRecordType.internalId;
                }
                lineProperties.Add(new NsMetaDataProperty(id, label, wsPropertyType, NsMetaPropType.Custom, fieldRef, recordType, mandatory, false));
            }

            // Item option fields get no prefix filter and are tagged ItemOption instead of Custom.
            var customItemOptions = context.ServiceData.CustomItemOptionFieldsBag.Where(n => n.colOpportunity).ToArray();
            foreach (var field in customItemOptions)
            {
                var id = field.scriptId ?? field.internalId;
                if (!tryParseCustomType(context, field.fieldType, id, field.selectRecordType, out var wsPropertyName, out var wsPropertyType)) continue;

                var label = field.label ?? field.internalId;
                var mandatory = field.isMandatory;
                var fieldRef = field.internalId;
                var recordType = string.Empty;
                if (field.selectRecordType != null)
                {
                    recordType = field.selectRecordType.internalId;
                }
                lineProperties.Add(new NsMetaDataProperty(id, label, wsPropertyType, NsMetaPropType.ItemOption, fieldRef, recordType, mandatory, false));
            }

            return new NsMetaDataRecord(NsRecordType.Opportunity, bckProperties.ToArray(), lineProperties.ToArray());
        }

        public override NsRecord Create(ServiceContext context)
        {
            return new Opportunity().ToNsRecord(new NsRecordRef(NsRecordType.Opportunity, null, null, null));
        }

        public override NsRecord Create(ServiceContext context, NsRecordType recordType)
        {
            // Only the Opportunity type is supported; any other type throws an
            // ApplicationException naming it.
            if (recordType == NsRecordType.Opportunity)
            {
                return new Opportunity().ToNsRecord(new NsRecordRef(NsRecordType.Opportunity, null, null, null));
            }
            throw new ApplicationException(string.Format("Cannot create new instance of {0}", recordType.ToString()));
        }
    }
}
