/*
 * Adapts the SalesOrder record and its SalesOrderItem lines to the generic NsRecord model. Load
 * and Save move data between NsRecord and a RecordWrapper through the ServiceContext, and the
 * Create overloads return blank records. GetCustomMetaData lists the standard and custom body and
 * line fields, taking sale-flagged custom fields from context.ServiceData, and caches the result
 * in a static field until ResetCustomMetaData sets it back to null.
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
    internal sealed class SalesOrderRepository : RepositoryBase
    {
        /// <summary>
        /// Static cache shared by all instances; GetCustomMetaData fills it when it is null.
        /// </summary>
        private static NsMetaDataRecord _nsRecordCustomMetaData;
               
        public static void ResetCustomMetaData()
        {
            _nsRecordCustomMetaData = null;
        }

        public override NsRecord Load(ServiceContext context, NsBaseRef baseRef)
        {
            // The line list is passed through as loaded and is not replaced when it is null.
            var record = context.Load<SalesOrder>(baseRef.InternalId, null);
            return record.ToNsRecord(baseRef);
        }

        public override NsRecordRef Save(ServiceContext context, NsRecord record)
        {
            // An existing SalesOrder wrapper is reused. Without one, a null InternalId starts a
            // blank record, and otherwise the current server copy is loaded, so unchanged fields
            // keep their stored values.
            var wrapper = record.OriginalRecord as RecordWrapper<SalesOrder>;
            if (wrapper == null)
            {
                if (record.RecordRef.InternalId == null) // new record
                {
                    wrapper = new RecordWrapper<SalesOrder>(new SalesOrder(), true);
                }
                else
                {
                    wrapper = context.Load<SalesOrder>(record.RecordRef.InternalId, null);
                }
            }
            // The copy onto wrapper.Updated must come before SaveChanges, which submits the
            // wrapper and returns the saved reference.
            record.CopyChangesTo(wrapper.Updated);
            return context.SaveChanges(wrapper);
        }

        public override NsMetaDataRecord GetCustomMetaData(ServiceContext context)
        {
            // The second null check inside the lock keeps threads that queued on _syncRoot from
            // rebuilding metadata that another thread has just stored.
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
            // The new line references the item from nsRecordRef and carries custom fields built
            // from the line numbers, record id and version.
            var record = new SalesOrderItem
            {
                item = nsRecordRef.ToRecordRef(),
                customFieldList = createConfigRelatedCustomFieldRefs(expLineNumber, expNestedLineNumber, expRecordId, version)
            };
            return record.ToNsProperty(propertyName);
        }

        private NsMetaDataRecord createCustomMetaData(ServiceContext context)
        {
            var bckProperties = new List<NsMetaDataProperty>();

            var nsRecord = new SalesOrder();
            // Reflection yields one Standard entry per public instance property, marked read-only
            // when no public setter exists.
            foreach (var p in nsRecord.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty))
            {
                var name = p.Name;
                var readOnly = p.GetSetMethod() == null;
                var metaProp = new NsMetaDataProperty(name, name, p.PropertyType.GetConvertedNsPropType(), NsMetaPropType.Standard, null, null, false, readOnly);
                bckProperties.Add(metaProp);
            }

            // Only body fields flagged for sales are included, and each is keyed by scriptId or
            // else internalId.
            var customBodyFields = context.ServiceData.CustomTransBodyFieldsBag.Where(n => n.bodySale).ToArray();
            foreach (var field in customBodyFields)
            {
                var id = field.scriptId ?? field.internalId;
                // A case-insensitive prefix match, so lower-case ids with this prefix are skipped
                // too.
                if (id.StartsWith("CUSTBODYEXP_", StringComparison.InvariantCultureIgnoreCase)) continue; // ignore expediator fields

                // Unmappable field types are skipped. The label falls back to the internal id, and
                // a missing select record type leaves an empty string rather than null.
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
            var nsRecordLine = new SalesOrderItem();
            foreach (var p in nsRecordLine.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty))
            {
                var name = p.Name;
                var readOnly = p.GetSetMethod() == null;
                var metaProp = new NsMetaDataProperty(name, name, p.PropertyType.GetConvertedNsPropType(), NsMetaPropType.Standard, null, null, false, readOnly);
                lineProperties.Add(metaProp);
            }

            // Line columns follow the body steps with the colSale flag and the CUSTCOLEXP_ prefix.
            var customColumnFields = context.ServiceData.CustomTransColumnFieldsBag.Where(n => n.colSale).ToArray();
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

            // Item options skip no prefix and are tagged ItemOption so they stay distinct from
            // Custom columns.
            var customItemOptions = context.ServiceData.CustomItemOptionFieldsBag.Where(n => n.colSale).ToArray();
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

            return new NsMetaDataRecord(NsRecordType.SalesOrder, bckProperties.ToArray(), lineProperties.ToArray());
        }

        public override NsRecord Create(ServiceContext context)
        {
            // The null internal id makes Save treat this record as new when no SalesOrder wrapper
            // is attached.
            return new SalesOrder().ToNsRecord(new NsRecordRef(NsRecordType.SalesOrder, null, null, null));
        }

        public override NsRecord Create(ServiceContext context, NsRecordType recordType)
        {
            // Any type other than SalesOrder throws an ApplicationException naming it.
            if (recordType == NsRecordType.SalesOrder)
            {
                return new SalesOrder().ToNsRecord(new NsRecordRef(NsRecordType.SalesOrder, null, null, null));
            }
            throw new ApplicationException(string.Format("Cannot create new instance of {0}", recordType.ToString()));
        }
    }
}
