/*
 * Maps NetSuite custom records onto the generic NsRecord model. Load fetches a CustomRecord by
 * internal id and custom type id, and Create returns an empty record. Save copies pending changes
 * onto the underlying CustomRecord and passes it to SaveCustom, telling it whether the record is
 * new. Custom metadata and line items are not supported; both throw NotImplementedException.
 */
using System;
using Renlerio.MPC.Common.Integration.NetSuite;
using Renlerio.NetSuite.Core;
using Renlerio.NetSuite.Core.Sdk.Svc;
using Renlerio.NetSuite.Core.Sdk.Svc.Proxy;

namespace Renlerio.NetSuite.Core.Sdk.Repository
{
    /// <summary>
    /// NetSuite Generic Custom Record Action.
    /// </summary>
    internal sealed class CustomRepository : RepositoryBase
    {
        private static NsMetaDataRecord _nsRecordCustomMetaData;

        public override NsRecord Load(ServiceContext context, NsBaseRef baseRef)
        {
            // The custom type id is needed to load a custom record, so baseRef is expected to be
            // an NsCustomRecordRef; with any other type, nsBaseRef is null.
            var nsBaseRef = baseRef as NsCustomRecordRef;
            var customRecord = context.Load<CustomRecord>(baseRef.InternalId, nsBaseRef.CustomTypeId);
            return customRecord.ToNsRecord(baseRef);
        }

        public override NsRecordRef Save(ServiceContext context, NsRecord record)
        {
            var customRecord = record.OriginalRecord as CustomRecord;
            var customRecordWithChanges = record.OriginalRecord as RecordWrapper<CustomRecord>;
            var isNew = false;

            // OriginalRecord may be a plain CustomRecord, a RecordWrapper holding an updated copy,
            // or neither; only the last case is treated as a brand-new record.
            if (customRecord == null && customRecordWithChanges == null)
            {
                isNew = true;
                customRecord = new CustomRecord();
            }
            else if (customRecord == null)
            {
                customRecord = customRecordWithChanges.Updated;
            }

            record.CopyChangesTo(customRecord);
            // The ref is built from the value SaveCustom returns and has no further details (both
            // trailing arguments are null).
            return new NsRecordRef(NsRecordType.CustomRecord, context.SaveCustom(customRecord, isNew), null, null);
        }

        public override NsMetaDataRecord GetCustomMetaData(ServiceContext context)
        {
            throw new NotImplementedException();
        }

        public override NsProperty CreateLineItem(ServiceContext context, NsRecordRef nsRecordRef, long expLineNumber, string expNestedLineNumber, string expRecordId, string propertyName, NsVersion version)
        {
            throw new NotImplementedException();
        }

        public override NsRecord Create(ServiceContext context)
        {
            var obj = new Svc.Proxy.CustomRecord();
            return obj.ToNsRecord(new NsRecordRef(NsRecordType.CustomRecord));
        }

        public override NsRecord Create(ServiceContext context, NsRecordType recordType)
        {
            return Create(context);
        }
    }
}
