/*
 * Maps estimate records between the service proxy and the SDK's generic NsRecord model, and
 * describes which estimate fields exist. Load fetches a proxy estimate by internal id and converts
 * it. Save picks a wrapper to write into, copies the record's changes onto it and hands it to the
 * context. GetCustomMetaData builds a field list once and keeps it in a static field until
 * ResetCustomMetaData clears it. The list is made from the proxy's public properties plus the
 * account's custom body, column and item option fields, taken from the context's service data. New
 * line items carry the tracking custom fields supplied by the base class.
 */
using Renlerio.MPC.Common.Integration.NetSuite;
using Renlerio.NetSuite.Core.Sdk.Svc;
using System;
using System.Collections.Generic;
using System.Linq;
using Proxy = Renlerio.NetSuite.Core.Sdk.Svc.Proxy;
using System.Reflection;

namespace Renlerio.NetSuite.Core.Sdk.Repository
{
    /// <summary>
    /// Holds no instance state; the only state is the static metadata cache, which every instance
    /// shares.
    /// </summary>
    internal sealed class EstimateRepository : RepositoryBase
    {
        /// <summary>
        /// Static, so it is shared by every instance and every ServiceContext, and it reflects the
        /// service data of whichever context built it first.
        /// </summary>
        private static NsMetaDataRecord _nsRecordCustomMetaData = null;
        /// <summary>
        /// After this runs, the next GetCustomMetaData call rebuilds the list from the context it
        /// is given.
        /// </summary>
        public static void ResetCustomMetaData()
        {
            _nsRecordCustomMetaData = null;
        }

        public override NsRecord Load(ServiceContext context, NsBaseRef baseRef)
        {
            var record = context.Load<Proxy.Estimate>(baseRef.InternalId);
            return record.ToNsRecord(baseRef);
        }

        public override NsRecordRef Save(ServiceContext context, NsRecord record)
        {
            // A record that carries its proxy wrapper in OriginalRecord has its changes copied
            // onto that wrapper; any other record takes the null branch.
            var toSaveRecord = record.OriginalRecord as RecordWrapper<Proxy.Estimate>;
            if (toSaveRecord == null)
            {
                // With no internal id there is nothing to load, so a blank proxy estimate is
                // wrapped instead. With an id, the current server copy is loaded and the delta is
                // applied on top of it.
                if (record.RecordRef.InternalId == null)
                {
                    toSaveRecord = new RecordWrapper<Proxy.Estimate>(new Proxy.Estimate(), true);
                }
                else
                {
                    toSaveRecord = context.Load<Proxy.Estimate>(record.RecordRef.InternalId);
                }
            }

            //this will copy delta changes. see method in the BridgeConversionExtensions class
            record.CopyChangesTo(toSaveRecord.Updated);

            // Whatever the copied changes held, the alternate shipping cost is zeroed and its
            // Specified flag cleared on every save.
            toSaveRecord.Updated.altShippingCost = 0;
            toSaveRecord.Updated.altShippingCostSpecified = false;

            return context.SaveChanges(toSaveRecord);
        }

