/*
 * Reads, writes and describes NetSuite manufacturing routings. Save applies an NsRecord's changes
 * to a RecordWrapper and hands it to SaveChanges. The wrapper comes from the record itself, from a
 * fresh empty routing, or from a server load, depending on what the record carries.
 * GetCustomMetaData lazily builds a static, lock-guarded metadata cache from the routing and
 * routing-step proxy types; ResetCustomMetaData clears it. Create returns a routing with an empty
 * step list and one blank location, and the typed overload accepts only ManufacturingRouting.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Renlerio.MPC.Common.Integration.NetSuite;
using Renlerio.NetSuite.Core;
using Renlerio.NetSuite.Core.Sdk.Svc;
using Renlerio.NetSuite.Core.Sdk.Svc.Proxy;

namespace Renlerio.NetSuite.Core.Sdk.Repository
{
    /// <summary>
    /// NetSuite Manufacturing Routing Action.
    /// </summary>
    internal sealed class RoutingRepository : RepositoryBase
    {
        /// <summary>
        /// Shared by all instances; it stays filled until ResetCustomMetaData sets it to null.
        /// </summary>
        private static NsMetaDataRecord _nsRecordCustomMetaData;

        /// <summary>
        /// Call this in case of custom field update for manufacturing routing records to ensure the repository is properly refreshed.
        /// </summary>
        public static void ResetCustomMetaData()
        {
            _nsRecordCustomMetaData = null;
        }

        public override NsRecord Load(ServiceContext context, NsBaseRef baseRef)
        {
            return context.Load<Svc.Proxy.ManufacturingRouting>(baseRef.InternalId).ToNsRecord(baseRef);
        }

        public override NsRecordRef Save(ServiceContext context, NsRecord record)
        {
            // Reuses the wrapper from a previous load when OriginalRecord holds one, so changes
            // apply to that copy.
            RecordWrapper<Svc.Proxy.ManufacturingRouting> updateObject = record.OriginalRecord as RecordWrapper<Svc.Proxy.ManufacturingRouting>;
            if (updateObject == null)
            {
                // A null internal id means the record has never been saved, so an empty routing is
                // wrapped instead of loading one from the server.
                if (record.RecordRef.InternalId == null)
                {
                    updateObject = new RecordWrapper<Svc.Proxy.ManufacturingRouting>(new Svc.Proxy.ManufacturingRouting(), true);
                }
                else
                {
                    // Records that have an id but no wrapper are fetched first, so the changes are
                    // layered on the current server state.
                    updateObject = context.Load<Svc.Proxy.ManufacturingRouting>(record.RecordRef.InternalId);
                }
            }

            // Changes go to the wrapper's Updated side only; SaveChanges then receives the whole
            // wrapper.
            record.CopyChangesTo(updateObject.Updated);
            return context.SaveChanges(updateObject);
        }
        public override NsMetaDataRecord GetCustomMetaData(ServiceContext context)
        {
            // Double-checked locking: the outer check avoids taking the lock on cached reads, and
            // the inner one prevents a second build by a thread that waited on _syncRoot.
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
            // Every argument except propertyName is ignored; the result is always an empty routing
            // step wrapped as a property with that name.
            var workOrderItem = new Svc.Proxy.ManufacturingRoutingRoutingStep();
            return workOrderItem.ToNsProperty(propertyName);
        }

        private NsMetaDataRecord createCustomMetaData(ServiceContext context)
        {
            List<NsMetaDataProperty> commonProperties = new List<NsMetaDataProperty>();

            ManufacturingRouting manufacturingRouting = new ManufacturingRouting();

            // Header properties come from the proxy type's public instance properties; a property
            // with no public setter is flagged read-only.
            foreach (PropertyInfo oProperty in manufacturingRouting.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty))
            {
                var propName = oProperty.Name;
                var isReadOnly = oProperty.GetSetMethod() == null;
                var property = new NsMetaDataProperty(propName, propName, oProperty.PropertyType.GetConvertedNsPropType(), NsMetaPropType.Normal, null, null, false, isReadOnly);
                commonProperties.Add(property);
            }

            // Line properties come the same way from ManufacturingRoutingRoutingStep, the type
            // that describes each routing step.
            List<NsMetaDataProperty> lineProperties = new List<NsMetaDataProperty>();
            Svc.Proxy.ManufacturingRoutingRoutingStep manufacturingRoutingRoutingStep = new ManufacturingRoutingRoutingStep();

            foreach (PropertyInfo oProperty in manufacturingRoutingRoutingStep.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty))
            {
                var propName = oProperty.Name;
                var isReadOnly = oProperty.GetSetMethod() == null;
                var property = new NsMetaDataProperty(propName, propName, oProperty.PropertyType.GetConvertedNsPropType(), NsMetaPropType.Normal, null, null, false, isReadOnly);
                lineProperties.Add(property);
            }

            // No custom fields are gathered for routings, so both arrays hold only the proxy
            // types' own properties.
            return new NsMetaDataRecord(NsRecordType.ManufacturingRouting, commonProperties.ToArray(), lineProperties.ToArray());
        }
        public override NsRecord Create(ServiceContext context)
        {
            var obj = new Svc.Proxy.ManufacturingRouting();
            // The step list starts empty but not null, so callers can append steps without
            // creating the container.
            obj.routingStepList = new ManufacturingRoutingRoutingStepList();
            obj.routingStepList.manufacturingRoutingRoutingStep = new ManufacturingRoutingRoutingStep[]
            {

            };
            // One blank location reference is placed in the location list.
            obj.locationList = new RecordRef[]
            {
                new RecordRef()
            };

            return obj.ToNsRecord(new NsRecordRef(NsRecordType.ManufacturingRouting));
        }

        public override NsRecord Create(ServiceContext context, NsRecordType recordType)
        {
            // Any other record type is rejected with an ApplicationException naming that type.
            if (recordType == NsRecordType.ManufacturingRouting)
            {
                return this.Create(context);
            }
            else
            {
                throw new ApplicationException(string.Format("Cannot create new instance of {0}", recordType.ToString()));
            }
        }
    }
}
