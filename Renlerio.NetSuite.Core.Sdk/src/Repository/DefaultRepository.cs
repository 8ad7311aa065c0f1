#region Using

using System;
using System.Linq;
using System.Reflection;
using Renlerio.NetSuite.Core.Sdk.Svc;
using Renlerio.NetSuite.Core.Sdk.Svc.Proxy;
using Renlerio.MPC.Common.Integration.NetSuite;

#endregion

namespace Renlerio.NetSuite.Core.Sdk.Repository
{
    /// <summary>
    /// 
    /// </summary>
    internal sealed class DefaultRepository : RepositoryBase
    {
        #region Private Fields

        private static NsMetaDataRecord _nsRecordCustomMetaData = null;

        private readonly NsRecordType _recordType;

		#endregion

        /// <summary>
        /// For record kinds without their own repository; the SuiteTalk class is the one named
        /// like the kind's record type.
        /// </summary>
        public DefaultRepository(NsRecordType recordType)
        {
            _recordType = recordType;
        }

		#region Public Methods

        public override NsRecord Load(ServiceContext context, NsBaseRef baseRef)
        {
            // Loads a record of any type through the generic load call and wraps it with the
            // reference it was asked for.
            var record = context.LoadDefault(baseRef);

            // A missing record yields null instead of a wrapped empty record.
            if (record != null)
            {
                return record.ToNsRecord(baseRef);
            }

            return null;
        }

        /// <summary>
        /// A loaded record takes its changes and is updated; a record never saved is added.
        /// </summary>
        public override NsRecordRef Save(ServiceContext context, NsRecord record)
        {
            var original = record.OriginalRecord as Record;
            if (original == null)
            {
                throw new ApplicationException($"Record {record.RecordRef.RecordType} {record.RecordRef.InternalId} was not loaded or created here.");
            }
            record.CopyChangesTo(original);
            return string.IsNullOrEmpty(record.RecordRef.InternalId) ? context.Add(original) : context.Save(original);
        }

        /// <summary>
        /// The standard fields of the record's class; the last kind described is kept.
        /// </summary>
        public override NsMetaDataRecord GetCustomMetaData(ServiceContext context)
        {
            lock (_syncRoot)
            {
                if (_nsRecordCustomMetaData == null || _nsRecordCustomMetaData.RecordType != _recordType)
                {
                    var properties = proxyType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty)
                        .Select(p => new NsMetaDataProperty(p.Name, p.Name, p.PropertyType.GetConvertedNsPropType(), NsMetaPropType.Standard, null, null, false, p.GetSetMethod() == null))
                        .ToArray();
                    _nsRecordCustomMetaData = new NsMetaDataRecord(_recordType, properties, null);
                }
                return _nsRecordCustomMetaData;
            }
        }

        /// <summary>
        /// A line of the record's line class (its class name plus "Item") for the given item,
        /// tagged like the transaction lines when the line has custom fields.
        /// </summary>
        public override NsProperty CreateLineItem(ServiceContext context, NsRecordRef nsRecordRef, long expLineNumber, string expNestedLineNumber, string expRecordId, string propertyName, NsVersion version)
        {
            var lineType = proxyType().Assembly.GetType(proxyType().FullName + "Item");
            if (lineType == null)
            {
                throw new NotSupportedException($"Record type {_recordType} has no line items.");
            }
            var line = Activator.CreateInstance(lineType);
            lineType.GetProperty("item")?.SetValue(line, nsRecordRef.ToRecordRef(), null);
            lineType.GetProperty("customFieldList")?.SetValue(line, createConfigRelatedCustomFieldRefs(expLineNumber, expNestedLineNumber, expRecordId, version), null);
            return line.ToNsProperty(propertyName);
        }

        public override NsRecord Create(ServiceContext context)
        {
            return Create(context, _recordType);
        }

        public override NsRecord Create(ServiceContext context, NsRecordType recordType)
        {
            var record = (Record)Activator.CreateInstance(proxyType(recordType));
            return record.ToNsRecord(new NsRecordRef(recordType));
        }

        private Type proxyType(NsRecordType? recordType = null)
        {
            var name = typeof(Record).Namespace + "." + (recordType ?? _recordType).ToRecordType();
            return typeof(Record).Assembly.GetType(name, true, true);
        }

        #endregion
    }
}