        public override NsMetaDataRecord GetCustomMetaData(ServiceContext context)
        {
            //lazy loading local static field
            if (_nsRecordCustomMetaData == null)
            {
                // The second check inside the lock is needed because another thread may have built
                // the list while this one waited; without it the list could be built twice. The
                // lock is the base class's static _syncRoot, which every repository type shares.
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

        /// <summary>
        /// Body fields come first: one Standard entry per public property of the proxy estimate,
        /// then custom body fields. Line fields are built the same way from the proxy line item,
        /// custom column fields and item option fields. Any field whose type tryParseCustomType
        /// does not map is left out.
        /// </summary>
        private NsMetaDataRecord createCustomMetaData(ServiceContext context)
        {
            //bodies
            var nsBodyFields = new List<NsMetaDataProperty>();

            //first, take for standard fields
            var serviceStandardProps = new Proxy.Estimate();
            var serviceProps = serviceStandardProps.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty);
            foreach (var svcTypeProp in serviceProps)
            {
                var propName = svcTypeProp.Name;
                // GetSetMethod returns only a public setter, so a property with no setter, or with
                // a non-public one, is marked read-only.
                bool isReadOnly = svcTypeProp.GetSetMethod() == null;

                // Standard entries use the property name as both key and label, and carry no
                // internal id, no record type and no mandatory flag.
                var nsMetaProp = new NsMetaDataProperty(propName, propName, svcTypeProp.PropertyType.GetConvertedNsPropType(), NsMetaPropType.Standard, null, null, false, isReadOnly);

                nsBodyFields.Add(nsMetaProp);
            }

            //now take all that body fields
            var bodyFields = context.ServiceData.CustomTransBodyFieldsBag.Where(n => n.bodySale).ToArray();

            foreach (var bodyField in bodyFields)
            {
                // A field without a script id is keyed by its internal id instead.
                string scriptId = bodyField.scriptId ?? bodyField.internalId; //if no scriptId, then standard field

                string customServiceType;
                NsPropType propType;
                // A key starting with CUSTBODYEXP_ is skipped in any letter case, so
                // custbodyexp_total is dropped too.
                if (scriptId.StartsWith("CUSTBODYEXP_", StringComparison.InvariantCultureIgnoreCase))
                    continue;

                if (tryParseCustomType(context, bodyField.fieldType, scriptId, bodyField.selectRecordType, out customServiceType, out propType))
                {
                    // The label falls back to the internal id. The internal id is also stored
                    // apart from the key, so a field with script id custbody_a and internal id 12
                    // is keyed custbody_a and still carries 12.
                    var propName = bodyField.label ?? bodyField.internalId;
                    var scriptIdOrStandard = bodyField.internalId;
                    var isMandatory = bodyField.isMandatory;
                    var recordTypeId = string.Empty;

                    // The record type id stays empty unless the field selects from a record type.
                    if (bodyField.selectRecordType != null) recordTypeId = bodyField.selectRecordType.internalId;

                    nsBodyFields.Add(new NsMetaDataProperty(scriptId, propName, propType, NsMetaPropType.Custom, scriptIdOrStandard, recordTypeId, isMandatory, false));
                }
            }
            //end of bodies

            //lines:
            var nsItemFields = new List<NsMetaDataProperty>();

            //standard fields first
            var serviceStandardLineProps = new Proxy.EstimateItem();
            var serviceLineProps = serviceStandardLineProps.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty);
            foreach (var svcTypeProp in serviceLineProps)
            {
                var propName = svcTypeProp.Name;
                bool isReadOnly = svcTypeProp.GetSetMethod() == null;
                var nsMetaProp = new NsMetaDataProperty(propName, propName, svcTypeProp.PropertyType.GetConvertedNsPropType(), NsMetaPropType.Standard, null, null, false, isReadOnly);
                nsItemFields.Add(nsMetaProp);
            }

            //only col_standard fields allow - that Line item (col columns)
            var lineFields = context.ServiceData.CustomTransColumnFieldsBag.Where(n => n.colSale).ToArray();

            // Only column fields flagged colSale reach this loop.
            foreach (var colomnField in lineFields)
            {
                string scriptId = colomnField.scriptId ?? colomnField.internalId; //if no scriptId, then standard field
                // Column keys starting with CUSTCOLEXP_ in any case are skipped. These match the
                // custcolexp_ tracking fields that createConfigRelatedCustomFieldRefs writes on
                // each new line item.
                if (scriptId.StartsWith("CUSTCOLEXP_", StringComparison.InvariantCultureIgnoreCase))
                    continue;

                string customServiceType;
                NsPropType propType;
                if (tryParseCustomType(context, colomnField.fieldType, scriptId, colomnField.selectRecordType, out customServiceType, out propType))
                {
                    var propName = colomnField.label ?? colomnField.internalId;
                    var isMandatory = colomnField.isMandatory;
                    var recordTypeId = string.Empty;
                    var scriptIdOrStandard = colomnField.internalId;

                    if (colomnField.selectRecordType != null) recordTypeId = colomnField.selectRecordType.internalId;

                    nsItemFields.Add(new NsMetaDataProperty(scriptId, propName, propType, NsMetaPropType.Custom, scriptIdOrStandard, recordTypeId, isMandatory, false));
                }
            }

            //option fields
            var itemOptionFields = context.ServiceData.CustomItemOptionFieldsBag.Where(n => n.colSale).ToArray();
            // Item option fields join the line list, not the body list, and are tagged ItemOption.
            // Unlike body and column fields, no prefix is filtered here.
            foreach (var itemOptionField in itemOptionFields)
            {
                string scriptId = itemOptionField.scriptId ?? itemOptionField.internalId; //if no scriptId, then standard field

                string customServiceType;
                NsPropType propType;
                if (tryParseCustomType(context, itemOptionField.fieldType, scriptId, itemOptionField.selectRecordType, out customServiceType, out propType))
                {
                    var propName = itemOptionField.label ?? itemOptionField.internalId;
                    var isMandatory = itemOptionField.isMandatory;
                    var scriptIdOrStandard = itemOptionField.internalId;
                    var recordTypeId = string.Empty;
                    if (itemOptionField.selectRecordType != null) recordTypeId = itemOptionField.selectRecordType.internalId;
                    nsItemFields.Add(new NsMetaDataProperty(scriptId, propName, propType, NsMetaPropType.ItemOption, scriptIdOrStandard, recordTypeId, isMandatory, false));
                }
            }

            // The body and line arrays become the Estimate metadata record that GetCustomMetaData
            // caches.
            return new NsMetaDataRecord(NsRecordType.Estimate, nsBodyFields.ToArray(), nsItemFields.ToArray());
        }

        public override NsProperty CreateLineItem(ServiceContext context, NsRecordRef nsRecordRef, long expLineNumber, string expNestedLineNumber, string expRecordId, string propertyName, NsVersion version)
        {
            // The new line points at the given record and carries the tracking custom fields,
            // whose shape depends on version; ToNsProperty then wraps the line under propertyName.
            return new Proxy.EstimateItem
            {
                item = nsRecordRef.ToRecordRef(),
                customFieldList = createConfigRelatedCustomFieldRefs(expLineNumber, expNestedLineNumber, expRecordId, version)
            }.ToNsProperty(propertyName);
        }

        public override NsRecord Create(ServiceContext context)
        {
            // The reference carries no ids, so a Save that finds no original wrapper starts from a
            // blank estimate.
            return new Proxy.Estimate().ToNsRecord(new NsRecordRef(NsRecordType.Estimate, null, null));
        }

        public override NsRecord Create(ServiceContext context, NsRecordType recordType)
        {
            // Only Estimate is accepted; any other type throws an ApplicationException that names
            // it.
            if (recordType == NsRecordType.Estimate)
                return new Proxy.Estimate().ToNsRecord(new NsRecordRef(NsRecordType.Estimate, null, null));

            throw new ApplicationException(string.Format("Cannot create new instance of {0}", recordType));

        }
    }
}
