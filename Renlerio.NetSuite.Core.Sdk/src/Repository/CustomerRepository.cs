/*
 * Serves NetSuite customers for reading and for field metadata. Load fetches a Customer by
 * internal id. GetCustomMetaData builds the field list once and caches it in a static field shared
 * by every instance; ResetCustomMetaData clears that cache so the next call rebuilds it. The list
 * holds the proxy Customer's public properties followed by custom entity fields that apply to
 * customers. Save, CreateLineItem and both Create overloads throw NotImplementedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Renlerio.MPC.Common.Integration.NetSuite;
using Renlerio.NetSuite.Core;
using Renlerio.NetSuite.Core.Sdk.Svc;
using Renlerio.NetSuite.Core.Sdk.Svc.Proxy;

namespace Renlerio.NetSuite.Core.Sdk.Repository
{
    /// <summary>
    /// NetSuite Customer Record Action.
    /// </summary>
    internal sealed class CustomerRepository : RepositoryBase
    {
        /// <summary>
        /// Static, so one cached metadata object serves all CustomerRepository instances until
        /// ResetCustomMetaData sets it back to null.
        /// </summary>
        private static NsMetaDataRecord _nsRecordCustomMetaData;

        /// <summary>
        /// Call this in case of custom field update for customer recrods to ensure the repository is properly refreshed.
        /// </summary>
        public static void ResetCustomMetaData()
        {
            _nsRecordCustomMetaData = null;
        }

        public override NsRecord Load(ServiceContext context, NsBaseRef baseRef)
        {
            return context.Load<Svc.Proxy.Customer>(baseRef.InternalId).ToNsRecord(baseRef);
        }

        public override NsRecordRef Save(ServiceContext context, NsRecord record)
        {
            throw new NotImplementedException("Method Save is not implemented.");
        }

        public override NsMetaDataRecord GetCustomMetaData(ServiceContext context)
        {
            // Double-checked locking on the base class's _syncRoot. The first check skips the lock
            // once the cache is filled, and the second check stops two threads that both saw null
            // from building the metadata twice.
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
            throw new NotImplementedException("Method 'CreateLineItem' is not implemented.");
        }

        private NsMetaDataRecord createCustomMetaData(ServiceContext context)
        {
            // collecting standard properties
            var list = new List<NsMetaDataProperty>();
            var dummyObj = new Svc.Proxy.Customer();
            // Reflection over the proxy type's public instance properties. A property counts as
            // read-only when it has no public setter; for example, a get-only property yields
            // isReadOnly true.
            foreach (PropertyInfo oProperty in dummyObj.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty))
            {
                var propName = oProperty.Name;
                var isReadOnly = oProperty.GetSetMethod() == null;
                var property = new NsMetaDataProperty(propName, propName, oProperty.PropertyType.GetConvertedNsPropType(), NsMetaPropType.Normal, null, null, false, isReadOnly);
                list.Add(property);
            }

            // collecting custom fields
            foreach (var field in context.ServiceData.CustomEntityFieldsBag.Where(n => n.appliesToCustomer).ToArray())
            {
                // When scriptId is null, the field's internalId is used as both the property name
                // and the prefix-check key.
                var scriptId = field.scriptId ?? field.internalId;
                // Fields whose id starts with CUSTBODYEXP_ (in any letter case) are left out of
                // the metadata.
                if (!scriptId.StartsWith("CUSTBODYEXP_", StringComparison.InvariantCultureIgnoreCase))
                {
                    string netsuiteType;
                    NsPropType propType;
                    // Only field types that tryParseCustomType can map are added; the netsuiteType
                    // output is not used here.
                    if (this.tryParseCustomType(context, field.fieldType, scriptId, field.selectRecordType, out netsuiteType, out propType))
                    {
                        var label = field.label ?? field.internalId;
                        var isMandatory = field.isMandatory;
                        list.Add(new NsMetaDataProperty(scriptId, label, propType, NsMetaPropType.Custom, null, null, isMandatory, false));
                    }
                }
            }

            // Customers expose no line-level properties, so the line property array is null.
            return new NsMetaDataRecord(NsRecordType.Customer, list.ToArray(), null);
        }
        public override NsRecord Create(ServiceContext context)
        {
            throw new NotImplementedException();
        }

        public override NsRecord Create(ServiceContext context, NsRecordType recordType)
        {
            throw new NotImplementedException();
        }
    }
}
